/// <summary>
/// Counts down its delay, then hands its spawned monster on to a PauseSpawn and is gone.
/// </summary>
public class Spawner : Actor {
	public const int DELAY = 3;
	public int delay = DELAY;

	public Spawner (string id, int x, int y) : base(id, x, y, false) {
		map.enemyActors.Add(this);
	}

	public void SetDelay (int delay) {
		this.delay = delay;
	}

	public override void BeginTurn () {
		if (--delay > 0) return;
		PauseSpawn.Setup(pos, spawned);
		spawned = null;
		Kill();
	}

	public override void SetDanger () {}
}
