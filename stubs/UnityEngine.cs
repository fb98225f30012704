// Stand-in for the Unity engine, written from the scripts' own calls: objects, components, messages,
// the frame loop, math, time, input, sound and screen. No renderer and no real physics engine.
using System.Reflection;

namespace UnityEngine;

/// <summary>Base of everything the engine owns; a destroyed object tests false.</summary>
public class Object
{
    static int next_id;
    internal readonly int id = ++next_id;
    internal bool destroyed;
    public string name;

    public static implicit operator bool(Object o) => o is not null && !o.destroyed;

    /// <summary>Marks the object to be removed at the end of the frame.</summary>
    public static void Destroy(Object obj) => Engine.to_destroy.Add(obj);

    /// <summary>Copies a prefab (components included) into the running scene, active.</summary>
    public static GameObject Instantiate(GameObject original)
    {
        var copy = new GameObject(original.name) { tag = original.tag, layer = original.layer };
        // Only scale is copied, so the one-argument overload puts the copy at the origin, unlike
        // Unity, which gives it the original's position and rotation.
        copy.transform.localScale = original.transform.localScale;
        // Only this object's own components are copied, shallowly: the copy gets no children, and
        // a field that pointed at a component of the prefab still points there, unlike Unity,
        // which copies the hierarchy and remaps such references to the copy.
        foreach (var c in original.components.Skip(1))
        {
            var clone = (Component)c.MemberwiseClone();
            clone.gameObject = copy;
            if (clone is Behaviour b)
                b.started = false;
            copy.components.Add(clone);
        }
        return copy;
    }

    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
    {
        var copy = Instantiate(original);
        copy.transform.position = position;
        copy.transform.rotation = rotation;
        return copy;
    }
}

public class GameObject : Object
{
    public string tag = "Untagged";
    public int layer;
    public bool activeSelf = true;
    public readonly List<Component> components = new();
    public Transform transform => (Transform)components[0];

    /// <summary>Creates the object in the running scene; a host keeps a prefab out by removing it.</summary>
    public GameObject(string name)
    {
        this.name = name;
        AddComponent<Transform>();
        Engine.objects.Add(this);
    }

    public bool activeInHierarchy => !destroyed && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    public T AddComponent<T>() where T : Component, new()
    {
        var c = new T { gameObject = this };
        components.Add(c);
        return c;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    /// <summary>
    /// Only the flag changes; no OnEnable or OnDisable is sent, unlike Unity.
    /// </summary>
    public void SetActive(bool value) => activeSelf = value;

    public static GameObject FindGameObjectWithTag(string tag) => Engine.objects.Find(o => o.activeInHierarchy && o.tag == tag);
}

public class Component : Object
{
    public GameObject gameObject;
    public Transform transform => gameObject.transform;
    public string tag => gameObject.tag;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public bool CompareTag(string t) => gameObject.tag == t;
}

public class Behaviour : Component
{
    public bool enabled = true;
    internal bool started;
}

public class MonoBehaviour : Behaviour
{
    /// <summary>Calls the named method after time seconds, then every repeatRate seconds.</summary>
    public void InvokeRepeating(string methodName, float time, float repeatRate) =>
        Engine.timers.Add(new Engine.Timer { owner = this, method = methodName, left = time, rate = repeatRate });
}

/// <summary>Position, scale and z rotation; a child follows its parent and mirrors with its scale.</summary>
public class Transform : Component
{
    public Vector3 localPosition;
    public Vector3 localScale = Vector3.one;
    public Quaternion rotation = Quaternion.identity;
    Transform parent_;
    readonly List<Transform> children = new();

    /// <summary>Setting it keeps localPosition, so the host places a child after parenting it.</summary>
    public Transform parent
    {
        get => parent_;
        set
        {
            parent_?.children.Remove(this);
            parent_ = value;
            value?.children.Add(this);
        }
    }

    public Vector3 position
    {
        // Parent rotation is ignored, unlike Unity, where a rotated parent turns its child's
        // offset.
        get => parent_ == null ? localPosition : parent_.position + Vector3.Scale(parent_.localScale, localPosition);
        set
        {
            if (parent_ == null)
                localPosition = value;
            else
            {
                var d = value - parent_.position;
                var s = parent_.localScale;
                localPosition = new Vector3(d.x / s.x, d.y / s.y, d.z / s.z);
            }
        }
    }

