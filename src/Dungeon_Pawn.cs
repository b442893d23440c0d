/*
 * A Unit that builds its own inventory and layer masks on Start and takes no action on its turn.
 */
using UnityEngine;

public class Dungeon_Pawn : Unit {

	protected void Start() {
		inventory = new Inventory(this);
		cubeMask = 1 << LayerMask.NameToLayer("Cube");
		tileMask = 1 << LayerMask.NameToLayer("Tile");
	}

	protected override void TurnBehavior() {
	}
}
