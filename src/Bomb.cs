/*
 * Chain explosion driven by the static hitMap, which is shared across nested Explode calls. The
 * first call creates it and clears it at the end. Each cell reached records the power of the wave
 * that claimed it first. Cells claimed in this wave are hit and animated, and hitting another Bomb
 * starts a nested Explode one power higher.
 */
using System.Collections.Generic;
using UnityEngine;

public class Bomb : Tile {
	/// <summary>
	/// Null when no explosion is running.
	/// </summary>
	public static Dictionary<Pos, int> hitMap;
	/// <summary>
	/// Shared hitter for blast damage, created once and flagged FIRE and BOMB.
	/// </summary>
	public static Tile bombSource;
	
	public Bomb (string id, int x, int y, bool solid = true) : base (id, x, y) {
		if (solid) {
			map.occupied[pos] = this;
			map.playerTargets.Add(this);
			anim = map.AddAnim(renderer, depthSorter, Lib.inst.bombScenes, "idle");
		}
		prop |= Prop.FIRE | Prop.BOMB;
	}
	
	public override void Hit (Tile source, bool fatal = false) {
		Explode(source.pos, pos, source.dir);
		hitKill = true;
		Kill();
	}
	
	public static void Explode (Pos source, Pos pos, Dir dir = Dir.NONE) {
		bool initiator = true;
		if (hitMap == null) {
			hitMap = new Dictionary<Pos, int>{{pos, 1}};
			if (bombSource == null) {
				bombSource = new Tile("BombSource", 0, 0, null);
				bombSource.prop |= Prop.FIRE | Prop.BOMB;
			}
		}
		else initiator = false;
		// The initiator uses power 1. A nested call uses its cell's recorded value plus one, so a
		// bomb claimed at 1 explodes with power 2.
		int power = hitMap[pos] + (initiator ? 0 : 1);
		List<Pos> neighbours = pos.GetNeighbours(true, dir == Dir.NONE);
		int start = 0;
		switch (dir) {
		case Dir.UP:
			start = 5;
			break;
		case Dir.RIGHT:
			start = 7;
			break;
		case Dir.DOWN:
			start = 1;
			break;
		case Dir.LEFT:
			start = 3;
			break;
		}
		for (int i = 0; i < neighbours.Count; i++) {
			Pos test = neighbours[i];
			// Cells already claimed keep their earlier power. A chained blast never claims the
			// cell it came from.
			if (!hitMap.ContainsKey(test) && (dir == Dir.NONE || test != source)) hitMap[test] = power;
		}
		map.TempAnim(Vector3AtTile(pos), "bang", Lib.inst.bangScenes, "idle", power - 1, true, FX_Z);
		// Only an undirected blast hits entities on its own cell.
		if (dir == Dir.NONE && hitMap[pos] == power) {
			//detonate actor
			Tile a = map.GetEntity(pos);
			if (a != null) a.Hit(bombSource);
			//detonate tile
			Tile t = map.GetEntity(pos);
			if (t != null && t != a) t.Hit(bombSource);
		}
		// offset takes the values 3,2,1,0,1,2,3,4 over the eight cells. With power 2, a chained
		// blast's animation delays are 8,6,4,2,4,6,8,10.
		int offset = 3;
		for (int i = 0; i < 8; i++) {
			Pos test = neighbours[(start + i) % 8];
			if (dir == Dir.NONE || test != source) {
				// Only cells claimed by this wave are hit, so cells from earlier waves are not hit
				// twice.
				if (hitMap[test] == power) {
					//detonate actor in tile
					Tile a = map.GetEntity(test);
					if (a != null) a.Hit(bombSource);
					
					//explosion anim
					Tile t = null;
					map.tiles.TryGetValue(test, out t);
					if (t != null && (t.prop & Prop.WALL) == 0) {
						int delay = dir == Dir.NONE ? 0 : offset * 2 + power;
						map.TempAnim(Vector3AtTile(test), "bang", Lib.inst.bangScenes, "idle", delay, true, FX_Z);
					}
				}
			}
			if (i < 3) offset--;
			else offset++;
		}
		gc.camControl.ShakeDist(source, gc.player.pos, 10, 6);
		SoundManager.QueueDistSound("bomb_explode", gc.player.pos.DistTo(pos), "", 1f);
		
		if (initiator) hitMap = null;
	}
	
	public override void Kill (bool pool = true) {
		map.occupied.Remove(pos);
		base.Kill(pool);
	}
}
