/*
 * Queues sounds to play in Main; each call plays every queued sound whose delay is spent, so a
 * delay of 2 plays on the third call.
 */
using System.Collections.Generic;
using UnityEngine;

public static class SoundManager {
	// Sounds this many tiles or more from the player are not heard.
	public const int HEAR_DIST = 12;
	
	public class Sound {
		public string name;
		public float volume;
		public int delay;
	}
	
	public static List<Sound> queue = new List<Sound>();
	
	public static void QueueDistSound (string name, int dist, string alt = "", float volume = 1) {
		if (dist >= HEAR_DIST) return;
		// Volume falls linearly with distance: dist 6 gives half volume, dist 11 one twelfth.
		QueueDelaySound(name, volume * (1 - dist / (float)HEAR_DIST), 0);
	}
	
	public static void QueueDelaySound (string name, float volume, int delay) {
		queue.Add(new Sound { name = name, volume = volume, delay = delay });
	}
	
	public static void Main () {
		// A copy, so removing sounds inside the loop is allowed.
		foreach (Sound s in queue.ToArray()) {
			if (s.delay-- > 0) continue;
			queue.Remove(s);
			AudioSource.PlayClipAtPoint(new AudioClip(s.name), Vector3.zero, s.volume);
		}
	}
}
