// Stand-in for Unity's Renderer, SpriteRenderer, MeshRenderer, MeshFilter and Mesh. Nothing is drawn; bounds are real.
namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        [SerializeField] Material m_Material;
        Material _instance;

        public Material sharedMaterial { get => m_Material; set => m_Material = value; }
        // As in Unity, the first read makes this renderer its own copy of the shared material.
        public Material material { get { if (m_Material != null && m_Material != _instance) m_Material = _instance = new Material(m_Material); return m_Material; } }
        public Bounds bounds => LocalBounds(out Bounds b) ? WorldBox(transform, b.center, b.size) : new Bounds(transform.position, Vector3.zero);
        internal virtual bool LocalBounds(out Bounds b) { b = default; return false; }

        // The world axis-aligned box around a box given in t's local space.
        internal static Bounds WorldBox(Transform t, Vector3 aCenter, Vector3 aSize)
        {
            Matrix4x4 m = t.localToWorldMatrix;
            Bounds tBox = new Bounds(m.MultiplyPoint3x4(aCenter), Vector3.zero);
            for (int i = 0; i < 8; i++)
                tBox.Encapsulate(m.MultiplyPoint3x4(aCenter + Vector3.Scale(aSize * 0.5f, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1))));
            return tBox;
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        internal override bool LocalBounds(out Bounds b) { b = sprite != null ? sprite.bounds : default; return sprite != null; }
    }

    public sealed class MeshRenderer : Renderer
    {
        internal override bool LocalBounds(out Bounds b)
        {
            Mesh m = GetComponent<MeshFilter>()?.sharedMesh;
            b = m != null ? m.bounds : default;
            return m != null;
        }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh;
        /// <summary>
        /// Unity's first read of mesh gives the filter its own copy of the shared mesh; here mesh
        /// reads and writes sharedMesh itself.
        /// </summary>
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
    }

    public sealed class Mesh : Object
    {
        Vector3[] _vertices = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        /// <summary>
        /// Assigning triangles leaves bounds unchanged here, while Unity recalculates the bounds on
        /// that assignment.
        /// </summary>
        public int[] triangles = new int[0];
        public Bounds bounds;
        public Vector3[] vertices { get => _vertices; set { _vertices = value; RecalculateBounds(); } }
        public void RecalculateBounds()
        {
            bounds = _vertices.Length > 0 ? new Bounds(_vertices[0], Vector3.zero) : default;
            foreach (Vector3 v in _vertices) bounds.Encapsulate(v);
        }
    }
}
