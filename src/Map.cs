using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine.UI;
using System.Linq;

/*
 * Map class - defines each map level with a grid of Tiles and their occupants
 */

public class Map {
	public static GameController gc; // reference to the game controller object

	public static bool firstPlay = true; // first level of each game mode
	public static Pos playerStart;
	public static Vector3 camStart;
	public static Tile.Dir startDir; // player's default facing
	public static bool loadCheckpoint; // preserve level information upon restart
	public static string name;
	public static Dictionary<Pos, bool> collected; // for triggering completion statistics
	public static bool procedural; // if true, will not be built from one of the XMLs

	// Grid specifics
	public const float SCALE = 16f;
	/// <summary>
	/// Converts pixels to grid cells in GetFloorTile, e.g. x = 40 px gives 40 * 0.0625 = 2.5, which
	/// floors to column 2.
	/// </summary>
	public const float INV_SCALE = 1f / SCALE;
	/// <summary>
	/// Each walkDist ring is this far from the next: a seed scores 0, its neighbours 10, the next
	/// ring 20. The gap leaves room for trail offsets that stay below the next ring.
	/// </summary>
	public const int AI_TRAIL_MAX = 10;
	public const int AI_TRAIL_PLAYER = 4;
	public const int AWAKE_RADIUS = 4;
	public const int AWAKE_OUTER_RADIUS = 5;
	public Map.Back background; // map's enum for background/wall style
	public SpriteRenderer overlay; // the decorative forefront layer placed on map completion
	public static Dictionary<Back, Color> backCol = new Dictionary<Back, Color>() { // camera background colors per tileset
		{ Back.DUNGEON, new Color32(82, 43, 93, 255) },
		{ Back.OVERGROWN, new Color32(13, 52, 13, 255) },
		{ Back.CASTLE, new Color32(21, 29, 135, 255) },
		{ Back.FIRE, new Color32(103, 0, 3, 255) },
		{ Back.HAUNTED, new Color32(46, 0, 102, 255) },
		{ Back.SEWER, new Color32(60, 63, 23, 255) }
	};
	public int width; // general level dimensions
	public int height;
	public float pixelHeight;
	public float pixelWidth;

	// Map tile data, occupation arrays refer to one of the layers
	public Dictionary<string, Dictionary<Pos, Tile>> layers; // keyed to layer name, mapped to each point in the map grid
	public Dictionary<Pos, Tile> tiles; // references single "tile" layer, keyed to each possible point in the grid
	public Dictionary<Pos, int> walkDist; // refers to the general "danger zone" for AI entities
	public Dictionary<Pos, Tile> occupied; // Tiles that are Actors, for fast KeyValue collision detection
	public Dictionary<Pos, Tile> airOccupied; // same as above, but for airborne-only Tiles like Bullet
	public Dictionary<Pos, Tile> reserved; // a Walker marking a lockdown space before it is occupied

	// Script hooks
	public List<Actor> enemyActors;
	public List<Actor> playerActors;
	public List<Tile> playerTargets;
	public List<Tile> enemyTargets;
	public List<Anim> anims;
	public List<Tile> coverable; // lists to determine which Tiles should be active per turn
	public delegate void StepTrigger(Tile t, bool entering); // function datatype for grid step indicator
	public Dictionary<Pos, List<StepTrigger>> stepTriggers; // triggers handled by some tiles like travelator
	public List<Tile> allTiles; // used by Tile.KillAll, includes silent active tiles from all layers
	public Dictionary<Pos, int> areaSwitches;
	public List<Switch> areaSwitchList;
	public Dictionary<Pos, bool> dangerMap; // used by turrets
	public List<System.Action> purchaseListeners; // tiles that update when purchase goes through
	public Actor.ActorSorter actorSort;
	public bool lockX; // level is not wide enough to fill screen, so cannot scroll in X
	public bool lockY; // same as above, but for Y

	// Procedural generation stuff
	public int roomCount;

	// Awake map (only update the area around the player)
	public Oblong awakeRect;

	// Debug
	public Dictionary<Pos, Text> walkDistText;

	// XML data and methods
	public TextAsset data;