    public Vector3 right => new(MathF.Cos(rotation.z_angle * Mathf.Deg2Rad), MathF.Sin(rotation.z_angle * Mathf.Deg2Rad), 0);
    public Vector3 forward => Vector3.forward;
    public int childCount => children.Count;
    public Transform GetChild(int index) => children[index];
}

/// <summary>The host-facing side: the running scene and one frame in Unity's order.</summary>
public static class Engine
{
    internal class Timer
    {
        public MonoBehaviour owner;
        public string method;
        public float left, rate;
    }

    public static readonly List<GameObject> objects = new();
    public static string scene;
    /// <summary>Builds the named scene's objects; set by the host.</summary>
    public static Action<string> loader;
    internal static string pending;
    internal static readonly List<Object> to_destroy = new();
    internal static readonly List<Timer> timers = new();

    /// <summary>Empties the running scene and has the host build the named one.</summary>
    public static void Load(string name)
    {
        objects.Clear();
        timers.Clear();
        to_destroy.Clear();
        Physics2D.contacts.Clear();
        scene = name;
        loader(name);
    }

    public static IEnumerable<T> All<T>() => objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToList();

    /// <summary>Calls the named method, found by exact name, on the object's enabled behaviours.</summary>
    public static void Send(GameObject go, string message, params object[] args)
    {
        if (go.activeInHierarchy)
            foreach (var b in go.components.OfType<Behaviour>().ToList())
                Call(b, message, args);
    }

    static void Call(Behaviour b, string message, params object[] args)
    {
        var m = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if (b.enabled && m != null)
            m.Invoke(b, m.GetParameters().Length == 0 ? null : args);
    }

    static void Broadcast(string message)
    {
        foreach (var go in objects.ToList())
            Send(go, message);
    }

    public static void Frame()
    {
        // Start is the only setup message; Awake and OnEnable are never sent, unlike Unity, which
        // calls them when a component is created or enabled.
        foreach (var b in All<Behaviour>().Where(b => b.enabled && !b.started))
        {
            b.started = true;
            Call(b, "Start");
        }
        if (Time.timeScale > 0)
        {
            Time.deltaTime = Time.fixedDeltaTime;
            Broadcast("FixedUpdate");
            Physics2D.Step();
        }
        Time.deltaTime = Time.fixedDeltaTime * Time.timeScale;
        Broadcast("Update");
        foreach (var t in timers.ToList())
        {
            for (t.left -= Time.deltaTime; t.owner && t.left <= 0; t.left += t.rate)
                Call(t.owner, t.method);
        }
        foreach (var a in All<Animator>().Where(a => a.enabled))
            a.Tick(Time.deltaTime);
        Broadcast("LateUpdate");
        var cam = Camera.main;
        foreach (var r in All<SpriteRenderer>())
        {
            bool seen = cam && cam.Sees(r.bounds);
            if (r.seen && !seen)
                Send(r.gameObject, "OnBecameInvisible");
            r.seen = seen;
        }
        foreach (var o in to_destroy)
            Remove(o);
        to_destroy.Clear();
        if (pending != null)
        {
            var name = pending;
            pending = null;
            Load(name);
        }
    }

    static void Remove(Object o)
    {
        o.destroyed = true;
        if (o is GameObject go)
        {
            objects.Remove(go);
            for (int i = 0; i < go.transform.childCount; i++)
                Remove(go.transform.GetChild(i).gameObject);
        }
        else if (o is Component c)
            c.gameObject.components.Remove(c);
    }
}

public struct Vector2
{
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
    public static Vector2 zero => new(0, 0);
    public static Vector2 one => new(1, 1);
    public static Vector2 down => new(0, -1);
    public float magnitude => MathF.Sqrt(x * x + y * y);
    public Vector2 normalized => magnitude > 1e-5f ? this / magnitude : zero;
    public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;
    public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
    public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.x - b.x, a.y - b.y);
    public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
    public static Vector2 operator /(Vector2 a, float d) => new(a.x / d, a.y / d);
    public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0);
    public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
    public override string ToString() => $"({x:0.0}, {y:0.0})";
}

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 one => new(1, 1, 1);
    public static Vector3 forward => new(0, 0, 1);
    public static Vector3 Scale(Vector3 a, Vector3 b) => new(a.x * b.x, a.y * b.y, a.z * b.z);
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
}

