/// <summary>
/// A wall piece that fires a FireBall from the tile in front of it each time its count runs out.
/// </summary>
public class Turret : Actor {
	public const int DELAY = 4;
	public int delay = DELAY;
	public int count = DELAY;

	public Turret (string id, int x, int y, Tile.Dir dir) : base(id, x, y) {
		this.dir = dir;
		map.enemyActors.Add(this);
	}

	public void SetDelay (int delay) {
		count = this.delay = delay;
	}

	public override void BeginTurn () {
		if (--count > 0) return;
		count = delay;
		Pos p = pos.Dir(dir);
		Tile t = null;
		map.tiles.TryGetValue(p, out t);
		if (t == null || (t.prop & Prop.WALL) != 0) return;
		new FireBall("FireBall", p.x, p.y, dir).Burn();
		SoundManager.QueueDistSound("fire", gc.player.pos.DistTo(pos));
	}

	public override void SetDanger () {
		if (count == 1) map.dangerMap[pos.Dir(dir)] = true;
	}
}
