using UnityEngine;

public class Gfx {
	public Transform transform;
	public bool active = true;
	
	public virtual void Main () {}
	
	public virtual void Kill (bool pool) {
		active = false;
	}
	
	protected static void SetAlpha (SpriteRenderer r, float a) {
		Color c = r.color;
		c.a = a;
		r.color = c;
	}
}
