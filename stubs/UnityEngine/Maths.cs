// Stand-in for the Unity engine: only what the game calls; nothing is drawn.
using System;

namespace UnityEngine;

public struct Vector3 {
	public float x, y, z;

	public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }

	public static Vector3 zero => new Vector3(0, 0, 0);
	public static Vector3 up => new Vector3(0, 1, 0);
	public static Vector3 down => new Vector3(0, -1, 0);
	public static Vector3 left => new Vector3(-1, 0, 0);
	public static Vector3 right => new Vector3(1, 0, 0);

	public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
	public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
	public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
	public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

	public static Vector3 Lerp(Vector3 a, Vector3 b, float t) {
		t = Mathf.Clamp01(t);
		return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
	}
}

public struct Vector2 {
	public float x, y;

	public Vector2(float x, float y) { this.x = x; this.y = y; }
}

public struct Color {
	public float r, g, b, a;

	public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }

	public static Color white => new Color(1, 1, 1);
	public static Color green => new Color(0, 1, 0);
}

public struct Color32 {
	public byte r, g, b, a;

	public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }

	public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
}

public struct Quaternion {
	public float x, y, z, w;

	/// <summary>
	/// Private here; Unity's Quaternion constructor is public.
	/// </summary>
	Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

	public static Quaternion identity => new Quaternion(0, 0, 0, 1);

	// Unity's order: rotate about z, then x, then y (degrees)
	public static Quaternion Euler(float x, float y, float z) {
		const float H = (float)(Math.PI / 360);
		float cx = (float)Math.Cos(x * H), sx = (float)Math.Sin(x * H);
		float cy = (float)Math.Cos(y * H), sy = (float)Math.Sin(y * H);
		float cz = (float)Math.Cos(z * H), sz = (float)Math.Sin(z * H);
		return new Quaternion(
			cz * cy * sx + cx * sy * sz,
			cz * cx * sy - cy * sx * sz,
			cx * cy * sz - cz * sx * sy,
			cx * cy * cz + sx * sy * sz);
	}

	/// <summary>
	/// Set-only here, unlike Unity, where eulerAngles can also be read.
	/// </summary>
	public Vector3 eulerAngles {
		set { this = Euler(value.x, value.y, value.z); }
	}

	public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
		a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
		a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
		a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
		a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
}

public struct Rect {
	public float x, y, width, height;

	public Rect(float x, float y, float w, float h) { this.x = x; this.y = y; width = w; height = h; }
}

public static class Mathf {
	public const float PI = (float)Math.PI;

	public static float Round(float f) => (float)Math.Round(f);
	public static int RoundToInt(float f) => (int)Math.Round(f);
	/// <summary>
	/// Only an int overload here; Unity's Mathf.Abs also takes a float.
	/// </summary>
	public static int Abs(int v) => Math.Abs(v);
	public static int CeilToInt(float f) => (int)Math.Ceiling(f);
	public static int FloorToInt(float f) => (int)Math.Floor(f);
	public static int Min(int a, int b) => Math.Min(a, b);
	public static float Min(float a, float b) => Math.Min(a, b);
	public static float Max(float a, float b) => Math.Max(a, b);
	public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
	public static float Clamp01(float v) => Clamp(v, 0f, 1f);
	public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
	public static float Sin(float f) => (float)Math.Sin(f);
}
