using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// What the engine runs: Awake, Start, then Update once a frame. A direction key starts a turn whose
/// moves play over Actor.MOVE_FRAMES frames.
/// </summary>
public class GameController : MonoBehaviour {
	public enum Mode { TUTORIAL, ENDLESS }
	public enum State { PLAY, CHECKPOINT, DEATH }

	// Frames the board stands still after the player is hit, then frames before the restart.
	public const int DEATH_PAUSE = 25;
	public const int RESTART_DELAY = 30;
	public const int DEBRIS_FRAMES = 12;

	public static Mode mode;
	public static bool editor;
	public static int roomScore;

	public TextAsset level;
	public bool testEndlessMode;
	public bool debugWalkDist;

	public Camera cam;
	public CameraControl camControl;
	public GameObject overlayAnchor;
	public GameObject debugCanvas;
	public Text scoreText;
	public List<Gfx> gfxs;
	public Map map;
	public Player player;
	public State state;
	public int width;
	public int height;
	public int actionCount;
	public int moveCount;
	public int turnCount;
	public int deathCount;
	public bool turning;
	public List<Pos> trail = new List<Pos>();
	List<SpriteRenderer> pool = new List<SpriteRenderer>();

	public static Dictionary<KeyCode, Tile.Dir> KEYS = new Dictionary<KeyCode, Tile.Dir>() {
		{ KeyCode.UpArrow, Tile.Dir.UP }, { KeyCode.RightArrow, Tile.Dir.RIGHT }, { KeyCode.DownArrow, Tile.Dir.DOWN }, { KeyCode.LeftArrow, Tile.Dir.LEFT },
		{ KeyCode.W, Tile.Dir.UP }, { KeyCode.D, Tile.Dir.RIGHT }, { KeyCode.S, Tile.Dir.DOWN }, { KeyCode.A, Tile.Dir.LEFT }
	};

	public void Awake () {
		Tile.gc = Map.gc = Room.gc = this;
		if (Lib.inst == null) new Lib();
		Tile.InitRotationConstants();
		Actor.InitFade();
		cam = new GameObject("camera").AddComponent<Camera>();
		camControl = new CameraControl(cam);
		overlayAnchor = new GameObject("overlayAnchor");
		debugCanvas = new GameObject("debugCanvas");
		scoreText = new GameObject("score").AddComponent<Text>();
		gfxs = new List<Gfx>();
	}

	public void Start () {
		map = new Map(level, mode == Mode.ENDLESS);
		// Each endless map is a new run.
		if (mode == Mode.ENDLESS) {
			roomScore = 0;
			UpdateScoreText();
		}
		if (debugWalkDist) map.InitDebugWalkDist();
		trail.Clear();
		trail.Add(player.pos);
		FillWalkDist();
		state = State.PLAY;
	}

	public void Update () {
		// A checkpoint stepped on in the turn the player died must not undo the death.
		if (state == State.CHECKPOINT) state = deathCount > 0 ? State.DEATH : State.PLAY;
		if (WaitingForKey()) {
			foreach (KeyValuePair<KeyCode, Tile.Dir> k in KEYS) {
				if (Input.GetKeyDown(k.Key)) {
					Turn(k.Value);
					break;
				}
			}
		}
		if (state == State.DEATH && --deathCount == RESTART_DELAY) {
			new List<Actor>(map.enemyActors).ForEach(a => a.PlayerDeathPauseEnd());
		}
		if (turning && (state != State.DEATH || deathCount <= RESTART_DELAY)) MoveFrame();

		for (int i = 0; i < gfxs.Count; i++) {
			if (gfxs[i].active) gfxs[i].Main();
		}
		gfxs.RemoveAll(g => !g.active);
		for (int i = 0; i < map.anims.Count; i++) {
			if (map.anims[i].active) map.anims[i].Main();
		}
		map.anims.RemoveAll(a => !a.active);
		camControl.Main();
		DepthSorter.list.ForEach(d => d.Main());
		SoundManager.Main();

		if (state == State.DEATH && deathCount == 0) Restart();
	}

	public bool WaitingForKey () {
		return !turning && state == State.PLAY && !camControl.busy;
	}

	void Turn (Tile.Dir d) {
		turning = true;
		actionCount++;
		player.Act(d);
		trail.Add(player.pos);
		if (trail.Count > Map.AI_TRAIL_PLAYER) trail.RemoveAt(0);
		foreach (Actor a in map.playerActors.ToArray()) {
			if (a != player && a.active) a.BeginTurn();
		}
		FillWalkDist();
		Actor.ActorSorter.target = player.pos;
		List<Actor> enemies = new List<Actor>(map.enemyActors);
		enemies.Sort(map.actorSort);
		foreach (Actor a in enemies) {
			if (a.active) a.BeginTurn();
		}
	}

