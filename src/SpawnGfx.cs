using UnityEngine;

// A spawned piece fades in over FRAMES; Release shows it at once.
public class SpawnGfx : Gfx {
	public const int FRAMES = 6;
	
	public SpriteRenderer r;
	public int frame;
	
	public SpawnGfx (SpriteRenderer r, DepthSorter ds) {
		this.r = r;
		transform = r.transform;
		SetAlpha(r, 0);
	}
	
	public override void Main () {
		frame++;
		SetAlpha(r, frame / (float)FRAMES);
		if (frame >= FRAMES) active = false;
	}
	
	public void Release () {
		SetAlpha(r, 1);
		active = false;
	}
	
	public override void Kill (bool pool) {
		Release();
	}
}
