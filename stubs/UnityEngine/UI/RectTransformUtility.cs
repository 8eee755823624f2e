// Stand-in for Unity's RectTransformUtility: screen point <-> rect tests and conversions. Under a screen-space root canvas
// world units are screen pixels, so the camera is ignored there; elsewhere the camera projects (none: screen = world).
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        internal static bool OnScreenCanvas(Transform t) => t.root.GetComponent<Canvas>() is Canvas c && c.renderMode != RenderMode.WorldSpace;

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) => RectangleContainsScreenPoint(rect, screenPoint, null);
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            if (rect == null) return false;
            if (!OnScreenCanvas(rect) && cam != null)
            {
                Vector3[] c = new Vector3[4];
                rect.GetWorldCorners(c);
                Rect tScreen = Rect.MinMaxRect(float.MaxValue, float.MaxValue, float.MinValue, float.MinValue);
                foreach (Vector3 w in c)
                {
                    Vector3 s = cam.WorldToScreenPoint(w);
                    tScreen.xMin = Mathf.Min(tScreen.xMin, s.x); tScreen.yMin = Mathf.Min(tScreen.yMin, s.y);
                    tScreen.xMax = Mathf.Max(tScreen.xMax, s.x); tScreen.yMax = Mathf.Max(tScreen.yMax, s.y);
                }
                return tScreen.Contains(screenPoint);
            }
            return ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out Vector2 tLocal) && rect.rect.Contains(tLocal);
        }

        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            bool tHit = ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out Vector2 tLocal);
            worldPoint = tHit ? rect.TransformPoint(tLocal) : Vector3.zero;
            return tHit;
        }

        // Where a ray into the screen meets the rect's plane, in the rect's local space.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (rect == null) return false;
            Vector3 tFrom = new Vector3(screenPoint.x, screenPoint.y, 0), tDir = Vector3.forward;
            if (cam != null && !OnScreenCanvas(rect))
            {
                tFrom = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 1));
                tDir = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 2)) - tFrom;
            }
            Matrix4x4 m = rect.worldToLocalMatrix;
            Vector3 a = m.MultiplyPoint3x4(tFrom), d = m.MultiplyVector(tDir);
            if (Mathf.Abs(d.z) < 1e-6f) return false;
            localPoint = a - d * (a.z / d.z);
            return true;
        }

        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);
    }
}
