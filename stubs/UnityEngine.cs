// A plain stand-in for the Unity engine, not Unity: the members that the scripts and the example
// call, and a simple frame loop (PlayerLoop.Step).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public struct Vector2
{
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
    public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
    public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y);
}

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
    public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    /// <summary>
    /// A zero vector gives NaN components here, whereas Unity sets a vector too small to normalize
    /// to zero.
    /// </summary>
    public void Normalize() => this = new Vector3(x / magnitude, y / magnitude, z / magnitude);
}

public struct Quaternion
{
    public float x, y, z, w;

    // z degrees about Z, then x about X, then y about Y, as in Unity.
    public static Quaternion Euler(float x, float y, float z)
    {
        float h = MathF.PI / 360;
        float cx = MathF.Cos(x * h), sx = MathF.Sin(x * h), cy = MathF.Cos(y * h), sy = MathF.Sin(y * h);
        float cz = MathF.Cos(z * h), sz = MathF.Sin(z * h);
        return new Quaternion
        {
            x = cy * sx * cz + sy * cx * sz,
            y = sy * cx * cz - cy * sx * sz,
            z = cy * cx * sz - sy * sx * cz,
            w = cy * cx * cz + sy * sx * sz
        };
    }
}

public static class Mathf
{
    public const float Rad2Deg = 180 / MathF.PI;
    public static float Atan2(float y, float x) => MathF.Atan2(y, x);
}

public struct LayerMask
{
    public int value;
    public static implicit operator int(LayerMask mask) => mask.value;
    public static implicit operator LayerMask(int value) => new LayerMask { value = value };
}

public class Object
{
    public string name;

    /// <summary>
    /// Copies only name, tag and layer, so the copy has none of the original's components or
    /// children and is active even when the original is inactive; Unity clones all components and
    /// children and keeps the active state.
    /// </summary>
    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
    {
        GameObject copy = new GameObject(original.name + "(Clone)") { tag = original.tag, layer = original.layer };
        copy.transform.position = position;
        copy.transform.rotation = rotation;
        return copy;
    }

    /// <summary>
    /// Anything but a GameObject is ignored here, whereas Unity's Destroy of a component removes
    /// that component.
    /// </summary>
    public static void Destroy(Object obj) => (obj as GameObject)?.MarkDestroyed();
}

public class GameObject : Object
{
    public string tag = "Untagged";
    public int layer;
    public bool activeSelf = true;
    public readonly Transform transform;
    internal readonly List<Component> components = new();
    internal bool destroyed;

    public GameObject(string name)
    {
        this.name = name;
        transform = AddComponent<Transform>();
        PlayerLoop.objects.Add(this);
    }

    public void SetActive(bool value) => activeSelf = value;
    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public T AddComponent<T>() where T : Component, new()
    {
        T component = new T { gameObject = this };
        components.Add(component);
        return component;
    }

    internal void MarkDestroyed()
    {
        destroyed = true;
        transform.children.ForEach(child => child.gameObject.MarkDestroyed());
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public string tag => gameObject.tag;
    public T GetComponent<T>() => gameObject.GetComponent<T>();

    public T GetComponentInParent<T>()
    {
        T found = GetComponent<T>();
        return found != null || transform.parent == null ? found : transform.parent.GetComponentInParent<T>();
    }
}

// Keeps the world position; children move with their parent.
public class Transform : Component
{
    Vector3 place;
    Transform up;
    internal readonly List<Transform> children = new();
    /// <summary>
    /// This is a plain field, so rotating a parent neither rotates nor moves its children, as it
    /// would in Unity.
    /// </summary>
    public Quaternion rotation;

    public Vector3 position
    {
        get => place;
        set
        {
            Vector3 delta = value - place;
            place = value;
            children.ForEach(child => child.position += delta);
        }
    }

    public Transform parent
    {
        get => up;
        set
        {
            up?.children.Remove(this);
            up = value;
            up?.children.Add(this);
        }
    }
}

public class Behaviour : Component { public bool enabled = true; }

public class MonoBehaviour : Behaviour
{
    internal bool started;
    public void StartCoroutine(IEnumerator routine) => PlayerLoop.Resume(this, routine);
}

public class WaitForSeconds
{
    internal readonly float seconds;
    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

public static class Time { public static float time, deltaTime, timeScale = 1; }

public static class Screen { public static int width, height; }

public enum TouchPhase { Began, Moved, Stationary, Ended }

public struct Touch { public Vector2 position; public TouchPhase phase; }

// The host puts the coming frame's touches in touches.
public static class Input
{
    public static Touch[] touches = new Touch[0];
    public static int touchCount => touches.Length;
    public static Touch GetTouch(int index) => touches[index];
}

// Orthographic: orthographicSize is half the screen's height in world units.
public class Camera : Component
{
    public static Camera main;
    public float orthographicSize = 5;

    public Vector3 ScreenToWorldPoint(Vector3 point)
    {
        float scale = 2 * orthographicSize / Screen.height;
        return new Vector3(transform.position.x + (point.x - Screen.width / 2f) * scale,
            transform.position.y + (point.y - Screen.height / 2f) * scale);
    }
}

// Kept in a file, "key=value" a line, from one run to the next.
public static class PlayerPrefs
{
    public static string path = Environment.GetEnvironmentVariable("PLAYERPREFS") ?? "playerprefs.txt";

