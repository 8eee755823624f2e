// Stand-in for Unity's Camera: a full-screen camera (orthographic or perspective) with Unity's screen/viewport/world mapping.
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5;
        public float aspect => (float)Screen.width / Screen.height;

        // The first enabled camera tagged MainCamera in the open scenes, or else the first enabled camera.
        public static Camera main
        {
            get
            {
                Camera tFirst = null;
                foreach (Camera c in FindObjectsOfType<Camera>())
                {
                    if (!c.enabled) continue;
                    if (c.CompareTag("MainCamera")) return c;
                    if (tFirst == null) tFirst = c;
                }
                return tFirst;
            }
        }

        // Half the view height at distance d in front of the camera (perspective: Unity's default 60 degree field of view).
        float HalfHeight(float d) => orthographic ? orthographicSize : d * Mathf.Tan(30 * Mathf.Deg2Rad);

        // z is the distance in front of the camera, as in Unity.
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float h = HalfHeight(v.z);
            return transform.position + transform.rotation * new Vector3((v.x * 2 - 1) * h * aspect, (v.y * 2 - 1) * h, v.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z));
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float h = HalfHeight(l.z);
            return new Vector3((l.x / (h * aspect) + 1) * 0.5f * Screen.width, (l.y / h + 1) * 0.5f * Screen.height, l.z);
        }
    }
}
