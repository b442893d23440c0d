/*
 * Uses each child as a selection box with its renderer hidden. Rotate takes the box at
 * currentSelection, reparents the cubes overlapping it, tweens its local z rotation with DOTween
 * and gives the cubes back to cubeParent when the tween ends.
 */
using DG.Tweening;
using UnityEngine;

public class Selections : MonoBehaviour {
    Transform[] selections;
    MeshRenderer[] renderers;
    public int currentSelection;

    public LayerMask cubeMask;
    bool rotating;
    public Collider[] selectedCubes;
    public Transform cubeParent;

    public int clickAmount;
    public static Selections instance;
    private void Awake() {
        instance = this;
    }
    void Start() {
        Initialize();
    }
    public void Initialize() {
        selections = new Transform[transform.childCount];
        renderers = new MeshRenderer[transform.childCount];
        for (int i = 0; i < transform.childCount; i++) {
            selections[i] = transform.GetChild(i);
        }

        for (int i = 0; i < selections.Length; i++) {
            renderers[i] = selections[i].GetComponent<MeshRenderer>();
            renderers[i].enabled = false;
        }
    }
    public void Rotate(float angleMultiplier) {
        // The rotating flag is set here and cleared on completion, so a call while the box still
        // turns is ignored.
        if (rotating) return;
        rotating = true;

        Transform t = selections[currentSelection];
        SelectChildren(t);
        // Turns 90 degrees times the multiplier over 0.2 seconds: -1 gives a quarter turn
        // backwards, and 2 gives a half turn.
        t.DOLocalRotate(t.localEulerAngles + new Vector3(0, 0, 90 * angleMultiplier), 0.2f).SetEase(Ease.InOutCirc).OnComplete(() => {
            // Releasing only on completion keeps the cubes parented to the box for the whole turn.
            ReleaseChildren();
            rotating = false;
        });
    }

    public void SelectChildren(Transform select) {
        selectedCubes = GetCurrentSelection(select);
        for (int i = 0; i < selectedCubes.Length; i++) {
            selectedCubes[i].transform.SetParent(select, true);
        }

    }

    public void ReleaseChildren() {

        for (int i = 0; i < selectedCubes.Length; i++) {
            selectedCubes[i].transform.SetParent(cubeParent);
        }
    }



    public Collider[] GetCurrentSelection() {
        Transform current = selections[currentSelection];
        // Half extents are half of localScale, so a box's scale is read as its full size in world
        // units, without any parent scale applied.
        return Physics.OverlapBox(current.position, current.localScale * 0.5f, current.rotation, cubeMask);
    }
    public Collider[] GetCurrentSelection(Transform selectBox) {
        return Physics.OverlapBox(selectBox.position, selectBox.localScale * 0.5f, selectBox.rotation, cubeMask);
    }
}
