/// <summary>
/// A switch target: closed it blocks its tile, powered it opens.
/// </summary>
public class Door : Tile {
	public bool open;

	public Door (string id, int x, int y) : base(id, x, y) {
		prop |= Prop.FIRE_PROOF | Prop.PLAYER_IGNORE;
		map.occupied[pos] = this;
	}

	public override void ApplyPower (bool power) {
		if (power && !open) {
			open = true;
			map.occupied.Remove(pos);
			renderer.color = HIDE_COL;
		}
		else if (!power && open && !map.occupied.ContainsKey(pos)) {
			open = false;
			map.occupied[pos] = this;
			renderer.color = SHOW_COL;
		}
		else return;
		SoundManager.QueueDistSound("door", gc.player.pos.DistTo(pos));
	}
}
