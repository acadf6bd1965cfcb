/*
 * Plays monsters, turrets, fireballs, flames, friendly pieces and pickups on small text boards,
 * and checks where pieces stand after key presses. Pressing against a wall leaves the player in
 * place, so the tests use that to pass turns. A death shows as Map.firstPlay, set true by
 * Game.Start, reading false.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class OtherTests {
	const KeyCode W = KeyCode.W, A = KeyCode.A, S = KeyCode.S, D = KeyCode.D;

	// Legend from pairs such as "T=Turner1".
	static GameController Play (string rows, string legend, string extra = "") {
		Dictionary<char, string> l = new Dictionary<char, string>() { { '@', "Player" } };
		// Each space-separated pair is split by position: "T=Turner1" gives key 'T' and id
		// "Turner1". A pair keyed '@' would replace the player entry.
		foreach (string kv in legend.Split(' ')) l[kv[0]] = kv.Substring(2);
		return Game.Play(rows.Split('|'), l, extra);
	}

	static string Path (int x, int y, string pts) {
		return "<path x=\"" + x + "\" y=\"" + y + "\" pts=\"" + pts + "\"/>";
	}

	[Theory]
	[InlineData("Turner1", 3)] // turns, steps, attacks
	public void TurnerSpendsATurnTurningBeforeItActs (string id, int presses) {
		GameController gc = Play("#####|#@.T#|#####", "T=" + id);
		Turner t = Game.At(gc, 3, 1) as Turner;
		Game.Press(gc, W);
		Assert.Same(t, Game.At(gc, 3, 1));
		Assert.Equal(Tile.Dir.LEFT, t.facing);
		// With presses = 3, the player is checked alive before the second and third presses and
		// dead after the third, so the attack lands on exactly the third turn.
		for (int i = 1; i < presses; i++) {
			Assert.True(Map.firstPlay);
			Game.Press(gc, W);
		}
		Assert.False(Map.firstPlay);
	}

	[Fact]
	public void SplitterMovesEveryOtherTurnShroomerEveryTurn () {
		GameController gc = Play("########|#@....H#|#.######|#.....X#|#.######|#.....G#|########", "H=Shroomer X=Splitter2 G=SplitterGold2");
		// The shroomer starts at (6,1) and steps left on each of the three turns, reaching (3,1).
		// The splitters at (6,3) and (6,5) move only on the second turn.
		Game.Press(gc, W);
		Assert.IsType<Shroomer>(Game.At(gc, 5, 1));
		Assert.IsType<Splitter>(Game.At(gc, 6, 3));
		Game.Press(gc, W);
		Assert.IsType<Splitter>(Game.At(gc, 5, 3));
		Assert.IsType<Splitter>(Game.At(gc, 5, 5));
		Game.Press(gc, W);
		Assert.IsType<Shroomer>(Game.At(gc, 3, 1));
		Assert.IsType<Splitter>(Game.At(gc, 5, 3));
	}

	[Fact]
	public void SnakeWalksItsPathBackAndForthWalkerWithoutOneChases () {
		GameController gc = Play("##########|#S....####|##########|#@......K#|##########", "S=Snake K=Walker1", Path(1, 1, "1,1,3,1"));
		// The snake turns back at (3,1), the end of its path, though floor runs on to (5,1). The
		// pathless walker covers five cells toward the player in the same five turns.
		int[] xs = { 2, 3, 2, 1, 2 };
		foreach (int x in xs) {
			Game.Press(gc, S);
			Assert.IsType<Snake>(Game.At(gc, x, 1));
		}
		Assert.IsType<Walker>(Game.At(gc, 3, 3));
	}

	[Fact]
	public void PathWalkerHitsThePlayerInItsWay () {
		GameController gc = Play("######|#K...#|#..@.#|######", "K=Walker1", Path(1, 1, "1,1,4,1"));
		Game.Press(gc, W);
		Game.Press(gc, W);
		Assert.False(Map.firstPlay);
	}

	[Theory]
	[InlineData(W)] // it flies into the player
	[InlineData(A)] // the player steps onto it
	public void TurretFiresAfterItsDelayAndItsFireBallKills (KeyCode last) {
		GameController gc = Play("#######|#T..@.#|#######", "T=Turret2", Path(1, 1, "1,1,3,1"));
		Game.Press(gc, W);
		Assert.Empty(gc.map.airOccupied);
		Game.Press(gc, W);
		Assert.IsType<FireBall>(gc.map.airOccupied[new Pos(2, 1)]);
		Game.Press(gc, W);
		Assert.True(Map.firstPlay);
		Game.Press(gc, last);
		Assert.False(Map.firstPlay);
	}

	[Fact]
	public void TurretBlocksItsTileAndItsFireBallDiesOnAWall () {
		GameController gc = Play("#####|#T..#|#...#|#@..#|#####", "T=Turret2", Path(1, 1, "1,1,4,1"));
		// The first W moves the player to (1,2), and the second is blocked by the turret at (1,1).
		// The ball then flies along row 1 into the wall at (4,1), where it must end inactive and
		// leave both enemyActors and airOccupied.
		Game.Press(gc, W, W);
		Assert.Equal(new Pos(1, 2), gc.player.pos);
		Game.Press(gc, S);
		FireBall f = gc.map.airOccupied[new Pos(2, 1)] as FireBall;
		Game.Press(gc, S, S);
		Assert.False(f.active);
		Assert.DoesNotContain(f, gc.map.enemyActors);
		Assert.Empty(gc.map.airOccupied);
	}

	[Fact]
	public void FireProofPieceStopsAFireBallUnharmed () {
		GameController gc = Play("#####|#T.P#|#####|#@..#|#####", "T=Turret2 P=SkeletonPush", Path(1, 1, "1,1,2,1"));
		Game.Press(gc, S, S);
		Assert.IsType<Monster>(Game.At(gc, 3, 1));
		Assert.False(gc.map.airOccupied.ContainsKey(new Pos(3, 1)));
	}

	[Theory]
	[InlineData("Skeleton", false)]
	[InlineData("SkeletonPush", true)]
	public void FlameBurnsWhatStepsOnItUnlessFireProof (string monster, bool survives) {
		GameController gc = Play("######|#@.FM#|######", "F=Flame1 M=" + monster);
		Game.Press(gc, W);
		Assert.Equal(survives, Game.At(gc, 3, 1) is Monster);
	}

	[Fact]
	public void FriendsSwapStayFleeAndFight () {
		GameController gc = Play("########|#@V.FM.#|#.######|#.R....#|########", "V=Villager1 R=Runner1 F=Fighter M=Skeleton");
		Friend v = Game.At(gc, 2, 1) as Friend, r = Game.At(gc, 2, 3) as Friend;
		// The step right swaps the player with the villager, the runner flees one cell, and the
		// skeleton at (5,1) is gone.
		Game.Press(gc, D);
		Assert.Equal(new Pos(2, 1), gc.player.pos);
		Assert.Same(v, Game.At(gc, 1, 1));
		Assert.Same(r, Game.At(gc, 3, 3));
		Assert.Null(Game.At(gc, 5, 1));
		Game.Press(gc, D);
		Assert.Same(v, Game.At(gc, 1, 1));
		Assert.Same(r, Game.At(gc, 4, 3));
	}

	[Fact]
	public void FighterLeavesAStatueAsThePlayerMust () {
		GameController gc = Play("######|#@#FP#|######", "F=Fighter P=SkeletonPush");
		Game.Press(gc, W);
		Assert.IsType<Monster>(Game.At(gc, 4, 1));
	}

	[Fact]
	public void KeyCarryingFriendDropsAKeyWhenKilled () {
		GameController gc = Play("#####|#TV.#|#...#|#@..#|#####", "T=Turret2 V=VillagerKey1", Path(1, 1, "1,1,2,1"));
		Game.Press(gc, S);
		Follower key = Game.At(gc, 2, 1) as Follower;
		Assert.Equal(Follower.Type.KEY, key.type);
	}

	[Fact]
	public void CoinAndWeaponArePickedUpChestLeavesACoin () {
		GameController gc = Play("########|#@cwXE.#|########", "c=Coin w=Sword X=Chest E=Exit");
		// These presses take the coin, then the sword. The next bump leaves the player at (3,1)
		// before the chest, and only the press after that marks the chest's cell collected.
		Game.Press(gc, D, D);
		Assert.True(Map.collected[new Pos(2, 1)]);
		Assert.True(Map.collected[new Pos(3, 1)]);
		Game.Press(gc, D);
		Assert.Equal(new Pos(3, 1), gc.player.pos);
		Game.Press(gc, D);
		Assert.True(Map.collected[new Pos(4, 1)]);
		Game.Press(gc, D);
		Assert.Equal(new Pos(5, 1), gc.player.pos);
	}
}