/// <summary>Only a rotation about z, the one a 2D sprite has.</summary>
public struct Quaternion
{
    internal float z_angle;
    public static Quaternion identity => default;
    public static Quaternion AngleAxis(float angle, Vector3 axis) => new() { z_angle = angle * axis.z };
}

public struct Color
{
    public float r, g, b, a;
    public static Color green => new() { g = 1, a = 1 };
}

public struct LayerMask
{
    public int value;
    public static implicit operator int(LayerMask m) => m.value;
    public static implicit operator LayerMask(int v) => new() { value = v };
}

public struct Bounds
{
    public Vector3 center, size;
}

public static class Mathf
{
    public const float Rad2Deg = 180f / MathF.PI;
    public const float Deg2Rad = MathF.PI / 180f;
    public static float Atan2(float y, float x) => MathF.Atan2(y, x);
    public static float Abs(float f) => MathF.Abs(f);
}

public static class Time
{
    public static float deltaTime = 0.02f;
    public static float fixedDeltaTime = 0.02f;
    public static float timeScale = 1;
}

public enum KeyCode { None, Space, Escape, Z, LeftArrow, RightArrow, UpArrow, DownArrow }

/// <summary>Unity's default input manager over the keys that the host holds this frame.</summary>
public static class Input
{
    static HashSet<KeyCode> held = new(), before = new();

    /// <summary>Host-facing: the keys held during the next frame.</summary>
    public static void Hold(IEnumerable<KeyCode> keys)
    {
        before = held;
        held = new HashSet<KeyCode>(keys);
    }

    public static bool GetKey(KeyCode key) => held.Contains(key);
    public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !before.Contains(key);
    /// <summary>
    /// A button other than Jump reads false, unlike Unity, which throws for a name missing from the
    /// input manager.
    /// </summary>
    public static bool GetButton(string name) => name == "Jump" && GetKey(KeyCode.Space);

    /// <summary>
    /// An axis other than these two reads 0, where Unity throws for a name that is not set up.
    /// </summary>
    public static float GetAxisRaw(string name) => name switch
    {
        "Horizontal" => (GetKey(KeyCode.RightArrow) ? 1 : 0) - (GetKey(KeyCode.LeftArrow) ? 1 : 0),
        "Vertical" => (GetKey(KeyCode.UpArrow) ? 1 : 0) - (GetKey(KeyCode.DownArrow) ? 1 : 0),
        _ => 0,
    };
}

/// <summary>Nothing is drawn: there is no renderer.</summary>
public static class Debug
{
    public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
}

public static class Gizmos
{
    public static void DrawWireSphere(Vector3 center, float radius) { }
}

public static class Application
{
    /// <summary>Set by Quit; the host reads it and ends.</summary>
    public static bool quit;
    public static void Quit() => quit = true;
}

public static class Screen
{
    public static bool fullScreen;
}

/// <summary>An orthographic camera; its view decides OnBecameInvisible.</summary>
public class Camera : Behaviour
{
    public float orthographicSize = 5;
    public float aspect = 16f / 9f;
    public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();

    internal bool Sees(Bounds b)
    {
        var p = transform.position;
        return MathF.Abs(b.center.x - p.x) < orthographicSize * aspect + b.size.x / 2
            && MathF.Abs(b.center.y - p.y) < orthographicSize + b.size.y / 2;
    }
}

public class SpriteRenderer : Behaviour
{
    public bool flipX;
    /// <summary>The sprite's size in units, as the host sets it.</summary>
    public Vector2 size = Vector2.one;
    internal bool seen;
    public Bounds bounds => new() { center = transform.position, size = new Vector3(size.x * MathF.Abs(transform.localScale.x), size.y * MathF.Abs(transform.localScale.y)) };
}

public class AudioClip : Object
{
    public AudioClip(string name) => this.name = name;
}

/// <summary>Plays nothing: records each clip in played, which the host reads and clears.</summary>
public class AudioSource : Behaviour
{
    public static readonly List<string> played = new();
    public bool isPlaying;

    public void PlayOneShot(AudioClip clip)
    {
        played.Add(clip?.name);
        isPlaying = true;
    }

    public void Stop() => isPlaying = false;
}
