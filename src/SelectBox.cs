/*
 * Gathers cubes on the Cube layer inside this box, treating localScale as the box's full size, and
 * reparents them to it with world positions kept so they move together. ReleaseChildren hands them
 * back to the CubeManager's transform and needs SelectChildren to have run first.
 */
using UnityEngine;

public class SelectBox : MonoBehaviour {
    public enum Direction { Horizontal, Vertical, Forward}
    public Direction direction;
	
    public bool inMiddle;

    LayerMask cubeMask;

    Collider[] selectedCubes;

    Transform cubeParent;
    // Start is called before the first frame update
    void Start() {
        cubeMask = 1 << LayerMask.NameToLayer("Cube");
        cubeParent = FindObjectOfType<CubeManager>().transform;
	}

    public void SelectChildren() {
        selectedCubes = GetCurrentSelection();
        for (int i = 0; i < selectedCubes.Length; i++) {
            selectedCubes[i].transform.SetParent(transform, true);
        }

    }

    public void ReleaseChildren() {
        for (int i = 0; i < selectedCubes.Length; i++) {
            selectedCubes[i].transform.SetParent(cubeParent);
        }
    }

    public Collider[] GetCurrentSelection() {
        return Physics.OverlapBox(transform.position, transform.localScale * 0.5f, transform.rotation, cubeMask);
    }
}
