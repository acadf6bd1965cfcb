// Stand-in for the Unity engine: only what the game calls; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine;

public enum KeyCode { UpArrow, DownArrow, LeftArrow, RightArrow, W, A, S, D }

public static class Input {
	static HashSet<KeyCode> down = new HashSet<KeyCode>();

	public static bool GetKeyDown(KeyCode k) => down.Contains(k);
	// the host presses keys for the coming frame and releases them after it
	public static void Press(KeyCode k) => down.Add(k);
	public static void EndFrame() => down.Clear();
}
