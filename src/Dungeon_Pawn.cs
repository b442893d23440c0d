using UnityEngine;

public class Dungeon_Pawn : Unit {

	protected void Start() {
		inventory = new Inventory(this);
		// extents and pos are computed but not used.
		Vector3 extents = GetComponentInChildren<SkinnedMeshRenderer>().bounds.extents;
		cubeMask = 1 << LayerMask.NameToLayer("Cube");
		tileMask = 1 << LayerMask.NameToLayer("Tile");
		Vector3 pos = transform.position;
	}

	protected override void TurnBehavior() {
	}
}
