// Stand-in for the Unity engine: renderers and cameras (visibility, projection); nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>A placeholder material: it carries only its name.</summary>
    public class Material : Object
    {
        public Material(string name) { this.name = name; }
    }

    /// <summary>Draws nothing; it is "visible" on a layer the main camera draws, with its object's position in that camera's view.</summary>
    public partial class Renderer : Component
    {
        static readonly Dictionary<MonoBehaviour, bool> seen = new Dictionary<MonoBehaviour, bool>();

        static Renderer() { Engine.EngineReset += () => seen.Clear(); }

        public Material material { get; set; }
        public bool isVisible { get { return !destroyed && go.Live && Camera.MainSees(go.layer, transform.position); } }

        /// <summary>
        /// Called once a frame by the loop, after LateUpdate: scripts declaring OnBecameVisible /
        /// OnBecameInvisible, on an object with a Renderer, hear when that renderer comes into or
        /// leaves the main camera's view. An inactive object is forgotten, and heard afresh once active.
        /// </summary>
        internal static void VisibilityStep()
        {
            foreach (var c in Engine.SceneComponents())
            {
                if (!(c is MonoBehaviour m)) continue;
                Type type = m.GetType();
                if (Engine.FindMethod(type, "OnBecameVisible", 0) == null && Engine.FindMethod(type, "OnBecameInvisible", 0) == null) continue;
                var renderer = m.go.GetComponent<Renderer>();
                if (m.destroyed || !m.go.Live || renderer == null) { seen.Remove(m); continue; }
                bool now = renderer.isVisible;
                seen.TryGetValue(m, out bool was);
                if (now == was) continue;
                seen[m] = now;
                Engine.CallMessage(m, now ? "OnBecameVisible" : "OnBecameInvisible");
            }
            foreach (var gone in seen.Keys.Where(m => m.destroyed).ToList()) seen.Remove(gone);
        }
    }

    public class SkinnedMeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        public void SetWidth(float start, float end) { }
    }

    /// <summary>
    /// A perspective camera over Screen.width x Screen.height with a vertical fieldOfView.
    /// Camera.main is the first enabled camera on an active object tagged "MainCamera".
    /// </summary>
    public class Camera : Behaviour
    {
        static readonly List<Camera> all = new List<Camera>();

        static Camera() { Engine.EngineReset += () => all.Clear(); }
        public Camera() { all.Add(this); }

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        /// <summary>The layers the camera sees (1 &lt;&lt; layer); renderers on other layers are never visible to it.</summary>
        public int cullingMask { get; set; } = -1;

        public static Camera main
        {
            get
            {
                all.RemoveAll(c => c.destroyed);
                return all.FirstOrDefault(c => c.enabled && c.go != null && c.go.Live && c.go.CompareTag("MainCamera"));
            }
        }

        float Width { get { return MathF.Max(1f, Screen.width); } }
        float Height { get { return MathF.Max(1f, Screen.height); } }
        float TanHalf { get { return MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

        /// <summary>Pixels from the bottom left corner; z is the depth in front of the camera in world units.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float z = MathF.Abs(local.z) < 1e-6f ? 1e-6f : local.z;
            float x = local.x / (z * TanHalf * Width / Height), y = local.y / (z * TanHalf);
            return new Vector3((x + 1f) * 0.5f * Width, (y + 1f) * 0.5f * Height, local.z);
        }

        /// <summary>The ray from the near plane through the given pixel.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            float x = position.x / Width * 2f - 1f, y = position.y / Height * 2f - 1f;
            Vector3 local = new Vector3(x * TanHalf * Width / Height, y * TanHalf, 1f);
            Vector3 dir = transform.rotation * local;
            return new Ray(transform.position + dir * nearClipPlane, dir);
        }

        internal bool InView(Vector3 position)
        {
            Vector3 s = WorldToScreenPoint(position);
            return s.z > nearClipPlane && s.z <= farClipPlane && s.x >= 0f && s.x <= Width && s.y >= 0f && s.y <= Height;
        }

        internal static bool MainSees(int layer, Vector3 position)
        {
            Camera cam = main;
            return cam != null && (cam.cullingMask & (1 << layer)) != 0 && cam.InView(position);
        }
    }

    /// <summary>Nothing is drawn, so the fog the scripts set is not kept.</summary>
    public static class RenderSettings
    {
        public static float fogEndDistance { set { } }
    }
}
