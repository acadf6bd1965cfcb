/// <summary>
/// Picked up when the player steps onto it.
/// </summary>
public class Coin : Tile {
	public Coin (string id, int x, int y) : base(id, x, y) {
		prop |= Prop.COLLECTIBLE;
		map.AddStepTrigger(pos, StepTrigger);
	}

	public void StepTrigger (Tile t, bool entering) {
		if (entering && active && t == gc.player) {
			Map.collected[initPos] = true;
			SoundManager.QueueDistSound("pickup", 0);
			Kill();
		}
	}
}
