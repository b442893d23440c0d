/*
 * Drives one board tile. At start it either queues itself for deletion when another tile covers it
 * or, in encounter mode, may spawn an obstacle or random decorations. Activate highlights the tile
 * and stores the unit whose click moves it here; OnMouseDown forwards that click, and Deactivate
 * restores the saved colour. GetSorroundingTiles finds free neighbours by raycasting on the Tile
 * layer.
 */
using System.Collections.Generic;
using UnityEngine;

public class RubricTile : MonoBehaviour {
	private MeshRenderer rend;
	private Color origColor;

	public bool selected;
	public Unit assignedUnit;
	public GameObject assignedObstacle;
	public Item assignedItem;
	public CoinPile coins;
	private Unit selector;

	public MeshRenderer highlight;

	public enum Environment { Grass, Desert, Snow }
	bool checkingOverlap;

	List<GameObject> decorations;

	public enum DungeonTileType { Encounter, Camp, Shop, Smith, None }
	public DungeonTileType tileType;
	// Start is called before the first frame update
	void Start() {
		rend = GetComponent<MeshRenderer>();
		origColor = rend.material.color;
		// The highlight is always read from the second child, replacing any value set on the
		// public field.
		highlight = transform.GetChild(1).GetComponent<MeshRenderer>();
		highlight.enabled = false;
		decorations = new List<GameObject>();
		if (!DisableIfCovered()) {
			if (TurnManager.Mode == TurnManager.GameMode.Encounter) {
				if (Assignable()) {
					// Random.Range with ints excludes the top, giving 0 to 20, so only 19 or 20
					// pass, 2 chances in 21. An obstacle tile then gets no decorations, and with a
					// save loaded no obstacle is rolled here.
					if (SaveLoadSystem.currentSave == null && Random.Range(0,21) > 18) {
						AddObstacle();
						return;
					}
					DecorateTile();
				}
			}
		}
	}
	public bool DisableIfCovered() {
		RaycastHit hit;
		LayerMask tileMask = 1 << LayerMask.NameToLayer("Tile");
		// A tile hit within 2 units along forward plus up counts as covering this one; the tile is
		// added to CubeManager's deletion list rather than removed here.
		if (Physics.Raycast(transform.position, transform.forward + transform.up, out hit, 2.0f, tileMask)) {
			CubeManager.instance.tilesToDelete.Add(this);
			return true;
		}
		return false;
	}
	public void OverrideRenderer(MeshRenderer overrideRend) {
		rend = overrideRend;
		// Recaptured so that Deactivate and ChangeColor() restore the new renderer's colour.
		origColor = rend.material.color;
	}

	public bool Assignable() {
		// Items and coins do not make a tile unavailable.
		return assignedUnit == null && assignedObstacle == null;
	}

	void OnMouseDown() {
		if (selected) {
			selector.MoveToNewTile(transform);
		}
	}
	public Transform[] GetSorroundingTiles() {
		List<Transform> ts = new List<Transform>();
		RaycastHit hit;
		LayerMask tileMask = 1 << LayerMask.NameToLayer("Tile");
		ts.Add(transform);
		// Each ray takes only the first tile it hits within 50 units, in four diagonal and four
		// straight directions. An occupied hit is left out, not looked past, so the array holds
		// this tile plus up to eight free ones.
		if (Physics.Raycast(transform.position, transform.forward + transform.right, out hit, 50.0f, tileMask)) {
			if (hit.collider.GetComponent<RubricTile>().Assignable()) {
				ts.Add(hit.transform);
			}
		}
		if (Physics.Raycast(transform.position, -transform.forward + transform.right, out hit, 50.0f, tileMask)) {
			if (hit.collider.GetComponent<RubricTile>().Assignable()) {
				ts.Add(hit.transform);
			}
		}
		if (Physics.Raycast(transform.position, -transform.right - transform.forward, out hit, 50.0f, tileMask)) {
			if (hit.collider.GetComponent<RubricTile>().Assignable()) {
				ts.Add(hit.transform);
			}
		}
		if (Physics.Raycast(transform.position, -transform.right + transform.forward, out hit, 50.0f, tileMask)) {
			if (hit.collider.GetComponent<RubricTile>().Assignable()) {
				ts.Add(hit.transform);
			}
		}
		if (Physics.Raycast(transform.position, transform.forward, out hit, 50.0f, tileMask)) {
			if (hit.collider.GetComponent<RubricTile>().Assignable()) {
				ts.Add(hit.transform);
			}
		}
		if (Physics.Raycast(transform.position, -transform.forward, out hit, 50.0f, tileMask)) {
			if (hit.collider.GetComponent<RubricTile>().Assignable()) {
				ts.Add(hit.transform);
			}
		}
		if (Physics.Raycast(transform.position, transform.right, out hit, 50.0f, tileMask)) {
			if (hit.collider.GetComponent<RubricTile>().Assignable()) {
				ts.Add(hit.transform);
			}
		}
		if (Physics.Raycast(transform.position, -transform.right, out hit, 50.0f, tileMask)) {
			if (hit.collider.GetComponent<RubricTile>().Assignable()) {
				ts.Add(hit.transform);
			}
		}
		return ts.ToArray();
	}