	void MoveFrame () {
		moveCount++;
		List<Actor> actors = new List<Actor>(map.playerActors);
		actors.AddRange(map.enemyActors);
		// A pushed actor is moved and ended by its pusher (Monster.Main, Monster.EndTurn).
		actors.ForEach(a => { if (a.active && a.pushCount != actionCount) a.Main(); });
		if (moveCount < Actor.MOVE_FRAMES) return;

		actors.ForEach(a => { if (a.active && a.pushCount != actionCount) a.EndTurn(); });
		map.playerActors.RemoveAll(a => !a.active);
		map.enemyActors.RemoveAll(a => !a.active);
		new List<Tile>(map.coverable).ForEach(t => t.CheckCovered());
		map.dangerMap.Clear();
		map.enemyActors.ForEach(a => { if (a.active) a.SetDanger(); });
		turnCount++;
		moveCount = 0;
		turning = false;
	}

	public void FillWalkDist () {
		map.FillWalkDist(map.enemyTargets, Tile.Prop.MONSTER, trail);
		if (debugWalkDist) map.UpdateDebugWalkDist();
	}

	public void PlayerDeath () {
		if (state == State.DEATH) return;
		state = State.DEATH;
		deathCount = DEATH_PAUSE + RESTART_DELAY;
		new List<Actor>(map.enemyActors).ForEach(a => a.PlayerDeathPauseBegin());
	}

	/// <summary>
	/// The same level again from the last checkpoint; in endless mode a new run.
	/// </summary>
	void Restart () {
		Map.firstPlay = false;
		Map.loadCheckpoint = true;
		gfxs.Clear();
		turning = false;
		moveCount = 0;
		Start();
	}

	public SpriteRenderer CreateSpriteObj (Sprite sprite, Vector3 position, string layer, string name, Transform parent = null, bool depthSorted = true) {
		SpriteRenderer r;
		if (pool.Count > 0) {
			r = pool[pool.Count - 1];
			pool.RemoveAt(pool.Count - 1);
			r.enabled = true;
			r.color = Color.white;
			r.transform.localRotation = Quaternion.identity;
		}
		else r = new GameObject().AddComponent<SpriteRenderer>();
		r.name = name;
		r.sprite = sprite;
		r.sortingLayerName = layer;
		r.transform.SetParent(parent);
		r.transform.localPosition = position;
		if (depthSorted) {
			DepthSorter.last = new DepthSorter(r);
			DepthSorter.list.Add(DepthSorter.last);
		}
		return r;
	}

	public void DestroySpriteObj (SpriteRenderer r, DepthSorter ds, bool pool = true) {
		DepthSorter.list.Remove(ds);
		if (pool && !this.pool.Contains(r)) {
			r.enabled = false;
			r.transform.SetParent(null);
			this.pool.Add(r);
		}
		else if (!pool) Destroy(r.gameObject);
	}

	public GameObject CreatePrefabAt (GameObject prefab, int x, int y) {
		return CreateSpriteObj(null, Tile.Vector3AtTile(x, y), "tile", prefab.name).gameObject;
	}

	public SpawnGfx CreateSpawnGfx (SpriteRenderer renderer, DepthSorter depthSorter) {
		SpawnGfx g = new SpawnGfx(renderer, depthSorter);
		gfxs.Add(g);
		return g;
	}

	/// <summary>
	/// Pieces fly from a map-space point, spread times speed pixels at most, and fade out. Every set
	/// piece flies once, then min to max random ones from list.
	/// </summary>
	public void CreateDebris (Vector3 position, List<Sprite> list, float speed, Vector3 spread, int min, int max, List<Sprite> setPieces) {
		Vector3 from = map.ScreenVec(position);
		List<Sprite> pieces = setPieces == null ? new List<Sprite>() : new List<Sprite>(setPieces);
		for (int i = min + Rng.GetInt(max - min + 1); i > 0; i--) pieces.Add(list[Rng.GetInt(list.Count)]);
		foreach (Sprite s in pieces) {
			SpriteRenderer r = CreateSpriteObj(s, from, "fx", "debris");
			Vector3 to = from + new Vector3((Rng.GetFloat(2) - 1) * spread.x * speed, (Rng.GetFloat(2) - 1) * spread.y * speed);
			gfxs.Add(new EaseGfx(r.gameObject, from, to, Easing.Linear, DEBRIS_FRAMES, EaseGfx.Transit.POSITION));
			gfxs.Add(new FadeGfx(r, DepthSorter.last, 1, 0, DEBRIS_FRAMES, 0, true));
		}
	}

	public void CreateFallDebris (Tile t) {
		SpriteRenderer r = CreateSpriteObj(t.renderer.sprite, t.transform.localPosition, "tile", "fall");
		gfxs.Add(new EaseGfx(r.gameObject, t.transform.localPosition, t.transform.localPosition + Vector3.down * Map.SCALE, Easing.Linear, DEBRIS_FRAMES, EaseGfx.Transit.POSITION));
		gfxs.Add(new FadeGfx(r, DepthSorter.last, 1, 0, DEBRIS_FRAMES, 0, true));
	}

	public void CreateLeafDebris (Vector3 position, List<Sprite> leaves, float spread, int count) {
		CreateDebris(position, leaves, 1f, new Vector3(spread, spread), count, count, null);
	}

	public void UpdateScoreText () {
		scoreText.text = string.Empty + roomScore;
	}

	public void AchievementKill (Tile t) {
		Achievements.Kill(t);
	}
}
