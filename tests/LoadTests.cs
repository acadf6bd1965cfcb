/*
 * Loads levels through Game.Start and checks the board built from them: tiles, occupants, layers,
 * area-switch groups and the walk-distance field. Xml wraps raw layer text, so these tests can use
 * runs such as id:n, which fill n cells and which Game.Level never writes.
 */
using System.Collections.Generic;
using Xunit;

public class LoadTests {
	/// <summary>
	/// Each layer is read row by row with width w, so a layer's cell k lands at (k % w, k / w).
	/// </summary>
	static string Xml (int w, int h, string layers) {
		return "<level name=\"t\" background=\"0\" w=\"" + w + "\" h=\"" + h + "\" lockX=\"false\" lockY=\"false\">" + layers + "</level>";
	}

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

	[Fact]
	public void LayerRunsAndSkipsKeepCellPositions () {
		// A marker over an empty entity cell marks nothing; '+' turns a tile a quarter clockwise.
		GameController gc = Game.Start(Xml(4, 3, "<tile>Wall+:3,-:2,Floor:3,Floor:4</tile><entity>-:5,Player,-:2,Skeleton</entity><levelControl>LookAt</levelControl><surface>-:5,Floor</surface>"));
		Map map = gc.map;
		// With w = 4, the tile runs cover cells 0-2 (walls along row 0), 3-4 ((3,0) and (0,1),
		// left empty), 5-7 and 8-11; in the entity layer, Player is cell 5, (1,1), and Skeleton is
		// cell 8, (0,2).
		Assert.Equal("Wall", map.tiles[new Pos(2, 0)].id);
		Assert.Equal(Tile.ROT[Tile.RIGHT], map.tiles[new Pos(2, 0)].transform.localRotation);
		Assert.False(map.tiles.ContainsKey(new Pos(3, 0)));
		Assert.Null(map.GetFloorTile(new UnityEngine.Vector3(3 * Map.SCALE, 0)));
		Assert.Equal("Floor", map.layers["surface"][new Pos(1, 1)].id);
		Assert.False(map.tiles.ContainsKey(new Pos(0, 1)));
		Assert.Equal("Floor", map.tiles[new Pos(1, 1)].id);
		Assert.Equal(new Pos(1, 1), gc.player.pos);
		Assert.Equal("Skeleton", map.occupied[new Pos(0, 2)].id);
	}

	[Fact]
	public void AreaCellsGroupIntoOneSwitchPerConnectedRegion () {
		// Cells 0-1 and cell 3 share an id, but the empty cell 2 keeps them apart. Cells 5-6 carry
		// another id and form a third group, so the count is three.
		GameController gc = Game.Start(Xml(5, 2, "<tile>Floor:10</tile><entity>-:9,Player</entity><area>AreaSwitch2:2,-,AreaSwitch2,-,AreaSwitch3:2,-:3</area>"));
		Map map = gc.map;
		Assert.Equal(3, map.areaSwitchList.Count);
		Assert.Equal(map.areaSwitches[new Pos(0, 0)], map.areaSwitches[new Pos(1, 0)]);
		Assert.NotEqual(map.areaSwitches[new Pos(1, 0)], map.areaSwitches[new Pos(3, 0)]);
		Assert.Equal(map.areaSwitches[new Pos(0, 1)], map.areaSwitches[new Pos(1, 1)]);
	}

	[Fact]
	public void WalkDistRingsAreLoweredAlongThePlayersTrail () {
		// The two presses carry the player from (1,0) to (3,0). Cells it passed read lower than
		// cells the same distance ahead, and the wall cell gets no entry.
		GameController gc = Game.Play(new[] { "#@....#" }, new Dictionary<char, string> { { '@', "Player" } });
		Game.Press(gc, UnityEngine.KeyCode.D, UnityEngine.KeyCode.D);
		Map map = gc.map;
		Assert.Equal(0, map.walkDist[new Pos(3, 0)]);
		Assert.Equal(8, map.walkDist[new Pos(2, 0)]);
		Assert.Equal(19, map.walkDist[new Pos(1, 0)]);
		Assert.Equal(10, map.walkDist[new Pos(4, 0)]);
		Assert.Equal(20, map.walkDist[new Pos(5, 0)]);
		Assert.False(map.walkDist.ContainsKey(new Pos(0, 0)));
	}
}
