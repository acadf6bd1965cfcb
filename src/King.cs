/*
 * A monster that teleports one step per turn in any of eight directions, picking the neighbour
 * with the lowest walkDist toward the player. It kills a non-team actor on that tile outright.
 * Chase sets kDir, SetTarget reads the destination, and BeginTurn strikes, leaves an echo
 * animation, fires step triggers on the tile it leaves and updates occupied. SetDanger marks every
 * neighbour except stealth and fog tiles.
 */
using UnityEngine;

public class King : Actor {
	public KDir kDir;

	public King(string id, int x, int y) : base(id, x, y, true) {
		Tile.map.enemyActors.Add(this);
		Tile.map.playerTargets.Add(this);

		prop |= Tile.Prop.MONSTER | Tile.Prop.HEAVY;

		anim = Tile.map.AddAnim(renderer, depthSorter, Lib.inst.kingScenes, "idle");
	}

	/// <summary>
	/// The Dir argument is ignored; the target always comes from kDir. PUSH and ENEMY_IGNORE actors
	/// are never targets, and the return is true when the tile holds no target.
	/// </summary>
	public override bool SetTarget(Dir d) {
		Pos p = pos.KDir(kDir);
		Tile.map.occupied.TryGetValue(p, out target);
		if (target != null && (target.prop & (Tile.Prop.ENEMY_IGNORE | Tile.Prop.PUSH)) != 0)
			target = null;

		return target == null;
	}

	public override void BeginTurn() {
		Chase();
		SetTarget(dir);

		if (kDir != KDir.NONE) {
			if (target != null && target.team != team) {
				target.Hit(this, true);
			}

			state = State.BLINK;

			// An unfinished spawn effect is released before the teleport.
			if (spawnGfx != null) {
				if (spawnGfx.active)
					spawnGfx.Release();
				spawnGfx = null;
			}

			oldPos = pos;
			yPos = transform.localPosition.y;

			Tile.map.TempAnim(ToVector3(), "kingEcho", Lib.inst.kingScenes, "out", 0, true, DUST_Z, "tile");

			if (solid)
				Tile.map.occupied.Remove(pos);

			// Step triggers on the tile being left fire with false before pos changes.
			if ((prop & Tile.Prop.HEAVY) != 0 && Tile.map.stepTriggers.ContainsKey(pos))
				Tile.map.stepTriggers[pos].ForEach(c => c(this, false));

			pos.KStep(kDir);

			if (solid)
				Tile.map.occupied[pos] = this;

			// The position snaps with no easing, matching the BLINK state.
			transform.localPosition = ToVector3();

			if (shadowRender != null)
				shadowRender.transform.localPosition = transform.localPosition;

			anim.SetScene("in", false);
		}

		Tile.map.tiles.TryGetValue(pos, out floor);
	}

	public override void EndTurn() {
		base.EndTurn();
		state = State.IDLE;
	}

	public override void PlayerDeathPauseBegin() {
		if (target == Tile.gc.player) {
			// The "in" scene waits out the death pause.
			anim.DelayScene(GameController.DEATH_PAUSE, "in", false);
		}
	}

	public override void SetDanger() {
		for (int i = 0; i < KDIRS.Length; i++) {
			 Pos p = pos.KDir(KDIRS[i]);

			if (Tile.map.tiles.ContainsKey(p) && (Tile.map.tiles[p].prop & (Tile.Prop.STEALTH | Tile.Prop.FOG)) != 0)
				continue;
			Tile.map.dangerMap[p] = true;
		}
	}

	public override void Hit(Tile source, bool fatal) {
		CreateDebris(Lib.inst.kingDebris, Lib.inst.kingSetDebris);
		SoundManager.QueueDistSound("kill_king", Tile.gc.player.pos.DistTo(pos), "", 1.0f);
		hitKill = true;
		Kill(true);
	}

	public override void Chase() {
		int lowestDist = int.MaxValue;
		KDir newDir = KDir.NONE;
		for (int i = 0; i < KDIRS.Length; i++) {
			Tile t = null;
			KDir kDir = KDIRS[(turnCount + i) % KDIRS.Length];
			Pos p = pos.KDir(kDir);
			Tile.map.tiles.TryGetValue(p, out t);
			// Unlike the Ghost and Hopper scans, this one ranks tiles by walkDist rather than
			// straight distance to the player; ties keep the current kDir.
			if (t != null && Tile.map.walkDist.ContainsKey(p) && !Tile.map.reserved.ContainsKey(p)) {
				if (!Tile.map.occupied.ContainsKey(p) || Tile.map.occupied[p].team != team) {
					int challengeDist = Tile.map.walkDist[p];
					if (challengeDist < lowestDist || (challengeDist == lowestDist && this.kDir == kDir)) {
						lowestDist = challengeDist;
						newDir = kDir;
					}
				}
			}
		}
		this.kDir = newDir;
	}

	/// <summary>
	/// The diagonals are combinations of the cardinal flags, e.g. NE = N | E = 1 | 2 = 3.
	/// </summary>
	[System.Flags]
	public enum KDir {
		NONE = 0,
		NE = N | E,
		SE = S | E,
		SW = S | W,
		NW = N | W,
		N = 1,
		E = 2,
		S = 4,
		W = 8,
	}

	/// <summary>
	/// The directions run clockwise from N; Chase starts at an offset of turnCount.
	/// </summary>
	public static KDir[] KDIRS = new KDir[] {KDir.N, KDir.NE, KDir.E, KDir.SE, KDir.S, KDir.SW, KDir.W, KDir.NW,};
}
