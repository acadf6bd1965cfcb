/*
 * Random helpers sharing one System.Random; after Seed every helper draws from the new generator,
 * so the same seed and call order give the same results.
 */
using System.Collections.Generic;

public static class Rng {
	public static System.Random random = new System.Random();
	
	public static void Seed (int seed) {
		random = new System.Random(seed);
	}
	
	public static int GetInt (int n) { return random.Next(n); }
	public static int GetInt1 (int n) { return random.Next(n) + 1; }
	public static float GetFloat (float n) { return (float)random.NextDouble() * n; }
	public static bool CoinFlip () { return random.Next(2) == 0; }
	public static T Pick<T> (T[] a) { return a[random.Next(a.Length)]; }
	
	public static T Pluck<T> (List<T> l) {
		int i = random.Next(l.Count);
		T t = l[i];
		l.RemoveAt(i);
		return t;
	}
	
	// An index in proportion to its weight; negative weights count as 0, all zero gives 0.
	public static int GetWeighted (float[] w) {
		float total = 0;
		foreach (float f in w) if (f > 0) total += f;
		float r = GetFloat(total);
		// With w = {2, -1, 3}: total is 5; r = 3.5 passes index 0 (r becomes 1.5), skips the
		// negative weight, and returns 2.
		for (int i = 0; i < w.Length; i++) {
			if (w[i] <= 0) continue;
			if (r < w[i]) return i;
			r -= w[i];
		}
		return 0;
	}
}
