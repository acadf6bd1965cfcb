using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class MonsterTests {
	static Dictionary<char, string> LEGEND = new Dictionary<char, string>() {
		{ 'P', "Player" }, { 'B', "Bishop" }, { 'K', "King" }, { 'H', "Hopper" }, { 'G', "Ghost" }, { 'M', "Mimic" }, { 'J', "Mokujin" },
		{ 'D', "Puddler" }, { 'u', "Puddle" }, { 'T', "TurnerCharge1" }, { '1', "Slime1" }, { 'X', "SkeletonPush" }, { 't', "Stealth" },
		{ 'Z', "SkeletonBomb" }, { 'S', "Skeleton" }
	};

	// rows (between a top and a bottom wall) are played with keys; then id stands at x, y, or with
	// x = -1 the player was killed and the level restarted.
	[Theory]
	[InlineData("#P...#/#....#/#..B.#", "ww", -1, 0, "")] // Bishop: two diagonal blinks, the second onto the player
	[InlineData("#P...#/#....#/#..K.#", "ww", -1, 0, "")] // King: the same by king steps
	[InlineData("#P...H#", "ww", 3, 1, "Hopper")] // up in the air one turn, down two tiles on
	[InlineData("#P...H#", "wwww", -1, 0, "")] // and a landing on the player hits it
	[InlineData("#P.#.G#", "ww", 3, 1, "Ghost")] // Ghost: steps into a wall
	[InlineData("#Pt..G#", "dw", 4, 1, "Ghost")] // and stands while the player is stealthed
	[InlineData("#P#G#", "wd", 2, 1, null)] // the player hits a ghost in a wall, by its reservation
	[InlineData("#P...M#", "ddw", 4, 1, "Mimic")] // Mimic: waits until the player is 2 away, then chases
	[InlineData("#P.J..#", "wdwww", 2, 1, "Mokujin")] // Mokujin: a hit puts it to sleep
	[InlineData("#P.J..#", "wdwwww", -1, 0, "")] // and it wakes after SLEEP turns
	[InlineData("#P.uuD#", "www", 4, 1, "Puddler")] // Puddler: steps only onto puddles, backing up
	[InlineData("#PD.#", "dd", 2, 1, "Player")] // a hit sends it under, freeing its tile
	[InlineData("#PD.#", "ddaw", 2, 1, "Puddler")] // and it comes up again when the tile is free
	[InlineData("#P...T#", "w", 5, 1, "TurnerCharge")] // TurnerCharge: a turn spent turning
	[InlineData("#P...T#", "ww", -1, 0, "")] // then a charge down the row into the player
	[InlineData("#P...1#", "ww", 4, 1, "Slime")] // a slime moves every other turn
	[InlineData("#PZS.#", "d", 3, 1, null)] // a bomb skeleton hit by the player blasts all round but the player
	[InlineData("#.P.X#", "ww", 1, 1, "Player")] // a statue pushes the player
	[InlineData("#.P.X#", "www", -1, 0, "")] // and crushes it against a wall
	public void MonstersAnswerTheTurn (string rows, string keys, int x, int y, string id) {
		List<string> level = new List<string>(rows.Split('/'));
		string wall = new string('#', level[0].Length);
		level.Insert(0, wall);
		level.Add(wall);
		GameController gc = Game.Play(level.ToArray(), LEGEND);
		Map first = gc.map;
		foreach (char k in keys) Game.Press(gc, (KeyCode)Enum.Parse(typeof(KeyCode), k.ToString().ToUpper()));
		Assert.Equal(x < 0, first != gc.map);
		if (x >= 0) Assert.Equal(id, Game.At(gc, x, y)?.id);
	}
}
