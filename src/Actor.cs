/*
 * Base class for grid pieces that move one tile at a time. It keeps map.occupied in step with pos
 * whenever the piece is solid. CanWalk, CanMove and SetTarget test a one-tile step, and Chase and
 * Flee pick a step by comparing map.walkDist values. SetMove, SetSwap, Push and Teleport carry the
 * step out, changing pos and occupied together and, except Teleport, starting an EaseGfx tween.
 * actionTaken and pushCount are compared with gc.actionCount to mark an actor as already moved or
 * pushed in the current action. Main reads the FADE_OUT and FADE_IN tables, which InitFade fills.
 */
using System.Collections.Generic;
using UnityEngine;

public class Actor : Tile {
	/// <summary>
	/// Half-alpha tint that EndTurn applies while the floor is STEALTH or FOG.
	/// </summary>
	public static Color STEALTH_COL = new Color(1f, 1f, 1f, .5f);
	/// <summary>
	/// Tween length in frames, used by every EaseGfx this class creates.
	/// </summary>
	public const int MOVE_FRAMES = 3;
	
	/// <summary>
	/// Shadow alpha keyed by gc.moveCount; InitFade fills keys 1 to 3 only.
	/// </summary>
	public static Dictionary<int, Color> FADE_OUT;
	public static Dictionary<int, Color> FADE_IN;

	public Actor.State state;
	public Tile target;
	public Pos oldPos;
	public bool solid; // added to map.occupied
	public bool shadowHidden;
	public Tile floor;
	public Follower follower;
	/// <summary>
	/// Equal to gc.actionCount once this actor has moved in the current action; CanWalk and SetSwap
	/// refuse while they match.
	/// </summary>
	public int actionTaken;
	public bool surprise;
	/// <summary>
	/// Equal to gc.actionCount once this actor has been pushed in the current action, which SetMove
	/// checks before pushing it again.
	/// </summary>
	public int pushCount;
	public int stealthed; // 2 = can't be seen, 1 = hard to see, 0 = can be seen
	public bool stealthDanger;
	/// <summary>
	/// Rotates the first direction tried by Chase and Flee, so a tie can go a different way each
	/// turn.
	/// </summary>
	public int turnCount;
	
	public enum State {
		IDLE,
		NOPE,
		ATTACK,
		TURN,
		WALK,
		JUMPING,
		SLIDING,
		SPAWN,
		BLINK,
		SWAP
	};
	
	public Actor (string id, int x, int y, bool solid = true) : base (id, x, y) {
		oldPos = pos;
		this.solid = solid;
		if (solid) map.occupied[pos] = this;
		
		if (GameController.mode == GameController.Mode.ENDLESS) turnCount = gc.turnCount;
	}
	
