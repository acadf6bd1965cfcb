/// <summary>
/// Pushed by the player; the pusher runs its Main and EndTurn in the turn of the push.
/// </summary>
public class Crate : Actor {
	public Crate (string id, int x, int y, bool wood) : base(id, x, y) {
		prop |= Prop.CRATE | Prop.HEAVY;
	}

	public override void EndTurn () {
		base.EndTurn();
		if (state != State.SLIDING) state = State.IDLE;
	}
}
