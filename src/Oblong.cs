/// <summary>
/// Integer grid rectangle with (x, y) as its minimum corner and exclusive far edges: x = 2, width =
/// 3 covers columns 2 to 4.
/// </summary>
public class Oblong {
	public int x;
	public int y;
	public int width;
	public int height;

	public Oblong(int x = 0, int y = 0, int width = 0, int height = 0) {
		this.x = x;
		this.y = y;
		this.width = width;
		this.height = height;
	}

	public void MoveTo(int x, int y, int offset = 0) {
		this.x = x + offset;
		this.y = y + offset;
	}

	/// <summary>
	/// Offset shifts both axes, so offset -4 with width 9 centers the box on p.
	/// </summary>
	public void MoveTo(Pos p, int offset = 0) {
		x = p.x + offset;
		y = p.y + offset;
	}

	/// <summary>
	/// Strict comparisons mean rectangles that only share an edge do not intersect.
	/// </summary>
	public bool Intersects(Oblong o) {
		return o.x < x + width && o.x + o.width > x && o.y < y + height && o.y + o.height > y;
	}

	public bool Contains(int x, int y) {
		return x >= this.x && y >= this.y && x < this.x + width && y < this.y + height;
	}

	public bool Contains(Pos p) {
		return p.x >= x && p.y >= y && p.x <  x + width && p.y < y + height;
	}
}
