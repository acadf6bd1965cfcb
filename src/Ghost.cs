/*
 * A ghost monster that steps one tile per turn toward the player and cross-fades between its
 * normal sprite and a second "hide" sprite when it stands on a hidden tile. The constructor
 * reserves its tile and registers it as an enemy and a player target. BeginTurn uses Chase to pick
 * a direction, then waits, attacks or walks. Main keeps the hide sprite on the ghost and runs the
 * fades, and EndTurn records the hidden state that Main compares against. Any hit kills it.
 */
using UnityEngine;

public class Ghost : Actor {
	public SpriteRenderer hideRender;
	public DepthSorter hideDepthSorter;
	public Anim hideAnim;
	bool hidden;
	Transform hideTransform;

	public Ghost(string id, int x, int y) : base(id, x, y, false) {
		// The ghost's place is kept in the reserved map, which BeginTurn moves along with it and
		// Kill clears.
		Tile.map.reserved[pos] = this;

		Tile.map.enemyActors.Add(this);
		Tile.map.playerTargets.Add(this);

		prop |= Tile.Prop.MONSTER | Tile.Prop.SURVIVE_ROOM;

		hideRender = Tile.gc.CreateSpriteObj(Lib.inst.ghostHide[0], Tile.Vector3AtTile(pos), "tile", "hide");
		// The hide sprite starts faded out; Main fades it in only after the ghost reaches a hidden
		// tile.
		hideRender.color = FADE_OUT[1];
		hideTransform = hideRender.transform;
		hideDepthSorter = DepthSorter.last;
		hideDepthSorter.zPos = FX_Z;

		anim = Tile.map.AddAnim(renderer, depthSorter, Lib.inst.ghostScenes, "idle");
		hideAnim = Tile.map.AddAnim(hideRender, hideDepthSorter, Lib.inst.ghostScenes, "hide");
	}

	public override void BeginTurn() {
		Chase();
		SetTarget(dir);

		Tile t = null;
		Tile.map.reserved.TryGetValue(pos.Dir(dir, 1), out t);
		if (t != null) {
			state = State.IDLE;
			Tile.map.tiles.TryGetValue(pos, out floor);
			return;
		}

		// When attacking, the reservation stays where it is; when walking, it is removed here and
		// written again at pos after SetMove.
		bool attack = target != null && target.team != team;
		if (!attack)
			Tile.map.reserved.Remove(pos);

		SetMove(dir, attack);
		if (attack) {
			target.Hit(this);
			AttackAnim(target);
			state = Actor.State.ATTACK;
		} else {
			state = Actor.State.WALK;
			Tile.map.reserved[pos] = this;
		}

		Tile.map.tiles.TryGetValue(pos, out floor);
	}

	public override void Main() {
		base.Main();

		hideTransform.localPosition = transform.localPosition;

		// Fades run only while the hidden flag from the last EndTurn differs from the current
		// tile, so a ghost staying on a hidden tile is left alone; moveCount indexes the fade
		// tables so the colour steps along with the move.
		if (Tile.map.Hidden(pos)) {
			if (!hidden) {
				hideRender.color = FADE_IN[Tile.gc.moveCount];
				renderer.color = FADE_OUT[Tile.gc.moveCount];
			}
		} else if (hidden) {
			hideRender.color = FADE_OUT[Tile.gc.moveCount];
			renderer.color = FADE_IN[Tile.gc.moveCount];
		}
	}

	public override void EndTurn() {
		base.EndTurn();
		state = State.IDLE;

		// shadowHidden is only set here when hidden is true; this method never clears it.
		hidden = Tile.map.Hidden(pos);
		if (hidden)
			shadowHidden = true;
	}

	public override void Chase() {
		int lowestDist = int.MaxValue;
		Dir newDir = Dir.NONE;
		// While the player is stealthed the ghost picks no direction at all.
		if (Tile.gc.player.stealthed > 0) {
			dir = Dir.NONE;
			return;
		}
		// The scan starts at an offset of turnCount, so the direction tried first changes each
		// turn. On equal distance, keeping the current dir wins: if N scores 3 first and E, the
		// current dir, also scores 3, E replaces N.
		for (int i = 0; i < DIRS.Length; i++) {
			Dir dir = DIRS[(turnCount + i) % DIRS.Length];
			Pos p = pos.Dir(dir);

			// Skipped are reserved tiles, tiles held by a teammate or an ENEMY_IGNORE actor, and
			// floors marked STEALTH, FOG or NO_AI_FLOOD; a position with no floor tile is not
			// skipped.
			if (Tile.map.reserved.ContainsKey(p) ||
				Tile.map.occupied.ContainsKey(p) && (Tile.map.occupied[p].team == team || (Tile.map.occupied[p].prop & Tile.Prop.ENEMY_IGNORE) != 0) ||
				(Tile.map.tiles.ContainsKey(p) && (Tile.map.tiles[p].prop & (Tile.Prop.STEALTH | Tile.Prop.FOG | Tile.Prop.NO_AI_FLOOD)) != 0))
				continue;
			int challengeDist = p.DistTo(Tile.gc.player.pos);
			if (challengeDist < lowestDist || (challengeDist == lowestDist && dir == this.dir)) {
				lowestDist = challengeDist;
				newDir = dir;
			}
		}
		this.dir = newDir;
	}

	/// <summary>
	/// Every hit kills the ghost, whatever fatal says.
	/// </summary>
	public override void Hit(Tile source, bool fatal = false) {
		Tile.map.TempAnim(ToVector3(Dir.NONE), "ghostDeath", Lib.inst.ghostScenes, "death", 0, true, FX_Z, "tile");
		SoundManager.QueueDistSound("kill_ghost", Tile.gc.player.pos.DistTo(pos), "", 1.0f);
		hitKill = true;
		Kill();
	}

	public override void Kill(bool pool = true) {
		hideAnim.active = false;

		Tile.map.reserved.Remove(pos);
		Tile.gc.DestroySpriteObj(hideRender, hideDepthSorter, pool);
		base.Kill(pool);
	}
}
