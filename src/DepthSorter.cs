using System.Collections.Generic;
using UnityEngine;

// Sorting order from screen y lowered by zPos: lower on screen, or higher zPos, draws in front.
public class DepthSorter {
	public SpriteRenderer r;
	public float zPos;
	public float y;
	public static DepthSorter last;
	public static List<DepthSorter> list = new List<DepthSorter>();
	public static bool lighting;
	
	public DepthSorter (SpriteRenderer r) {
		this.r = r;
	}
	
	public void Main () {
		y = r.transform.localPosition.y - zPos;
		r.sortingOrder = -Mathf.RoundToInt(y);
	}
}
