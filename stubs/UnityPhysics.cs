// Stand-in for Unity's physics queries (UnityEngine): rays and sphere overlaps against box and sphere colliders,
// placed, turned and scaled by their transforms, and layers numbered by name.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
    }

    public abstract class Collider : Component
    {
        public Vector3 center;

        // The distance along the ray to the surface, or -1 (a collider that holds the ray's origin is not hit).
        internal abstract float Cast(Ray ray);
        internal abstract bool Overlaps(Vector3 position, float radius);
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        internal override float Cast(Ray ray)
        {
            Vector3 o = transform.InverseTransformPoint(ray.origin);
            Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
            float near = float.MinValue, far = float.MaxValue;
            bool inside = true;
            for (int i = 0; i < 3; i++)
            {
                float min = center[i] - size[i] / 2, max = center[i] + size[i] / 2;
                inside &= o[i] > min && o[i] < max;
                if (d[i] == 0)
                {
                    if (o[i] < min || o[i] > max)
                    {
                        return -1;
                    }
                    continue;
                }
                float a = (min - o[i]) / d[i], b = (max - o[i]) / d[i];
                near = Mathf.Max(near, Mathf.Min(a, b));
                far = Mathf.Min(far, Mathf.Max(a, b));
            }
            return inside || near > far || near < 0 ? -1 : near;
        }

        internal override bool Overlaps(Vector3 position, float radius)
        {
            Vector3 p = transform.InverseTransformPoint(position), h = size / 2;
            Vector3 q = new Vector3(Mathf.Clamp(p.x, center.x - h.x, center.x + h.x), Mathf.Clamp(p.y, center.y - h.y, center.y + h.y), Mathf.Clamp(p.z, center.z - h.z, center.z + h.z));
            return (transform.TransformPoint(q) - position).magnitude < radius;
        }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        float WorldRadius()
        {
            Vector3 s = transform.lossyScale;
            return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
        }

        internal override float Cast(Ray ray)
        {
            Vector3 oc = ray.origin - transform.TransformPoint(center);
            float r = WorldRadius(), b = Vector3.Dot(oc, ray.direction), c = Vector3.Dot(oc, oc) - r * r, disc = b * b - c;
            return c <= 0 || disc < 0 || -b - Mathf.Sqrt(disc) < 0 ? -1 : -b - Mathf.Sqrt(disc);
        }

        internal override bool Overlaps(Vector3 position, float radius)
        {
            return (position - transform.TransformPoint(center)).magnitude < WorldRadius() + radius;
        }
    }

    public static class Physics
    {
        static IEnumerable<Collider> Colliders(int layerMask)
        {
            return Engine.Active().Where(g => (layerMask & 1 << g.layer) != 0).SelectMany(g => g.components).OfType<Collider>();
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            Ray ray = new Ray(origin, direction);
            return Colliders(layerMask).Select(c => new { c, d = c.Cast(ray) }).Where(h => h.d >= 0 && h.d <= maxDistance)
                .Select(h => new RaycastHit { collider = h.c, distance = h.d, point = ray.origin + ray.direction * h.d }).ToArray();
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = RaycastAll(ray.origin, ray.direction, maxDistance, layerMask).OrderBy(h => h.distance).FirstOrDefault();
            return hitInfo.collider != null;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            return Colliders(layerMask).Where(c => c.Overlaps(position, radius)).ToArray();
        }
    }

    // Unity's layer settings are not written: each name gets its own number as it is met, from 8 on.
    public static class LayerMask
    {
        static Dictionary<string, int> layers = new Dictionary<string, int>();

        public static int NameToLayer(string layerName)
        {
            int layer;
            if (!layers.TryGetValue(layerName, out layer))
            {
                // Unity's NameToLayer returns -1 for a name not in the layer settings; here any
                // new name gets a new number, so -1 never comes back and the numbers rise past 31,
                // Unity's highest layer.
                layers[layerName] = layer = 8 + layers.Count;
            }
            return layer;
        }
    }
}