	public Map(TextAsset data = null, bool _procedural = false) {
		// The test flag forces endless generation whatever the caller passed.
		if (gc.testEndlessMode) {
			_procedural = true;
			GameController.mode = GameController.Mode.ENDLESS;
		}

		// Initialize everything
		layers = new Dictionary<string, Dictionary<Pos, Tile>>();
		layers["background"] = new Dictionary<Pos, Tile>();
		layers["tile"] = new Dictionary<Pos, Tile>();
		layers["entity"] = new Dictionary<Pos, Tile>();
		layers["levelControl"] = new Dictionary<Pos, Tile>();
		layers["surface"] = new Dictionary<Pos, Tile>();
		layers["area"] = new Dictionary<Pos, Tile>();
		tiles = layers["tile"];

		procedural = DepthSorter.lighting = _procedural;
		if (procedural) {
			// A 9x9 square (radius 4 each side plus the centre), recentred on the player in
			// FillWalkDist.
			awakeRect = new Oblong(-AWAKE_RADIUS, -AWAKE_RADIUS, (AWAKE_RADIUS * 2) + 1, (AWAKE_RADIUS * 2) + 1);
		}

		// Set before ReadLayerXml and Room.Create run, since both create Tiles during
		// construction.
		Tile.map = this;
		gc.player = null;

		enemyActors = new List<Actor>();
		playerActors = new List<Actor>();
		enemyTargets = new List<Tile>();
		playerTargets = new List<Tile>();
		anims = new List<Anim>();
		occupied = new Dictionary<Pos, Tile>();
		airOccupied = new Dictionary<Pos, Tile>();
		reserved = new Dictionary<Pos, Tile>();
		stepTriggers = new Dictionary<Pos, List<StepTrigger>>();
		areaSwitches = new Dictionary<Pos, int>();
		coverable = new List<Tile>();
		actorSort = new Actor.ActorSorter();
		DepthSorter.list = new List<DepthSorter>();
		allTiles = new List<Tile>();
		dangerMap = new Dictionary<Pos, bool>();
		purchaseListeners = new List<System.Action>();
		roomCount = 0;

		// Load up the map's XML data, replacing all current info
		if (!procedural) {
			XmlDocument xml = new XmlDocument();

			// The external file counts only when GameController.editor is set. Otherwise the
			// internal data below is loaded, and LoadXml discards whatever was read first.
			bool loadSuccess = GameController.editor;
			if (Application.platform == RuntimePlatform.WindowsPlayer) {
				string folder = "file://" + Application.dataPath + "/../levels/test.xml";
				WWW www = new WWW(folder);
				// Blocks the frame until the file read finishes, so loading stays synchronous.
				while (!www.isDone) {
				}
				if (www.error == null) {
					xml.LoadXml(www.text);
					GameController.mode = GameController.Mode.TUTORIAL;
				} else {
					loadSuccess = false;
				}
			} else {
				loadSuccess = false;
			}

			if (!loadSuccess) {
				Debug.Log("editor load failed, default to internal");
				if (data == null) {
					Debug.Log("loaded test level");
					data = (TextAsset) Resources.Load("Levels/test", typeof(TextAsset));
				} else {
					Debug.Log("loaded game level: " + data.name);
				}

				xml.LoadXml(data.text);
			}

			this.data = data;

			// Now read general map and child data branches
			XmlNodeList levelList = xml.GetElementsByTagName("level");
			XmlNode level = null;
			// Only the first level element is read. Without one, no layers are built and name is
			// left unchanged.
			if (levelList.Count > 0) {
				level = levelList.Item(0);
			}
			if (level != null) {
				GetCollected();

				XmlNode nameNode = level.Attributes.GetNamedItem("name");
				if (nameNode != null) {
					name = nameNode.Value;
				} else {
					name = "test";
				}

				// These attributes are required, since a missing one makes GetNamedItem return
				// null and this throws. The Back value also indexes the Lib shadow and overlay
				// arrays, so they must follow enum order.
				background = (Back)XmlConvert.ToInt32(level.Attributes.GetNamedItem("background").Value);
				gc.cam.backgroundColor = backCol[background];
				Lib.inst.shadow = Lib.inst.entityShadows[(int)background];
				Lib.inst.airShadow = Lib.inst.airShadows[(int)background];
				overlay = gc.CreateSpriteObj(Lib.inst.overlays[(int)background], new Vector3(0, 0, 1), "overlay", "overlay", gc.overlayAnchor.transform, false);
				CameraControl.FitCameraSize(overlay);

				gc.width = width = XmlConvert.ToInt32(level.Attributes.GetNamedItem("w").Value);
				gc.height = height = XmlConvert.ToInt32(level.Attributes.GetNamedItem("h").Value);
				// Used by ScreenVec to flip y, e.g. 12 rows gives 192.
				pixelHeight = height * SCALE;

				lockX = XmlConvert.ToBoolean(level.Attributes.GetNamedItem("lockX").Value);
				lockY = XmlConvert.ToBoolean(level.Attributes.GetNamedItem("lockY").Value);

				Dictionary<Tile, string> pathList = new Dictionary<Tile, string>();
				Dictionary<Tile, Tile> connList = new Dictionary<Tile, Tile>();
				// path and conn look up tiles already created, so the layer elements must come
				// before them in the file. Otherwise the lookup finds nothing and the element is
				// dropped.
				foreach (XmlNode node in level.ChildNodes) {
					if (node.Name == "path") {
						int px = XmlConvert.ToInt32(node.Attributes.GetNamedItem("x").Value);
						int py = XmlConvert.ToInt32(node.Attributes.GetNamedItem("y").Value);
						Pos nodeP = new Pos(px, py);
						Tile entity = null;
						tiles.TryGetValue(nodeP, out entity);
						// A bare floor cell passes the lookup to whatever stands on it in the
						// entity layer.
						if (entity == null || entity.id == "Floor") {
							layers["entity"].TryGetValue(nodeP, out entity);
						}
						if (entity != null) {
							// Keyed by tile, so a later path for the same tile replaces the
							// earlier one.
							pathList[entity] = node.Attributes.GetNamedItem("pts").Value;
						}
					} else if (node.Name == "conn") {
						int sx = XmlConvert.ToInt32(node.Attributes.GetNamedItem("sx").Value);
						int sy = XmlConvert.ToInt32(node.Attributes.GetNamedItem("sy").Value);
						int mx = XmlConvert.ToInt32(node.Attributes.GetNamedItem("mx").Value);
						int my = XmlConvert.ToInt32(node.Attributes.GetNamedItem("my").Value);
						Tile entity = null;
						Pos startP = new Pos(sx,sy);
						tiles.TryGetValue(startP, out entity);
						if (entity == null || entity.id == "Floor") {
							layers["entity"].TryGetValue(startP, out entity);
						}
						Pos magnetP = new Pos(mx, my);
						Tile magnet = null;
						tiles.TryGetValue(magnetP, out magnet);
						if (magnet == null || magnet.id == "Floor") {
							layers["entity"].TryGetValue(magnetP, out magnet);
							// is this an area switch?
							if (magnet == null) {
								// After the area layer, areaSwitches holds indexes into
								// areaSwitchList, so this only resolves when that layer was read
								// before this conn.
								if (areaSwitches.ContainsKey(magnetP)) {
									magnet = areaSwitchList[areaSwitches[magnetP]];
								} else {
									// A blank placeholder, so the link below still has a kill
									// switch to attach to.
									magnet = new Tile("-", mx, my, "tile");
								}
							}
						}
						if (entity != null && magnet != null) {
							// One connection per entity; a later conn for it wins.
							connList[entity] = magnet;
						}
					} else {
						ReadLayerXml(node.InnerText, node.Name);
					}
				}

				// Now that all Tiles are instantiated, can assign extra parsed values like turret start delay or secret connections
				foreach (Tile entity in pathList.Keys) {
					switch (entity.id) {
					case "Turret":
						(entity as Turret).SetDelay(Pos.ParsePathDist(pathList[entity]));
						break;
					case "Snake":
						(entity as Snake).ParsePath(pathList[entity]);
						break;
					case "Surprise":
						(entity as Surprise).pathData = pathList[entity];
						break;
					case "Spawner":
						(entity as Spawner).SetDelay(Pos.ParsePathDist(pathList[entity]));
						break;
					case "Walker":
						(entity as Walker).ParsePath(pathList[entity]);
						break;
					}
				}

				foreach (Tile entity in connList.Keys) {
					Tile magnet = connList[entity];
					switch (entity.id) {
					case "Surprise":
					case "Door":
						// A non-switch magnet contributes its kill switch as the trigger.
						if (magnet is Switch) {
							(magnet as Switch).targets.Add(entity);
						} else {
							magnet.GetKillSwitch().targets.Add(entity);
						}
						break;
					case "TelePad":
						(entity as TelePad).SetTarget(magnet);
						break;
					case "SecretSwitch":
					case "HardSwitch":
					case "SoftSwitch":
						if (magnet is Switch) {
							(entity as Switch).Enslave(magnet as Switch);
						} else {
							(entity as Switch).Enslave(magnet.GetKillSwitch());
						}
						break;
					default:
						if (magnet is Switch) {
							entity.GetKillSwitch().Enslave(magnet as Switch);
						} else {
							entity.GetKillSwitch().Enslave(magnet.GetKillSwitch());
						}
						break;
					}
				}

				foreach (Tile t in tiles.Values) {
					if ((t.prop & Tile.Prop.WALKABLE) != 0) {
						t.GetWallShadow(0);
					}
				}
			}
		} else {
			// Generate it procedurally
			GetCollected();
			Room.map = this;
			name = "Endless";
			background = Back.DUNGEON;
			gc.cam.backgroundColor = backCol[background];
			Lib.inst.shadow = Lib.inst.entityShadows[(int)background];
			gc.width = width = 1;
			gc.height = height = 1;
			pixelHeight = SCALE;
			Room.Create(default(Pos), default(Pos), tiles, Tile.Dir.NONE);
			Tile.CreateTile("Player", 0, 0, "entity");
			// Relies on the Player tile created just above having set gc.player, which this
			// constructor cleared earlier.
			camStart = gc.player.ToCam(Tile.Dir.NONE);
		}

		// Update the enemy actors for the first time
		dangerMap.Clear();
		enemyActors.ForEach(delegate(Actor a) {
			if (a.active) {
				a.SetDanger();
			}
		});
		// Stays empty until FillWalkDist runs.
		walkDist = new Dictionary<Pos, int>();
	}

