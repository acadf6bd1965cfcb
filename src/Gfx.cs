using UnityEngine;

public class Gfx {
	public Transform transform;
	public bool active = true;
	
	public virtual void Main () {}
	
	public virtual void Kill (bool pool) {
		active = false;
	}
}
