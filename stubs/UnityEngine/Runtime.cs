// Stand-in for the Unity engine's services: time, input, screen, camera, log, PlayerPrefs,
// application, sprites, textures, screenshots, animator, 2D colliders and attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        /// <summary>
        /// Always 0.02 and read-only here, unlike Unity, where fixedDeltaTime can be set.
        /// </summary>
        public static float fixedDeltaTime { get { return 0.02f; } }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
    }

    /// <summary>Set by the host: the pointer stays where it was put, touches and keys last one frame.</summary>
    public static class Input
    {
        static string keyDown;

        public static Vector3 mousePosition { get; set; }
        public static Touch[] touches { get; private set; } = new Touch[0];

        /// <summary>
        /// Compares names only, so an unknown key name gives false here, unlike Unity, which throws
        /// an ArgumentException.
        /// </summary>
        public static bool GetKeyDown(string name) { return keyDown == name; }

        public static void SetTouch(Touch touch) { touches = new[] { touch }; }
        public static void SetKeyDown(string name) { keyDown = name; }

        internal static void Clear()
        {
            touches = new Touch[0];
            keyDown = null;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1080 by 1920 here, unlike Unity, which reports the real screen or window size.
        /// </summary>
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Engine.Errors.Add(message + string.Empty);
            Console.WriteLine("ERROR: " + message);
        }
    }

    /// <summary>Kept in PlayerPrefs.txt in the working directory, written on each change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;

        static string FilePath { get { return Path.Combine(Directory.GetCurrentDirectory(), "PlayerPrefs.txt"); } }

        internal static void Load()
        {
            values = new Dictionary<string, string>();
            if (File.Exists(FilePath))
                foreach (var line in File.ReadAllLines(FilePath))
                {
                    int tab = line.IndexOf('\t');
                    if (tab > 0)
                        values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
                }
        }

        static string Get(string key)
        {
            if (values == null)
                Load();
            string v;
            return values.TryGetValue(key, out v) ? v : null;
        }

        static void Set(string key, string value)
        {
            Get(key);
            values[key] = value;
            var lines = new List<string>();
            foreach (var pair in values)
                lines.Add(Uri.EscapeDataString(pair.Key) + "\t" + Uri.EscapeDataString(pair.Value));
            File.WriteAllLines(FilePath, lines);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            int v;
            return int.TryParse(Get(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0)
        {
            float v;
            return float.TryParse(Get(key), NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Get(key) ?? defaultValue;
        }

        public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Set(key, value.ToString("R", CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, value); }
    }

    public enum SystemLanguage { Belarusian, English, Russian, Spanish, Ukrainian, Unknown }

    public static class Application
    {
        /// <summary>
        /// The working directory here, unlike Unity, which gives the game's data folder.
        /// </summary>
        public static string dataPath { get { return Directory.GetCurrentDirectory(); } }

        /// <summary>The language of the process's UI culture (LANG=ru_RU.UTF-8 gives Russian).</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                // Languages outside this short enum, French for one, give Unknown here, though
                // Unity's SystemLanguage names them.
                var culture = CultureInfo.CurrentUICulture;
                while (!culture.IsNeutralCulture && culture.Parent != culture && culture.Parent != CultureInfo.InvariantCulture)
                    culture = culture.Parent;
                SystemLanguage language;
                return Enum.TryParse(culture.EnglishName, out language) ? language : SystemLanguage.Unknown;
            }
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public static Camera main
        {
            get
            {
                foreach (var b in Engine.behaviours)
                    if (b is Camera && b.isActiveAndEnabled && b.tag == "MainCamera")
                        return (Camera)b;
                return null;
            }
        }

        float Aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>
        /// Uses orthographicSize whatever the projection, while Unity also handles perspective
        /// cameras.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            float unit = orthographicSize / (Screen.height / 2f);
            return new Vector3(c.x + (p.x - Screen.width / 2f) * unit, c.y + (p.y - Screen.height / 2f) * unit, c.z + p.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(0.5f + (p.x - c.x) / (2 * orthographicSize * Aspect), 0.5f + (p.y - c.y) / (2 * orthographicSize), p.z - c.z);
        }

        public Ray ScreenPointToRay(Vector3 p)
        {
            return new Ray { origin = ScreenToWorldPoint(new Vector3(p.x, p.y, 0)), direction = new Vector3(0, 0, 1) };
        }
    }

    public enum TextureFormat { ARGB32 }

    /// <summary>Keeps only its size: the renderer is not rebuilt.</summary>
    public class Texture2D : Object
    {
        public int width, height;

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>Reads width and height from a PNG header; other data is refused.</summary>
        public bool LoadImage(byte[] data)
        {
            // JPG data gives false here, unlike Unity's LoadImage, which also decodes JPG.
            if (data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G')
                return false;
            width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return true;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;

        /// <summary>
        /// pivot and pixelsPerUnit are ignored here, though Unity uses them to place and scale the
        /// sprite.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, rect = rect, name = texture.name };
        }
    }

    public static class ScreenCapture
    {
        // A blank 1x1 PNG: the renderer is not rebuilt, so there are no pixels to write.
        static readonly byte[] BlankPng = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR4nGNgYGD4DwABBAEAwS2OUAAAAABJRU5ErkJggg==");

        public static void CaptureScreenshot(string filename)
        {
            File.WriteAllBytes(Path.Combine(Application.dataPath, filename), BlankPng);
        }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    /// <summary>Keeps its bool and int parameters; there are no clips.</summary>
    public class Animator : Behaviour
    {
        [NonSerialized] public Dictionary<string, object> Parameters = new Dictionary<string, object>();

        public void SetBool(string name, bool value) { Parameters[name] = value; }
        public bool GetBool(string name) { object v; return Parameters.TryGetValue(name, out v) && (bool)v; }
        public void SetInteger(string name, int value) { Parameters[name] = value; }
    }

    public class Collider2D : Behaviour
    {
    }

    public class CapsuleCollider2D : Collider2D
    {
    }

    public static class Physics2D
    {
        /// <summary>
        /// Tests only each collider's transform position against the circle, ignoring the
        /// collider's shape and size, unlike Unity.
        /// </summary>
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius)
        {
            var hits = new List<Collider2D>();
            foreach (var b in Engine.behaviours)
            {
                var c = b as Collider2D;
                if (c != null && c.isActiveAndEnabled && Vector3.Distance((Vector2)c.transform.position, point) <= radius)
                    hits.Add(c);
            }
            return hits.ToArray();
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    public class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName)
        {
        }
    }

    public class ExecuteInEditMode : Attribute
    {
    }
}
