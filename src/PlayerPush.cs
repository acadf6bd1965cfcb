/// <summary>
/// Adds nothing to Tile: built from an id and a grid position.
/// </summary>
public class PlayerPush : Tile {
	public PlayerPush (string id, int x, int y, bool solid) : base(id, x, y) {}
}