	/// <summary>
	/// True when the neighbour in d is walkable and either empty, or held by another team's actor
	/// without PUSH while this actor has PUSH. A player-team actor is also refused an empty cell if
	/// map.reserved holds an entry whose own pos is that cell.
	/// </summary>
	public virtual bool CanWalk (Tile.Dir d) {
		if (actionTaken == gc.actionCount) return false;
		Tile test = null;
		map.tiles.TryGetValue(pos.Dir(d, 1), out test);
		if (test != null && (test.prop & Prop.WALKABLE) != 0) {
			if (!map.occupied.ContainsKey(test.pos)) {
				if (team == Team.PLAYER) {
					Tile reserve = null;
					map.reserved.TryGetValue(test.pos, out reserve);
					if (reserve != null && test.pos == reserve.pos) return false;
				}
				return true;
			}
			else if ((prop & Prop.PUSH) != 0) {
				Actor a = map.occupied[test.pos] as Actor;
				if (a != null && a.team != team && (a.prop & Prop.PUSH) == 0) return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Returns a Dir bit mask of the open neighbours, for example UP|LEFT. A crate counts when it
	/// could itself walk that way. Any other occupant not flagged PLAYER_IGNORE or PUSH counts, but
	/// when walk is true only if it is SWAPPABLE.
	/// </summary>
	public virtual Tile.Dir CanMove (bool walk = false) {
		Tile.Dir d = Dir.NONE;
		Tile test = null, n = null;
		for (int i = 0; i < DIRS.Length; i++) {
			Pos dest = pos.Dir(DIRS[i], 1);
			map.tiles.TryGetValue(dest, out test);
			if (test != null && (test.prop & Prop.WALKABLE) != 0) {
				map.occupied.TryGetValue(dest, out n);
				if (n == null) d |= DIRS[i];
				else if ((n.prop & Prop.CRATE) != 0) {
					if ((n as Actor).CanWalk(DIRS[i])) d |= DIRS[i];
				}
				else if ((n.prop & (Prop.PLAYER_IGNORE|Prop.PUSH)) == 0) {
					if (!walk || (n.prop & Prop.SWAPPABLE) != 0) d |= DIRS[i];
				}
			}
		}
		return d;
	}
	
	/// <summary>
	/// Stores the neighbour's occupant in target and returns true when the step is not blocked.
	/// Occupants flagged PUSH, or PLAYER_IGNORE for the player team and ENEMY_IGNORE for others,
	/// are cleared from target. For the player, a reserving MONSTER is returned as the target
	/// together with true.
	/// </summary>
	public virtual bool SetTarget (Dir d) {
		Pos t = pos.Dir(d, 1);
		map.occupied.TryGetValue(t, out target);
		if (team == Team.PLAYER) {
			Tile reserve = null;
			map.reserved.TryGetValue(t, out reserve);
			if (reserve != null && (reserve.prop & Prop.MONSTER) != 0 && (reserve.prop & (Prop.PLAYER_IGNORE|Prop.PUSH)) == 0 && t == reserve.pos) {
				target = reserve;
				return true;
			}
			else if (target != null && (target.prop & (Prop.PLAYER_IGNORE|Prop.PUSH)) != 0) target = null;
		}
		else if (target != null && (target.prop & (Prop.ENEMY_IGNORE|Prop.PUSH)) != 0) target = null;
		return target == null;
	}
	
	/// <summary>
	/// Orders actors farthest-first by Manhattan distance to the static target, breaking ties by
	/// larger itemNum first. Target must be set before sorting, for example with target (0,0), a at
	/// (1,0) (distance 1) and b at (2,1) (distance 3), Compare returns 1, so b sorts before a.
	/// </summary>
	public class ActorSorter : IComparer<Actor> {
		public static Pos target;
		public ActorSorter () {}
		
		public int Compare (Actor a, Actor b) {
			int distX = a.pos.x - target.x;
			int distY = a.pos.y - target.y;
			if (distX < 0) distX = -distX;
			if (distY < 0) distY = -distY;
			int distA = distX + distY;
			
			distX = b.pos.x - target.x;
			distY = b.pos.y - target.y;
			if (distX < 0) distX = -distX;
			if (distY < 0) distY = -distY;
			if (distA < distX + distY) return 1;
			else if (distA > distX + distY) return -1;
			if (a.itemNum < b.itemNum) return 1;
			else if (a.itemNum > b.itemNum) return -1;
			return 0;
		}
	}
	
	/// <summary>
	/// Picks the neighbour with the lowest walkDist among cells that are in walkDist, not reserved,
	/// and not held by a teammate. An equal distance in the current facing wins the tie. If no cell
	/// qualifies, dir becomes NONE.
	/// </summary>
	public virtual void Chase () {
		int lowestDist = int.MaxValue;
		Dir dir = Dir.NONE;
		for (int i = 0; i < DIRS.Length; i++) {
			Tile test = null;
			// The scan starts at index turnCount mod DIRS.Length, so with turnCount 5 and four
			// entries it begins at DIRS[1].
			Dir d = DIRS[(turnCount + i) % DIRS.Length];
			Pos dest = pos.Dir(d, 1);
			map.tiles.TryGetValue(dest, out test);
			if (test != null && map.walkDist.ContainsKey(dest) && !map.reserved.ContainsKey(dest)) {
				if (!map.occupied.ContainsKey(dest) || map.occupied[dest].team != team) {
					int challengeDist = map.walkDist[dest];
					if (challengeDist < lowestDist || (challengeDist == lowestDist && d == this.dir)) {
						lowestDist = challengeDist;
						dir = d;
					}
				}
			}
		}
		this.dir = dir;
	}
	
	/// <summary>
	/// Mirror of Chase that picks the highest walkDist. Because lowestDist starts at 0, a cell with
	/// distance 0 is only chosen when it lies in the current facing.
	/// </summary>
	public virtual void Flee () {
		int lowestDist = 0;
		Dir dir = Dir.NONE;
		for (int i = 0; i < DIRS.Length; i++) {
			Tile test = null;
			Dir d = DIRS[(turnCount + i) % DIRS.Length];
			Pos dest = pos.Dir(d, 1);
			map.tiles.TryGetValue(dest, out test);
			if (test != null && map.walkDist.ContainsKey(dest) && !map.reserved.ContainsKey(dest)) {
				if (!map.occupied.ContainsKey(dest) || map.occupied[dest].team != team) {
					int challengeDist = map.walkDist[dest];
					if (challengeDist > lowestDist || (challengeDist == lowestDist && d == this.dir)) {
						lowestDist = challengeDist;
						dir = d;
					}
				}
			}
		}
		this.dir = dir;
	}
	
	/// <summary>
	/// With attack set, only a bump tween plays and pos stays put. Otherwise a PUSH actor first
	/// tries to shove an Actor target, and then this actor steps one tile.
	/// </summary>
	public virtual void SetMove (Dir d, bool attack) {
		if (spawnGfx != null) {
			if (spawnGfx.active) spawnGfx.Release();
			spawnGfx = null;
		}
		oldPos = pos;
		yPos = transform.localPosition.y;
		if (attack) {
			gfx = new EaseGfx(gameObject, ToVector3(Tile.Dir.NONE), ToVector3(d), Easing.Nope, MOVE_FRAMES, EaseGfx.Transit.POSITION);
		}
		else {
			//hit attackable target (push, first in direction of movement)
			if ((prop & Prop.PUSH) != 0 && target is Actor) {
				Actor a = target as Actor;
				//an actor can only be pushed once per action
				if (a.pushCount == gc.actionCount) {
					// This target was already pushed in this action, so the actor bumps in place
					// and does not move.
					gfx = new EaseGfx(gameObject, ToVector3(Tile.Dir.NONE), ToVector3(d), Easing.Nope, MOVE_FRAMES, EaseGfx.Transit.POSITION);
					return;
				}
				else if (!a.Push(d)) {
					a.Hit(this, true);
					target = null;
				}
				else {
					// A successful shove marks the pusher as acted and the target as both acted
					// and pushed for this action.
					actionTaken = a.actionTaken = a.pushCount = gc.actionCount;
				}
			}
			gfx = new EaseGfx(gameObject, ToVector3(Tile.Dir.NONE), ToVector3(d), Easing.Linear, MOVE_FRAMES, EaseGfx.Transit.POSITION);
			// The old key is removed before Step and the new one written after. Heavy leave
			// triggers fire with false at the old cell before pos changes.
			if (solid) map.occupied.Remove(pos);
			if ((prop & Prop.HEAVY) != 0 && map.stepTriggers.ContainsKey(pos)) map.stepTriggers[pos].ForEach( c => { c(this, false); });
			pos.Step(d);
			if (solid) map.occupied[pos] = this;
		}
	}
	
	/// <summary>
	/// Trades cells with an adjacent actor, both tweening toward each other. If either side already
	/// acted this action, the swap turns into a NOPE bump in the current facing.
	/// </summary>
	public virtual void SetSwap (Dir d, Actor swapee) {
		if (swapee.actionTaken == gc.actionCount || actionTaken == gc.actionCount) {
			SetMove(dir, true);
			state = State.NOPE;
			return;
		}
		if (spawnGfx != null) {
			if (spawnGfx.active) spawnGfx.Release();
			spawnGfx = null;
		}
		if (swapee.spawnGfx != null) {
			if (swapee.spawnGfx.active) swapee.spawnGfx.Release();
			swapee.spawnGfx = null;
		}
		// Both keys are removed before either is re-added, so neither actor's new entry is
		// overwritten by the other's removal.
		if (solid) map.occupied.Remove(pos);
		if (swapee.solid) map.occupied.Remove(swapee.pos);
		Dir swapeeDir = FLIP_DIR[d];
		gfx = new EaseGfx(gameObject, ToVector3(Tile.Dir.NONE), ToVector3(d), Easing.Linear, MOVE_FRAMES, EaseGfx.Transit.POSITION);
		swapee.gfx = new EaseGfx(swapee.gameObject, swapee.ToVector3(Tile.Dir.NONE), swapee.ToVector3(swapeeDir), Easing.Linear, MOVE_FRAMES, EaseGfx.Transit.POSITION);
		if ((prop & Prop.HEAVY) != 0 && map.stepTriggers.ContainsKey(pos)) map.stepTriggers[pos].ForEach( c => { c(this, false); });
		if ((swapee.prop & Prop.HEAVY) != 0 && map.stepTriggers.ContainsKey(swapee.pos)) map.stepTriggers[swapee.pos].ForEach( c => { c(swapee, false); });
		oldPos = pos;
		swapee.oldPos = swapee.pos;
		pos.Step(d);
		swapee.pos.Step(swapeeDir);
		if (solid) map.occupied[pos] = this;
		if (swapee.solid) map.occupied[swapee.pos] = swapee;
		// A swapped Follower starts following the actor that swapped with it.
		if (swapee is Follower) (swapee as Follower).BeginFollowing(this);
		state = swapee.state = State.SWAP;
		actionTaken = swapee.actionTaken = gc.actionCount;
		SoundManager.QueueDistSound("footstep_" + Rng.GetInt1(2), gc.player.pos.DistTo(pos), "", 1.5f);
	}
	
	public virtual void BeginTurn () {}
	
	/// <summary>
	/// In moving states this advances gfx and keeps the shadow under it. A Nope or Stab bump facing
	/// up or down instead shifts the depth zPos by the vertical offset from yPos and skips moving
	/// the shadow.
	/// </summary>
	public virtual void Main () {
		switch (state) {
		case State.WALK:
		case State.ATTACK:
		case State.NOPE:
		case State.JUMPING:
		case State.SWAP:
			if (gfx.active) gfx.Main();
			if (gfx is EaseGfx) {
				EaseGfx g = gfx as EaseGfx;
				if (g.ease == Easing.Nope || g.ease == Easing.Stab) {
					if ((dir & Tile.Dir.UP) != 0) {
						depthSorter.zPos = zPos + (transform.localPosition.y - yPos);
					}
					else if ((dir & Tile.Dir.DOWN) != 0) {
						depthSorter.zPos = zPos + (yPos - transform.localPosition.y);
					}
					break;
				}
			}
			if (shadowRender != null) shadowRender.transform.localPosition = gfx.transform.localPosition;
			break;
		}
		if (shadowRender != null) {
			Color shadow = shadowRender.color;
			// The shadow fades only when the floor's shadow state differs from shadowHidden, which
			// EndTurn updates afterwards. gc.moveCount outside 1 to 3 has no key in the fade
			// tables.
			if (floor == null || (floor.prop & (Prop.WALL|Prop.NO_SHADOW)) != 0) {
				if (!shadowHidden) {
					shadow.a = FADE_OUT[gc.moveCount].a;
					shadowRender.color = shadow;
				}
			}
			else {
				if (shadowHidden) {
					shadow.a = FADE_IN[gc.moveCount].a;
					shadowRender.color = shadow;
				}
			}
		}
	}
	
	public virtual void EndTurn () {
		// Heavy pieces fire enter triggers only when they actually changed tile this turn.
		// Index loop: a trigger may remove triggers from this cell's list (Lock.Open), which makes ForEach throw.
		if ((prop & Prop.HEAVY) != 0 && pos != oldPos && map.stepTriggers.ContainsKey(pos)) {
			List<Map.StepTrigger> triggers = map.stepTriggers[pos];
			for (int i = 0; i < triggers.Count; i++) triggers[i](this, true);
		}
		// A piece that skips SetMove next turn (resting, turning) must not fire them again.
		oldPos = pos;
		// Stored now so the next Main fades only on a change of floor.
		if (shadowRender != null) shadowHidden = (floor == null || (floor.prop & (Prop.WALL|Prop.NO_SHADOW)) != 0);
		// A STEALTH or FOG floor sets stealthed to 2 and tints the actor. Off such floors the
		// value counts down, 2 to 1 restoring full colour and then 1 to 0.
		if (floor != null && (floor.prop & (Prop.STEALTH|Prop.FOG)) != 0) {
			stealthed = 2;
			renderer.color = STEALTH_COL;
		}
		else if (stealthed > 0) {
			stealthed--;
			if (stealthed == 1) renderer.color = new Color(1f, 1f, 1f, 1f);
		}
		// An oil floor leaves the actor SLIDING into the next turn.
		if (floor != null && (floor.prop & Prop.OIL) != 0) state = State.SLIDING;
		turnCount++;
	}
	
	/// <summary>
	/// A sliding actor marks only the cell ahead as dangerous. Otherwise all DIRS neighbours are
	/// marked except STEALTH or FOG tiles.
	/// </summary>
	public virtual void SetDanger () {
		if (state == State.SLIDING) map.dangerMap[pos.Dir(dir)] = true;
		else {
			for (int i = 0; i < DIRS.Length; i++) {
				Pos p = pos.Dir(DIRS[i]);
				if (map.tiles.ContainsKey(p) && (map.tiles[p].prop & (Prop.STEALTH|Prop.FOG)) != 0) continue;
				map.dangerMap[p] = true;
			}
		}
	}
	
	/// <summary>
	/// Moves the actor one tile in d if CanWalk allows, ending any follow and refreshing floor.
	/// Returns false with nothing changed when blocked.
	/// </summary>
	public bool Push (Dir d) {
		if (CanWalk(d)) {
			if (follower != null) follower.EndFollowing();
			dir = d;
			SetMove(d, false);
			map.tiles.TryGetValue(pos, out floor);
			state = State.WALK;
			string push = "push"+Rng.GetInt1(2);
			if (id == "Crate") push = "push_crate";
			SoundManager.QueueDistSound(push, gc.player.pos.DistTo(pos), "", 1f);
			return true;
		}
		return false;
	}
	
	public override void GetShadow () {
		base.GetShadow ();
		map.tiles.TryGetValue(pos, out floor);
		// Unlike Main and EndTurn, WALL floors do not hide the shadow here; only a missing floor
		// or NO_SHADOW does.
		shadowHidden = (floor == null || (floor.prop & Prop.NO_SHADOW) != 0);
		if (shadowHidden) {
			Color shadowCol = shadowRender.color;
			shadowCol.a = 0f;
			shadowRender.color = shadowCol;
		}
	}
	
	/// <summary>
	/// Vacates the cell and fires heavy leave triggers before the base kill runs.
	/// </summary>
	public override void Kill (bool pool = true) {
		if (solid) map.occupied.Remove(pos);
		if ((prop & Prop.HEAVY) != 0 && map.stepTriggers.ContainsKey(pos)) map.stepTriggers[pos].ForEach( c => { c(this, false); });
		base.Kill(pool);
	}
	
	/// <summary>
	/// Builds the alpha tables: FADE_IN is 1, 0.5, 0 and FADE_OUT is 0, 0.5, 1 for keys 1, 2, 3.
	/// </summary>
	public static void InitFade () {
		FADE_OUT = new Dictionary<int, Color>();
		FADE_IN = new Dictionary<int, Color>();
		float alphaPer = 0.5f;
		for (int i = 3; i > 0; i--) {
			FADE_IN[i] = new Color(1f, 1f, 1f, 1f - alphaPer * (i - 1));
			FADE_OUT[i] = new Color(1f, 1f, 1f, alphaPer * (i - 1));
		}
	}
	
	public virtual void AttackAnim (Tile target) {
		int delay = 0;
		// When the player is the target, the sound and the slash animation are delayed by
		// DEATH_PAUSE; otherwise the sound is queued by distance from the player.
		if (target == gc.player) {
			delay = GameController.DEATH_PAUSE;
			SoundManager.QueueDelaySound("enemy_attack", 1f, delay);
		} else SoundManager.QueueDistSound("enemy_attack", gc.player.pos.DistTo(pos), "", 1f);
		
		Anim fx = map.TempAnim(Vector3TileOffset(pos, 0, -0.5f), "enemySlash", Lib.inst.slashScenes, "enemy", delay, false, 0, "fx");
		fx.transform.localRotation = DIR_TO_ROT[dir];
		fx.renderer.sortingLayerName = "fx";
	}
	
	/// <summary>
	/// Jumps to dest with no tween, fatally hitting any occupant there and shaking the camera by
	/// distance.
	/// </summary>
	public virtual void Teleport (Pos dest) {
		Tile occupied = null;
		map.occupied.TryGetValue(dest, out occupied);
		if (occupied != null) {
			occupied.Hit(this, true);
			gc.camControl.ShakeDist(pos, gc.player.pos, 10, 6);
		}
		map.occupied.Remove(pos);
		oldPos = pos;
		pos = dest;
		transform.localPosition = ToVector3(Tile.Dir.NONE);
		if (shadowRender != null) {
			shadowRender.transform.localPosition = ToVector3(Tile.Dir.NONE);
			map.tiles.TryGetValue(pos, out floor);
			shadowHidden = (floor == null || (floor.prop & Prop.NO_SHADOW) != 0);
			if (shadowHidden) {
			Color shadowCol = shadowRender.color;
			shadowCol.a = 0f;
			shadowRender.color = shadowCol;
			}
		}
		map.occupied[pos] = this;
	}
	
	public virtual void PlayerDeathPauseBegin () {}
	
	public virtual void PlayerDeathPauseEnd () {}
}
