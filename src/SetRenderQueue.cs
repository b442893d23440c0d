/*
 * Gives each material on this object's renderer the render queue at the same index in m_queues,
 * stopping at whichever of the two arrays is shorter.
 */
using UnityEngine;

[AddComponentMenu("Rendering/SetRenderQueue")]
public class SetRenderQueue : MonoBehaviour
{
    Renderer renderer;

    [SerializeField]
    protected int[] m_queues = new int[] { 3000 }; 

    protected void Awake()
    {
        renderer = GetComponent<Renderer>();

        var materials = renderer.materials;
        for (var i = 0; i < materials.Length && i < m_queues.Length; ++i)
        {
            materials[i].renderQueue = m_queues[i];
        }
    }
}
