/// <summary>
/// Adds nothing to Walker: with a parsed path it patrols, else it chases.
/// </summary>
public class Snake : Walker {
	public Snake (string id, int x, int y) : base(id, x, y) {}
}
