using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class EndlessTests {
	static Dictionary<Tile.Dir, KeyCode> KEY = new Dictionary<Tile.Dir, KeyCode> {
		{ Tile.Dir.UP, KeyCode.W }, { Tile.Dir.RIGHT, KeyCode.D }, { Tile.Dir.DOWN, KeyCode.S }, { Tile.Dir.LEFT, KeyCode.A }
	};

	static Room Newest () {
		return Room.rooms[Room.rooms.Count - 1];
	}

	// Gates are found through their step triggers, the only place the game keeps them.
	static List<Gate> Gates (GameController gc, Room r) {
		List<Gate> gates = new List<Gate>();
		foreach (List<Map.StepTrigger> list in gc.map.stepTriggers.Values) {
			foreach (Map.StepTrigger s in list) {
				Gate g = s.Target as Gate;
				if (g != null && g.room == r && !g.used && g.tile.active) gates.Add(g);
			}
		}
		return gates;
	}

	// Puts the player on the tile inside the gate and steps onto it.
	static void Through (GameController gc, Gate g) {
		gc.player.Teleport(g.tile.pos.Dir(Tile.FLIP_DIR[g.dir]));
		Game.Press(gc, KEY[g.dir]);
	}

	static void Advance (GameController gc, int rooms) {
		for (int i = 0; i < rooms; i++) Through(gc, Gates(gc, Newest()).Single(g => g.advanced));
	}

	// Walks a shortest path over free floor, one key a step.
	static void Walk (GameController gc, Pos goal) {
		for (int n = 0; n < 30 && gc.player.pos != goal; n++) {
			Dictionary<Pos, Tile.Dir> first = new Dictionary<Pos, Tile.Dir> { { gc.player.pos, Tile.Dir.NONE } };
			Queue<Pos> q = new Queue<Pos>(first.Keys);
			while (q.Count > 0 && !first.ContainsKey(goal)) {
				Pos p = q.Dequeue();
				foreach (Tile.Dir d in Tile.DIRS) {
					Pos next = p.Dir(d);
					Tile t;
					if (first.ContainsKey(next) || !gc.map.tiles.TryGetValue(next, out t) || (t.prop & Tile.Prop.WALKABLE) == 0 || gc.map.occupied.ContainsKey(next)) continue;
					first[next] = p == gc.player.pos ? d : first[p];
					q.Enqueue(next);
				}
			}
			Game.Press(gc, KEY[first[goal]]);
		}
	}

	static Tile Piece (GameController gc, Pos p) {
		return gc.map.allTiles.Find(t => t.active && t.pos == p && t.layerKey == "entity");
	}

	[Fact]
	public void TheFirstRoomIsWalledWithTwoGatesAroundThePlayerAndThreats () {
		GameController gc = Game.Start(null, endless: true, seed: 1);
		Room r = Newest();
		Assert.Equal("(-4,-5,9,11)", r.ToString());
		List<Gate> gates = Gates(gc, r);
		Assert.Equal(2, gates.Count);
		for (int y = r.y; y < r.y + r.height; y++) {
			for (int x = r.x; x < r.x + r.width; x++) {
				if (x != r.x && y != r.y && x != r.x + r.width - 1 && y != r.y + r.height - 1) continue;
				Pos p = new Pos(x, y);
				Gate g = gates.Find(gate => gate.tile.pos == p);
				Tile.Prop prop = gc.map.tiles[p].prop;
				if (g == null) Assert.True((prop & Tile.Prop.WALL) != 0, p + " is no wall");
				else Assert.True((prop & Tile.Prop.WALKABLE) != 0 && !r.Contains(p.Dir(g.dir)), p + " is no gate facing out");
			}
		}
		// The advanced gate is the one farther from the middle.
		Gate advanced = gates.Single(g => g.advanced);
		Assert.True(advanced.tile.pos.DistTo(new Pos()) > gates.Single(g => !g.advanced).tile.pos.DistTo(new Pos()));
		Assert.Equal(new Pos(0, 0), gc.player.pos);
		// Only Slime and Turner start with a weight above zero.
		List<Actor> threats = gc.map.enemyActors.FindAll(a => (a.prop & Tile.Prop.MONSTER) != 0);
		Assert.NotEmpty(threats);
		Assert.All(threats, a => Assert.True(r.Contains(a.pos) && (a.id == "Slime" || a.id == "Turner"), a.id + a.pos));
	}

	[Fact]
	public void WalkingOntoAGateBuildsTheRoomBeyondAndTheAdvancedGateScores () {
		GameController gc = Game.Start(null, endless: true, seed: 2);
		Room first = Newest();
		Gate gate = Gates(gc, first).Single(g => g.advanced);
		Walk(gc, gate.tile.pos);
		Assert.Equal(gate.tile.pos, gc.player.pos);
		Room next = Newest();
		Assert.NotSame(first, next);
		Assert.True(next.Contains(gate.tile.pos.Dir(gate.dir)) && !next.Contains(gate.tile.pos.Dir(Tile.FLIP_DIR[gate.dir])));
		Assert.Equal(1, Room.roomCount);
		Assert.Equal(1, GameController.roomScore);
		Assert.Equal("1", gc.scoreText.text);
		// Plan cells left empty stay plain floor.
		Assert.DoesNotContain(gc.map.allTiles, t => t.name == "");

		// A used gate triggers no more.
		Game.Press(gc, KEY[Tile.FLIP_DIR[gate.dir]], KEY[gate.dir]);
		Assert.Equal(gate.tile.pos, gc.player.pos);
		Assert.Same(next, Newest());

		// A gate that is not the advanced one builds a room without scoring.
		Through(gc, Gates(gc, next).Single(g => !g.advanced));
		Assert.NotSame(next, Newest());
		Assert.Equal(1, Room.roomCount);
		Assert.Equal(1, GameController.roomScore);
	}

	[Fact]
	public void TheFourthRoomBringsAShopWhoseGoodsCanBeBought () {
		GameController gc = Game.Start(null, endless: true, seed: 1);
		Advance(gc, 3);
		Assert.Null(Newest().closet);
		Advance(gc, 1);
		Room shop = Newest();
		Closet c = shop.closet;
		Assert.NotNull(c);
		// With seed 1 the three gates lie equally far from the entrance; the shop left the room
		// without an advanced gate when it took the first of them.
		Assert.Single(Gates(gc, shop), g => g.advanced);

		Tile.Dir side = Tile.DIR_RIGHT[c.dir];
		for (int depth = 0; depth < Room.SHOP_HEIGHT; depth++) {
			for (int s = -3; s <= 3; s++) {
				Pos p = c.gate.Dir(c.dir, depth).Dir(side, s);
				bool wall = depth == 0 || depth == 6 || s == -3 || s == 3;
				Assert.Equal(p != c.gate && wall ? "WallBorder" : "FloorShop", gc.map.tiles[p].id);
			}
		}
		Assert.Equal("ShopKeeper", gc.map.occupied[c.gate.Dir(c.dir, 5)].id);
		for (int s = -2; s <= 2; s += 2) Assert.Contains(Piece(gc, c.gate.Dir(c.dir, 3).Dir(side, s)).name, Room.MERCH);

		Pos good = c.gate.Dir(c.dir, 3);
		Tile shield = Piece(gc, good);
		Assert.Equal("ShieldShop", shield.name);
		gc.player.Teleport(c.gate.Dir(c.dir, 1));
		Game.Press(gc, KEY[c.dir], KEY[c.dir]);
		Assert.False(shield.active);
		Assert.Equal("yay1", gc.map.occupied[c.gate.Dir(c.dir, 5)].anim.sceneName);
		// The bought shield appears once the player has left its tile.
		Game.Press(gc, KEY[Tile.FLIP_DIR[c.dir]]);
		Assert.IsType<Follower>(gc.map.occupied[good]);
		Assert.Equal("Shield", gc.map.occupied[good].id);
	}

	[Fact]
	public void RoomsBeforeTheLastTwoArePrunedAndTheirGatesTriggerNoMore () {
		GameController gc = Game.Start(null, endless: true, seed: 12);
		Room first = Newest();
		Gate unused = Gates(gc, first).Single(g => !g.advanced);
		Advance(gc, 1);
		Assert.Equal(2, Room.rooms.Count);
		Assert.True(unused.tile.active);

		Advance(gc, 1);
		Room second = Room.rooms[0];
		Assert.Equal(2, Room.rooms.Count);
		Assert.DoesNotContain(first, Room.rooms);
		// Only the border shared with the second room stays, and nothing stands where the floor went.
		Assert.All(first.roomTiles, kv => Assert.Equal(second.Contains(kv.Key), kv.Value.active));
		Assert.DoesNotContain(gc.map.allTiles, t => t.active && first.Contains(t.pos) && !second.Contains(t.pos));

		// With seed 12 the sixth room lays floor where the first room's unused gate was.
		Advance(gc, 3);
		Room last = Newest();
		Assert.True((gc.map.tiles[unused.tile.pos].prop & Tile.Prop.WALKABLE) != 0);
		Tile.Dir d = Tile.DIRS.First(dir => gc.map.tiles.ContainsKey(unused.tile.pos.Dir(dir)) && (gc.map.tiles[unused.tile.pos.Dir(dir)].prop & Tile.Prop.WALKABLE) != 0);
		gc.player.Teleport(unused.tile.pos);
		Game.Press(gc, KEY[d], KEY[Tile.FLIP_DIR[d]]);
		Assert.Equal(unused.tile.pos, gc.player.pos);
		Assert.Same(last, Newest());
	}

	[Fact]
	public void ADeathStartsANewRun () {
		GameController gc = Game.Start(null, endless: true, seed: 2);
		Advance(gc, 1);
		Map map = gc.map;
		gc.player.Hit(gc.player);
		for (int i = 0; i < 100 && !gc.WaitingForKey(); i++) gc.Update();
		Assert.NotSame(map, gc.map);
		Assert.Single(Room.rooms);
		Assert.Equal(0, Room.roomCount);
		Assert.Equal("0", gc.scoreText.text);
		Assert.Equal(new Pos(0, 0), gc.player.pos);
	}
}
