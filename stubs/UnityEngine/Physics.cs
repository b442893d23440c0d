// Stands in for Unity's physics queries (box colliders only) and its perspective camera.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool enabled = true;

        public abstract Bounds bounds { get; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        /// <summary>
        /// Computed even for a disabled collider or an inactive object; Unity gives an empty box
        /// then.
        /// </summary>
        public override Bounds bounds { get { return Physics.Box(this).Aabb(); } }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;

        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        const float Eps = 1e-4f;

        // An oriented box: centre, unit axes and half extents along them.
        internal struct Obb
        {
            public Vector3 c;
            public Vector3[] ax;
            public float[] h;

            public Obb(Vector3 center, Quaternion rot, Vector3 half)
            {
                c = center;
                ax = new[] { rot * Vector3.right, rot * Vector3.up, rot * Vector3.forward };
                h = new[] { Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z) };
            }

            public float Radius(Vector3 axis)
            {
                return h[0] * Math.Abs(Vector3.Dot(ax[0], axis)) + h[1] * Math.Abs(Vector3.Dot(ax[1], axis)) + h[2] * Math.Abs(Vector3.Dot(ax[2], axis));
            }

            public Bounds Aabb()
            {
                return new Bounds(c, new Vector3(Radius(Vector3.right), Radius(Vector3.up), Radius(Vector3.forward)) * 2f);
            }
        }

        internal static Obb Box(BoxCollider b)
        {
            Transform t = b.transform;
            return new Obb(t.TransformPoint(b.center), t.rotation, Vector3.Scale(b.size, t.lossyScale) * 0.5f);
        }

        static IEnumerable<BoxCollider> Candidates(int mask)
        {
            return Engine.Live<BoxCollider>().Where(b => b.enabled && b.gameObject.activeInHierarchy && (mask & (1 << b.gameObject.layer)) != 0);
        }

        // Distance along the unit direction d where the ray enters the box, or -1 for a miss or an
        // origin inside it; rays lying along a face (within Eps) miss it.
        static float Enter(Obb b, Vector3 o, Vector3 d)
        {
            Vector3 rel = o - b.c;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            bool inside = true;
            for (int i = 0; i < 3; i++)
            {
                float p = Vector3.Dot(rel, b.ax[i]), v = Vector3.Dot(d, b.ax[i]);
                if (Math.Abs(p) >= b.h[i] - Eps) inside = false;
                if (Math.Abs(v) < 1e-6f)
                {
                    if (Math.Abs(p) >= b.h[i] - Eps) return -1;
                    continue;
                }
                float t1 = (-b.h[i] - p) / v, t2 = (b.h[i] - p) / v;
                tmin = Math.Max(tmin, Math.Min(t1, t2));
                tmax = Math.Min(tmax, Math.Max(t1, t2));
            }
            if (inside || tmin > tmax || tmax <= Eps) return -1;
            return Math.Max(tmin, 0f);
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            Vector3 d = direction.normalized;
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (BoxCollider b in Candidates(layerMask))
            {
                float t = Enter(Box(b), origin, d);
                if (t >= 0 && t <= maxDistance)
                    hits.Add(new RaycastHit { collider = b, point = origin + d * t, distance = t });
            }
            return hits.ToArray();
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default(RaycastHit);
            bool found = false;
            foreach (RaycastHit h in RaycastAll(origin, direction, maxDistance, layerMask))
            {
                if (!found || h.distance < hitInfo.distance) hitInfo = h;
                found = true;
            }
            return found;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return RaycastAll(origin, direction, maxDistance, layerMask).Length > 0;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers)
        {
            return Candidates(layerMask).Where(b =>
            {
                Obb o = Box(b);
                Vector3 rel = position - o.c, closest = o.c;
                for (int i = 0; i < 3; i++)
                    closest += o.ax[i] * Math.Clamp(Vector3.Dot(rel, o.ax[i]), -o.h[i], o.h[i]);
                Vector3 gap = position - closest;
                return Vector3.Dot(gap, gap) <= radius * radius;
            }).ToArray<Collider>();
        }

        // Separating-axis test between two oriented boxes; boxes that only touch do not overlap.
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = DefaultRaycastLayers)
        {
            Obb q = new Obb(center, orientation, halfExtents);
            return Candidates(layerMask).Where(b =>
            {
                Obb o = Box(b);
                List<Vector3> axes = new List<Vector3>(q.ax.Concat(o.ax));
                foreach (Vector3 a in q.ax)
                    foreach (Vector3 c in o.ax)
                    {
                        Vector3 x = Vector3.Cross(a, c);
                        if (Vector3.Dot(x, x) > 1e-9f) axes.Add(x.normalized);
                    }
                Vector3 rel = o.c - q.c;
                return axes.All(a => Math.Abs(Vector3.Dot(rel, a)) < q.Radius(a) + o.Radius(a) - Eps);
            }).ToArray<Collider>();
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        public static Camera main
        {
            get { return Engine.Live<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera"); }
        }

        public static Camera[] allCameras
        {
            get { return Engine.Live<Camera>().Where(c => c.enabled && c.gameObject.activeInHierarchy).ToArray(); }
        }

        // World direction through a viewport point, scaled so that its depth along forward is 1.
        Vector3 ViewDir(float vx, float vy)
        {
            float tan = (float)Math.Tan(fieldOfView * Math.PI / 360.0);
            return transform.right * ((vx * 2f - 1f) * tan * aspect) + transform.up * ((vy * 2f - 1f) * tan) + transform.forward;
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            return transform.position + ViewDir(position.x, position.y) * position.z;
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
        }

        public Ray ScreenPointToRay(Vector3 pos)
        {
            Vector3 d = ViewDir(pos.x / Screen.width, pos.y / Screen.height);
            return new Ray(transform.position + d * nearClipPlane, d);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 rel = position - transform.position;
            float tan = (float)Math.Tan(fieldOfView * Math.PI / 360.0);
            float z = Vector3.Dot(rel, transform.forward);
            float x = Vector3.Dot(rel, transform.right) / (z * tan * aspect), y = Vector3.Dot(rel, transform.up) / (z * tan);
            return new Vector3((x + 1f) * 0.5f * Screen.width, (y + 1f) * 0.5f * Screen.height, z);
        }
    }
}
