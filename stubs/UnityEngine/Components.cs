// Engine stand-in: the built-in components and assets the game uses, and Physics against box
// colliders. State only: cameras keep their settings, audio and particles count what was asked of them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float orthographicSize = 5f;
        public bool orthographic;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (Component c in Host.LiveComponents())
                {
                    Camera cam = c as Camera;
                    if (cam != null && cam.enabled && cam.gameObject.tag == "MainCamera") return cam;
                }
                return null;
            }
        }

        private float PixelWidth { get { return rect.width * Screen.width; } }
        private float PixelHeight { get { return rect.height * Screen.height; } }

        /// <summary>Half extents of the view at the given depth.</summary>
        private Vector2 HalfView(float depth)
        {
            float aspect = PixelWidth / PixelHeight;
            float halfHeight = orthographic ? orthographicSize : depth * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(halfHeight * aspect, halfHeight);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 half = HalfView(v.z);
            return new Vector3(
                rect.x * Screen.width + (v.x / half.x + 1f) * 0.5f * PixelWidth,
                rect.y * Screen.height + (v.y / half.y + 1f) * 0.5f * PixelHeight,
                v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector2 half = HalfView(position.z);
            Vector3 v = new Vector3(
                ((position.x - rect.x * Screen.width) / PixelWidth * 2f - 1f) * half.x,
                ((position.y - rect.y * Screen.height) / PixelHeight * 2f - 1f) * half.y,
                position.z);
            return transform.position + transform.rotation * v;
        }
    }

    /// <summary>
    /// A bare component in this stub: there are no mass, velocity or forces, and nothing moves its
    /// object, unlike Unity, where a Rigidbody is driven by the physics simulation.
    /// </summary>
    public class Rigidbody : Component
    {
    }

    public abstract class Collider : Component
    {
        [SerializeField] private bool m_enabled = true;
        public bool isTrigger;

        public bool enabled { get { return m_enabled; } set { m_enabled = value; } }

        internal bool Hittable(int layerMask)
        {
            return !m_destroyed && m_enabled && gameObject.activeInHierarchy && (layerMask & (1 << gameObject.layer)) != 0;
        }

        internal abstract bool Intersect(Ray ray, float maxDistance, out RaycastHit hit);
        internal abstract bool Overlaps(Vector3 center, float radius);

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            if (m_enabled && gameObject.activeInHierarchy) return Intersect(ray, maxDistance, out hitInfo);
            hitInfo = new RaycastHit();
            return false;
        }
    }

    /// <summary>An axis-aligned box: the rotation of the object is not applied.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        private void Bounds(out Vector3 min, out Vector3 max)
        {
            Vector3 c = transform.TransformPoint(center);
            Vector3 s = Vector3.Scale(size, transform.lossyScale);
            Vector3 half = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)) * 0.5f;
            min = c - half;
            max = c + half;
        }

        internal override bool Intersect(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = new RaycastHit();
            Vector3 min, max;
            Bounds(out min, out max);
            float[] o = { ray.origin.x, ray.origin.y, ray.origin.z };
            float[] d = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] lo = { min.x, min.y, min.z };
            float[] hi = { max.x, max.y, max.z };
            float tEnter = float.NegativeInfinity, tExit = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-8f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) return false;
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                if (t1 > tEnter) { tEnter = t1; axis = i; }
                if (t2 < tExit) tExit = t2;
                if (tEnter > tExit) return false;
            }
            // A ray that starts inside the box does not hit it.
            if (axis < 0 || tEnter < 0f || tEnter > maxDistance) return false;
            float[] n = { 0f, 0f, 0f };
            n[axis] = d[axis] > 0f ? -1f : 1f;
            hit.point = ray.GetPoint(tEnter);
            hit.normal = new Vector3(n[0], n[1], n[2]);
            hit.distance = tEnter;
            hit.collider = this;
            return true;
        }

        internal override bool Overlaps(Vector3 p, float radius)
        {
            Vector3 min, max;
            Bounds(out min, out max);
            Vector3 closest = new Vector3(Mathf.Clamp(p.x, min.x, max.x), Mathf.Clamp(p.y, min.y, max.y), Mathf.Clamp(p.z, min.z, max.z));
            return (closest - p).sqrMagnitude <= radius * radius;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        private static IEnumerable<Collider> Colliders(int layerMask)
        {
            foreach (Component c in Host.LiveComponents())
            {
                Collider collider = c as Collider;
                if (collider != null && collider.Hittable(layerMask)) yield return collider;
            }
        }

        /// <summary>The nearest enabled collider on the masked layers along the ray, within maxDistance.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (Collider collider in Colliders(layerMask))
            {
                RaycastHit hit;
                if (collider.Intersect(ray, maxDistance, out hit) && (!found || hit.distance < hitInfo.distance))
                {
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask)
        {
            foreach (Collider collider in Colliders(layerMask))
            {
                if (collider.Overlaps(position, radius)) return true;
            }
            return false;
        }
    }

    public class Texture : Object
    {
        public int width;
        public int height;
    }

    public class Texture2D : Texture
    {
        /// <summary>
        /// Only the size is kept: this stub allocates no pixels, unlike Unity, where the
        /// constructor creates the texture's pixel data.
        /// </summary>
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Material : Object
    {
        public Texture mainTexture;
    }

    public class Mesh : Object
    {
        /// <summary>
        /// A plain field in this stub, so reading it gives the mesh's own array and writing into
        /// that array changes the mesh, unlike Unity, where each read of Mesh.vertices returns a
        /// new copy that must be assigned back.
        /// </summary>
        public Vector3[] vertices = new Vector3[0];
        public int subMeshCount = 1;
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;

        public Mesh mesh
        {
            // Returns the shared mesh itself, unlike Unity, where the first read of
            // MeshFilter.mesh makes a copy of the shared mesh for this filter, so edits reach
            // every filter sharing that mesh here.
            get { return sharedMesh; }
            set { sharedMesh = value; }
        }
    }

    public class Renderer : Component
    {
        [SerializeField] private bool m_enabled = true;
        public Material[] sharedMaterials = new Material[0];

        public bool enabled { get { return m_enabled; } set { m_enabled = value; } }

        public Material material
        {
            // Returns the first shared material itself, unlike Unity, where reading
            // Renderer.material makes a copy for this renderer, so a change through it here shows
            // on every renderer sharing the material.
            get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; }
            set { sharedMaterials = new Material[] { value }; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class AudioClip : Object
    {
    }

    /// <summary>Keeps what it was asked to play; nothing is heard.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        private bool m_playing;

        /// <summary>Clips played through PlayOneShot, in order.</summary>
        public readonly List<AudioClip> oneShots = new List<AudioClip>();

        public bool isPlaying { get { return m_playing; } }

        /// <summary>
        /// The flag stays set until Pause or Stop, unlike Unity, where isPlaying turns false once a
        /// non-looping clip reaches its end.
        /// </summary>
        public void Play() { m_playing = true; }
        public void Pause() { m_playing = false; }
        public void Stop() { m_playing = false; }
        public void PlayOneShot(AudioClip clip) { oneShots.Add(clip); }
    }

    public class ParticleSystem : Component
    {
        private bool m_playing;

        /// <summary>Particles asked for through Emit.</summary>
        public int emitted;

        public bool isPlaying { get { return m_playing; } }

        public void Play() { m_playing = true; }
        public void Stop() { m_playing = false; }
        public void Emit(int count) { emitted += count; }
    }

    public enum PlayMode
    {
        StopSameLayer = 0,
        StopAll = 4,
    }

    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Loop = 2,
    }

    public class AnimationClip : Object
    {
        /// <summary>Seconds the clip plays for.</summary>
        public float length;
        /// <summary>A looping clip plays until it is stopped or another clip plays.</summary>
        public WrapMode wrapMode;
    }

    /// <summary>Named clips play for their length in game time; a clip it does not hold ends at once.</summary>
    public class Animation : Behaviour
    {
        [Serializable]
        internal class Entry
        {
            public string name;
            public AnimationClip clip;
        }

        [SerializeField] internal List<Entry> m_clips = new List<Entry>();
        /// <summary>The default clip, played by Play() and, with playAutomatically, when the object becomes active.</summary>
        public AnimationClip clip;
        public bool playAutomatically = true;
        internal bool m_autoPlayed;
        private string m_current;
        private float m_start;
        private float m_length;
        private bool m_loop;

        public void AddClip(AnimationClip clip, string newName)
        {
            m_clips.RemoveAll(e => e.name == newName);
            m_clips.Add(new Entry { name = newName, clip = clip });
        }

        /// <summary>The clip playing now, or null.</summary>
        public string playing { get { return isPlaying ? m_current : null; } }

        public bool isPlaying { get { return m_current != null && (m_loop || Time.time - m_start < m_length); } }

        /// <summary>Plays the default clip, or the first one.</summary>
        public bool Play()
        {
            Entry entry = m_clips.Find(e => clip != null && e.clip == clip);
            if (entry == null && m_clips.Count > 0) entry = m_clips[0];
            return entry != null && Play(entry.name);
        }

        public bool Play(string animation)
        {
            Entry entry = m_clips.Find(e => e.name == animation);
            m_current = animation;
            m_start = Time.time;
            m_length = entry != null && entry.clip != null ? entry.clip.length : 0f;
            m_loop = entry != null && entry.clip != null && entry.clip.wrapMode == WrapMode.Loop;
            return entry != null;
        }

        /// <summary>
        /// Switches to the clip at once: the fade length and play mode are ignored, unlike Unity,
        /// where CrossFade blends into the clip over fadeLength seconds.
        /// </summary>
        public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation); }

        public void Stop() { m_current = null; }
    }
}
