/// <summary>
/// Hides the entity named name until the player steps onto its tile or a switch powers it; it then
/// appears through a PauseSpawn, once the tile is free.
/// </summary>
public class Surprise : Tile {
	public string pathData;

	public Surprise (string name, int x, int y) : base("Surprise", x, y) {
		spawned = name;
		map.AddStepTrigger(pos, StepTrigger);
	}

	public void StepTrigger (Tile t, bool entering) {
		if (entering && t == gc.player) Reveal();
	}

	public override void ApplyPower (bool power) {
		if (power) Reveal();
	}

	void Reveal () {
		if (!active) return;
		PauseSpawn.Setup(pos, spawned);
		spawned = null;
		Kill();
	}
}
