/*
 * Marks a renderer for outlining. It adds itself to the OutlineEffect on every camera when enabled
 * and removes itself when disabled, and it also runs in the editor. The color value groups
 * outlines together.
 */
using System.Linq;
using UnityEngine;

namespace cakeslice
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(Renderer))]
    public class Outline : MonoBehaviour
    {
        // Color is used as a substitute for group ID
        public int color = 0;
        public bool eraseRenderer = false;
        public Renderer Renderer { get; private set; }

        void Awake()
        {
            this.Renderer = this.GetComponent<Renderer>();
        }

        void OnEnable()
        {
            // Only cameras in Camera.allCameras at this moment, which holds enabled cameras, get
            // the outline, and those without an OutlineEffect are skipped.
            var selectedCameras = Camera.allCameras.AsEnumerable().Select(c => c.GetComponent<OutlineEffect>()).Where(e => e != null);
            foreach (var effect in selectedCameras)
            {
                effect.AddOutline(this);
            }
        }

        void OnDisable()
        {
            var selectedCameras = Camera.allCameras.AsEnumerable().Select(c => c.GetComponent<OutlineEffect>()).Where(e => e != null);
            foreach (var effect in selectedCameras)
            {
                effect.RemoveOutline(this);
            }
        }
    }
}