	public void ReadLayerXml(string layerXml, string layerKey) {
		// Each level element will push the expected number of Tiles broken by commas
		int x = 0;
		int y = 0;
		// Runs of "ID:count" read row by row, with count defaulting to 1. E.g. "Wall:3,-:2,Floor"
		// at width 4 places walls at (0,0)-(2,0), skips (3,0) and (0,1), then puts Floor at (1,1).
		string[] runs = layerXml.Split(',');
		for (int i = 0; i < runs.Length; i++) {
			string[] pair = runs[i].Split(':');
			int num = 0;
			if (pair.Length > 1) {
				num = int.Parse(pair[1]);
			} else {
				num = 1;
			}
			string letID = pair[0];
			// Skipped cells get no entry in the layer dictionary.
			if (letID == "-") {
				// If this is an empty space in the xml, that means level is indexed from base point (0, 0), so counters have to move
				if (layerKey == "tile") {
					while (num > 0) {
						num--;
						x++;
						if (x >= width) {
							x -= width;
							y++;
						}
					}
				} else {
					x += num;
					while (x >= width) {
						x -= width;
						y++;
					}
				}
			} else {
				bool hFlip = false; // if tile ID ends in % it should be flipped horizontally
				int rot = 0;
				// '%' marks are stripped before '+', so rotation marks must precede flip marks, as
				// in "Door++%".
				while (letID[letID.Length - 1] == '%') {
					letID = letID.Substring(0, letID.Length - 1);
					hFlip = true;
				}
				while (letID[letID.Length - 1] == '+') {
					letID = letID.Substring(0, letID.Length - 1);
					rot++;
				}
				// Other layer names create nothing and do not move the cursor.
				switch (layerKey) {
				case "tile":
				case "surface":
				case "area":
				case "levelControl":
				case "entity":
					for (int j = 0; j < num; j++) {
						Tile entity = Tile.CreateTile(letID, x, y, layerKey);
						if (entity != null) {
							this.layers[layerKey][new Pos(x, y)] = entity;
							if (layerKey != "entity" && rot > 0) {
								entity.transform.localRotation = Tile.ROT[rot % 4];
							}
							if (layerKey != "entity" && hFlip) {
								entity.transform.localRotation *= Tile.FLIPPEDX;
							}
						}
						// Advances even when CreateTile returns null, so later cells keep their
						// positions.
						x++;
						if (x >= width) {
							x = 0;
							y++;
						}
					}
					break;
				}
			}
		}

		// Grouping needs the whole area layer, so it waits until every run is read.
		if (layerKey == "area") {
			CreateAreaSwitchList();
		}
	}

