using UnityEngine;

/// <summary>
/// Moves the object this script is attached to to area of the screen above health toggle, to represent Enemy Action Icons over the center cube.
/// </summary>
[ExecuteInEditMode]
public class UiToWorldSpace : MonoBehaviour
{
    void Update()
    {
        // Viewport (0.95, 0.05) is the bottom-right corner, placed 10 units in front of the
        // camera.
        transform.position = Camera.main.ViewportToWorldPoint(new Vector3(0.95f, 0.05f, 10));
    }
}
