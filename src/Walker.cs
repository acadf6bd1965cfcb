using System.Collections.Generic;

/// <summary>
/// With a path it walks it one step a turn, back and forth, hitting what blocks it; without one it
/// chases as a Monster.
/// </summary>
public class Walker : Monster {
	public List<Pos> path;
	public int next;
	public int step = 1;

	public Walker (string id, int x, int y) : base(id, x, y) {}

	public void ParsePath (string pts) {
		path = Pos.ParsePath(pts);
		if (path.Count < 2) path = null;
	}

	public override void Chase () {
		if (path == null) {
			base.Chase();
			return;
		}
		if (pos == path[next]) {
			if (next + step < 0 || next + step >= path.Count) step = -step;
			next += step;
		}
		Pos p = path[next];
		if (p.x != pos.x) dir = p.x > pos.x ? Dir.RIGHT : Dir.LEFT;
		else dir = p.y > pos.y ? Dir.DOWN : Dir.UP;
	}
}
