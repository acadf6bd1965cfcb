using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PlayTests {
	static Dictionary<char, string> LEGEND = new Dictionary<char, string>() {
		{ 'P', "Player" }, { 'S', "Skeleton" }, { 'C', "Crate" }, { 'K', "KeyItem" }, { 'B', "Bomb" }, { 'T', "Stealth" }, { 'c', "Checkpoint" }, { 'O', "Oil" }
	};

	static GameController Play (params string[] rows) {
		return Game.Play(rows, LEGEND);
	}

	[Fact]
	public void ATurnWalksBumpsAttacksPushesSwapsAndSlides () {
		GameController gc = Play("#########", "#SP.....#", "#..CKOO.#", "#.......#", "#########");
		Tile skeleton = Game.At(gc, 1, 1);
		Game.Press(gc, KeyCode.A);
		Assert.False(skeleton.active);
		Assert.Null(Game.At(gc, 1, 1));
		Game.Press(gc, KeyCode.W);
		Assert.Equal(new Pos(2, 1), gc.player.pos);
		Game.Press(gc, KeyCode.D, KeyCode.S);
		Assert.Equal(new Pos(3, 2), gc.player.pos);
		Assert.IsType<Crate>(Game.At(gc, 3, 3));
		Game.Press(gc, KeyCode.RightArrow);
		Assert.Equal(new Pos(4, 2), gc.player.pos);
		Assert.Same(gc.player.follower, Game.At(gc, 3, 2));
		Game.Press(gc, KeyCode.D, KeyCode.S);
		Assert.Equal(new Pos(6, 2), gc.player.pos);
		Assert.Equal(7, gc.turnCount);
	}

	[Fact]
	public void ASkeletonWalksAroundAWallToThePlayerAndHitsIt () {
		GameController gc = Play("#####", "#P#S#", "#...#", "#####");
		Map first = gc.map;
		Game.Press(gc, KeyCode.W, KeyCode.W, KeyCode.W);
		Assert.IsType<Monster>(Game.At(gc, 1, 2));
		Game.Press(gc, KeyCode.W);
		Assert.NotSame(first, gc.map);
		Assert.IsType<Monster>(Game.At(gc, 3, 1));
	}

	[Fact]
	public void HittingABombSetsOffTheBombBesideIt () {
		GameController gc = Play("#######", "#PBBS.#", "#######");
		Map first = gc.map;
		Game.Press(gc, KeyCode.D);
		for (int x = 2; x < 5; x++) Assert.Null(Game.At(gc, x, 1));
		Assert.Same(first, gc.map);
	}

	[Fact]
	public void OnAStealthTileThePlayerGivesNoWalkDistance () {
		GameController gc = Play("########", "#PT...S#", "########");
		Game.Press(gc, KeyCode.D);
		Assert.IsType<Monster>(Game.At(gc, 5, 1));
		Game.Press(gc, KeyCode.W);
		Assert.Empty(gc.map.walkDist);
		Assert.IsType<Monster>(Game.At(gc, 5, 1));
	}

	// The skeleton kills the player the turn after it steps on the checkpoint, or in that same turn.
	[Theory]
	[InlineData("#Pc.S#", new KeyCode[] { KeyCode.D, KeyCode.W })]
	[InlineData("#PcS.#", new KeyCode[] { KeyCode.D })]
	public void AfterADeathTheLevelRestartsAtTheLastCheckpoint (string row, KeyCode[] keys) {
		GameController gc = Play("######", row, "######");
		Map first = gc.map;
		Game.Press(gc, keys);
		Assert.NotSame(first, gc.map);
		Assert.Equal(new Pos(2, 1), gc.player.pos);
		Assert.Equal(GameController.State.PLAY, gc.state);
	}

	[Fact]
	public void TheDebugViewShowsTheWalkDistances () {
		GameController gc = Game.Start(Game.Level(new string[] { "#####", "#P..#", "#####" }, LEGEND), debug: true);
		Game.Press(gc, KeyCode.D);
		Assert.Equal("9", gc.map.walkDistText[new Pos(1, 1)].text);
		foreach (KeyValuePair<Pos, int> d in gc.map.walkDist) Assert.Equal(d.Value.ToString(), gc.map.walkDistText[d.Key].text);
	}
}
