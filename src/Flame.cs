/// <summary>
/// A burning floor piece: it hits an actor that is not FIRE_PROOF entering its tile.
/// </summary>
public class Flame : Tile {
	public Flame (string id, int x, int y) : base(id, x, y) {
		prop |= Prop.FIRE;
		map.AddStepTrigger(pos, StepTrigger);
	}

	public void StepTrigger (Tile t, bool entering) {
		if (entering && active && (t.prop & Prop.FIRE_PROOF) == 0) t.Hit(this, true);
	}
}