	public void Activate(Unit _selector) {

		if (!Assignable()) {
			// A tile holding a unit of the current unit's team is left unselected; another team's
			// tile turns red, and a free one turns white.
			if (assignedUnit.teamIndex == Selector.currentUnit.teamIndex) {
				return;
			} else {
				ChangeColor(Color.red);
			}
		} else {
			ChangeColor(Color.white);
		}
		highlight.enabled = true;
		selected = true;
		selector = _selector;
	}
	public void Activate(Unit _selector, bool attackOnly) {
		if (!Assignable()) {
			if (assignedUnit.teamIndex == Selector.currentUnit.teamIndex) {
				return;
			} else {
				ChangeColor(Color.red);
			}
		} else {
			ChangeColor(Color.white);
		}
		highlight.enabled = true;
		selected = true;
		selector = _selector;
	}
	public void Deactivate() {
		highlight.enabled = false;
		rend.material.color = origColor;
		selected = false;
		// Clearing the selector stops OnMouseDown from moving anyone here.
		selector = null;
	}
	public void ChangeColor(Color? color = null) {
		if (color == null) {
			color = origColor;
		}
		Color c = (Color)color;
		// Only the highlight gets alpha 0.66: Color.red becomes (1, 0, 0, 0.66) there while the
		// tile keeps (1, 0, 0, 1).
		c.a = 0.66f; 
		highlight.material.color = c;
		rend.material.color = (Color)color;
	}
	void AddObstacle() {
		int obstacleIndex = Random.Range(0, CubeManager.instance.obstaclesProps.Length);
		// The index is passed on so the obstacle records which prop it came from.
		GameObject obstacle = Instantiate(CubeManager.instance.obstaclesProps[obstacleIndex]);
		AddObstacle(obstacle, obstacleIndex);
	}
	public void AddObstacle(GameObject obstacle, int index) {
		Obstacle obstacleBehaviour = obstacle.GetComponent<Obstacle>();
		obstacleBehaviour.obstacleIndex = index;
		obstacleBehaviour.assignedTile = transform;
		obstacle.transform.SetParent(transform);
		Vector3 pos = transform.position;
		pos += transform.up * 0.05f;
		obstacle.transform.position = pos;
		obstacle.transform.rotation = transform.rotation * Quaternion.Euler(Vector3.right * -90);
		assignedObstacle = obstacle;
	}

	void DecorateTile() {	
		foreach (GameObject decoration in decorations) {
			Destroy(decoration);
		}
		decorations = new List<GameObject>();
		// Yields -1 to 2, so the loop places no decoration for half the rolls and one or two
		// otherwise.
		int amount = Random.Range(0, 4) - 1;
		for (int i = 0; i < amount; i++) {
			GameObject decoration = Instantiate(CubeManager.instance.decorationProps[Random.Range(0, CubeManager.instance.decorationProps.Length)]);
			BoxCollider coll = GetComponent<BoxCollider>();
			decoration.transform.SetParent(transform);
			Vector3 pos = transform.position;
			pos += transform.up * 0.05f;
			// The offset reaches a third of the collider's full size each way: with size.x 1, it
			// ranges from -0.33 to 0.33 along right.
			pos += transform.right * (Random.Range(-coll.size.x, coll.size.x) * 0.33f);
			pos += transform.forward * (Random.Range(-coll.size.z, coll.size.z) * 0.33f);
			decoration.transform.position = pos;
			decoration.transform.rotation = transform.rotation * Quaternion.Euler(Vector3.right * -90);
			decorations.Add(decoration);
		}
	}

	public void SetDungeonTileType(DungeonTileType type) { 
		tileType = type;
		switch (type) {
			case DungeonTileType.Camp:
				ChangeColor(Color.cyan);
				// origColor is overwritten after painting so that Deactivate returns to the type's
				// colour instead of the material's.
				origColor = Color.cyan;
				break;
			case DungeonTileType.Shop:
				ChangeColor(Color.green);
				origColor = Color.green;
				break;
			case DungeonTileType.Encounter:
				ChangeColor(Color.red);
				origColor = Color.red;
				break;
			case DungeonTileType.Smith:
				ChangeColor(Color.yellow);
				origColor = Color.yellow;
				break;
			case DungeonTileType.None:
				break;
		}
	}
}
