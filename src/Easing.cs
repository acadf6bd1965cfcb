using UnityEngine;

// t: frame, b: start, c: change, d: frames.
public static class Easing {
	public static float Linear (float t, float b, float c, float d) {
		return c * t / d + b;
	}
	
	// A bump a quarter of the way toward the change and back to b.
	public static float Nope (float t, float b, float c, float d) {
		return b + c * 0.25f * Mathf.Sin(Mathf.PI * t / d);
	}
	
	// As Nope, but halfway.
	public static float Stab (float t, float b, float c, float d) {
		return b + c * 0.5f * Mathf.Sin(Mathf.PI * t / d);
	}
}
