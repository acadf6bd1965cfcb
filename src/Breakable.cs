/*
 * Destructible that fills its cell and breaks on any hit. Its id chooses extra flags, a coin spawn
 * for ids containing "Loot", the shroom animation, the debris set and the smash sound. Kill frees
 * the cell.
 */
using System;
using UnityEngine;

public class Breakable : Tile {
	public Breakable (string id, int x, int y) : base (id, x, y) {
		map.occupied[pos] = this;
		if (id == "BreakWall") prop |= Prop.FIRE_PROOF | Prop.PUSH;
		else if (id.IndexOf("Loot") > -1) spawned = "Coin";
		else if (id == "ShroomSpawn") anim = map.AddAnim(renderer, depthSorter, Lib.inst.shroomScenes, "in");
	}
	
	public override void Hit (Tile source, bool fatal = false) {
		string smashSound = "pot_smash";
		switch (id) {
		case "BreakWall":
			CreateDebris(Lib.inst.breakWallDebris);
			smashSound = "kill_statue";
			break;
		case "PotHit":
			CreateDebris(Lib.inst.potHitDebris);
			break;
		case "ShroomSpawn":
		case "Shroom":
			CreateDebris(Lib.inst.shroomDebris);
			smashSound = "shroom-hit" + Rng.GetInt1(2);
			break;
		default:
			// Plain pots choose debris by idN, using one set for 1 and the other for any other
			// value.
			CreateDebris(idN == 1 ? Lib.inst.pot1Debris : Lib.inst.pot2Debris);
			break;
		}
		SoundManager.QueueDistSound(smashSound, gc.player.pos.DistTo(pos), "", 1f);
		hitKill = true;
		Kill();
	}
	
	public override void Kill (bool pool = true) {
		map.occupied.Remove(pos);
		base.Kill(pool);
	}
}
