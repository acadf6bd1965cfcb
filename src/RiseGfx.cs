using UnityEngine;

// A new room's tile starts DROP px below its place and, after delay frames, rises into it over FRAMES.
public class RiseGfx : Gfx {
	public const float DROP = 8;
	public const int FRAMES = 6;
	
	public SpriteRenderer r;
	public Vector3 home;
	public bool fadeIn;
	public int delay, frame;
	
	public RiseGfx (SpriteRenderer r, DepthSorter ds, int delay, bool fadeIn) {
		this.r = r;
		this.delay = delay;
		this.fadeIn = fadeIn;
		transform = r.transform;
		home = transform.localPosition;
		Set(0);
	}
	
	void Set (float t) {
		transform.localPosition = home + Vector3.down * (DROP * (1 - t));
		if (fadeIn) SetAlpha(r, t);
	}
	
	public override void Main () {
		if (delay > 0) {
			delay--;
			return;
		}
		frame++;
		Set(frame / (float)FRAMES);
		if (frame >= FRAMES) active = false;
	}
	
	public override void Kill (bool pool) {
		Set(1);
		active = false;
	}
}
