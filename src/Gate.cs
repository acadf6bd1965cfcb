/// <summary>
/// Turns a border wall of an endless room into a walkable gate; the player stepping onto it builds the
/// next room beyond it.
/// </summary>
public class Gate {
	public Tile tile;
	public Room room;
	public Tile.Dir dir;
	public bool advanced;
	public bool used;

	public static Gate Create (Tile t, Room room, bool fadeIn) {
		Gate g = new Gate();
		g.tile = t;
		g.room = room;
		if (t.pos.y == room.y) g.dir = Tile.Dir.UP;
		else if (t.pos.y == room.y + room.height - 1) g.dir = Tile.Dir.DOWN;
		else if (t.pos.x == room.x) g.dir = Tile.Dir.LEFT;
		else g.dir = Tile.Dir.RIGHT;
		t.name = "Gate";
		t.id = Tile.PrefixAndNumber(t.name, out t.idN);
		t.prop = (t.prop & ~Tile.Prop.WALL) | Tile.Prop.WALKABLE | Tile.Prop.GATE;
		t.GetSprite();
		Tile.map.AddStepTrigger(t.pos, g.StepTrigger);
		return g;
	}

	public void SetAdvanced () {
		advanced = true;
	}

	// The trigger outlives a pruned room's tile, and a later room may lay floor over that spot.
	public void StepTrigger (Tile t, bool entering) {
		if (!entering || used || !tile.active || t != Tile.gc.player) return;
		used = true;
		if (advanced) Room.IncrementRoom();
		Room.Create(t.pos, tile.pos, Tile.map.tiles, dir, room);
	}
}
