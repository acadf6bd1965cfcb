/*
 * An actor holding a spawn id for a tile that kills itself on any turn the tile is neither
 * occupied nor reserved; it marks no danger.
 */
using UnityEngine;

public class PauseSpawn : Actor {
	public PauseSpawn(int x, int y, string spawn) : base("PauseSpawn", x, y, false) {
		spawned = spawn;
		Tile.map.enemyActors.Add(this);
	}

	public override void BeginTurn() {
		if (!Tile.map.occupied.ContainsKey(pos) && !Tile.map.reserved.ContainsKey(pos)) {
			Kill();
		}
	}

	public override void SetDanger() {
		
	}

	public static void Setup(Pos p, string spawn) {
		new PauseSpawn(p.x, p.y, spawn);
	}
}
