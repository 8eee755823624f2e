// Stand-in for Unity's 2D colliders: a box (size, centred) in the object's local space; bounds and OverlapPoint follow its transform.
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        internal virtual Vector2 Box => Vector2.zero;

        public Bounds bounds => Renderer.WorldBox(transform, Vector3.zero, Box);
        // A disabled or inactive collider is not in the physics world, so it overlaps nothing.
        public bool OverlapPoint(Vector2 point)
        {
            if (!isActiveAndEnabled) return false;
            Vector3 l = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
            return Mathf.Abs(l.x) <= Box.x * 0.5f && Mathf.Abs(l.y) <= Box.y * 0.5f;
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Vector2 Box => size;
    }
}
