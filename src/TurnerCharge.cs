using UnityEngine;
public class TurnerCharge : Turner {
	public Pos chargeTo, chargeFrom;
	public TurnerCharge (string id, int x, int y, Tile.Dir dir) : base(id, x, y, dir) { }

	/// <summary>
	/// The charge only happens when Chase leaves dir equal to facing; otherwise this turn is spent
	/// rotating toward dir, so a charge needs two turns when the direction changes.
	/// </summary>
	public override void BeginTurn() {
		state = Actor.State.IDLE;
		Chase();
		if (dir == facing) {
			chargeFrom = pos;
			chargeTo = Tile.map.TravelTo(pos, dir, Tile.Prop.WALKABLE);
			SetTarget(dir);
			if (target != null && target.team != team) {
				target.Hit(this, true);
				// The charge ends on the struck target's tile rather than one short of it.
				chargeTo = target.pos;
			}
			else {
				ChargeDust();
			}
			SetMove(dir, !CanWalk(dir));
			state = Actor.State.WALK;
		}
		else {
			state = Actor.State.TURN;
			if (dir != Tile.Dir.NONE) {
				SetSpriteDir(facing, dir);
				facing = dir;
			}
		}
		// Runs after pos may have changed, so floor matches the tile the charge ended on.
		Tile.map.tiles.TryGetValue(pos, out floor);
	}

	public void ChargeDust() {
		int dist = chargeFrom.DistTo(chargeTo);
		// One puff per tile covered, so a distance of 3 gives bullPuff0 to bullPuff2 at offsets 0,
		// 1 and 2 from chargeFrom.
		for (int i = 0; i < dist; i++) Tile.map.TempAnim(
			Tile.Vector3AtTile(chargeFrom.Dir(dir, i)), "bullPuff"+i,
			Lib.inst.bullPuffScenes, "idle", i, true, DUST_Z
		);
		SoundManager.QueueDistSound("dash"+Rng.GetInt1(2), Tile.gc.player.pos.DistTo(chargeTo));
	}

	public override void PlayerDeathPauseEnd() { if (dir != Tile.Dir.NONE) ChargeDust(); }

	public override void SetDanger() {
		// Marks each tile ahead of facing until the first non-walkable or missing tile.
		Pos p = pos.Dir(facing, 1);
		Tile t = null;
		while (Tile.map.tiles.ContainsKey(p)) {
			Tile.map.tiles.TryGetValue(p, out t);
			if ((t.prop & Tile.Prop.WALKABLE) != 0) {
				Tile.map.dangerMap[p] = true;
				p = p.Dir(facing, 1);
			}
			else break;
		}
	}

	public override bool SetTarget(Tile.Dir d) {
		// Looks one step past chargeTo; occupants with ENEMY_IGNORE or PUSH are treated as no
		// target.
		Pos p = chargeTo.Dir(d, 1);
		Tile.map.occupied.TryGetValue(p, out target);
		if (target != null && (target.prop & (Tile.Prop.ENEMY_IGNORE | Tile.Prop.PUSH)) != 0) target = null;
		return target == null;
	}

	public override void SetMove(Tile.Dir d, bool attack) {
		if (spawnGfx != null) {
			if (spawnGfx.active) spawnGfx.Release();
			spawnGfx = null;
		}
		oldPos = pos;
		yPos = transform.localPosition.y;
		gfx = new EaseGfx(gameObject, ToVector3(Tile.Dir.NONE), Tile.Vector3AtTile(chargeTo), Easing.Linear,
			MOVE_FRAMES, EaseGfx.Transit.POSITION
		);
		// The occupied entry is removed before the step triggers run and re-added at chargeTo.
		if (solid) Tile.map.occupied.Remove(pos);
		if ((prop&Tile.Prop.HEAVY) != 0 && Tile.map.stepTriggers.ContainsKey(pos)) {
			Tile.map.stepTriggers[pos].ForEach(c => { c.Invoke(this, false); });
		}
		pos = chargeTo;
		if (solid) Tile.map.occupied[pos] = this;
	}

	public override void Hit(Tile source, bool fatal) {
		// Any hit kills, whatever fatal says.
		CreateDebris(Lib.inst.bullDebris, Lib.inst.bullSetDebris);
		SoundManager.QueueDistSound("bull-death"+Rng.GetInt1(2), Tile.gc.player.pos.DistTo(pos));
		hitKill = true;
		Kill(true);
	}
}
