/*
 * A jumping monster that covers two tiles over two turns. In IDLE it picks a landing tile two
 * steps away, moves one tile into the air and reserves the landing tile. In JUMPING it moves the
 * second tile and hits any valid enemy already there. EndTurn then settles the landing: it hits an
 * enemy, or destroys itself on a teammate, or falls where there is no floor; otherwise it takes
 * the tile and returns to IDLE. The death-pause handlers swap scenes and shadows so it shows in
 * the air or on the ground.
 */
using UnityEngine;
using System.Collections.Generic;

public class Hopper : Monster {
	public bool landing;

	public Hopper(string id, int x, int y) : base(id, x, y, Race.NONE)
	{
		anim = Tile.map.AddAnim(renderer, depthSorter, Lib.inst.batScenes, "down");
		stealthDanger = true;
	}

	public override void BeginTurn() {
		switch (state) {
			case State.IDLE: {
				Chase();
				if (dir != Dir.NONE) {
					gfx = new EaseGfx(gameObject, ToVector3(), ToVector3(dir), Easing.Linear, MOVE_FRAMES, EaseGfx.Transit.POSITION);
					// While airborne the hopper is only in airOccupied; it returns to occupied in
					// EndTurn after a surviving landing.
					Tile.map.occupied.Remove(pos);

					oldPos = pos;
					pos.Step(dir);
					Tile.map.airOccupied[pos] = this;
					// Reserving the landing tile keeps the Chase methods here, which skip reserved
					// tiles, from choosing it.
					Tile.map.reserved[pos.Dir(dir)] = this;
					shadowRender.sprite = Lib.inst.airShadow;
					state = State.JUMPING;
					anim.SetScene(Tile.DIR_TO_STRING[dir] + "Jump", false);
				}
				break;
			}
			case State.JUMPING: {
				Tile.map.airOccupied.Remove(pos);
				gfx = new EaseGfx(gameObject, ToVector3(), ToVector3(dir), Easing.Linear, MOVE_FRAMES, EaseGfx.Transit.POSITION);

				oldPos = pos;
				pos.Step(dir);
				landing = true;
				shadowRender.sprite = Lib.inst.shadow;
				anim.SetScene(Tile.DIR_TO_STRING[dir] + "Land", false);

				// EndTurn reads occupied again, so it also deals with whatever actor is on the
				// tile after the rest of the turn.
				Tile.map.occupied.TryGetValue(pos, out target);
				if (target != null && target.team != team && (target.prop & Tile.Prop.ENEMY_IGNORE) == 0)
					target.Hit(this);
				break;
			}
		}
		Tile.map.tiles.TryGetValue(pos, out floor);
	}

	public override void EndTurn() {
		if (shadowRender != null) {
			// The shadow hides when there is no floor or the floor is a WALL or NO_SHADOW tile.
			shadowHidden = floor == null || (floor.prop & (Tile.Prop.WALL | Tile.Prop.NO_SHADOW)) != 0;
		}

		if (landing) {
			Tile.map.reserved.Remove(pos);
			Tile.map.occupied.TryGetValue(pos, out target);
			if (target != null) {
				if (target.team != team && (target.prop & Tile.Prop.ENEMY_IGNORE) == 0)
					target.Hit(this);
				else {
					solid = false;
					Hit(target, true);
				}
			} else {
				Tile t = null;
				Tile.map.tiles.TryGetValue(pos, out t);
				// Landing where no floor tile exists makes it fall: debris, then Kill.
				if (t == null) {
					Tile.gc.CreateFallDebris(this);
					Kill(true);
				}
			}
			// Only a hopper still active after the checks above takes the tile and resets to IDLE.
			if (active) {
				Tile.map.occupied[pos] = this;
				state = State.IDLE;
				dir = Dir.NONE;
				landing = false;
			}
		} else if (state == State.SPAWN) {
			state = State.IDLE;
		}
		// Advancing turnCount shifts the start direction of the next Chase scan.
		turnCount++;
	}

	public override void PlayerDeathPauseBegin() {
		if (dir != Dir.NONE) {
			// With the player as target, or mid-landing, the pause shows the air frame and air
			// shadow; otherwise it shows the plain facing frame.
			if (target == Tile.gc.player) {
				anim.SetScene(Tile.DIR_TO_STRING[dir] + "Air", false);
				shadowRender.sprite = Lib.inst.airShadow;
			} else if (landing) {
				anim.SetScene(Tile.DIR_TO_STRING[dir] + "Air", false);
				shadowRender.sprite = Lib.inst.airShadow;
			} else {
				anim.SetScene(Tile.DIR_TO_STRING[dir], false);
				shadowRender.sprite = Lib.inst.shadow;
			}
		}
	}

	public override void PlayerDeathPauseEnd() {
		if (dir != Dir.NONE) {
			if (target == Tile.gc.player) {
				anim.SetScene(Tile.DIR_TO_STRING[dir] + "Land", false);
				shadowRender.sprite = Lib.inst.shadow;
			} else if (state == State.IDLE) {
				return;
			} else if (landing) {
				anim.SetScene(Tile.DIR_TO_STRING[dir] + "Land", false);
				shadowRender.sprite = Lib.inst.shadow;
			} else {
				anim.SetScene(Tile.DIR_TO_STRING[dir] + "Jump", false);
				shadowRender.sprite = Lib.inst.airShadow;
			}
		}
	}

	public override void SetDanger() {
		Tile.map.dangerMap[pos.Dir(dir)] = true;
	}

	public override void Chase() {
		int lowestDist = int.MaxValue;
		Dir newDir = Dir.NONE;
		for (int i = 0; i < DIRS.Length; i++) {
			Tile t = null;
			Dir dir = DIRS[(turnCount + i) % DIRS.Length];
			// Candidates are two tiles away and need a floor tile, a walkDist entry and no
			// reservation, and the tile jumped over must not be airOccupied. The landing may hold
			// an actor of another team, which the jump then hits. Ties keep the current dir, as
			// with the other monsters.
			Pos p = pos.Dir(dir, 2);
			Tile.map.tiles.TryGetValue(p, out t);
			if (t != null && Tile.map.walkDist.ContainsKey(p) && 
				!Tile.map.reserved.ContainsKey(p) && 
				!Tile.map.airOccupied.ContainsKey(pos.Dir(dir))) {
				if (!Tile.map.occupied.ContainsKey(p) || Tile.map.occupied[p].team != team) {
					int challengeDist = p.DistTo(Tile.gc.player.pos);
					if (challengeDist < lowestDist || (challengeDist == lowestDist && dir == this.dir)) {
						lowestDist = challengeDist;
						newDir = dir;
					}
				}
			}
		}
		this.dir = newDir;
	}

	public override void Hit(Tile source, bool fatal = false) {
		CreateDebris(Lib.inst.batDebris, Lib.inst.batSetDebris);
		SoundManager.QueueDistSound("kill_spider", Tile.gc.player.pos.DistTo(pos), "", 1.0f);
		hitKill = true;
		Kill();
	}
}
