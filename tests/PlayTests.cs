using System.Collections.Generic;
using System.Linq;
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

	// Each piece takes its step triggers and its turn once, and holds only its own place in the maps.
	[Fact]
	public void PiecesTakeTheirTriggersAndTheirTurnOnce () {
		Dictionary<char, string> legend = new Dictionary<char, string>() {
			{ '@', "Player" }, { 'L', "Lock" }, { 'p', "Spawner" }, { 't', "TelePad" }, { '1', "Slime" }, { 'c', "Checkpoint" },
			{ 'X', "SkeletonPush" }, { 'R', "Runner1" }, { 'h', "HardSwitch" }, { 'D', "Door" }, { 'F', "Turret2" }
		};
		// A key spawned beside two locks: the first lock's Open removes triggers from its cell while they run.
		GameController gc = Game.Play(new[] { "@....", ".LpL.", "....." }, legend, "<levelControl>-:7,KeyItem,-:7</levelControl><path x=\"2\" y=\"1\" pts=\"2,1,2,2\"/>");
		Game.Press(gc, KeyCode.W, KeyCode.W, KeyCode.W);
		Assert.False(gc.map.occupied.ContainsKey(new Pos(1, 1)) && gc.map.occupied.ContainsKey(new Pos(3, 1)));
		// A slime resting on the pad it arrived at stays there.
		gc = Game.Play(new[] { "@....t.1", ".", "t" }, legend, "<conn sx=\"5\" sy=\"0\" mx=\"0\" my=\"2\"/><conn sx=\"0\" sy=\"2\" mx=\"5\" my=\"0\"/>");
		Game.Press(gc, KeyCode.W, KeyCode.W, KeyCode.W, KeyCode.W);
		Assert.IsType<Monster>(Game.At(gc, 0, 2));
		// The player pushed onto a checkpoint ends each turn once.
		gc = Game.Play(new[] { "c@.X" }, legend);
		Game.Press(gc, KeyCode.W, KeyCode.W);
		Assert.Equal(2, gc.player.turnCount);
		// A runner fleeing over a hard switch presses it.
		gc = Game.Play(new[] { "@R.h..", ".", "D" }, legend, "<conn sx=\"0\" sy=\"2\" mx=\"3\" my=\"0\"/>");
		Game.Press(gc, KeyCode.W, KeyCode.W, KeyCode.W, KeyCode.W);
		Assert.False(gc.map.occupied.ContainsKey(new Pos(0, 2)));
		// A row of fireballs, the player far from the turret so that it fires before the older ball leaves
		// that tile: each ball removes only its own airOccupied entry.
		gc = Game.Play(new[] { "F.........", "##########", "         @" }, legend, "<path x=\"0\" y=\"0\" pts=\"0,0,1,0\"/>");
		for (int i = 0; i < 8; i++) Game.Press(gc, KeyCode.W);
		Assert.Equal(8, gc.map.enemyActors.OfType<FireBall>().Count(f => gc.map.airOccupied[f.pos] == f));
	}
}
