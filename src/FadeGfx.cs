using UnityEngine;

// Waits delay frames, then fades the sprite's alpha from -> to over frames; destroy removes the sprite at the end.
public class FadeGfx : Gfx {
	public SpriteRenderer r;
	public DepthSorter ds;
	public float from, to;
	public int frames, delay, frame;
	public bool destroy;
	
	public FadeGfx (SpriteRenderer r, DepthSorter ds, float from, float to, int frames, int delay, bool destroy) {
		this.r = r;
		this.ds = ds;
		this.from = from;
		this.to = to;
		this.frames = frames;
		this.delay = delay;
		this.destroy = destroy;
		transform = r.transform;
	}
	
	public override void Main () {
		if (delay > 0) {
			delay--;
			return;
		}
		frame++;
		SetAlpha(r, Mathf.Lerp(from, to, frame / (float)frames));
		if (frame >= frames) Kill(true);
	}
	
	public override void Kill (bool pool) {
		SetAlpha(r, to);
		if (destroy) {
			destroy = false;
			Tile.gc.DestroySpriteObj(r, ds);
		}
		active = false;
	}
}
