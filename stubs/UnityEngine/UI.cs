// Stand-in for the Unity engine: only what the game calls; nothing is drawn.
namespace UnityEngine.UI {
	public class Text : MonoBehaviour {
		public string text { get; set; }
		public Color color { get; set; }
		public int fontSize { get; set; }
	}
}

namespace UnityEngine.Assertions {
	public static class Assert {
		// Unity's default logs a failed assertion and carries on
		public static void IsTrue(bool condition) {
			if (!condition) Debug.Log("Assertion failed");
		}
	}
}
