/// <summary>
/// A Monster of the slime race; the gold one is a statue as SkeletonGold is.
/// </summary>
public class Splitter : Monster {
	public Splitter (string id, int x, int y, Tile.Prop addProp = Tile.Prop.NONE) : base(id, x, y, Race.SLIME, addProp) {
		// Monster makes no anim for a gold statue, but the slime race's turns switch scenes.
		if (anim == null) anim = map.AddAnim(renderer, depthSorter, Lib.inst.slimeScenes, "idle");
	}
}