    static Dictionary<string, int> Read() => File.Exists(path)
        ? File.ReadAllLines(path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
        : new();

    public static int GetInt(string key) => Read().TryGetValue(key, out int value) ? value : 0;

    public static void SetInt(string key, int value)
    {
        Dictionary<string, int> values = Read();
        if (!values.TryGetValue(key, out int old) || old != value)
        {
            values[key] = value;
            File.WriteAllLines(path, values.Select(p => p.Key + "=" + p.Value));
        }
    }
}

public class Animator : Component
{
    readonly Dictionary<string, bool> bools = new();
    public void SetBool(string name, bool value) => bools[name] = value;
    public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;
}

public class AudioClip : Object { }

// Plays no sound; isPlaying is on from Play until Stop.
public class AudioSource : Component
{
    public bool loop, isPlaying;
    public AudioClip clip;
    public void Play() => isPlaying = true;
    public void Stop() => isPlaying = false;
    public void PlayOneShot(AudioClip clip) { }
}

// A circle around its object's position.
public class Collider2D : Component { public float radius = 0.5f; public bool isTrigger; }

public class Collision2D { public GameObject gameObject; }

public struct RaycastHit2D { public Collider2D collider; }

public static class Physics2D
{
    // The nearest collider on the ray within distance whose object's layer is in layerMask.
    public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
    {
        Vector3 d = direction;
        d.Normalize();
        RaycastHit2D hit = default;
        foreach (Collider2D c in PlayerLoop.Colliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0))
        {
            Vector3 f = origin - c.transform.position;
            float b = f.x * d.x + f.y * d.y, k = f.x * f.x + f.y * f.y - c.radius * c.radius;
            float along = k <= 0 ? 0 : -b - MathF.Sqrt(b * b - k);
            if (along >= 0 && along <= distance)
            {
                distance = along;
                hit.collider = c;
            }
        }
        return hit;
    }
}

// Each Step moves time on, runs the physics messages, Start and Update, the coroutines whose
// wait has passed, and last takes destroyed objects out of the scene.
public static class PlayerLoop
{
    public static readonly List<GameObject> objects = new();
    static readonly List<(MonoBehaviour owner, IEnumerator routine, float until)> routines = new();
    static HashSet<(Collider2D, Collider2D)> contacts = new();

    public static void Reset()
    {
        objects.Clear();
        routines.Clear();
        contacts.Clear();
        Time.time = 0;
        Time.timeScale = 1;
        Input.touches = new Touch[0];
    }

    public static void Step(float seconds)
    {
        Time.deltaTime = seconds * Time.timeScale;
        Time.time += Time.deltaTime;
        if (Time.deltaTime > 0)
        {
            Physics();
        }
        foreach (MonoBehaviour script in objects.Where(o => o.activeSelf).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList())
        {
            if (script.enabled)
            {
                // Awake and OnEnable are never called, unlike Unity, which calls both before
                // Start.
                if (!script.started)
                {
                    script.started = true;
                    Call(script, "Start");
                }
                Call(script, "Update");
            }
        }
        foreach (var r in routines.Where(r => Time.time >= r.until).ToList())
        {
            routines.Remove(r);
            Resume(r.owner, r.routine);
        }
        // Coroutines stop only when their object is destroyed; Unity also stops them when the
        // object is deactivated.
        routines.RemoveAll(r => r.owner.gameObject.destroyed);
        objects.RemoveAll(o => o.destroyed);
    }

    internal static void Resume(MonoBehaviour owner, IEnumerator routine)
    {
        if (routine.MoveNext())
        {
            routines.Add((owner, routine, Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
        }
    }

    internal static IEnumerable<Collider2D> Colliders() =>
        objects.Where(o => o.activeSelf && !o.destroyed).SelectMany(o => o.components.OfType<Collider2D>());

    static Transform Root(Transform t) => t.parent == null ? t : Root(t.parent);

    // Colliders of one parent-and-children group never meet.
    static void Physics()
    {
        // Messages are sent without any Rigidbody2D, and OnTriggerEnter2D, OnCollisionStay2D and
        // OnCollisionExit2D are never sent, whereas Unity needs a Rigidbody2D on one side and
        // sends all of them.
        HashSet<(Collider2D, Collider2D)> now = new();
        List<Collider2D> all = Colliders().ToList();
        foreach (Collider2D a in all)
        {
            foreach (Collider2D b in all.Where(b => Root(b.transform) != Root(a.transform)))
            {
                if ((a.transform.position - b.transform.position).magnitude > a.radius + b.radius)
                {
                    continue;
                }
                now.Add((a, b));
                if (a.isTrigger || b.isTrigger)
                {
                    Send(a, "OnTriggerStay2D", b);
                }
                else if (!contacts.Contains((a, b)))
                {
                    Send(a, "OnCollisionEnter2D", new Collision2D { gameObject = b.gameObject });
                }
            }
        }
        foreach ((Collider2D a, Collider2D b) in contacts.Where(p => !now.Contains(p) && (p.Item1.isTrigger || p.Item2.isTrigger)))
        {
            Send(a, "OnTriggerExit2D", b);
        }
        contacts = now;
    }

    static void Send(Component to, string message, object arg) =>
        to.gameObject.components.OfType<MonoBehaviour>().ToList().ForEach(script => Call(script, message, arg));

    // Calls the script's method of that name, private or public, if it has one.
    static void Call(MonoBehaviour script, string message, params object[] args)
    {
        script.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            ?.Invoke(script, BindingFlags.DoNotWrapExceptions, null, args, null);
    }
}
