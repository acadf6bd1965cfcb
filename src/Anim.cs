using System.Collections.Generic;
using UnityEngine;

// Plays scenes of a sprite sheet on a renderer; the GameController calls Main once a frame.
public class Anim {
	public SpriteRenderer renderer;
	public DepthSorter depthSorter;
	public Transform transform;
	public Dictionary<string, AnimScene> scenes;
	public AnimScene scene;
	public string sceneName;
	public int frame;
	public int frameCount;
	public bool active;
	public bool destroyOnFinish;
	public int sceneDelay;
	string delayedScene;
	string nextScene;
	System.Action onFinish;
	
	public Anim (SpriteRenderer renderer, DepthSorter depthSorter, Dictionary<string, AnimScene> scenes, string sceneSet) {
		this.renderer = renderer;
		this.depthSorter = depthSorter;
		this.scenes = scenes;
		transform = renderer.transform;
		active = true;
		if (sceneSet != null) SetScene(sceneSet);
	}
	
	public void SetScene (string name, bool keepFrame = false, string next = "", System.Action onFinish = null) {
		AnimScene s;
		if (name == null || !scenes.TryGetValue(name, out s)) return;
		scene = s;
		sceneName = name;
		if (keepFrame) frame %= scene.frames.Length;
		else frame = frameCount = 0;
		nextScene = next;
		this.onFinish = onFinish;
		renderer.sprite = scene.frames[frame];
	}
	
	public void DelayScene (int delay, string name, bool keepFrame) {
		sceneDelay = delay;
		delayedScene = name;
		// The delayed scene starts keeping the frame, so reset it now unless asked to keep it.
		if (!keepFrame) frame = frameCount = 0;
	}
	
	public void Main () {
		if (!active) return;
		if (sceneDelay > 0) {
			if (--sceneDelay > 0) return;
			// Without a delayed scene (Map.AddAnim's delay) the current scene starts now from frame 0.
			string delayed = delayedScene;
			delayedScene = null;
			if (delayed != null) SetScene(delayed, true);
			else if (scene != null) renderer.sprite = scene.frames[frame];
			return;
		}
		if (scene == null) return;
		if (++frameCount >= scene.frameTime) {
			frameCount = 0;
			if (++frame >= scene.frames.Length) {
				System.Action done = onFinish;
				onFinish = null;
				// A temp anim plays its scene once, even a looping one, then goes.
				if (destroyOnFinish) {
					active = false;
					Tile.gc.DestroySpriteObj(renderer, depthSorter);
				}
				else if (!string.IsNullOrEmpty(nextScene)) SetScene(nextScene);
				else frame = scene.loop ? 0 : frame - 1;
				if (done != null) done();
				if (!active) return;
			}
		}
		renderer.sprite = scene.frames[frame];
	}
}
