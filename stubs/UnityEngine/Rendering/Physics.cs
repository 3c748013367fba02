// Part of the engine stand-in (stubs/UnityEngine): colliders and Physics — colliders keep their shape; nothing is simulated; a raycast hits the nearest collider's box on its way.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        /// <summary>The world box: the collider's own box moved and scaled with its object (rotation ignored).</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                Vector3 size = LocalSize;
                Vector3 center = LocalCenter;
                return new Bounds(
                    transform.position + Vector3.Scale(center, scale),
                    new Vector3(Mathf.Abs(size.x * scale.x), Mathf.Abs(size.y * scale.y), Mathf.Abs(size.z * scale.z)));
            }
        }

        internal virtual Vector3 LocalCenter
        {
            get { return Vector3.zero; }
        }

        internal virtual Vector3 LocalSize
        {
            get { return Vector3.zero; }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        internal override Vector3 LocalCenter
        {
            get { return center; }
        }

        internal override Vector3 LocalSize
        {
            get { return size; }
        }
    }

    public class MeshCollider : Collider
    {
    }

    public static class Physics
    {
        /// <summary>The nearest enabled, active collider whose world box the ray enters (or starts in).</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            bool hit = false;
            foreach (Collider collider in Object.FindObjectsOfType<Collider>())
            {
                float distance;
                if (collider.enabled && Enters(ray, collider.bounds, out distance) && (!hit || distance < hitInfo.distance))
                {
                    hitInfo = new RaycastHit { collider = collider, point = ray.GetPoint(distance), distance = distance };
                    hit = true;
                }
            }
            return hit;
        }

        /// <summary>Slab test: the distance along the ray at which it enters the box (0 if it starts inside).</summary>
        static bool Enters(Ray ray, Bounds box, out float distance)
        {
            float[] origin = { ray.origin.x, ray.origin.y, ray.origin.z };
            float[] direction = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] min = { box.min.x, box.min.y, box.min.z };
            float[] max = { box.max.x, box.max.y, box.max.z };
            float near = 0f;
            float far = float.MaxValue;
            for (int axis = 0; axis < 3; axis++)
            {
                if (direction[axis] == 0f)
                {
                    if (origin[axis] < min[axis] || origin[axis] > max[axis])
                    {
                        distance = 0f;
                        return false;
                    }
                    continue;
                }
                float t1 = (min[axis] - origin[axis]) / direction[axis];
                float t2 = (max[axis] - origin[axis]) / direction[axis];
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            distance = near;
            return near <= far;
        }
    }
}
