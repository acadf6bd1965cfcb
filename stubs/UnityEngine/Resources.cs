// Stand-in for the Unity engine: only what the game calls; nothing is drawn.
using System;
using System.IO;

namespace UnityEngine;

public class TextAsset : Object {
	public string text { get; }

	public TextAsset(string text) { this.text = text; }
}

public static class Resources {
	public static Object Load(string path, Type type) {
		// Only TextAsset loads here; Unity loads other asset types too.
		if (type != typeof(TextAsset)) return null;
		string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
		foreach (string ext in new[] { ".xml", ".txt" })
			if (File.Exists(file + ext))
				return new TextAsset(File.ReadAllText(file + ext)) { name = Path.GetFileNameWithoutExtension(file) };
		return null;
	}
}

public class WWW {
	public bool isDone;
	public string error;
	public string text;

	// reads the file at once
	public WWW(string url) {
		if (url.StartsWith("file://")) url = url.Substring(7);
		try {
			text = File.ReadAllText(url);
		} catch (Exception e) {
			error = e.Message;
		}
		isDone = true;
	}
}

public enum RuntimePlatform { WindowsPlayer, LinuxPlayer }

public static class Application {
	/// <summary>
	/// Always LinuxPlayer here, unlike Unity.
	/// </summary>
	public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
	public static string dataPath => AppContext.BaseDirectory;
}

public static class Debug {
	public static void Log(object message) => Console.WriteLine(message);
}
