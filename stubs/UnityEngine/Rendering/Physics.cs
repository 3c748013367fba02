// Part of the engine stand-in (stubs/UnityEngine): colliders and Physics — colliders keep their shape; nothing is simulated, so a raycast hits nothing.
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
        /// <summary>Nothing is simulated: the ray hits nothing.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            return false;
        }
    }
}
