using System.Collections.Generic;
using UnityEngine;

// Follows the player; LookAt pans to targets, holds, then hands back. Positions are in pixels.
public class CameraControl {
	public const int LOOK_FRAMES = 20, HOLD_FRAMES = 10;
	
	public static Camera camera;
	public static List<Tile> lookAtRegister = new List<Tile>();
	
	public Camera cam;
	public bool busy;
	public Vector3 at, lookFrom, lookTo;
	public int lookFrame;
	public System.Action done;
	public float shake;
	public int shakeFrames;
	
	public CameraControl (Camera cam) {
		this.cam = camera = cam;
	}
	
	public void Main () {
		if (busy) {
			lookFrame++;
			at = Vector3.Lerp(lookFrom, lookTo, Mathf.Min(1f, lookFrame / (float)LOOK_FRAMES));
			if (lookFrame >= LOOK_FRAMES + HOLD_FRAMES) {
				busy = false;
				System.Action d = done;
				done = null;
				if (d != null) d();
			}
		}
		else if (Tile.gc.player != null && Tile.gc.player.transform != null) {
			at = Tile.gc.player.transform.localPosition;
		}
		Vector3 offset = Vector3.zero;
		if (shakeFrames > 0) {
			offset = new Vector3(1, 1) * (shakeFrames % 2 == 0 ? shake : -shake);
			shake -= shake / shakeFrames--;
		}
		cam.transform.localPosition = new Vector3(at.x + offset.x, at.y + offset.y, -10);
	}
	
	public void LookAt (List<Tile> targets, System.Action done) {
		busy = true;
		lookFrame = 0;
		lookFrom = at;
		lookTo = Tile.AveragePosition(targets);
		lookAtRegister.AddRange(targets);
		this.done = done;
	}
	
	public bool LookedAt (List<Tile> targets) {
		return targets.TrueForAll(t => lookAtRegister.Contains(t));
	}
	
	// Shakes amount pixels less one per tile between source and player.
	public void ShakeDist (Pos source, Pos player, int amount, int frames) {
		float a = amount - source.DistTo(player);
		if (a <= 0) return;
		shake = Mathf.Max(shake, a);
		shakeFrames = frames;
	}
	
	// The art is blank, so the view fits the map's height (16 px tiles) rather than the sprite.
	public static void FitCameraSize (SpriteRenderer r) {
		camera.orthographicSize = Tile.gc.height * 8f;
	}
}
