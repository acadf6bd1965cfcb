using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Starts the game as the engine and the example host do, from a level drawn as text.
/// </summary>
public static class Game {
	public static GameController Start (string xml = null, bool endless = false, bool debug = false, int seed = 1) {
		Rng.Seed(seed);
		GameController.mode = GameController.Mode.TUTORIAL;
		GameController.roomScore = 0;
		Map.firstPlay = true;
		Map.loadCheckpoint = false;
		Map.playerStart = new Pos();
		Map.startDir = Tile.Dir.NONE;
		GameController gc = new GameObject("game").AddComponent<GameController>();
		if (xml != null) gc.level = new TextAsset(xml);
		gc.testEndlessMode = endless;
		gc.debugWalkDist = debug;
		gc.Awake();
		gc.Start();
		return gc;
	}

	/// <summary>
	/// Rows of '#' wall, '.' floor, ' ' nothing; any other char is floor with legend[char] on it.
	/// extra holds path and conn elements.
	/// </summary>
	public static string Level (string[] rows, Dictionary<char, string> legend, string extra = "") {
		StringBuilder tile = new StringBuilder(), entity = new StringBuilder();
		int w = rows[0].Length;
		foreach (string row in rows) {
			foreach (char c in row.PadRight(w)) {
				tile.Append(c == '#' ? "Wall," : c == ' ' ? "-," : "Floor,");
				entity.Append(legend.ContainsKey(c) ? legend[c] + "," : "-,");
			}
		}
		return "<level name=\"t\" background=\"0\" w=\"" + w + "\" h=\"" + rows.Length + "\" lockX=\"false\" lockY=\"false\"><tile>"
			+ tile.ToString().TrimEnd(',') + "</tile><entity>" + entity.ToString().TrimEnd(',') + "</entity>" + extra + "</level>";
	}

	public static GameController Play (string[] rows, Dictionary<char, string> legend, string extra = "") {
		return Start(Level(rows, legend, extra));
	}

	/// <summary>
	/// Presses a key for one frame, then runs frames until the game waits for a key again.
	/// </summary>
	public static void Press (GameController gc, params KeyCode[] keys) {
		foreach (KeyCode k in keys) {
			Input.Press(k);
			gc.Update();
			Input.EndFrame();
			for (int i = 0; i < 1000 && !gc.WaitingForKey(); i++) gc.Update();
		}
	}

	public static Tile At (GameController gc, int x, int y) {
		return gc.map.GetEntity(new Pos(x, y));
	}
}
