// Stands in for Unity's renderers, materials, sprites, audio, particles, canvas groups and text
// assets: they keep the values they are given; nothing is drawn or played.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        public Color color = Color.white;
        public int renderQueue = 2000;

        public Material() { }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            renderQueue = source.renderQueue;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        [SerializeField] Material m_SharedMaterial;
        Material instance;

        public Material sharedMaterial
        {
            get { return m_SharedMaterial; }
            set { m_SharedMaterial = value; instance = null; }
        }

        // The first read makes this renderer's own copy, as in Unity.
        public Material material
        {
            get
            {
                if (instance == null)
                {
                    instance = m_SharedMaterial == null ? new Material() : new Material(m_SharedMaterial);
                    m_SharedMaterial = instance;
                }
                return instance;
            }
            set { sharedMaterial = value; }
        }

        public Material[] materials { get { return new[] { material }; } }

        public Bounds bounds
        {
            get
            {
                BoxCollider box = GetComponent<BoxCollider>();
                if (box != null) return box.bounds;
                // Without a box collider the mesh is taken as a unit cube scaled by the transform;
                // Unity uses the mesh's real bounds.
                return new Physics.Obb(transform.position, transform.rotation, transform.lossyScale * 0.5f).Aabb();
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        public Vector3[] positions = new Vector3[0];

        public int positionCount { get { return positions.Length; } }

        public void SetPositions(Vector3[] points) { positions = (Vector3[])points.Clone(); }
    }

    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool isPlaying;

        /// <summary>
        /// isPlaying stays true until set back; Unity clears it when the clip ends and does not set
        /// it without a clip.
        /// </summary>
        public void Play() { isPlaying = true; }
    }

    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position;
            public float remainingLifetime;
        }

        const float Lifetime = 5f;
        public bool isPlaying;
        List<Particle> particles = new List<Particle>();
        float stamp;

        // Ages the particles by the time passed since the last call and drops the dead ones.
        void Age()
        {
            float dt = Time.time - stamp;
            stamp = Time.time;
            for (int i = particles.Count - 1; i >= 0; i--)
            {
                Particle p = particles[i];
                p.remainingLifetime -= dt;
                if (p.remainingLifetime <= 0) particles.RemoveAt(i); else particles[i] = p;
            }
        }

        public int particleCount { get { Age(); return particles.Count; } }

        public void Play() { isPlaying = true; }

        public void Stop() { isPlaying = false; }

        public void Emit(int count)
        {
            Age();
            isPlaying = true;
            for (int i = 0; i < count; i++)
                particles.Add(new Particle { position = transform.position, remainingLifetime = Lifetime });
        }

        public int GetParticles(Particle[] buffer)
        {
            Age();
            int n = System.Math.Min(buffer.Length, particles.Count);
            particles.CopyTo(0, buffer, 0, n);
            return n;
        }

        public void SetParticles(Particle[] buffer, int size)
        {
            Age();
            particles = new List<Particle>(buffer[..size]);
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    public class TextAsset : Object
    {
        public string text { get; }

        public TextAsset(string text) { this.text = text; }
    }
}
