/*
 * Diagonal-moving monster, registered as an enemy actor and a player target and flagged MONSTER
 * and HEAVY. In BeginTurn it chooses the diagonal with the lowest walkDist, hits an enemy-team
 * occupant of that cell, and blinks there at once: an echo animation plays at the old cell and the
 * transform snaps with no tween. Heavy leave triggers fire at the old cell, and EndTurn returns it
 * to IDLE. Any Hit destroys it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Bishop : Actor {
	/// <summary>
	/// Scan order for Chase and SetDanger; Chase rotates its start by turnCount.
	/// </summary>
	public static BDir[] BDIRS = {BDir.NE, BDir.SE, BDir.SW, BDir.NW};
	
	public Bishop.BDir bDir;
	
	/// <summary>
	/// Each diagonal sets two of four bits, and neighbouring diagonals share one, for example NE is
	/// 3 and SE is 6.
	/// </summary>
	[Flags]
	public enum BDir {
		NONE = 0,
		NE = 1 | 2,
		SE = 2 | 4,
		SW = 4 | 8,
		NW = 8 | 1
	}
	
	public Bishop (string id, int x, int y) : base (id, x, y) {
		map.enemyActors.Add(this);
		map.playerTargets.Add(this);
		prop |= Prop.MONSTER | Prop.HEAVY;
		anim = map.AddAnim(renderer, depthSorter, Lib.inst.bishopScenes, "idle");
	}
	
	/// <summary>
	/// Ignores d and looks at the cell along bDir.
	/// </summary>
	public override bool SetTarget (Dir d) {
		Pos t = pos.BDir(bDir);
		map.occupied.TryGetValue(t, out target);
		if (target != null && (target.prop & (Prop.ENEMY_IGNORE|Prop.PUSH)) != 0) target = null;
		return target == null;
	}
	
	public override void BeginTurn () {
		Chase();
		SetTarget(dir);
		if (bDir != BDir.NONE) {
			// The occupant is hit before the move, and the bishop then takes its cell in the same
			// turn.
			if (target != null && target.team != team) target.Hit(this, true);
			state = State.BLINK;
			if (spawnGfx != null) {
				if (spawnGfx.active) spawnGfx.Release();
				spawnGfx = null;
			}
			oldPos = pos;
			yPos = transform.localPosition.y;
			map.TempAnim(ToVector3(Tile.Dir.NONE), "bishopEcho", Lib.inst.bishopScenes, "out", 0, true, DUST_Z);
			if (solid) map.occupied.Remove(pos);
			if ((prop & Prop.HEAVY) != 0 && map.stepTriggers.ContainsKey(pos)) map.stepTriggers[pos].ForEach( c => { c(this, false); });
			pos.BStep(bDir);
			if (solid) map.occupied[pos] = this;
			transform.localPosition = ToVector3(Tile.Dir.NONE);
			if (shadowRender != null) shadowRender.transform.localPosition = transform.localPosition;
			anim.SetScene("in", false);
		}
		map.tiles.TryGetValue(pos, out floor);
	}
	
	public override void EndTurn () {
		base.EndTurn ();
		// Runs after base.EndTurn, so BLINK lasts one turn and any SLIDING set by an oil floor is
		// overwritten.
		state = State.IDLE;
	}
	
	public override void PlayerDeathPauseBegin () {
		if (target == gc.player) anim.DelayScene(GameController.DEATH_PAUSE, "in", false);
	}
	
	public override void SetDanger () {
		for (int i = 0; i < BDIRS.Length; i++) {
			Pos p = pos.BDir(BDIRS[i]);
			if (map.tiles.ContainsKey(p) && (map.tiles[p].prop & (Prop.STEALTH|Prop.FOG)) != 0) continue;
			map.dangerMap[p] = true;
		}
	}
	
	public override void Hit (Tile source, bool fatal = false) {
		hitKill = true;
		CreateDebris(Lib.inst.bishopDebris);
		SoundManager.QueueDistSound("kill_squid", gc.player.pos.DistTo(pos), "", 1f);
		Kill();
	}
	
	/// <summary>
	/// Same selection as Actor.Chase over the diagonals; the result goes into bDir and dir is left
	/// unchanged.
	/// </summary>
	public override void Chase () {
		int lowestDist = int.MaxValue;
		BDir dir = BDir.NONE;
		for (int i = 0; i < BDIRS.Length; i++) {
			Tile test = null;
			BDir d = BDIRS[(turnCount + i) % BDIRS.Length];
			Pos dest = pos.BDir(d, 1);
			map.tiles.TryGetValue(dest, out test);
			if (test != null && map.walkDist.ContainsKey(dest) && !map.reserved.ContainsKey(dest)) {
				if (!map.occupied.ContainsKey(dest) || map.occupied[dest].team != team) {
					int challengeDist = map.walkDist[dest];
					if (challengeDist < lowestDist || (challengeDist == lowestDist && d == this.bDir)) {
						lowestDist = challengeDist;
						dir = d;
					}
				}
			}
		}
		this.bDir = dir;
	}
}
