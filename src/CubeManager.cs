/*
 * Builds the play cube as a grid of cubePrefab instances spaced by cubeSpacing and centred on its
 * origin. It records top-layer tiles as start tiles and bottom-layer tiles as door candidates,
 * restores saved obstacles, and lays out one SelectBox slab per slice along each axis. Awake
 * stores the original position, publishes the singleton and runs SetupCube, whose steps depend on
 * their order: SetCubeDimensions fills endTiles before PlaceDoor reads it, and GetAllTiles
 * collects tiles one frame later. SlideIn and SlideOut tween the cube 50 units vertically while
 * camera control is suspended.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class CubeManager : MonoBehaviour {

	public float cubeSpacing = 1.2f, selectorWidth = 1.1f, selectorScaling = 0.98f;
	public Vector3 maxDimensions = Vector3.one;
	public Material horizontalSelectMat, verticalSelectMat, forwardSelectMat;
	public GameObject[] obstaclesProps, decorationProps, propParticles;

	public Material[] tileMaterials;
	public Material faceMaterial;

	public Vector3 dimensions;
	public GameObject cubePrefab, selectionPrefab, doorPrefab;
	public static CubeManager instance;

	public GameObject[] environmentPrefabs;
	public static GameObject[] EnvironmentPrefabs;
	public GameObject[] environmentParticles;
	[HideInInspector] public List<RubricTile> startTiles;
	public List<RubricTile> tilesToDelete = new List<RubricTile>();
	private List<RubricTile> endTiles;

	private RubricTile[] tiles;
	private Side[] sides;

	/// <summary>
	/// Searches the scene for Selections on every access, so each use below repeats the lookup.
	/// </summary>
	private Transform selectionsParent { get { return FindObjectOfType<Selections>().transform; } }
	public Transform particleParent;

	private Vector3 origPosition;

	Ease easing = Ease.InOutCirc;

	/// <summary>
	/// Both objects snap to origPosition first, so the tween always starts from the rest position.
	/// The callback is tied to the cube's tween alone, and the particle tween runs for the same
	/// time.
	/// </summary>
	public void SlideOut(System.Action callback = null, float time = 0.75f) {
		particleParent.position = origPosition;
		transform.position = origPosition;

		CameraMovement.instance.HijackMovement(false);

		particleParent.DOMove(origPosition + Vector3.up * 50, time);
		transform.DOMove(origPosition + Vector3.up * 50, time).OnComplete(() => {
			CameraMovement.instance.ResumeControl(false);
			if(callback != null) {
				callback();
			}
		}).SetEase(easing);
	}

	/// <summary>
	/// Mirrors SlideOut: both objects start 50 units below the rest position and rise back to it.
	/// </summary>
	public void SlideIn(System.Action callback = null, float time = 0.75f) {
		particleParent.position = origPosition + Vector3.down * 50;
		transform.position = origPosition + Vector3.down * 50;

		CameraMovement.instance.HijackMovement(false);

		particleParent.DOMove(origPosition, time);
		transform.DOMove(origPosition, time).OnComplete(() => {
			CameraMovement.instance.ResumeControl(false);

			if(callback != null) {
				callback();
			}
		}).SetEase(easing);
	}
	
	void Awake() {
		origPosition = transform.position;
		instance = this;
		EnvironmentPrefabs = environmentPrefabs;
		SetupCube();
	}

	private void Start() {
        DungeonMaster.encounterAnchor = transform.parent;
    }

	public void SetupCube() {
        
        SetCubeDimensions(dimensions);
		PlaceDoor();
        StartCoroutine(GetAllTiles());
    }

	/// <summary>
	/// Yields one frame first, so entries added to tilesToDelete before the next frame are also
	/// stripped before tiles are collected.
	/// </summary>
	public IEnumerator GetAllTiles() {

		yield return null;
		
		foreach(RubricTile tile in tilesToDelete) {
			// Each queued tile loses its highlight, collider and RubricTile component, but its
			// GameObject stays. DestroyImmediate removes the component before the scene-wide
			// search below.
			Destroy(tile.highlight.gameObject);
			DestroyImmediate(tile.GetComponent<Collider>());
			DestroyImmediate(tile);
		}
		tilesToDelete = new List<RubricTile>();

		tiles = FindObjectsOfType<RubricTile>();

		UpdateSides();
	}

	void UpdateSides() {
		// Sides are found once and reused; later calls only refresh each Side's tile list.
		if(sides == null) {
			sides = FindObjectsOfType<Side>();
		}

		for(int i = 0; i < sides.Length; i++) {
			sides[i].tiles = sides[i].GetSide();
		}
	}

	public void SetCubeDimensions(Vector3 cubeDimensions) {
		instance = this;

		// Position, parent rotation and the selector parent are reset so that spawn positions and
		// the up and down raycasts work in an unrotated frame at the origin.
		transform.position = Vector3.zero;
		transform.parent.rotation = Quaternion.identity;
		selectionsParent.position = Vector3.zero;

		startTiles = new List<RubricTile>();
		endTiles = new List<RubricTile>();

		// Walks backwards with DestroyImmediate so child indices stay valid and old tiles are gone
		// before the raycasts below can hit them.
		for (int i = transform.childCount - 1; i >= 0; i--) {
			DestroyImmediate(transform.GetChild(i).gameObject);
		}

		for (int i = selectionsParent.childCount - 1; i >= 0; i--) {
			DestroyImmediate(selectionsParent.GetChild(i).gameObject);
		}

		List<GameObject> allTiles = new List<GameObject>();

		LayerMask tileMask = 1 << LayerMask.NameToLayer("Tile");

		for (int i = 0; i < cubeDimensions.x; i++) {
			for (int j = 0; j < cubeDimensions.y; j++) {
				for (int k = 0; k < cubeDimensions.z; k++) {
					// For example, 3 cubes per axis at spacing 1.2 spawn at 0, 1.2 and 2.4 on each
					// axis.
					Vector3 spawnpos = new Vector3(i, j, k) * cubeSpacing;
					GameObject cube = Instantiate(cubePrefab, spawnpos, Quaternion.identity, transform);
					allTiles.Add(cube);

					// tileMaterials needs at least one entry. The chosen tile material and
					// faceMaterial are applied only when both are set.
					Material tileMaterial = tileMaterials[Random.Range(0, tileMaterials.Length)];

					if(tileMaterial && faceMaterial != null) {
						RubricTile[] tiles = cube.GetComponentsInChildren<RubricTile>();
						foreach(RubricTile tile in tiles) {
							tile.GetComponent<Renderer>().material = tileMaterial;
							tile.transform.GetChild(0).GetComponent<Renderer>().material = faceMaterial;
						}
					}

					// maxDimensions ends up as the last spawn coordinate on each axis, (count - 1)
					// * spacing, so 2.4 in the example above, not the count.
					if (i == (cubeDimensions.x - 1)) {
						maxDimensions.x = spawnpos.x;
					}

					if (j == (cubeDimensions.y - 1)) {
						maxDimensions.y = spawnpos.y;

						//store tiles only in the top layer as appropraite for start tiles
						RaycastHit hit;
						// Top-layer cubes probe upward for their top tile, which becomes a
						// candidate start tile; bottom-layer cubes probe downward for door
						// candidates. With one layer a cube is both, so endTiles is never empty.
						if(Physics.Raycast(spawnpos, Vector3.up, out hit, 3f, tileMask)) {
							RubricTile tile = hit.transform.GetComponent<RubricTile>();
							
							startTiles.Add(tile);
						}
					}
					//store tiles only in the bottom layer as appropraite for end tiles
					if (j == 0) {
						RaycastHit hit;
						// Probes downward up to 3 units on the Tile layer for the cube's bottom
						// tile.
						if(Physics.Raycast(spawnpos, -Vector3.up, out hit, 3f, tileMask)) {
							RubricTile tile = hit.transform.GetComponent<RubricTile>();
							
							endTiles.Add(tile);
						}
					}

					if (k == cubeDimensions.z - 1) {
						maxDimensions.z = spawnpos.z;
					}
				}
			}
		}

		// Every cube shifts by half of maxDimensions, so 0..2.4 becomes -1.2..1.2 and the grid is
		// centred. The tile lists were already filled before this shift.
		for (int i = 0; i < allTiles.Count; i++) {
			Vector3 offset = (maxDimensions) * 0.5f;
			allTiles[i].transform.position -= offset;
		}

		// Saved obstacles come back only for an Encounter floor. Each is rebuilt from
		// obstaclesProps by its stored index and attached to the tile within 0.1 of its saved
		// position, a lookup that runs after centring.
		if(SaveLoadSystem.currentSave != null && SaveLoadSystem.currentSave.floor == DungeonMaster.FloorType.Encounter) {
			for(int i = 0; i < SaveLoadSystem.currentSave.obstacles.Length; i++) {
                SaveLoadSystem.SaveData.ObstacleState state = SaveLoadSystem.currentSave.obstacles[i];
                GameObject newObs = Instantiate(obstaclesProps[state.obstacleIndex]);

                Collider[] cols = Physics.OverlapSphere(state.assignedTilePosition.GetVector(), 0.1f, tileMask);
                RubricTile tile = null;
                if(cols.Length > 0) {
                    tile = cols[0].GetComponent<RubricTile>();
                }

                tile.AddObstacle(newObs, state.obstacleIndex);
            }
		}

		BuildSelectors(cubeDimensions);
		// Moves the slab parent by the same half-extent so the slabs line up with the centred
		// cubes.
		AdjustBox();
	}

	/// <summary>
	/// Builds one slab per slice along x, y and z, each centred on the other two axes. Slabs that
	/// are neither the first nor the last slice are flagged inMiddle.
	/// </summary>
	public void BuildSelectors(Vector3 cubeDimensions) {
		foreach(Transform s in selectionsParent) {
			// Destroy is deferred, so old slabs stay children until the end of the frame.
			Destroy(s.gameObject);
		}

		for(int i = 0; i < cubeDimensions.x; i++) {
			// With dimensions (3,3,3) and spacing 1.2, the x slab for i = 1 sits at (1.2,1.2,1.2),
			// spans 3*1.2*0.98 = 3.528 across z and y, is selectorWidth thick, and is turned 90
			// degrees about Y.
			Vector3 newPos = new Vector3(i, (cubeDimensions.y - 1) / 2f, (cubeDimensions.z - 1) / 2f) * cubeSpacing;
			SelectBox selector = Instantiate(selectionPrefab, newPos, Quaternion.identity, selectionsParent).GetComponent<SelectBox>();
			selector.transform.localScale = new Vector3(cubeDimensions.z * cubeSpacing * selectorScaling, cubeDimensions.y * cubeSpacing * selectorScaling, selectorWidth);
			selector.transform.localRotation = Quaternion.Euler(0, 90, 0);
			selector.direction = SelectBox.Direction.Vertical;
			selector.GetComponent<Renderer>().material = horizontalSelectMat;

			if(i > 0 && i < cubeDimensions.x - 1) {
				selector.inMiddle = true;
			}
		}

		for(int i = 0; i < cubeDimensions.y; i++) {
			Vector3 newPos = new Vector3((cubeDimensions.x - 1) / 2f, i, (cubeDimensions.z - 1) / 2f) * cubeSpacing;
			SelectBox selector = Instantiate(selectionPrefab, newPos, Quaternion.identity, selectionsParent).GetComponent<SelectBox>();
			selector.transform.localScale = new Vector3(cubeDimensions.x * cubeSpacing * selectorScaling, cubeDimensions.z * cubeSpacing * selectorScaling, selectorWidth);
			selector.transform.localRotation = Quaternion.Euler(90, 0, 0);
			selector.direction = SelectBox.Direction.Horizontal;
			selector.GetComponent<Renderer>().material = verticalSelectMat;

			if(i > 0 && i < cubeDimensions.y - 1) {
				selector.inMiddle = true;
			}
		}

		for(int i = 0; i < cubeDimensions.z; i++) {
			Vector3 newPos = new Vector3((cubeDimensions.x - 1) / 2f, (cubeDimensions.y - 1) / 2f, i) * cubeSpacing;
			SelectBox selector = Instantiate(selectionPrefab, newPos, Quaternion.identity, selectionsParent).GetComponent<SelectBox>();
			selector.transform.localScale = new Vector3(cubeDimensions.x * cubeSpacing * selectorScaling, cubeDimensions.y * cubeSpacing * selectorScaling, selectorWidth);
			selector.transform.localRotation = Quaternion.Euler(0, 0, 0);
			selector.direction = SelectBox.Direction.Forward;
			selector.GetComponent<Renderer>().material = forwardSelectMat;

			if(i > 0 && i < cubeDimensions.z - 1) {
				selector.inMiddle = true;
			}
		}

		// If the Selections singleton is not set yet, it is found by search, and it is initialised
		// only after all slabs exist.
		if (Selections.instance == null) {
			Selections.instance = FindObjectOfType<Selections>();
		}
		Selections.instance.Initialize();
	}

	public void AdjustBox() {
		Vector3 offset = (maxDimensions) * 0.5f;
		selectionsParent.position = -offset;
	}

	void PlaceDoor() {
		// Relies on endTiles from SetCubeDimensions. The door takes a random bottom tile's pose
		// and is parented to that tile.
		RubricTile tile = endTiles[Random.Range(0, endTiles.Count)];
		Instantiate(doorPrefab, tile.transform.position, tile.transform.rotation, tile.transform);
	}

	/// <summary>
	/// Needs tiles from GetAllTiles. It walks the copy backwards so RemoveAt skips nothing,
	/// dropping tiles that are not Assignable and, unless includeStartTiles is set, any tile whose
	/// transform instance ID matches a start tile.
	/// </summary>
	public RubricTile[] GetOpenTiles(bool includeStartTiles = false) {
		List<RubricTile> validTiles = new List<RubricTile>();
		validTiles.AddRange(tiles);

		//return only tiles that aren't already occupied
		for (int i = validTiles.Count - 1; i >= 0; i--) {
			if (!validTiles[i].Assignable()) {
				validTiles.RemoveAt(i);
				continue;
			}

			if(!includeStartTiles) {
				foreach (RubricTile tile in startTiles) {
					if (tile.transform.GetInstanceID() == validTiles[i].transform.GetInstanceID()) {
						validTiles.RemoveAt(i);
						break;
					}
				}
			}
		}

		return validTiles.ToArray();
	}

	/// <summary>
	/// Re-rolls a random start tile up to 20 times while it is not Assignable, then returns the
	/// last pick whatever its state. The chosen index is removed from startTiles so the same tile
	/// is not handed out again.
	/// </summary>
	public RubricTile GetStartTile() {
		int index = Random.Range(0, startTiles.Count);
		RubricTile validTile = startTiles[index];
		int attempts = 0;
		while(!validTile.Assignable() && attempts < 20) {
			attempts++;
			index = Random.Range(0, startTiles.Count);
			validTile = startTiles[index];
		}

		startTiles.RemoveAt(index);

		return validTile;
	}
}
