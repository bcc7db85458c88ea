// Stand-in for the engine's rendering, audio, resources, application and settings APIs (not the engine).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum RuntimePlatform { LinuxPlayer, LinuxEditor, WindowsPlayer, WindowsEditor, OSXPlayer, OSXEditor, Android, IPhonePlayer, WebGLPlayer }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static NetworkReachability internetReachability => EngineHost.Reachability;
        public static RuntimePlatform platform => EngineHost.Platform;
        /// <summary>
        /// This only records the URL in EngineHost.OpenedUrls and opens nothing, unlike Unity.
        /// </summary>
        public static void OpenURL(string url) => EngineHost.OpenedUrls.Add(url);
    }

    public static class Screen
    {
        public static int width => EngineHost.ScreenWidth;
        public static int height => EngineHost.ScreenHeight;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // The fullscreen argument is ignored, unlike Unity.
            EngineHost.ScreenWidth = width;
            EngineHost.ScreenHeight = height;
        }
    }

    // In memory; EngineHost.Reset clears it.
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();

        private static T Get<T>(string key, T defaultValue) => s_Values.TryGetValue(key, out object v) && v is T t ? t : defaultValue;

        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
        public static void SetString(string key, string value) => s_Values[key] = value ?? string.Empty;
        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static void SetInt(string key, int value) => s_Values[key] = value;
        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);
        public static void SetFloat(string key, float value) => s_Values[key] = value;
        public static bool HasKey(string key) => s_Values.ContainsKey(key);
        public static void DeleteKey(string key) => s_Values.Remove(key);
        public static void DeleteAll() => s_Values.Clear();
        public static void Save() { }
    }

    /// <summary>
    /// Camera.main here returns the first active, enabled camera without checking the MainCamera
    /// tag, unlike Unity.
    /// </summary>
    public sealed class Camera : Behaviour
    {
        [SerializeField] private float m_Aspect = -1f;

        // The first active, enabled camera.
        public static Camera main => EngineHost.AllObjects.Select(go => go.GetComponent<Camera>()).FirstOrDefault(c => c is not null && c.isActiveAndEnabled);

        [field: SerializeField] public float orthographicSize { get; set; } = 5f;

        // Screen.width / Screen.height until set.
        public float aspect { get => m_Aspect > 0f ? m_Aspect : (float)Screen.width / Screen.height; set => m_Aspect = value; }
    }

    public class Texture2D : Object
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; }
        public int height { get; }
    }

    public sealed class Sprite : Object
    {
        private Vector2 m_Pivot;

        private Sprite() { }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { texture = texture, rect = rect, m_Pivot = pivot, pixelsPerUnit = pixelsPerUnit };

        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; }
        public Texture2D texture { get; private set; }

        // Size = rect size / pixelsPerUnit, centred according to the (normalized) pivot.
        public Bounds bounds
        {
            get
            {
                var size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
                return new Bounds(new Vector3(size.x * (0.5f - m_Pivot.x), size.y * (0.5f - m_Pivot.y), 0f), size);
            }
        }
    }

    public sealed class SpriteRenderer : Component
    {
        [field: SerializeField] public Color color { get; set; } = Color.white;
        [field: SerializeField] public Sprite sprite { get; set; }

        // The sprite's size scaled by lossyScale, centred on the position.
        public Bounds bounds
        {
            get
            {
                Vector3 size = sprite is null ? Vector3.zero : sprite.bounds.size;
                Vector3 scale = transform.lossyScale;
                // The sprite's pivot offset in sprite.bounds.center is dropped, so the box is
                // always centred on the position, unlike Unity, whose renderer bounds follow the
                // pivot.
                return new Bounds(transform.position, new Vector3(Math.Abs(size.x * scale.x), Math.Abs(size.y * scale.y), 0f));
            }
        }
    }

    // Play makes it alive and playing; Stop stops emitting; Clear after Stop leaves it not alive.
    public sealed class ParticleSystem : Component
    {
        private bool m_Alive;

        public bool isPlaying { get; private set; }

        private ParticleSystem[] Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        public void Play(bool withChildren = true) => Array.ForEach(Systems(withChildren), ps => ps.isPlaying = ps.m_Alive = true);
        /// <summary>
        /// No particles are simulated, so a stopped system stays alive until Clear, unlike Unity,
        /// where it stops being alive once its particles have died.
        /// </summary>
        public void Stop(bool withChildren = true) => Array.ForEach(Systems(withChildren), ps => ps.isPlaying = false);
        public void Clear(bool withChildren = true) => Array.ForEach(Systems(withChildren), ps => ps.m_Alive = ps.isPlaying);
        public bool IsAlive(bool withChildren = true) => Array.Exists(Systems(withChildren), ps => ps.m_Alive);
    }

    public sealed class BoxCollider2D : Behaviour
    {
        [field: SerializeField] public Vector2 size { get; set; } = Vector2.one;
        [field: SerializeField] public Vector2 offset { get; set; }
    }

    public sealed class AudioClip : Object { }

    public sealed class AudioSource : Behaviour
    {
        [field: SerializeField] public AudioClip clip { get; set; }

        // Stand-in inspection: every clip played with PlayOneShot, in order.
        public readonly List<AudioClip> PlayedOneShots = new List<AudioClip>();

        /// <summary>
        /// No sound is played and volumeScale is ignored; the clip is only recorded.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) => PlayedOneShots.Add(clip);
    }

    public static class Resources
    {
        // Texture2D only: reads ResourcesFolder/path.png, its size from the PNG IHDR header; missing -> null.
        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(EngineHost.ResourcesFolder, path + ".png");
            if (typeof(T) != typeof(Texture2D) || !File.Exists(file))
            {
                return null;
            }
            var h = new byte[24];
            using (FileStream stream = File.OpenRead(file))
            {
                stream.ReadAtLeast(h, 24, false);
            }
            if (h[1] != 'P' || h[2] != 'N' || h[3] != 'G' || h[12] != 'I' || h[13] != 'H' || h[14] != 'D' || h[15] != 'R')
            {
                return null;
            }
            int width = (h[16] << 24) | (h[17] << 16) | (h[18] << 8) | h[19];
            int height = (h[20] << 24) | (h[21] << 16) | (h[22] << 8) | h[23];
            return new Texture2D(width, height) { name = Path.GetFileName(path) } as T;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// This only records the index in EngineHost.LoadedScenes, and no scene is loaded.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex) => EngineHost.LoadedScenes.Add(sceneBuildIndex);
    }
}
