// Stand-in for Unity's value types, art, audio, 2D physics and UI (UnityEngine, UnityEngine.UI):
// art is blank, audio writes what it plays to the log.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 down => new Vector2(0, -1);
        public static Vector2 zero => new Vector2(0, 0);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public override string ToString() => $"({x:0.##}, {y:0.##})";
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
    }

    public struct Quaternion
    {
        /// <summary>
        /// The default struct is all zeros. In Unity, identity is (0, 0, 0, 1).
        /// </summary>
        public static Quaternion identity => new Quaternion();
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1);
    }

    public class Sprite : Object { }

    public class Texture2D : Object { }

    public class AudioClip : Object { }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Animator : Behaviour
    {
        public string lastTrigger { get; private set; }
        public void SetTrigger(string name) => lastTrigger = name;
    }

    public class ParticleSystem : Component
    {
        /// <summary>
        /// An empty body: nothing is emitted or logged.
        /// </summary>
        public void Play() { }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        bool muted;

        public bool mute
        {
            get => muted;
            set
            {
                if (muted != value) Debug.Log($"{name}: {(value ? "muted" : "unmuted")}");
                muted = value;
            }
        }

        /// <summary>
        /// The stub only logs and ignores volume.
        /// </summary>
        public void Play() => Debug.Log($"{name}: plays {clip}{(loop ? " (loop)" : "")}{(mute ? " (muted)" : "")}");
        /// <summary>
        /// PlayOneShot logs even when the source is muted, and ignores volumeScale. In Unity a
        /// muted source stays silent.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1) => Debug.Log($"{name}: plays {clip}");
    }

    public class Collider2D : Behaviour { }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int mask) => new LayerMask { value = mask };
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public float distance;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        /// <summary>The nearest enabled box on an active object in the mask along the segment; distance 0 finds the box holding the point.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            // Only enabled BoxCollider2D boxes are tested, as axis-aligned boxes from position and
            // lossy scale with rotation ignored. Unity tests every 2D collider shape and respects
            // rotation.
            var best = new RaycastHit2D { distance = float.MaxValue };
            var boxes = Host.Objects.Where(g => g.activeInHierarchy && !g.marked && (layerMask & (1 << g.layer)) != 0)
                .SelectMany(g => g.components.OfType<BoxCollider2D>()).Where(b => b.enabled);
            foreach (var box in boxes)
            {
                Vector2 centre = box.transform.position, scale = box.transform.lossyScale;
                float near = 0, far = distance;
                if (Slab(origin.x, direction.x, centre.x, Math.Abs(box.size.x * scale.x) / 2, ref near, ref far)
                    && Slab(origin.y, direction.y, centre.y, Math.Abs(box.size.y * scale.y) / 2, ref near, ref far)
                    && near < best.distance)
                    best = new RaycastHit2D { collider = box, distance = near };
            }
            return best;
        }

        static bool Slab(float origin, float direction, float centre, float half, ref float near, ref float far)
        {
            float min = centre - half, max = centre + half;
            if (Math.Abs(direction) < 1e-9f) return origin >= min && origin <= max;
            float a = (min - origin) / direction, b = (max - origin) / direction;
            near = Math.Max(near, Math.Min(a, b));
            far = Math.Min(far, Math.Max(a, b));
            return near <= far;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
        public int fontSize;
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
        /// <summary>
        /// An empty body. In Unity this resizes the image's RectTransform to the sprite's pixel
        /// size.
        /// </summary>
        public void SetNativeSize() { }
    }

    public class Button : Behaviour
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            readonly List<Action> listeners = new List<Action>();
            public void AddListener(Action call) => listeners.Add(call);
            public void Invoke() => listeners.ToList().ForEach(l => l());
        }
    }
}