	public void GetCollected() {
		collected = new Dictionary<Pos, bool>();
	}

	/// <summary>
	/// Breadth-first flood from every tile in list. Seeds are reported at distance 0 whatever
	/// qualified returns, and a neighbour spreads only when it qualifies. Returns the ring count: 0
	/// for an empty list, 1 when nothing beyond the seeds qualifies.
	/// </summary>
	public int FloodTiles(List<Tile> list, FloodQualify qualified, Dictionary<Pos, Tile> tiles = null) {
		Queue<Tile> q = new Queue<Tile>();
		Dictionary<Pos, bool> done = new Dictionary<Pos, bool>();

		if (tiles == null) {
			tiles = this.tiles;
		}

		Pos p;
		foreach (Tile t in list) {
			p = t.pos;

			// enqueue the relevant tiles
			q.Enqueue(tiles[p]);
			done[p] = true;
			qualified(tiles[p], 0);
		}

		int dist = 0;
		Tile next = null;
		while (q.Count > 0) {
			int count = q.Count;
			while (count-- > 0) {
				Tile now = q.Dequeue();
				for (int i = 0; i < Tile.DIRS.Length; i++) {
					p = now.pos.Dir(Tile.DIRS[i], 1);
					tiles.TryGetValue(p, out next);
					if (next != null && !done.ContainsKey(p)) {
						if (qualified(next, dist + 1)) {
							q.Enqueue(next);
							done[p] = true;
						}
					}
				}
			}
			dist++;
		}
		return dist;
	}

