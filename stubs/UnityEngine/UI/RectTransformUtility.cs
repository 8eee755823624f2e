// Stand-in for Unity's RectTransformUtility: screen point <-> rect tests and conversions. Under a screen-space root canvas
// world units are screen pixels, so the camera is ignored there; elsewhere the camera projects (none: screen = world).
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        static bool OnScreenCanvas(Transform t) => t.root.GetComponent<Canvas>() is Canvas c && c.renderMode != RenderMode.WorldSpace;

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam) =>
            ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out Vector2 tLocal) && rect.rect.Contains(tLocal);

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
