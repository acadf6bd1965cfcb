/// <summary>
/// Solid; a hit opens it and it leaves a Coin.
/// </summary>
public class Chest : Tile {
	public Chest (string id, int x, int y) : base(id, x, y) {
		map.occupied[pos] = this;
		spawned = "Coin";
	}

	public override void Hit (Tile source, bool fatal = false) {
		SoundManager.QueueDistSound("chest_open", gc.player.pos.DistTo(pos));
		Kill();
	}
}
