// Stand-in for the engine's rendering, audio, resources, application and settings APIs (not the engine).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        LinuxPlayer,
        LinuxEditor,
        WindowsPlayer,
        WindowsEditor,
        OSXPlayer,
        OSXEditor,
        Android,
        IPhonePlayer,
        WebGLPlayer,
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork,
    }

    public static class Application
    {
        public static NetworkReachability internetReachability => EngineHost.Reachability;
        public static RuntimePlatform platform => EngineHost.Platform;
        public static void OpenURL(string url) => EngineHost.OpenedUrls.Add(url);
    }

    public static class Screen
    {
        public static int width => EngineHost.ScreenWidth;
        public static int height => EngineHost.ScreenHeight;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            EngineHost.ScreenWidth = width;
            EngineHost.ScreenHeight = height;
        }
    }

    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();

        private static T Get<T>(string key, T defaultValue) => s_Values.TryGetValue(key, out object v) && v is T t ? t : defaultValue;

        public static string GetString(string key) => Get(key, string.Empty);
        public static string GetString(string key, string defaultValue) => Get(key, defaultValue);
        public static void SetString(string key, string value) => s_Values[key] = value ?? string.Empty;
        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static void SetInt(string key, int value) => s_Values[key] = value;
        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);
        public static void SetFloat(string key, float value) => s_Values[key] = value;
        public static bool HasKey(string key) => s_Values.ContainsKey(key);
        public static void DeleteKey(string key) => s_Values.Remove(key);
        public static void DeleteAll() => s_Values.Clear();

        public static void Save()
        {
        }
    }

    public sealed class Camera : Behaviour
    {
        [SerializeField] private float m_OrthographicSize = 5f;
        [SerializeField] private float m_Aspect = -1f;

        public static Camera main
        {
            get
            {
                foreach (GameObject go in EngineHost.AllObjects)
                {
                    Camera cam = go.GetComponent<Camera>();
                    if (cam is not null && cam.isActiveAndEnabled)
                    {
                        return cam;
                    }
                }
                return null;
            }
        }

        public float orthographicSize
        {
            get => m_OrthographicSize;
            set => m_OrthographicSize = value;
        }

        public float aspect
        {
            get => m_Aspect > 0f ? m_Aspect : (float)Screen.width / Screen.height;
            set => m_Aspect = value;
        }

        public void ResetAspect() => m_Aspect = -1f;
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
        private Rect m_Rect;
        private Vector2 m_Pivot;
        private float m_PixelsPerUnit;
        private Texture2D m_Texture;

        private Sprite()
        {
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { m_Texture = texture, m_Rect = rect, m_Pivot = pivot, m_PixelsPerUnit = pixelsPerUnit };

        public Rect rect => m_Rect;
        public float pixelsPerUnit => m_PixelsPerUnit;
        public Texture2D texture => m_Texture;

        public Bounds bounds
        {
            get
            {
                var size = new Vector3(m_Rect.width / m_PixelsPerUnit, m_Rect.height / m_PixelsPerUnit, 0f);
                return new Bounds(new Vector3(size.x * (0.5f - m_Pivot.x), size.y * (0.5f - m_Pivot.y), 0f), size);
            }
        }
    }

    public sealed class SpriteRenderer : Component
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private Sprite m_Sprite;

        public Color color
        {
            get => m_Color;
            set => m_Color = value;
        }

        public Sprite sprite
        {
            get => m_Sprite;
            set => m_Sprite = value;
        }

        public Bounds bounds
        {
            get
            {
                if (m_Sprite is null)
                {
                    return new Bounds(transform.position, Vector3.zero);
                }
                Vector3 size = m_Sprite.bounds.size;
                Vector3 scale = transform.lossyScale;
                return new Bounds(transform.position,
                    new Vector3(Math.Abs(size.x * scale.x), Math.Abs(size.y * scale.y), Math.Abs(size.z * scale.z)));
            }
        }
    }

    public sealed class ParticleSystem : Component
    {
        private bool m_Alive;
        private bool m_Playing;

        public bool isPlaying => m_Playing;

        private ParticleSystem[] Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.m_Playing = true;
                ps.m_Alive = true;
            }
        }

        public void Stop(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.m_Playing = false;
            }
        }

        public void Clear(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.m_Alive = ps.m_Playing;
            }
        }

        public bool IsAlive(bool withChildren = true) => Array.Exists(Systems(withChildren), ps => ps.m_Alive);
    }

    public sealed class BoxCollider2D : Behaviour
    {
        [SerializeField] private Vector2 m_Size = Vector2.one;
        [SerializeField] private Vector2 m_Offset;

        public Vector2 size
        {
            get => m_Size;
            set => m_Size = value;
        }

        public Vector2 offset
        {
            get => m_Offset;
            set => m_Offset = value;
        }
    }

    public sealed class AudioClip : Object
    {
        public AudioClip()
        {
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name };
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;

        // Stand-in inspection: every clip played with PlayOneShot, in order.
        public readonly List<AudioClip> PlayedOneShots = new List<AudioClip>();

        public AudioClip clip
        {
            get => m_Clip;
            set => m_Clip = value;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) => PlayedOneShots.Add(clip);
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            Texture2D texture = LoadTexture(path);
            if (texture is null)
            {
                return null;
            }
            if (typeof(T) == typeof(Sprite))
            {
                Sprite sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                sprite.name = texture.name;
                return sprite as T;
            }
            return texture as T;
        }

        // Reads the size from the PNG header (signature, then the IHDR chunk with big-endian width and height).
        private static Texture2D LoadTexture(string path)
        {
            string file = Path.Combine(EngineHost.ResourcesFolder, path + ".png");
            if (!File.Exists(file))
            {
                return null;
            }
            var header = new byte[24];
            using (FileStream stream = File.OpenRead(file))
            {
                if (stream.Read(header, 0, 24) < 24)
                {
                    return null;
                }
            }
            if (header[0] != 0x89 || header[1] != (byte)'P' || header[2] != (byte)'N' || header[3] != (byte)'G'
                || header[12] != (byte)'I' || header[13] != (byte)'H' || header[14] != (byte)'D' || header[15] != (byte)'R')
            {
                return null;
            }
            int width = (header[16] << 24) | (header[17] << 16) | (header[18] << 8) | header[19];
            int height = (header[20] << 24) | (header[21] << 16) | (header[22] << 8) | header[23];
            return new Texture2D(width, height) { name = Path.GetFileName(path) };
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => EngineHost.LoadedScenes.Add(sceneBuildIndex);
    }
}
