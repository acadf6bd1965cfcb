/// <summary>
/// Adds nothing to Monster: built from an id and a grid position.
/// </summary>
public class Shroomer : Monster {
	public Shroomer (string id, int x, int y) : base(id, x, y) {}
}
