/*
 * Shows the mesh tinted with a requested color, and hides it again after restoring the material
 * color read in Awake.
 */
using UnityEngine;

public class Overlay : MonoBehaviour
{
    #region Variables
    private MeshRenderer rend;

    Color origColor;
    #endregion

    #region MethodDefinitions
    void Awake()
    {
        // get mesh renderer
        rend = GetComponent<MeshRenderer>();
        // Reading material gives this renderer its own material instance, so recoloring leaves
        // other objects unchanged.
        origColor = rend.material.color;
    }

    public void ChangeColor(Color color)
    {
        rend.material.color = color;
        rend.enabled = true;
    }

    public void Hide()
    {
        rend.material.color = origColor;
        rend.enabled = false;
    }
    #endregion
}
