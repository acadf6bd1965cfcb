// Stand-in for the Unity engine: only what the game calls; nothing is drawn.
namespace UnityEngine.UI {
	public class Text : MonoBehaviour {
		public string text { get; set; }
		public Color color { get; set; }
		public int fontSize { get; set; }
	}
}

namespace UnityEngine.Assertions {
	// Only the namespace is named by the game.
	public static class Assert { }
}