	// WalkDist should only be set around enemies and the player
	public void FillWalkDist(List<Tile> list, Tile.Prop ignore = Tile.Prop.NONE, List<Pos> trail = null) {
		// Find all tiles that intersect the target, ignoring disguised players
		Queue<Tile> q = new Queue<Tile>();
		for (int i = list.Count - 1; i > -1; i--) {
			Tile t = list[i];
			if (t.active && tiles.ContainsKey(t.pos)) {
				// Stealthed actors give no seed, so enemies cannot home in on them.
				if (!(t is Actor) || (t as Actor).stealthed == 0) {
					q.Enqueue(tiles[t.pos]);
				}
			}
		}

		// in procedural mode, only update WalkDist within the awake square around the player
		if (awakeRect != null) {
			// The offset puts the player at the centre, e.g. player at (10,10) covers 6..14 on
			// both axes.
			awakeRect.MoveTo(gc.player.pos, -AWAKE_RADIUS);
		}

		// Now, start filling the distance walk map
		int dist = 0;
		Tile next = null;
		Tile occup = null;
		walkDist.Clear();
		Pos pos;

		foreach (Tile t in q) {
			if (awakeRect == null || awakeRect.Contains(t.pos)) {
				walkDist[t.pos] = 0;
			}
		}

		while (q.Count > 0) {
			int count = q.Count;
			while (count-- > 0) {
				Tile now = q.Dequeue();
				for (int i = 0; i < Tile.DIRS.Length; i++) {
					pos = now.pos.Dir(Tile.DIRS[i], 1);

					// still within awakeRect?
					if (awakeRect != null && !awakeRect.Contains(pos)) {
						continue;
					}

					// valid spot?
					tiles.TryGetValue(pos, out next);
					// Walls, stealth and fog cells never get a distance and block the spread.
					if (next == null || (next.prop & (Tile.Prop.WALL | Tile.Prop.STEALTH | Tile.Prop.FOG)) != 0) {
						continue;
					}

					// occupied spot?
					occupied.TryGetValue(pos, out occup);
					if (walkDist.ContainsKey(pos)) {
						continue;
					}
					// With the default ignore of NONE, any occupant blocks the cell.
					if (occup != null && (occup.prop & ignore) == 0) {
						continue;
					}

					// valid spot and unoccupied!
					walkDist[pos] = dist + AI_TRAIL_MAX;
					q.Enqueue(next);
				}
			}
			dist += AI_TRAIL_MAX;
		}
		if (trail != null) {
			// The last trail entry is left as is, and entry i is lowered by i+1. With 4 entries,
			// indices 0-2 drop by 1, 2 and 3. Ring order holds only while the trail has at most
			// AI_TRAIL_MAX entries.
			for (int i = trail.Count - 2; i > -1; i--) {
				pos = trail[i];
				if (walkDist.ContainsKey(pos)) {
					walkDist[pos] -= i + 1;
				}
			}
		}
	}

