/*
 * Keeps a staircase's children hidden until Unlock, which shows them, hides the tile beneath and
 * hands that tile the stairs' mesh; Descend then moves one floor per unlock.
 */
using UnityEngine;

public class Stairs : MonoBehaviour
{
    public static Stairs instance;

    public MeshRenderer stairMesh;
    public bool unlocked;

    void Start()
    {
        instance = this;
        Initialize();
    }

    public void Initialize()
    {
        ToggleChildren(false);
    }

    public void Unlock()
    {
        unlocked = true;
        ToggleChildren(true);
        HideTile();
    }

    public void Descend()
    {
        // Descending is refused while locked, and clearing the flag after the floor change makes
        // later calls do nothing until Unlock runs again.
        if(!unlocked) { return; }

        SurvivalManager.manager.NextFloor();
        unlocked = false;
    }

    void HideTile()
    {
        LayerMask mask = 1 << LayerMask.NameToLayer("Tile");

        BoxCollider col = GetComponent<BoxCollider>();

        // The box uses the collider's own center, scaled size and rotation, so it follows the
        // stairs' orientation.
        Collider[] found = Physics.OverlapBox(transform.TransformPoint(col.center), Vector3.Scale(col.size, transform.lossyScale) * 0.5f, transform.rotation, mask);

        for (int i = 0; i < found.Length; i++)
        {
            if(found[i].gameObject != this.gameObject)
            {
                if(found[i].GetComponent<RubricTile>() != null)
                {
                    found[i].GetComponent<Renderer>().enabled = false;
                    found[i].GetComponent<RubricTile>().OverrideRenderer(stairMesh);
                }
            }
        }

        // The collider serves only this scan.
        Destroy(col);
    }

    public void ToggleChildren(bool enabled)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(enabled);
        }
    }
}
