// Stand-in for the Unity engine (UnityEngine): 2D box colliders and raycasts, the camera, the canvas and the
// screen-to-canvas mapping. Flat: the camera is orthographic and looks down z.
using System;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 offset;
        public Vector2 size = Vector2.one;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }

        public static implicit operator bool(RaycastHit2D hit)
        {
            return hit.collider != null;
        }
    }

    public static class Physics2D
    {
        // The nearest enabled box of an active object that the segment from origin along direction meets;
        // a box that holds the origin is met at distance 0.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance)
        {
            Vector2 end = origin + direction * (distance / ((Vector3)direction).magnitude);
            RaycastHit2D nearest = new RaycastHit2D();
            float nearestAt = float.MaxValue;
            foreach (Component c in Engine.components)
            {
                BoxCollider2D box = c as BoxCollider2D;
                if (box is null || !box.enabled || !box.gameObject.activeInHierarchy) continue;
                Vector3 a = box.transform.InverseTransformPoint(origin);
                Vector3 b = box.transform.InverseTransformPoint(end);
                float enter = 0f, exit = 1f;
                if (Slab(a.x, b.x - a.x, box.offset.x, box.size.x, ref enter, ref exit)
                    && Slab(a.y, b.y - a.y, box.offset.y, box.size.y, ref enter, ref exit)
                    && enter < nearestAt)
                {
                    nearestAt = enter;
                    nearest = new RaycastHit2D { collider = box };
                }
            }
            return nearest;
        }

        private static bool Slab(float start, float delta, float centre, float size, ref float enter, ref float exit)
        {
            float low = centre - size / 2f, high = centre + size / 2f;
            if (Math.Abs(delta) < 1e-9f) return start >= low && start <= high;
            float t0 = (low - start) / delta, t1 = (high - start) / delta;
            enter = Math.Max(enter, Math.Min(t0, t1));
            exit = Math.Min(exit, Math.Max(t0, t1));
            return enter <= exit;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed 1080 by 1920 fields in this stub, unlike Unity, where Screen.width and
        /// Screen.height are read-only properties giving the current window size.
        /// </summary>
        public static int width = 1080;
        public static int height = 1920;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            float unit = 2f * cam.orthographicSize / Screen.height;
            Vector3 world = cam.transform.position + new Vector3((screenPoint.x - Screen.width / 2f) * unit, (screenPoint.y - Screen.height / 2f) * unit);
            localPoint = rect.InverseTransformPoint(world);
            // Always true in this stub; Unity returns false when the screen point's ray does not
            // meet the rectangle's plane.
            return true;
        }
    }
}
