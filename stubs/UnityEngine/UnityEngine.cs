// Stand-in for the Unity engine, which can't be had here and is not rebuilt: only the members that
// the game (src/) and its host (example/) call. It keeps the scene's GameObjects, runs their frames
// and takes a host's input; nothing is drawn. Members marked "stand-in only" are not Unity's.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;
        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
        public static implicit operator Vector3(Vector2 v)
        {
            return new Vector3(v.x, v.y, 0f);
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;
        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;
        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;
        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public class Transform
    {
        public Vector3 position;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);
        public Vector3 eulerAngles;
        // Sprites turn in their own plane: only the turn about z is kept, in degrees 0...360.
        public void Rotate(Vector3 axis, float angle)
        {
            float z = (eulerAngles.z + axis.z * angle) % 360f;
            eulerAngles = new Vector3(0f, 0f, z < 0f ? z + 360f : z);
        }
    }

    public class GameObject
    {
        private static readonly List<GameObject> all = new List<GameObject>();
        private readonly List<Component> components = new List<Component>();
        public string name;
        public bool isStatic;
        public bool activeSelf { get; private set; } = true;
        public readonly Transform transform = new Transform();

        public GameObject(string name)
        {
            this.name = name;
            all.Add(this);
        }

        // stand-in only: every GameObject made, in the order made
        public static IReadOnlyList<GameObject> scene
        {
            get { return all; }
        }

        public static GameObject Find(string name)
        {
            return all.Find(go => go.activeSelf && go.name == name);
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T GetComponent<T>() where T : Component
        {
            return (T)components.Find(c => c is T);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        // stand-in only: one frame of deltaTime seconds. Each enabled MonoBehaviour of an active
        // GameObject gets its Start on its first frame and its Update on every frame; then the
        // frame's input is gone.
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            foreach (GameObject go in all.ToArray())
            {
                foreach (Component c in go.components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (!go.activeSelf || mb == null || !mb.enabled) continue;
                    if (!mb.started)
                    {
                        mb.started = true;
                        Call(mb, "Start");
                    }
                    Call(mb, "Update");
                }
            }
            Input.Clear();
        }

        private static void Call(MonoBehaviour mb, string method)
        {
            MethodInfo m = mb.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m != null) m.Invoke(mb, null);
        }
    }

    public class Component
    {
        public GameObject gameObject;
    }

    public class MonoBehaviour : Component
    {
        public bool enabled = true;
        internal bool started;
    }

    public class Collider : Component
    {
    }

    public class BoxCollider : Collider
    {
    }

    public class TextMesh : Component
    {
        public string text;
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    public class Sprite
    {
        public Texture2D texture;
        public Rect rect;
        public float pixelsPerUnit;
        internal Vector2 pivotShare;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, rect = rect, pivotShare = pivot, pixelsPerUnit = pixelsPerUnit };
        }
    }

    public class Texture2D
    {
        public int width;
        public int height;
        private Color[] pixels;
        // stand-in only: the PNG last loaded, for a host to tell which image it shows
        public byte[] png;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        // Nothing is drawn: the PNG's header gives the size (width and height at bytes 16 and 20).
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            width = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(16));
            height = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(20));
            png = data;
            return true;
        }

        public void SetPixels(Color[] colors)
        {
            pixels = colors;
        }

        public Color GetPixel(int x, int y)
        {
            return pixels[y * width + x];
        }

        public void Apply()
        {
        }
    }

    public enum CameraClearFlags
    {
        SolidColor
    }

    public class Camera : Component
    {
        // The screen: 540 x 960 pixels, portrait; Unity's default orthographic size, 5 units from the middle to the top.
        private const float screenWidth = 540f;
        private const float screenHeight = 960f;
        private const float orthographicSize = 5f;
        public bool orthographic;
        public CameraClearFlags clearFlags;
        public Color backgroundColor;

        public static Camera main
        {
            get
            {
                GameObject go = GameObject.Find("Main Camera");
                return go == null ? null : go.GetComponent<Camera>();
            }
        }

        // The pixel's world point, on the camera's plane
        public Ray ScreenPointToRay(Vector3 pixel)
        {
            float unit = 2f * orthographicSize / screenHeight;
            Vector3 c = gameObject.transform.position;
            return new Ray { origin = new Vector3(c.x + (pixel.x - screenWidth / 2f) * unit, c.y + (pixel.y - screenHeight / 2f) * unit, c.z) };
        }
    }

    // An orthographic camera's ray: from its origin straight ahead along z
    public struct Ray
    {
        public Vector3 origin;
    }

    public struct RaycastHit
    {
        public Collider collider;
    }

    public static class Physics
    {
        // The nearest active GameObject in front of the ray's origin whose BoxCollider's sprite
        // rectangle (its texture's pixels at pixelsPerUnit, times localScale, set by the pivot) holds the ray.
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = new RaycastHit();
            float nearest = float.MaxValue;
            foreach (GameObject go in GameObject.scene)
            {
                BoxCollider box = go.GetComponent<BoxCollider>();
                SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
                if (!go.activeSelf || box == null || sr == null) continue;
                Sprite sp = sr.sprite;
                Transform t = go.transform;
                float w = sp.rect.width / sp.pixelsPerUnit * t.localScale.x;
                float h = sp.rect.height / sp.pixelsPerUnit * t.localScale.y;
                float x0 = t.position.x - sp.pivotShare.x * w;
                float y0 = t.position.y - sp.pivotShare.y * h;
                float distance = t.position.z - ray.origin.z;
                if (ray.origin.x >= x0 && ray.origin.x <= x0 + w && ray.origin.y >= y0 && ray.origin.y <= y0 + h && distance >= 0f && distance < nearest)
                {
                    nearest = distance;
                    hit.collider = box;
                }
            }
            return hit.collider != null;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public enum KeyCode
    {
        Backspace,
        Escape,
        Question,
        Q,
        UpArrow,
        DownArrow,
        RightArrow,
        LeftArrow
    }

    public enum TouchPhase
    {
        Began
    }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        private static readonly List<KeyCode> keys = new List<KeyCode>();
        private static readonly List<Touch> touches = new List<Touch>();
        private static bool mouseDown;
        public static Vector3 mousePosition;

        public static int touchCount
        {
            get { return touches.Count; }
        }

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && mouseDown;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keys.Contains(key);
        }

        // stand-in only: input for the next frame, at screen pixels counted from the bottom left
        public static void PressKey(KeyCode key)
        {
            keys.Add(key);
        }

        public static void PressMouse(float x, float y)
        {
            mouseDown = true;
            mousePosition = new Vector3(x, y, 0f);
        }

        public static void BeginTouch(float x, float y)
        {
            touches.Add(new Touch { position = new Vector2(x, y), phase = TouchPhase.Began });
        }

        internal static void Clear()
        {
            keys.Clear();
            touches.Clear();
            mouseDown = false;
        }
    }

    public static class Application
    {
        // stand-in only: Quit was called, so the host ends its run
        public static bool quit;

        public static void Quit()
        {
            Console.WriteLine("Application.Quit");
            quit = true;
        }

        public static void OpenURL(string url)
        {
            Console.WriteLine("Application.OpenURL " + url);
        }
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();
        // stand-in only: where a test sets it, Range returns it; by default Range is random
        public static int? fixedValue;

        public static int Range(int minInclusive, int maxExclusive)
        {
            return fixedValue ?? random.Next(minInclusive, maxExclusive);
        }
    }
}
