using UnityEngine;
using UnityEngine.UI;

public static class CheapoText {
	public static Text AddTo (GameObject canvas, string text, Color color, Vector3 position, Vector2 size, int fontSize) {
		GameObject obj = new GameObject("text");
		obj.transform.SetParent(canvas.transform);
		Text t = obj.AddComponent<Text>();
		t.text = text;
		t.color = color;
		t.fontSize = fontSize;
		obj.transform.localPosition = position;
		return t;
	}
}
