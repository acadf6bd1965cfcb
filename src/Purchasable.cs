/// <summary>
/// Shop goods: stepping onto one buys it. It becomes its item without "Shop", which appears once the
/// tile is free, and the shopkeepers cheer.
/// </summary>
public class Purchasable : Tile {
	public Purchasable (string id, int x, int y) : base(id, x, y) {
		map.AddStepTrigger(pos, StepTrigger);
	}

	public void StepTrigger (Tile t, bool entering) {
		if (!entering || !active || t != gc.player) return;
		Kill();
		PauseSpawn.Setup(pos, name.Remove(name.IndexOf("Shop")));
		map.Purchase();
	}
}