	// Debug screen to display walk distance under each grid space
	public void InitDebugWalkDist() {
		List<GameObject> list = new List<GameObject>();
		foreach (Transform child in gc.debugCanvas.transform) {
			list.Add(child.gameObject);
		}
		list.ForEach(child => GameObject.Destroy(child));

		if (walkDistText == null) {
			walkDistText = new Dictionary<Pos, Text>();
			for (int y = 0; y < height; y++) {
				for (int x = 0; x < width; x++) {
					Text t = CheapoText.AddTo(gc.debugCanvas, "0", Color.white, Tile.Vector3TileCenter(x, y), new Vector2(SCALE, SCALE), AI_TRAIL_MAX);
					walkDistText[new Pos(x, y)] = t;
					t.gameObject.name = "(" +x+","+y+")";
				}
			}
		}
	}

	public void UpdateDebugWalkDist() {
		if (walkDist == null) {
			return;
		}
		for (int y = 0; y < height; y++) {
			for (int x = 0; x < width; x++) {
				Pos p = new Pos(x, y);
				// Cells without a distance keep their previous text.
				if (walkDist.ContainsKey(p)) {
					walkDistText[p].text = string.Empty + walkDist[p];
				}
			}
		}
	}

	public void AddStepTrigger(Pos p, StepTrigger call) {
		if (stepTriggers.ContainsKey(p)) {
			stepTriggers[p].Add(call);
		} else {
			// Several triggers can share a cell and are kept in the order added.
			stepTriggers[p] = new List<StepTrigger> { call };
		}
	}

	public void RemoveStepTrigger(Pos p, StepTrigger call = null) {
		if (stepTriggers.ContainsKey(p)) {
			// A null call, or a cell with a single trigger, drops the cell's whole entry.
			if (call == null || stepTriggers[p].Count == 1) {
				stepTriggers.Remove(p);
			} else {
				stepTriggers[p].Remove(call);
			}
		}
	}

	// Anim constructors
	public Anim AddAnim(SpriteRenderer renderer, DepthSorter depthSorter, Dictionary<string, AnimScene> scenes, string sceneSet = "idle", bool destroyOnFinish = false, int delayScene = 0) {
		Anim anim = new Anim(renderer, depthSorter, scenes, sceneSet);
		anim.destroyOnFinish = destroyOnFinish;
		if (delayScene > 0) {
			// The sprite is blank until the delay has run.
			renderer.sprite = Lib.inst.blank;
			anim.sceneDelay = delayScene;
		}
		anims.Add(anim);
		return anim;
	}

	public Anim TempAnim(Vector3 v, string name, Dictionary<string, AnimScene> scenes, string sceneSet = "idle", int delayScene = 0, bool depthSorted = true, float zPos = 0, string layer = "tile") {
		SpriteRenderer sr = gc.CreateSpriteObj(Lib.inst.blank, v, layer, name, null, depthSorted);
		if (depthSorted) {
			// DepthSorter.last is the sorter CreateSpriteObj has just made. Sorting y is lowered
			// by zPos, e.g. local y 40 with zPos 8 sorts at 32.
			DepthSorter.last.zPos = zPos;
			DepthSorter.last.y = sr.transform.localPosition.y - zPos;
		}
		return AddAnim(sr, depthSorted ? DepthSorter.last : null, scenes, sceneSet, true, delayScene);
	}

	public void Purchase() {
		// Backwards, so a listener may remove itself while being called.
		for (int i = purchaseListeners.Count - 1; i > -1; i--) {
			purchaseListeners[i]();
		}
	}

	public Pos WalkTo(Pos p, Tile.Dir dir, Tile.Prop walkable = Tile.Prop.WALKABLE) {
		Tile next = null;
		tiles.TryGetValue(p.Dir(dir, 1), out next);
		// Slides until the next cell is missing or lacks every walkable flag. It returns the start
		// when the first step is blocked.
		while (next != null && (next.prop & walkable) != 0) {
			p = next.pos;
			tiles.TryGetValue(p.Dir(dir, 1), out next);
		}
		return p;
	}

	// for enemies, they stop if occupied or reserved by someone else
	public Pos TravelTo(Pos p, Tile.Dir dir, Tile.Prop walkable = Tile.Prop.WALKABLE) {
		Tile next = null;
		Tile occup = null;
		Tile reserve = null;
		tiles.TryGetValue(p.Dir(dir, 1), out next);
		occupied.TryGetValue(p.Dir(dir, 1), out occup);
		reserved.TryGetValue(p.Dir(dir, 1), out reserve);
		// Enemies also stop before any occupied or reserved cell.
		while (next != null && (next.prop & walkable) != 0 && occup == null && reserve == null) {
			p = next.pos;
			tiles.TryGetValue(p.Dir(dir, 1), out next);
			occupied.TryGetValue(p.Dir(dir, 1), out occup);
			reserved.TryGetValue(p.Dir(dir, 1), out reserve);
		}
		return p;
	}

