/// <summary>
/// Adds nothing to Coin: built from an id and a grid position.
/// </summary>
public class Weapon : Coin {
	public Weapon (string id, int x, int y) : base(id, x, y) {}
}
