using UnityEngine;

public class AnimScene {
	public Sprite[] frames;
	public int frameTime;
	public bool loop;
	
	public AnimScene (Sprite[] frames, int frameTime, bool loop) {
		this.frames = frames;
		this.frameTime = frameTime;
		this.loop = loop;
	}
}
