using UnityEngine;

/// <summary>
/// The piece the keys move. HEAVY, so its steps fire the step triggers of checkpoints and switches.
/// </summary>
public class Player : Actor {
	public bool justTriggeredSwitch;

	public Player (int x, int y, Tile.Dir dir) : base("Player", x, y) {
		this.dir = dir;
		team = Team.PLAYER;
		prop |= Prop.HEAVY;
		map.playerActors.Add(this);
		map.enemyTargets.Add(this);
	}

	public void Act (Dir d) {
		if (state == State.SLIDING && CanWalk(dir)) d = dir;
		dir = d;
		Tile ahead = null;
		map.occupied.TryGetValue(pos.Dir(d), out ahead);
		if (ahead != null && (ahead.prop & Prop.CRATE) != 0 && (ahead as Actor).CanWalk(d)) {
			(ahead as Actor).Push(d);
			target = ahead;
			SetMove(d, false);
			state = State.WALK;
		}
		else if (ahead is Actor && (ahead.prop & Prop.SWAPPABLE) != 0) SetSwap(d, ahead as Actor);
		else {
			// A monster that reserved the tile is a target too, though SetTarget then returns true.
			SetTarget(d);
			if (target != null) {
				target.Hit(this);
				SetMove(d, true);
				state = State.ATTACK;
			}
			else if (CanWalk(d)) {
				SetMove(d, false);
				state = State.WALK;
			}
			else {
				SetMove(d, true);
				state = State.NOPE;
			}
		}
		map.tiles.TryGetValue(pos, out floor);
	}

	// A crate pushed this turn moves along with the player, as a pushing Monster drives its target.
	Actor Pushed () {
		return state == State.WALK && target != null && (target.prop & Prop.CRATE) != 0 ? target as Actor : null;
	}

	public override void Main () {
		Actor crate = Pushed();
		base.Main();
		if (crate != null) crate.Main();
	}

	public override void EndTurn () {
		Actor crate = Pushed();
		base.EndTurn();
		if (crate != null) crate.EndTurn();
		if (state != State.SLIDING) state = State.IDLE;
		target = null;
	}

	public override void Hit (Tile source, bool fatal = false) {
		gc.PlayerDeath();
	}
}
