/// <summary>
/// A key or shield that the player swaps with; it then steps onto its leader's old tile each turn
/// the leader moves.
/// </summary>
public class Follower : Actor {
	public enum Type { KEY, KEY_WOOD, SHIELD, SHIELD_WOOD }

	public Follower.Type type;
	/// <summary>
	/// Set by BeginFollowing, whose leader.follower link points back here; EndFollowing clears
	/// both.
	/// </summary>
	public Actor leader;

	public Follower (string id, int x, int y, Follower.Type type) : base(id, x, y) {
		this.type = type;
		team = Team.PLAYER;
		prop |= Prop.COLLECTIBLE | Prop.SWAPPABLE | Prop.FOLLOWER | Prop.HEAVY;
		map.playerActors.Add(this);
	}

	public void BeginFollowing (Actor leader) {
		this.leader = leader;
		leader.follower = this;
	}

	public void EndFollowing () {
		// Clears the leader's link only while it still points here, so a leader that took another
		// follower keeps it.
		if (leader != null && leader.follower == this) leader.follower = null;
		leader = null;
	}

	public override void BeginTurn () {
		// It has already moved this action, so it does not follow as well.
		if (actionTaken == gc.actionCount) return;
		// It steps only when the leader left a tile this turn and nothing occupies that tile.
		if (leader == null || leader.pos == leader.oldPos || map.occupied.ContainsKey(leader.oldPos)) return;
		// Follows only when the leader's old tile is a neighbour; otherwise it stays put.
		for (int i = 0; i < DIRS.Length; i++) {
			if (pos.Dir(DIRS[i]) == leader.oldPos) {
				dir = DIRS[i];
				SetMove(dir, false);
				state = State.WALK;
				map.tiles.TryGetValue(pos, out floor);
				return;
			}
		}
	}

	public override void EndTurn () {
		base.EndTurn();
		if (state != State.SLIDING) state = State.IDLE;
	}

	/// <summary>
	/// Unlinks from the leader before dying.
	/// </summary>
	public override void Hit (Tile source, bool fatal = false) {
		EndFollowing();
		Kill();
	}
}
