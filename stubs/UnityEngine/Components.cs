// Stand-in for the Unity components that the scripts in src/ use: audio, animator, renderers and
// GUI are plain (they keep the state scripts read back and print one line for what a person would
// hear or see; nothing is drawn); Camera projects screen points to rays and Physics casts rays
// against box colliders and sends trigger and collision messages each fixed step.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Hosting;

namespace UnityEngine
{
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        [SerializeField] bool playing;

        public bool isPlaying => playing && enabled && gameObject.activeInHierarchy;

        public void Play()
        {
            if (!isActiveAndEnabled) return;
            playing = true;
            Debug.Log("[music] " + (clip != null ? clip.name : name));
        }

        public void Stop() => playing = false;
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        /// <summary>
        /// volumeScale is ignored and nothing is played; only the clip's name is logged.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (!isActiveAndEnabled) return;
            Debug.Log("[sound] " + (clip != null ? clip.name : "none"));
        }
    }

    public class Animator : Behaviour
    {
        public string state = "";
        public void Play(string stateName)
        {
            state = stateName;
            Debug.Log("[animation] " + name + ": " + stateName);
        }
    }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] materials = { new Material() };
        /// <summary>
        /// Returns the stored element itself, whereas Unity's Renderer.material makes a
        /// per-renderer copy on first access.
        /// </summary>
        public Material material { get => materials[0]; set => materials[0] = value; }
    }

    public class MeshRenderer : Renderer { }
    public class TrailRenderer : Renderer { }

    /// Immediate-mode GUI: nothing is drawn; the last frame's overlays are kept for the host to show.
    public static class GUI
    {
        public static Color color = Color.white;
        public static int depth;
        public static readonly List<(Texture texture, float alpha)> Drawn = new List<(Texture, float)>();

        /// <summary>
        /// position is ignored and nothing is drawn; only the texture and the alpha of GUI.color
        /// are recorded.
        /// </summary>
        public static void DrawTexture(Rect position, Texture image) => Drawn.Add((image, color.a));
        internal static void BeginFrame() => Drawn.Clear();
        internal static void Reset() { color = Color.white; depth = 0; Drawn.Clear(); }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public Rect rect = new Rect(0, 0, 1, 1);

        public Rect pixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);

        /// A perspective ray from the camera through a screen point (pixels, origin bottom left),
        /// inside the part of the screen that the camera's rect gives it.
        public Ray ScreenPointToRay(Vector3 position)
        {
            Rect px = pixelRect;
            float nx = (position.x - px.x) / px.width * 2f - 1f;
            float ny = (position.y - px.y) / px.height * 2f - 1f;
            float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            var local = new Vector3(nx * tan * px.width / px.height, ny * tan, 1f);
            // The ray starts at the camera's position, whereas Unity's starts on the near clip
            // plane.
            return new Ray(transform.position, transform.rotation * local);
        }
    }

    public class Collider : Component
    {
        public bool isTrigger;
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        /// <summary>
        /// The transform's scale is ignored here, whereas Unity multiplies it into size. A ray that
        /// starts inside the box hits it at distance 0, whereas Unity skips colliders that contain
        /// the ray's origin.
        /// </summary>
        internal bool Raycast(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            Quaternion inv = Quaternion.Inverse(transform.rotation);
            Vector3 o = inv * (ray.origin - transform.position) - center;
            Vector3 d = inv * ray.direction;
            float tMin = 0f, tMax = maxDistance;
            int axisHit = -1;
            for (int i = 0; i < 3; i++)
            {
                float half = size[i] / 2f;
                if (Mathf.Abs(d[i]) < 1e-8f)
                {
                    if (o[i] < -half || o[i] > half) return false;
                    continue;
                }
                float t1 = (-half - o[i]) / d[i], t2 = (half - o[i]) / d[i];
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > tMin) { tMin = t1; axisHit = i; }
                tMax = Mathf.Min(tMax, t2);
                if (tMin > tMax) return false;
            }
            Vector3 n = Vector3.zero;
            if (axisHit >= 0) n[axisHit] = d[axisHit] > 0 ? -1 : 1;
            hit = new RaycastHit { point = ray.GetPoint(tMin), distance = tMin, normal = transform.rotation * n, collider = this };
            return true;
        }

        internal (Vector3 min, Vector3 max) Bounds()
        {
            Vector3 min = Vector3.one * float.MaxValue, max = Vector3.one * float.MinValue;
            for (int i = 0; i < 8; i++)
            {
                var corner = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
                Vector3 w = transform.position + transform.rotation * (center + Vector3.Scale(corner, size));
                min = new Vector3(Mathf.Min(min.x, w.x), Mathf.Min(min.y, w.y), Mathf.Min(min.z, w.z));
                max = new Vector3(Mathf.Max(max.x, w.x), Mathf.Max(max.y, w.y), Mathf.Max(max.z, w.z));
            }
            return (min, max);
        }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
    }

    public class Collision
    {
        public GameObject gameObject { get; internal set; }
        public Collider collider { get; internal set; }
        public ContactPoint[] contacts { get; internal set; }
    }

    public static class Physics
    {
        static readonly HashSet<(int, int)> ignored = new HashSet<(int, int)>();
        static HashSet<(BoxCollider, BoxCollider)> touching = new HashSet<(BoxCollider, BoxCollider)>();

        internal static void Reset() { ignored.Clear(); touching.Clear(); }

        public static void IgnoreLayerCollision(int layer1, int layer2) => IgnoreLayerCollision(layer1, layer2, true);
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
        {
            var key = (Math.Min(layer1, layer2), Math.Max(layer1, layer2));
            if (ignore) ignored.Add(key); else ignored.Remove(key);
        }
        public static bool GetIgnoreLayerCollision(int layer1, int layer2) => ignored.Contains((Math.Min(layer1, layer2), Math.Max(layer1, layer2)));

        static IEnumerable<BoxCollider> Colliders() =>
            Engine.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<BoxCollider>()).Where(c => c.enabled);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            bool any = false;
            foreach (BoxCollider c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.Raycast(ray, maxDistance, out RaycastHit h) && (!any || h.distance < hitInfo.distance)) { hitInfo = h; any = true; }
            }
            return any;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) =>
            Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);

        /// After each FixedUpdate: colliders that have started to overlap get OnTriggerEnter (when
        /// either is a trigger) or OnCollisionEnter, unless their layers ignore each other.
        internal static void Step()
        {
            var list = Colliders().Select(c => (c, c.Bounds())).ToList();
            var now = new HashSet<(BoxCollider, BoxCollider)>();
            for (int i = 0; i < list.Count; i++)
                for (int j = i + 1; j < list.Count; j++)
                {
                    var (a, ba) = list[i];
                    var (b, bb) = list[j];
                    if (a.gameObject == b.gameObject || GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer)) continue;
                    // Overlap uses world axis-aligned bounds, needs no Rigidbody, and sends only
                    // enter messages. Unity needs a Rigidbody on one side and also sends Stay and
                    // Exit messages.
                    if (ba.max.x < bb.min.x || bb.max.x < ba.min.x || ba.max.y < bb.min.y || bb.max.y < ba.min.y || ba.max.z < bb.min.z || bb.max.z < ba.min.z) continue;
                    now.Add((a, b));
                    if (touching.Contains((a, b))) continue;
                    if (a.isTrigger || b.isTrigger) { Notify(a, "OnTriggerEnter", b); Notify(b, "OnTriggerEnter", a); }
                    else
                    {
                        // The point is the midpoint of the two positions and the normal is always
                        // up, not a computed contact.
                        Vector3 point = (a.transform.position + b.transform.position) / 2f;
                        Notify(a, "OnCollisionEnter", Contact(b, point));
                        Notify(b, "OnCollisionEnter", Contact(a, point));
                    }
                }
            touching = now;
        }

        static Collision Contact(BoxCollider other, Vector3 point) =>
            new Collision { gameObject = other.gameObject, collider = other, contacts = new[] { new ContactPoint { point = point, normal = Vector3.up } } };

        static void Notify(Collider c, string message, object arg)
        {
            // Disabled scripts get no message in this stub, whereas Unity also sends trigger and
            // collision messages to disabled MonoBehaviours.
            if (c.destroyed) return;
            foreach (MonoBehaviour mb in c.gameObject.GetComponents<MonoBehaviour>())
                if (mb.isActiveAndEnabled && mb.awoken) Messages.Send(mb, message, arg);
        }
    }
}
