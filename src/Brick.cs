/*
 * Solid blocker flagged PLAYER_IGNORE. A ShopKeeper also registers Purchase with the map's
 * purchase listeners to play its "yay" scene. Kill unregisters it so a removed keeper is not
 * called again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;

public class Brick : Tile {
	public bool solid;
	public Brick (string id, int x, int y, bool solid = true) : base (id, x, y) {
		this.solid = solid;
		if (solid) map.occupied[pos] = this;
		prop |= Prop.PLAYER_IGNORE;
		switch (this.id) {
		case "ShopKeeper":
			anim = map.AddAnim(renderer, depthSorter, Lib.inst.shopKeeperScenes, idN + "");
			map.purchaseListeners.Add(Purchase);
			break;
		}
	}
	
	public void Purchase () {
		anim.SetScene("yay"+idN, false);
	}
	
	public override void Kill (bool pool = true) {
		switch (id) {
		case "ShopKeeper":
			anim.active = false;
			map.purchaseListeners.Remove(Purchase);
			break;
		}
		base.Kill(pool);
	}
}
