using UnityEngine;

public class EaseGfx : Gfx {
	public delegate float Ease (float t, float b, float c, float d);
	public enum Transit { POSITION }
	
	public Ease ease;
	public Vector3 from, to;
	public int frames, frame;
	
	public EaseGfx (GameObject obj, Vector3 from, Vector3 to, Ease ease, int frames, Transit transit) {
		transform = obj.transform;
		this.from = from;
		this.to = to;
		this.ease = ease;
		this.frames = frames;
	}
	
	public override void Main () {
		frame++;
		Vector3 c = to - from;
		transform.localPosition = new Vector3(ease(frame, from.x, c.x, frames), ease(frame, from.y, c.y, frames), ease(frame, from.z, c.z, frames));
		if (frame >= frames) active = false;
	}
	
	public override void Kill (bool pool) {
		frame = frames - 1;
		Main();
	}
}
