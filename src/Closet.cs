using System.Collections.Generic;

/// <summary>
/// A side room built beyond a gate of its room: for SHOP, walls, shop floor, a shopkeeper at the back
/// and goods from Room.MERCH in the row before it.
/// </summary>
public class Closet {
	public enum Type { SHOP }

	public Closet.Type type;
	public Pos gate;
	public int width;
	public int height;
	public Dictionary<Pos, Tile> tiles;
	public Tile.Dir dir;
	public Room room;
	public float[] floorWeights;
	public string groupName;

	public Closet (Closet.Type type, Pos gate, int width, int height, Dictionary<Pos, Tile> tiles, Tile.Dir dir, Room room, float[] floorWeights, string groupName) {
		this.type = type;
		this.gate = gate;
		this.width = width;
		this.height = height;
		this.tiles = tiles;
		this.dir = dir;
		this.room = room;
		this.floorWeights = floorWeights;
		this.groupName = groupName;
	}

	public void Create () {
		// The closet's first row is the room's border, with the gate in the middle of it; depth runs
		// along dir and side across it.
		Tile.Dir side = Tile.DIR_RIGHT[dir];
		Tile t = null;
		for (int depth = 0; depth < height; depth++) {
			for (int s = -(width / 2); s <= width / 2; s++) {
				Pos p = gate.Dir(dir, depth).Dir(side, s);
				bool border = depth == 0 || depth == height - 1 || s == -(width / 2) || s == width / 2;
				tiles.TryGetValue(p, out t);
				if (t == null) {
					t = Tile.CreateTile(border ? "WallBorder3" : "FloorShop" + Rng.GetWeighted(floorWeights), p.x, p.y, "tile");
					tiles[p] = t;
				}
				t.roomId |= room.id;
				room.roomTiles[p] = t;
			}
		}
		t = tiles[gate];
		t.name = "FloorShop1";
		t.id = Tile.PrefixAndNumber(t.name, out t.idN);
		t.prop = Tile.Prop.WALKABLE | Tile.Prop.PROC;
		t.GetSprite();

		Pos back = gate.Dir(dir, height - 2);
		Tile.CreateTile("ShopKeeper1", back.x, back.y, "entity");
		for (int s = -1; s <= 1; s++) {
			Pos p = back.Dir(Tile.FLIP_DIR[dir], 2).Dir(side, s * 2);
			Tile.CreateTile(Rng.Pick(Room.MERCH), p.x, p.y, "entity");
		}
	}
}
