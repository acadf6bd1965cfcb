/// <summary>
/// A heavy actor stepping onto the pad is moved to its target.
/// </summary>
public class TelePad : Tile {
	public Tile target;

	public TelePad (string id, int x, int y) : base(id, x, y) {
		map.AddStepTrigger(pos, StepTrigger);
	}

	public void SetTarget (Tile target) {
		this.target = target;
	}

	public void StepTrigger (Tile t, bool entering) {
		if (entering && target != null && t is Actor) {
			(t as Actor).Teleport(target.pos);
			SoundManager.QueueDistSound("teleport", gc.player.pos.DistTo(pos));
		}
	}
}
