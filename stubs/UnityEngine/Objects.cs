// Stand-in for the Unity engine: only what the game calls; nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

public class Object {
	public virtual string name { get; set; }

	/// <summary>
	/// Only detaches a GameObject from its parent here; Unity destroys the object.
	/// </summary>
	public static void Destroy(Object obj) {
		if (obj is GameObject go) go.transform.SetParent(null);
	}
}

public class GameObject : Object {
	internal List<Component> components = new List<Component>();

	public Transform transform { get; }

	public GameObject(string name = "GameObject") {
		this.name = name;
		transform = AddComponent<Transform>();
	}

	public T AddComponent<T>() where T : Component, new() {
		T c = new T();
		c.gameObject = this;
		components.Add(c);
		return c;
	}

	public T GetComponent<T>() where T : Component {
		foreach (Component c in components)
			if (c is T t) return t;
		return null;
	}
}

public class Component : Object {
	public GameObject gameObject { get; internal set; }
	public Transform transform => gameObject.transform;
	public override string name { get => gameObject.name; set => gameObject.name = value; }
}

public class Behaviour : Component { }

public class MonoBehaviour : Behaviour { }

public class Transform : Component, IEnumerable {
	List<Transform> children = new List<Transform>();

	public Vector3 localPosition { get; set; }
	public Quaternion localRotation { get; set; } = Quaternion.identity;
	public Transform parent { get; private set; }

	/// <summary>
	/// Keeps localPosition as it is; Unity's SetParent(p) changes it to keep the world position.
	/// </summary>
	public void SetParent(Transform p) {
		parent?.children.Remove(this);
		parent = p;
		p?.children.Add(this);
	}

	public IEnumerator GetEnumerator() => new List<Transform>(children).GetEnumerator();
}

public class Renderer : Component {
	public string sortingLayerName { get; set; }
	public int sortingOrder { get; set; }
	public bool enabled { get; set; } = true;
}

public class SpriteRenderer : Renderer {
	public Sprite sprite { get; set; }
	public Color color { get; set; } = Color.white;
}

public class Sprite : Object {
	public Sprite(string name) { this.name = name; }
}

public class Camera : Behaviour {
	public Color backgroundColor { get; set; }
	public float orthographicSize { get; set; }
}

public class AudioClip : Object {
	public AudioClip(string name) { this.name = name; }
}

public class AudioSource : Behaviour {
	/// <summary>
	/// Only prints the clip name, ignoring position and volume; Unity plays the sound.
	/// </summary>
	public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f) {
		Console.WriteLine("sound: " + clip.name);
	}
}
