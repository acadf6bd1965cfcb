/// <summary>
/// Flies one tile a turn in its dir, fatally hitting what it meets unless that is FIRE_PROOF; it dies
/// on what it meets, on a wall or off the map.
/// </summary>
public class FireBall : Actor {
	public FireBall (string id, int x, int y, Tile.Dir dir) : base(id, x, y, false) {
		this.dir = dir;
		prop |= Prop.FIRE;
		map.airOccupied[pos] = this;
		map.enemyActors.Add(this);
	}

	public override void BeginTurn () {
		// What stepped onto its tile meets it before it flies on.
		Burn();
		if (!active) return;
		Tile t = null;
		map.tiles.TryGetValue(pos.Dir(dir), out t);
		if (t == null || (t.prop & Prop.WALL) != 0) {
			Kill();
			return;
		}
		if (map.airOccupied.TryGetValue(pos, out t) && t == this) map.airOccupied.Remove(pos);
		SetMove(dir, false);
		state = State.WALK;
		map.airOccupied[pos] = this;
		Burn();
	}

	public override void EndTurn () {
		base.EndTurn();
		if (active) Burn();
	}

	public void Burn () {
		Tile victim = map.GetEntity(pos);
		if (victim == null) return;
		if ((victim.prop & Prop.FIRE_PROOF) == 0) victim.Hit(this, true);
		Kill();
	}

	public override void SetDanger () {
		map.dangerMap[pos.Dir(dir)] = true;
	}

	public override void Kill (bool pool = true) {
		Tile t;
		if (map.airOccupied.TryGetValue(pos, out t) && t == this) map.airOccupied.Remove(pos);
		base.Kill(pool);
	}
}