	// Quick Dictionary adding and removal, careful
	public void RemoveTile(Tile t, bool replaceWithBlank = false) {
		tiles.Remove(t.pos);
		if (replaceWithBlank) {
			tiles[t.pos] = Tile.CreateTile("-", t.pos.x, t.pos.y, "tile");
		}
	}

	public void InsertTile(Tile t) {
		// Only the tile layer dictionary is touched, and any tile already at that spot is
		// overwritten.
		tiles[t.pos] = t;
	}

	// Accessors
	public Tile GetFloorTile(Vector3 v) {
		int x = Mathf.FloorToInt(v.x * INV_SCALE);
		int y = Mathf.FloorToInt(v.y * INV_SCALE);
		if (x >= 0 && y >= 0 && x < width && y < height) {
			Tile t = null;
			tiles.TryGetValue(new Pos(x, y), out t);
			// Blank "-" tiles count as no floor.
			if (t != null && t.id != "-") {
				return t;
			}
		}
		return null;
	}

	public Tile GetEntity(Pos p) {
		Tile t = null;
		occupied.TryGetValue(p, out t);
		if (t != null) {
			return t;
		}
		reserved.TryGetValue(p, out t);
		if (t != null) {
			// A reservation counts only once the reserving tile stands on that cell.
			if (t.pos == p) {
				return t;
			}
		}
		return null;
	}

	public bool Hidden(Pos p) {
		return occupied.ContainsKey(p) ||
			(tiles.ContainsKey(p) && (tiles[p].prop & Tile.Prop.WALL) != 0);
	}

	public Vector3 ScreenVec(Vector3 v) {
		// Flips y, e.g. pixelHeight 192 and y 40 give 152.
		return new Vector3(v.x, pixelHeight - v.y, v.z);
	}

	public void CreateAreaSwitchList() {
		Dictionary<Pos, int> switchMap = new Dictionary<Pos, int>();
		areaSwitchList = new List<Switch>();
		// Using the key/values of areaSwitches, start a Dictionary Walk from each value you find - not a known index set
		while (areaSwitches.Keys.Count > 0) {
			// Grab 1 key from the areaSwitches
			Pos p = areaSwitches.Keys.ToList()[0];
			int oldIndex = areaSwitches[p];
			int newIndex = areaSwitchList.Count;
			int curIndex = 0;
			// With a queue, see what is connected
			Queue<Pos> q = new Queue<Pos>();

			// Add a new switch for this as you go
			Switch s = new Switch("AreaSwitch", p.x, p.y);
			// Transfer first tile from areaSwitches to switchMap
			switchMap[p] = newIndex;
			areaSwitches.Remove(p);
			s.AddTrigger(p);
			// Add the first one to the queue
			q.Enqueue(p);
			int breakpoint = 0;
			while (q.Count > 0) {
				// Caps the walk. Cells not reached stay in areaSwitches and start a new switch on
				// a later pass.
				if (breakpoint++ > 1000) {
					break;
				}
				// What are the surrounding tile indexes?
				int count = q.Count;
				while (count-- > 0) {
					p = q.Dequeue();
					for (int i = 0; i < Tile.DIRS.Length; i++) {
						Pos next = p.Dir(Tile.DIRS[i], 1);
						// if adjacent, add to queue, tiles are deleted only from areaSwitches
						areaSwitches.TryGetValue(next, out curIndex);
						if (curIndex == oldIndex) {
							switchMap[next] = newIndex;
							areaSwitches.Remove(next);
							s.AddTrigger(next);
							q.Enqueue(next);
						}
					}
					if (breakpoint++ > 1000) {
						break;
					}
				}
			}
			// Add the switch to the list
			areaSwitchList.Add(s);
		}
		// From here, each cell maps to its switch's index in areaSwitchList.
		areaSwitches = switchMap;
	}

	public delegate bool FloodQualify(Tile t, int dist);

	[System.Flags]
	public enum Back {
		DUNGEON,
		OVERGROWN,
		CASTLE,
		FIRE,
		HAUNTED,
		SEWER
	}
}
