// Stand-in for the engine's physics and camera picking with a top-down camera: screen point (x, y) is world cell (x, z); a ray hits the highest active, enabled BoxCollider whose footprint holds it.
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        /// <summary>World-space box corners, min and max.</summary>
        internal void Bounds(out Vector3 min, out Vector3 max)
        {
            min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            for (int i = 0; i < 8; i++)
            {
                var corner = center + Vector3.Scale(size, new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f));
                var w = transform.TransformPoint(corner);
                min = Vector3.Min(min, w);
                max = Vector3.Max(max, w);
            }
        }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public Transform transform { get { return collider?.transform; } }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = default;
            float best = float.MinValue;
            foreach (var g in Runtime.LiveObjects)
            {
                if (!g.activeInHierarchy) continue;
                foreach (var box in g.GetComponents<BoxCollider>())
                {
                    if (!box.enabled) continue;
                    box.Bounds(out var min, out var max);
                    float x = ray.origin.x, z = ray.origin.z;
                    if (x < min.x || x > max.x || z < min.z || z > max.z || max.y <= best) continue;
                    best = max.y;
                    hit = new RaycastHit { collider = box, point = new Vector3(x, max.y, z) };
                }
            }
            return hit.collider != null;
        }

        /// <summary>OnMouseOver goes to the object whose collider is under the mouse this frame.</summary>
        internal static void SendMouseOver()
        {
            if (Camera.main == null) return;
            if (!Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out var hit)) return;
            foreach (var b in hit.collider.gameObject.GetComponents<MonoBehaviour>())
                if (b.isActiveAndEnabled) Runtime.Call(b, "OnMouseOver");
        }
    }

    public partial class Camera
    {
        /// <summary>The first active camera tagged MainCamera.</summary>
        public static Camera main
        {
            get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.gameObject.tag == "MainCamera" && c.enabled); }
        }

        public Ray ScreenPointToRay(Vector3 position) { return new Ray(new Vector3(position.x, 1000f, position.y), Vector3.down); }
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            return new Vector2(worldPoint.x, worldPoint.z);
        }
    }
}
