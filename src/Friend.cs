/// <summary>
/// A player-side piece the player can swap with: RUNNER flees from the player, FIGHTER hits a monster
/// beside it, STILL stays. One carrying a key drops it when it dies.
/// </summary>
public class Friend : Actor {
	public enum Type { FIGHTER, RUNNER, STILL }

	public Friend.Type type;

	public Friend (string id, int x, int y, Friend.Type type, bool key) : base(id, x, y) {
		this.type = type;
		team = Team.PLAYER;
		prop |= Prop.FRIEND | Prop.SWAPPABLE | Prop.HEAVY;
		map.playerActors.Add(this);
		if (key) spawned = "KeyItem";
	}

	public override void BeginTurn () {
		// Swapped with the player, it has moved already this turn.
		if (actionTaken != gc.actionCount) {
			if (type == Type.RUNNER) {
				// Fresh distances from the player, which friends (itself too) do not block.
				map.FillWalkDist(map.enemyTargets, Prop.MONSTER | Prop.FRIEND, gc.trail);
				Flee();
				if (dir != Dir.NONE && CanWalk(dir)) {
					SetMove(dir, false);
					state = State.WALK;
				}
			}
			else if (type == Type.FIGHTER) {
				for (int i = 0; i < DIRS.Length; i++) {
					SetTarget(DIRS[i]);
					if (target != null && (target.prop & Prop.MONSTER) != 0) {
						dir = DIRS[i];
						target.Hit(this);
						SetMove(dir, true);
						state = State.ATTACK;
						break;
					}
				}
			}
		}
		map.tiles.TryGetValue(pos, out floor);
	}

	public override void EndTurn () {
		base.EndTurn();
		if (state != State.SLIDING) state = State.IDLE;
	}

	public override void Hit (Tile source, bool fatal = false) {
		Kill();
	}
}
