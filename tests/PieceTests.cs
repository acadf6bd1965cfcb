using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Switches, doors, keys, locks, pads, spawners, surprises and the look-at pan, played by key presses.
/// </summary>
public class PieceTests {
	static Dictionary<char, string> legend = new Dictionary<char, string>() {
		{ '@', "Player" }, { 's', "SoftSwitch" }, { 'h', "HardSwitch" }, { 'D', "Door" }, { 'S', "Skeleton" },
		{ 'K', "KeyItem" }, { 'L', "Lock" }, { 'T', "TelePad" }, { 'P', "Spawner" }, { 'X', "Chest" }
	};

	static GameController Play (string extra, params string[] rows) {
		return Game.Play(rows, legend, extra);
	}

	static string Conn (int sx, int sy, int mx, int my) {
		return "<conn sx=\"" + sx + "\" sy=\"" + sy + "\" mx=\"" + mx + "\" my=\"" + my + "\"/>";
	}

	static void Press (GameController gc, string keys) {
		foreach (char k in keys) Game.Press(gc, k == 'A' ? KeyCode.A : k == 'S' ? KeyCode.S : KeyCode.D);
	}

	static bool Closed (GameController gc, int x, int y) {
		return gc.map.occupied.ContainsKey(new Pos(x, y));
	}

	[Fact]
	public void SoftSwitchOpensDoorWhileCovered () {
		GameController gc = Play(Conn(3, 0, 1, 0), "@s.D");
		Press(gc, "D");
		Assert.False(Closed(gc, 3, 0));
		Press(gc, "D");
		Assert.True(Closed(gc, 3, 0));
	}

	[Fact]
	public void HardSwitchLatches () {
		GameController gc = Play(Conn(3, 0, 1, 0), "@h.D");
		Press(gc, "DD");
		Assert.False(Closed(gc, 3, 0));
	}

	// The slave at (0,0) completes the group in one order, the master at (2,0) in the other.
	[Theory]
	[InlineData("A", "DD")]
	[InlineData("D", "AA")]
	public void EnslavedSwitchesOpenDoorOnlyWhenBothDown (string first, string second) {
		GameController gc = Play(Conn(0, 0, 2, 0) + Conn(3, 0, 2, 0), "h@hD");
		Press(gc, first);
		Assert.True(Closed(gc, 3, 0));
		Press(gc, second);
		Assert.False(Closed(gc, 3, 0));
	}

	[Fact]
	public void DoorConnectedToMonsterOpensWhenItIsKilled () {
		GameController gc = Play(Conn(3, 0, 1, 0), "@S.D");
		Press(gc, "D");
		Assert.False(Closed(gc, 1, 0));
		Assert.False(Closed(gc, 3, 0));
	}

	[Fact]
	public void AreaSwitchOpensDoorWhenPlayerWalksIn () {
		GameController gc = Play("<area>-,-,AreaSwitch1,-</area>" + Conn(3, 0, 2, 0), "@..D");
		Press(gc, "DD");
		Assert.False(Closed(gc, 3, 0));
	}

	[Fact]
	public void KeyFollowsPlayerAndOpensLock () {
		GameController gc = Play("", "@K..", "..L.");
		Tile key = Game.At(gc, 1, 0);
		// The lock's wall shades the floor to its right until it opens.
		Tile floor = gc.map.tiles[new Pos(3, 1)];
		Assert.NotNull(floor.shadowRender);
		Press(gc, "DDD");
		Assert.False(key.active);
		Assert.Null(floor.shadowRender);
		Press(gc, "AS");
		Assert.Equal(new Pos(2, 1), gc.player.pos);
	}

	[Fact]
	public void TelePadMovesPlayerToItsTarget () {
		GameController gc = Play(Conn(1, 0, 3, 1), "@T..", "....");
		Press(gc, "D");
		Assert.Equal(new Pos(3, 1), gc.player.pos);
	}

	// The path's length is the delay; the PauseSpawn it hands on to lets the monster out a turn later, once the tile is free.
	[Theory]
	[InlineData("@#..P", 2, "DD", "D")]
	[InlineData("@P#", 1, "DDD", "A")]
	public void SpawnersMonsterAppearsAfterItsDelayOnceItsTileIsFree (string row, int delay, string before, string after) {
		int x = row.IndexOf('P');
		string marks = string.Join(",", row.Select(c => c == 'P' ? "Skeleton" : "-"));
		GameController gc = Play("<levelControl>" + marks + "</levelControl><path x=\"" + x + "\" y=\"0\" pts=\"" + x + ",0," + x + "," + delay + "\"/>", row);
		Press(gc, before);
		Assert.IsNotType<Monster>(Game.At(gc, x, 0));
		Press(gc, after);
		Assert.IsType<Monster>(Game.At(gc, x, 0));
	}

	// Stepped onto, it waits for the player to leave its tile; powered by a switch, it appears on the next turn.
	// Until then its cell is free, and the chest's coin stays hidden with it.
	[Theory]
	[InlineData("", "DDA", "KeyItem")]
	[InlineData("<conn sx=\"2\" sy=\"0\" mx=\"1\" my=\"0\"/>", "DA", "Chest")]
	public void SurpriseAppearsWhenSteppedOnOrPowered (string conn, string keys, string piece) {
		GameController gc = Play("<levelControl>-,-,Surprise</levelControl>" + conn, conn == "" ? "@.K" : "@sX");
		Assert.False(Closed(gc, 2, 0));
		Assert.DoesNotContain(gc.map.allTiles, t => t.id == "Coin");
		Press(gc, keys);
		Assert.Equal(piece, Game.At(gc, 2, 0).id);
	}

	[Fact]
	public void SlaveSwitchPansToItsMastersTargets () {
		// The switch at (0,0) is the slave of the monster's kill switch, which holds the door.
		GameController gc = Play("<levelControl>LookAt,-,-,-,-</levelControl>" + Conn(0, 0, 2, 0) + Conn(4, 0, 2, 0), "h@S.D");
		Press(gc, "D");
		Assert.Empty(CameraControl.lookAtRegister);
		Press(gc, "A");
		Assert.Contains(gc.map.layers["entity"][new Pos(4, 0)], CameraControl.lookAtRegister);
		Assert.False(Closed(gc, 4, 0));
	}

	[Fact]
	public void KeyOpensLockFromCellWithAnotherTrigger () {
		// The player's start holds a checkpoint's trigger; the lock's removes itself from that cell while the triggers run.
		GameController gc = Play("", "@K", "L.");
		Press(gc, "D");
		Assert.False(Closed(gc, 0, 1));
	}

	[Fact]
	public void DoorStaysOpenOnAPieceInItsDoorway () {
		// The key holds the soft switch while the player passes, then leaves it from the doorway.
		GameController gc = Play(Conn(3, 0, 2, 0), "@KsD.");
		Press(gc, "DDDD");
		Assert.IsType<Follower>(Game.At(gc, 3, 0));
	}
}
