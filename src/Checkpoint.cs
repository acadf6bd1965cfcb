/*
 * Step-triggered checkpoint. It starts lit if it sits on Map.playerStart. When the player enters,
 * it lights, becomes the new start, records the camera position and facing, and switches the
 * controller to CHECKPOINT. Kill disables both animations and destroys the light sprite.
 */
using UnityEngine;

public class Checkpoint : Tile {
	public Anim lightAnim;
	public Checkpoint (string id, int x, int y) : base (id, x, y) {
		bool check = pos == Map.playerStart;
		anim = map.AddAnim(renderer, depthSorter, Lib.inst.checkpointScenes, check ? "on" : "idle");
		map.AddStepTrigger(pos, StepTrigger);
		SpriteRenderer light = gc.CreateSpriteObj(Lib.inst.checkpointLight[0], ToVector3(Dir.NONE), "tile", "checkpointLight");
		lightAnim = map.AddAnim(light, DepthSorter.last, Lib.inst.checkpointScenes, "onLight");
		DepthSorter.last.zPos = FX_Z;
		light.color = check ? SHOW_COL : HIDE_COL;
	}
	
	public void StepTrigger (Tile t, bool entering) {
		// Only the player entering counts; leaving and other pieces are ignored.
		if (entering && t == gc.player) {
			SetCheckpoint();
			Map.camStart = gc.cam.transform.localPosition;
			Map.startDir = t.dir;
			gc.state = GameController.State.CHECKPOINT;
			SoundManager.QueueDistSound("checkpoint", gc.player.pos.DistTo(pos), "", 1f);
		}
	}
	
	public void SetCheckpoint () {
		lightAnim.renderer.color = SHOW_COL;
		anim.SetScene("on", false);
		Map.playerStart = pos;
	}
	
	public override void Kill (bool pool) {
		anim.active = false;
		lightAnim.active = false;
		gc.DestroySpriteObj(lightAnim.renderer, lightAnim.depthSorter);
		base.Kill(pool);
	}
}
