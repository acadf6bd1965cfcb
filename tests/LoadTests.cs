using System.Collections.Generic;
using Xunit;

public class LoadTests {
	[Fact]
	public void DefaultLevelLoadsIntoTheBoard () {
		GameController gc = Game.Start();
		Map map = gc.map;
		Assert.Equal(11, map.width);
		Assert.True((map.tiles[new Pos(0, 0)].prop & Tile.Prop.WALL) != 0);
		Assert.True((map.tiles[new Pos(1, 1)].prop & Tile.Prop.WALKABLE) != 0);
		Assert.Equal(new Pos(2, 2), gc.player.pos);
		Assert.Same(gc.player, map.occupied[new Pos(2, 2)]);
		Assert.IsType<Monster>(map.occupied[new Pos(4, 6)]);
		Assert.IsType<Bomb>(map.occupied[new Pos(6, 6)]);
		Door door = map.occupied[new Pos(8, 2)] as Door;
		Switch sw = map.layers["entity"][new Pos(2, 4)] as Switch;
		Assert.Contains(door, sw.targets);
	}
}
