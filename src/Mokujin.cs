/*
 * A walking monster that a hit can put to sleep for SLEEP turns, during which it is pushable and
 * marks no danger. A fire source burns it and a fatal hit smashes it. BeginTurn either acts,
 * keeping a slide going while the way is clear, or counts the sleep down and wakes.
 */
using UnityEngine;

public class Mokujin : Actor {
	public int asleep;
	public const int SLEEP = 4;

	public Mokujin(string id, int x, int y) : base(id, x, y, true) {
		Tile.map.enemyActors.Add(this);
		Tile.map.playerTargets.Add(this);

		prop |= Tile.Prop.MONSTER | Tile.Prop.HEAVY;

		anim = Tile.map.AddAnim(renderer, depthSorter, Lib.inst.mokujinScenes, "idle");
	}

	public override void BeginTurn() {
		if (asleep <= 0) {
			if (state != State.SLIDING || !CanWalk(dir))
				Chase();
			SetTarget(dir);
			// When the way is blocked, the move is made as an attack.
			SetMove(dir, !CanWalk(dir));

			if (target != null && target.team != team) {
				target.Hit(this);
				AttackAnim(target);
				state = State.ATTACK;
			} else if (pos == oldPos) {
				state = State.NOPE;
			} else {
				state = State.WALK;
			}

			Tile.map.tiles.TryGetValue(pos, out floor);
		} else {
			// After a hit, asleep goes 4, 3, 2, then 1 shows "ready", 0 wakes it and clears PUSH,
			// and it acts on the following turn.
			asleep--;
			if (asleep == 1)
				anim.SetScene("ready", false);
			else if (asleep <= 0) {
				anim.SetScene("wake", false);
				SoundManager.QueueDistSound("check_mimic", Tile.gc.player.pos.DistTo(pos), "", 1.5f);
				prop &= ~Tile.Prop.PUSH;
			}
		}
	}

	public override void EndTurn() {
		base.EndTurn();
		// A slide carries over between turns.
		if(state != State.SLIDING)
			state = State.IDLE;
	}

	public override void SetDanger() {
		if(asleep <= 0)
			base.SetDanger();
	}

	public override void Hit(Tile source, bool fatal = false) {
		Tile.gc.CreateLeafDebris(ToMapVector3(), Lib.inst.leaves, 8.0f, 4);

		if (fatal) {
			CreateDebris(Lib.inst.mokujinDebris, null);
			SoundManager.QueueDistSound("wood-smash", Tile.gc.player.pos.DistTo(pos), "", 1.0f);
			hitKill = true;
			Kill(true);
		} else if ((source.prop & Tile.Prop.FIRE) != 0 || fatal) {
			Tile.map.TempAnim(ToVector3(), "mokujinDeath", Lib.inst.mokujinScenes, "death", 0, true, FX_Z, "tile");
			SoundManager.QueueDistSound("mokujin-burn", Tile.gc.player.pos.DistTo(pos), "", 1.0f);
			hitKill = true;
			Kill();
		} else {
			anim.SetScene("sleep", false);
			asleep = SLEEP;
			prop |= Tile.Prop.PUSH;
		}
	}
}
