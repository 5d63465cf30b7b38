// Stand-in for the Unity engine, not Unity itself: what the game's scripts call, and the host's side (PlayerLoop.Step,
// SceneManager.builders, Input.buttonPressed, new GameObject, AddComponent, SendMessage, SetParent) that plays the
// engine's part. Rendering, physics and the editor are not rebuilt.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static float Distance(Vector2 a, Vector2 b) => Vector3.Distance(a, b);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);

        public Vector3 normalized
        {
            get
            {
                float length = Distance(this, new Vector3());
                return length > 1e-5f ? this * (1 / length) : new Vector3();
            }
        }

        public static float Distance(Vector3 a, Vector3 b) => MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    // Held as Unity's Euler angles (degrees, turned about z, then x, then y), the only form these scripts read back.
    public struct Quaternion
    {
        public Vector3 eulerAngles { get; private set; }

        public static Quaternion identity => new Quaternion();

        public static Quaternion Euler(Vector3 angles) => new Quaternion { eulerAngles = new Vector3(Wrap(angles.x), Wrap(angles.y), Wrap(angles.z)) };

        // Turned with the world's up, as Unity's: yaw about y toward forward, then pitch about x.
        public static Quaternion LookRotation(Vector3 forward) =>
            Euler(new Vector3(MathF.Atan2(-forward.y, MathF.Sqrt(forward.x * forward.x + forward.z * forward.z)), MathF.Atan2(forward.x, forward.z)) * (180 / MathF.PI));

        static float Wrap(float degrees) => (degrees % 360 + 360) % 360;

        internal Vector3 Rotate(Vector3 v)
        {
            Vector3 r = eulerAngles * (MathF.PI / 180);
            v = new Vector3(v.x * MathF.Cos(r.z) - v.y * MathF.Sin(r.z), v.x * MathF.Sin(r.z) + v.y * MathF.Cos(r.z), v.z);
            v = new Vector3(v.x, v.y * MathF.Cos(r.x) - v.z * MathF.Sin(r.x), v.y * MathF.Sin(r.x) + v.z * MathF.Cos(r.x));
            return new Vector3(v.x * MathF.Cos(r.y) + v.z * MathF.Sin(r.y), v.y, v.z * MathF.Cos(r.y) - v.x * MathF.Sin(r.y));
        }
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
        public static int CeilToInt(float f) => (int)Math.Ceiling(f);
        public static int FloorToInt(float f) => (int)Math.Floor(f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
    }

    public static class Random
    {
        static System.Random generator = new System.Random();

        public static void InitState(int seed) => generator = new System.Random(seed);

        public static int Range(int min, int max) => max <= min ? min : generator.Next(min, max);

        public static Vector2 insideUnitCircle
        {
            get
            {
                double radius = Math.Sqrt(generator.NextDouble()), angle = generator.NextDouble() * 2 * Math.PI;
                return new Vector2((float)(radius * Math.Cos(angle)), (float)(radius * Math.Sin(angle)));
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public static class Input
    {
        public static Vector3 mousePosition;
        // Host side: the left button went down; the frame that follows clears it.
        public static bool buttonPressed;

        /// <summary>
        /// Only button 0 can read as pressed here, where Unity also reports the right and middle
        /// buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && buttonPressed;
    }

    public static class Application
    {
        public static event Action quitting;

        /// <summary>
        /// Only raises quitting and returns, where a Unity player would then close; here Program's
        /// loop stops on that event.
        /// </summary>
        public static void Quit() => quitting?.Invoke();
    }

    public class Object
    {
        public string name;
        internal bool destroyed;
        internal static readonly List<GameObject> scene = new List<GameObject>();

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent = null)
        {
            GameObject copy = Copy(original, original.name + "(Clone)", position, rotation);
            copy.transform.SetParent(parent);
            return copy;
        }

        static GameObject Copy(GameObject original, string name, Vector3 position, Quaternion rotation)
        {
            GameObject copy = new GameObject(name);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            copy.transform.localScale = original.transform.localScale;
            foreach (Component component in original.components.Skip(1))
            {
                // A shallow copy: a field that refers to another object inside the original still
                // refers to that object, where Unity points such fields at the matching parts of
                // the copy.
                Component clone = (Component)component.MemberwiseCopy();
                clone.gameObject = copy;
                copy.components.Add(clone);
            }
            foreach (Transform child in original.transform)
            {
                Copy(child.gameObject, child.gameObject.name, child.position - original.transform.position + position, child.rotation).transform.SetParent(copy.transform);
            }
            return copy;
        }

        internal object MemberwiseCopy() => MemberwiseClone();

        /// <summary>
        /// Takes effect at once, where Unity destroys at the end of the frame. For a GameObject
        /// only that object leaves the scene, not its children, which Unity destroys with it.
        /// </summary>
        public static void Destroy(Object obj)
        {
            obj.destroyed = true;
            scene.Remove(obj as GameObject);
        }

        public static void DontDestroyOnLoad(Object target) => (target as GameObject ?? ((Component)target).gameObject).kept = true;

        public static T[] FindObjectsOfType<T>() => scene.SelectMany(o => o.components.OfType<T>()).ToArray();

        public static T FindObjectOfType<T>() => FindObjectsOfType<T>().FirstOrDefault();
    }

    public class GameObject : Object
    {
        public Transform transform;
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            scene.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SendMessage(string methodName, object value)
        {
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToArray())
            {
                behaviour.Call(methodName, value);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        internal bool live => scene.Contains(gameObject);
    }

    public class Transform : Component, IEnumerable
    {
        // The world position: moving a parent does not move its children.
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 localScale = new Vector3(1, 1, 1);
        readonly List<Transform> children = new List<Transform>();

        public Vector3 eulerAngles => rotation.eulerAngles;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.GetEnumerator();

        /// <summary>
        /// Only adds to the new parent's list: the old parent keeps the transform and null changes
        /// nothing, where Unity moves it and null makes it a root.
        /// </summary>
        public void SetParent(Transform parent) => parent?.children.Add(this);
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public void StartCoroutine(IEnumerator routine) => PlayerLoop.Resume(this, routine);

        /// <summary>
        /// Writes to standard output, where Unity sends the message to its log.
        /// </summary>
        public static void print(object message) => Console.WriteLine(message);

        internal void Call(string methodName, params object[] args) =>
            GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, args);
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    // Host side: one call steps one frame, as the engine's player loop does.
    public static class PlayerLoop
    {
        static readonly List<(MonoBehaviour owner, IEnumerator routine, float resumeAt)> waiting = new List<(MonoBehaviour, IEnumerator, float)>();

        internal static void Resume(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                waiting.Add((owner, routine, Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
            }
        }

        public static void Step(float dt)
        {
            Time.deltaTime = dt;
            Time.time += dt;
            MonoBehaviour[] behaviours = Object.FindObjectsOfType<MonoBehaviour>();
            foreach (MonoBehaviour behaviour in behaviours.Where(b => b.enabled && !b.started))
            {
                behaviour.started = true;
                behaviour.Call("Start");
            }
            foreach (MonoBehaviour behaviour in behaviours.Where(b => b.enabled && b.live))
            {
                behaviour.Call("Update");
            }
            var due = waiting.Where(w => Time.time >= w.resumeAt || !w.owner.live).ToList();
            waiting.RemoveAll(due.Contains);
            foreach (var w in due.Where(w => w.owner.live))
            {
                Resume(w.owner, w.routine);
            }
            foreach (MonoBehaviour behaviour in behaviours.Where(b => b.live))
            {
                // Unity calls OnDrawGizmos only in the editor, while here every live behaviour
                // gets it on every frame.
                behaviour.Call("OnDrawGizmos");
            }
            Input.buttonPressed = false;
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;

        /// <summary>
        /// Takes the first Camera found, whatever its tag, where Unity takes the first enabled
        /// camera tagged MainCamera.
        /// </summary>
        public static Camera main => FindObjectOfType<Camera>();

        // Through the camera's perspective on a screen of 800 x 600 pixels; z is the distance ahead.
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float unitsPerPixel = MathF.Tan(fieldOfView * MathF.PI / 360) * p.z / 300;
            return transform.position + transform.rotation.Rotate(new Vector3((p.x - 400) * unitsPerPixel, (p.y - 300) * unitsPerPixel, p.z));
        }
    }

    public class Mesh : Object
    {
        Vector3[] vertexCopy = new Vector3[0];
        public int[] triangles;
        public Vector3[] normals;

        // As in Unity, the mesh keeps its own copy of the vertices.
        public Vector3[] vertices
        {
            get => (Vector3[])vertexCopy.Clone();
            set => vertexCopy = (Vector3[])value.Clone();
        }

        // These two serve the renderer, which is not rebuilt.
        public void RecalculateNormals() { }
        public void RecalculateTangents() { }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh = new Mesh();
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
    }

    public class Collider : Component { }

    public class Collision
    {
        public GameObject gameObject;
    }

    public struct Color
    {
        public float r, g, b, a;

        public static Color cyan => new Color { g = 1, b = 1, a = 1 };
        public static Color yellow => new Color { r = 1, g = 0.92f, b = 0.016f, a = 1 };
    }

    // The editor's drawing, which is not rebuilt.
    public static class Gizmos
    {
        public static Color color;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Host side: the builder of each scene, by its number.
        public static readonly Dictionary<int, Action> builders = new Dictionary<int, Action>();
        public static int activeIndex { get; private set; }

        public static void LoadScene(int index)
        {
            // The old scene goes and the new one is built within this call, where Unity finishes
            // the load only in the next frame.
            foreach (GameObject obj in Object.scene.Where(o => !o.kept).ToArray())
            {
                Object.Destroy(obj);
            }
            activeIndex = index;
            builders[index]();
        }
    }
}

namespace UnityEngine.UIElements
{
    public class Button { }
}
