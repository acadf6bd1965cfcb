public class Exit : Tile {
	public Exit (string id, int x, int y) : base(id, x, y) {}
}
