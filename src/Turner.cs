/// <summary>
/// A Monster that keeps a facing: a turn whose chased dir differs from it is spent turning.
/// </summary>
public class Turner : Monster {
	public Tile.Dir facing;

	public Turner (string id, int x, int y, Tile.Dir dir) : base(id, x, y, Race.NONE, AddProp(id)) {
		facing = this.dir = dir;
	}

	static Tile.Prop AddProp (string id) {
		int n;
		switch (PrefixAndNumber(id, out n)) {
		case "TurnerPush": return Prop.PUSH;
		case "TurnerGold": return Prop.GOLD;
		}
		return Prop.NONE;
	}

	public override void BeginTurn () {
		if (state != State.SLIDING) {
			Chase();
			if (dir != facing && dir != Dir.NONE) {
				state = State.TURN;
				SetSpriteDir(facing, dir);
				facing = dir;
				map.tiles.TryGetValue(pos, out floor);
				return;
			}
		}
		base.BeginTurn();
	}
}
