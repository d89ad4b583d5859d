// Stand-in for the Unity engine's built-in components and assets (renderers, 2D physics bodies and colliders,
// Animator, AudioSource, ParticleSystem, Camera, CanvasGroup, Sprite, Texture2D, Material, AudioClip, TextAsset)
// and for Resources. Nothing is drawn, heard or simulated: each keeps the values the code sets.
using System;
using System.Collections.Generic;
using System.IO;
using UnityPlayer;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's components and assets by storing what is set. Renderer bounds and collider
    /// hit tests come from the transform's lossy scale. The animator steps through defined states
    /// and sends clip events through the player. Resources returns registered prefabs or JSON text
    /// files.
    /// </summary>
    public class Renderer : Component
    {
        internal Vector2 localSize = new Vector2(1, 1);

        public bool enabled { get; set; } = true;
        public Material material { get; set; } = new Material();
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }

        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds { size = new Vector3(Math.Abs(localSize.x * s.x), Math.Abs(localSize.y * s.y), 0) };
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Vector2 size { get { return localSize; } set { localSize = value; } }
        public Color color { get; set; } = Color.white;
        public Sprite sprite { get; set; }
    }

    public class MeshRenderer : Renderer { }

    public class ParticleSystemRenderer : Renderer { }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        /// <summary>
        /// Does nothing, as no trail points are kept; Unity's Clear removes the trail's points.
        /// </summary>
        public void Clear() { }
    }

    public class SpriteMask : Renderer { }

    /// <summary>A touch picks the object whose collider holds its world point.</summary>
    public class Collider2D : Behaviour
    {
        internal virtual bool contains(Vector3 worldPoint) { return false; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1, 1);

        internal override bool contains(Vector3 worldPoint)
        {
            Vector3 c = transform.position;
            Vector3 s = transform.lossyScale;
            return Math.Abs(worldPoint.x - c.x) <= Math.Abs(size.x * s.x) / 2 && Math.Abs(worldPoint.y - c.y) <= Math.Abs(size.y * s.y) / 2;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal override bool contains(Vector3 worldPoint)
        {
            Vector3 c = transform.position;
            Vector3 s = transform.lossyScale;
            float r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            return Vector3.Distance(new Vector3(worldPoint.x, worldPoint.y, 0), new Vector3(c.x, c.y, 0)) <= r;
        }
    }

    public enum ForceMode2D { Force, Impulse }

    public enum CollisionDetectionMode2D { Discrete, Continuous }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public CollisionDetectionMode2D collisionDetectionMode { get; set; }
        /// <summary>
        /// The force is ignored and velocity is not changed; Unity's AddForce pushes the body.
        /// </summary>
        public void AddForce(Vector2 force, ForceMode2D mode) { }
    }

    public class HingeJoint2D : Behaviour { }

    public class SpringJoint2D : Behaviour
    {
        public float distance { get; set; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }

    public struct AnimatorStateInfo
    {
        public float length;
        public float normalizedTime;
    }

    /// <summary>
    /// States are the clips the start defines (the first is the entry state); a transition moves to a state when
    /// a parameter is set to the value it waits for. Time runs while the animator is enabled and active, and each
    /// clip's events are sent as messages to the object when their time passes.
    /// </summary>
    public class Animator : Behaviour
    {
        class State
        {
            public float length;
            public List<KeyValuePair<float, string>> events = new List<KeyValuePair<float, string>>();
        }

        Dictionary<string, State> states = new Dictionary<string, State>();
        List<KeyValuePair<string, string>> transitions = new List<KeyValuePair<string, string>>();
        string entry;
        string current;
        float stateTime;

        /// <summary>Scene authoring: a clip of the given length with events ("time:function" pairs).</summary>
        public void defineState(string name, float length, params string[] events)
        {
            State s = new State { length = length };
            foreach (string e in events)
            {
                string[] parts = e.Split(':');
                s.events.Add(new KeyValuePair<float, string>(float.Parse(parts[0], System.Globalization.CultureInfo.InvariantCulture), parts[1]));
            }
            states[name] = s;
            if (entry == null) entry = current = name;
        }

        /// <summary>Scene authoring: go to a state when a parameter is set to a value ("Param=1" or "Param=true").</summary>
        public void defineTransition(string condition, string toState)
        {
            transitions.Add(new KeyValuePair<string, string>(condition, toState));
        }

        public void Play(string stateName)
        {
            current = stateName;
            stateTime = 0;
        }

        public void SetBool(string name, bool value) { setParameter(name, value ? "true" : "false"); }
        public void SetInteger(string name, int value) { setParameter(name, value.ToString()); }

        void setParameter(string name, string text)
        {
            foreach (KeyValuePair<string, string> t in transitions)
            {
                if (t.Key == name + "=" + text && current != t.Value) Play(t.Value);
            }
        }

        internal string state { get { return current; } }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            State s;
            // layerIndex is ignored, since only one layer of states is kept; Unity reads the given
            // layer.
            float length = current != null && states.TryGetValue(current, out s) ? s.length : 1f;
            return new AnimatorStateInfo { length = length, normalizedTime = stateTime / length };
        }

        internal void tick(float dt)
        {
            if (!enabled || isDestroyed || !gameObject.activeInHierarchy || current == null) return;
            float before = stateTime;
            stateTime += dt;
            State s;
            if (!states.TryGetValue(current, out s)) return;
            string playing = current;
            foreach (KeyValuePair<float, string> e in s.events.ToArray())
            {
                if (e.Key > before && e.Key <= stateTime && current == playing) Player.sendMessage(gameObject, e.Value);
            }
        }

        /// <summary>Disabling an animator sends it back to its entry state.</summary>
        internal void rewind()
        {
            current = entry;
            stateTime = 0;
        }
    }

    public class AudioSource : Behaviour
    {
        bool paused;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float volume { get; set; } = 1f;
        /// <summary>
        /// isPlaying stays true until Stop or Pause, as clips have no length here; in Unity it
        /// turns false when a non-looping clip ends.
        /// </summary>
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; paused = false; }
        public void Stop() { isPlaying = false; paused = false; }
        public void Pause() { if (isPlaying) paused = true; isPlaying = false; }
        public void UnPause() { if (paused) isPlaying = true; paused = false; }
    }

    /// <summary>A played system runs for its duration (one second) and then stops.</summary>
    public class ParticleSystem : Component
    {
        const float duration = 1f;
        float playedAt = float.NegativeInfinity;

        public Color startColor { get; set; } = Color.white;
        public bool isStopped { get { return Player.time - playedAt >= duration; } }
        public void Play() { playedAt = Player.time; }
    }

    /// <summary>An orthographic camera: a screen pixel maps to the world through the camera's position and size.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;

        public static Camera main
        {
            get
            {
                foreach (GameObject go in Player.allObjects())
                {
                    if (go.tag != "MainCamera" || !go.activeInHierarchy) continue;
                    Camera c = go.GetComponent<Camera>();
                    if (c != null && c.enabled) return c;
                }
                return null;
            }
        }

        float unitsPerPixel { get { return 2f * orthographicSize / Screen.height; } }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * unitsPerPixel, c.y + (p.y - Screen.height / 2f) * unitsPerPixel, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / unitsPerPixel + Screen.width / 2f, (p.y - c.y) / unitsPerPixel + Screen.height / 2f, p.z - c.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 s = WorldToScreenPoint(p);
            return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);
        }
    }

    public class Sprite : Object
    {
        public Vector4 border { get; set; }
        public Texture2D texture { get; set; }
        public Rect textureRect { get; set; }
    }

    public class Texture : Object { }

    public enum TextureFormat { ARGB32 = 5 }

    public class Texture2D : Texture
    {
        internal Texture2D() { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) { }
        /// <summary>
        /// Always gives transparent black whatever the coordinates, and the constructor above
        /// ignores its arguments; Unity returns the texture's actual pixel.
        /// </summary>
        public Color GetPixel(int x, int y) { return new Color(0, 0, 0, 0); }
    }

    public class Material : Object
    {
        public Texture mainTexture { get; set; }
    }

    public class AudioClip : Object { }

    public class TextAsset : Object
    {
        internal string content;
        public string text { get { return content; } }
    }

    /// <summary>Resources: prefabs the start registered, and the JSON files under Resources/ beside the program.</summary>
    public static class Resources
    {
        public static Object Load(string path)
        {
            GameObject prefab = Player.prefab(path);
            if (prefab != null) return prefab;
            return Load<TextAsset>(path);
        }

        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T) != typeof(TextAsset)) return Player.prefab(path) as T;
            // Only .json files in a Resources folder beside the program are read as text assets;
            // Unity also loads TextAssets from other text extensions and from the project's
            // Resources folders.
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (!File.Exists(file)) return null;
            return (T)(Object)new TextAsset { name = Path.GetFileName(path), content = File.ReadAllText(file) };
        }
    }
}
