using System.Collections.Generic;
using UnityEngine;

// Debug rectangles are only listed; nothing draws them.
public static class VectorLayer {
	public static List<Rect> rects = new List<Rect>();
	
	public static void Rectangle (Rect r, Color c, float width, bool permanent) {
		rects.Add(r);
	}
}
