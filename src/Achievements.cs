using System.Collections.Generic;
using UnityEngine;

// The platform service behind achievements is absent: they are recorded and logged, nothing is sent.
public static class Achievements {
	public enum ID { ROCKYS, FACTORY, GRAVEYARD, CASTLE }
	
	public static List<ID> unlocked = new List<ID>();
	public static Dictionary<string, int> kills = new Dictionary<string, int>();
	
	public static void Unlock (ID id) {
		if (unlocked.Contains(id)) return;
		unlocked.Add(id);
		Debug.Log("achievement: " + id);
	}
	
	public static void Kill (Tile t) {
		int n;
		kills.TryGetValue(t.id, out n);
		kills[t.id] = n + 1;
	}
}
