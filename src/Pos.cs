using System.Collections.Generic;
using UnityEngine;

// A grid position; rows grow downward. Mutable: Step/BStep/KStep move this value in place.
public struct Pos {
	public int x, y;
	
	public Pos (int x, int y) {
		this.x = x;
		this.y = y;
	}
	
	// Tile.Dir, Bishop.BDir and King.KDir share the bits N/UP = 1, E/RIGHT = 2, S/DOWN = 4, W/LEFT = 8.
	Pos Bits (int d, int n) {
		Pos p = this;
		if ((d & 1) != 0) p.y -= n;
		if ((d & 2) != 0) p.x += n;
		if ((d & 4) != 0) p.y += n;
		if ((d & 8) != 0) p.x -= n;
		return p;
	}
	
	public Pos Dir (Tile.Dir d, int n = 1) { return Bits((int)d, n); }
	public void Step (Tile.Dir d, int n = 1) { this = Bits((int)d, n); }
	public Pos BDir (Bishop.BDir d, int n = 1) { return Bits((int)d, n); }
	public void BStep (Bishop.BDir d) { this = Bits((int)d, 1); }
	public Pos KDir (King.KDir d) { return Bits((int)d, 1); }
	public void KStep (King.KDir d) { this = Bits((int)d, 1); }
	
	public int DistTo (Pos p) {
		return Mathf.Abs(p.x - x) + Mathf.Abs(p.y - y);
	}
	
	// King.KDIRS runs clockwise from north: N, NE, E, SE, S, SW, W, NW (Bomb.Explode indexes this ring);
	// without diagonals only N, E, S, W. The second flag does not change the ring.
	public List<Pos> GetNeighbours (bool diagonals, bool all) {
		List<Pos> list = new List<Pos>();
		for (int i = 0; i < 8; i += diagonals ? 1 : 2) list.Add(KDir(King.KDIRS[i]));
		return list;
	}
	
	// pts is "x,y,x,y,...", the points of a level's path element.
	public static List<Pos> ParsePath (string pts) {
		string[] s = pts.Split(',');
		List<Pos> path = new List<Pos>();
		for (int i = 0; i + 1 < s.Length; i += 2) path.Add(new Pos(int.Parse(s[i]), int.Parse(s[i + 1])));
		return path;
	}
	
	// The path's length in steps.
	public static int ParsePathDist (string pts) {
		List<Pos> path = ParsePath(pts);
		int dist = 0;
		for (int i = 1; i < path.Count; i++) dist += path[i - 1].DistTo(path[i]);
		return dist;
	}
	
	public static bool operator == (Pos a, Pos b) { return a.x == b.x && a.y == b.y; }
	public static bool operator != (Pos a, Pos b) { return !(a == b); }
	public override bool Equals (object o) { return o is Pos && (Pos)o == this; }
	public override int GetHashCode () { return x * 7919 + y; }
	public override string ToString () { return "(" + x + "," + y + ")"; }
}
