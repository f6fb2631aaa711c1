// Stand-in for the Unity engine, written from what src/ calls: a scene, its frames, top-down physics.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public enum KeyCode { Return, Escape }
public enum CursorMode { Auto }

public record struct Vector2(float x, float y);

public record struct Vector3(float x, float y, float z)
{
    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
    public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
    public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta) {
        var d = target - current;
        var k = maxDistanceDelta / d.magnitude;
        return k >= 1 ? target : new(current.x + d.x * k, current.y + d.y * k, current.z + d.z * k);
    }
    public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
}

/// <summary>
/// Euler ignores its angles and gives identity here, where Unity builds the rotation they describe.
/// </summary>
public struct Quaternion { public static Quaternion identity; public static Quaternion Euler(float x, float y, float z) => identity; }

public static class Mathf { public static float Abs(float f) => Math.Abs(f); }

public static class Random
{
    /// <summary>
    /// Unity's float Range can return max; here NextSingle stays below 1, so max is never returned.
    /// </summary>
    public static float Range(float min, float max) => min + System.Random.Shared.NextSingle() * (max - min);
    public static int Range(int min, int max) => System.Random.Shared.Next(min, max);
}

/// <summary>
/// deltaTime is a fixed, settable 0.02 here that each frame adds to time, unlike Unity, where it is
/// read-only and measured per frame.
/// </summary>
public static class Time { public static float deltaTime = 0.02f, time, fixedTime; }

public static class Input
{
    public static Vector3 mousePosition;
    public static HashSet<object> down = new();
    public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    public static bool GetMouseButtonDown(int button) => down.Contains(button);
}

public static class Application { public static bool quit; public static void Quit() => quit = true; }

/// <summary>
/// DrawLine does nothing here; Unity draws the line in the Scene view.
/// </summary>
public static class Debug { public static void DrawLine(Vector3 start, Vector3 end) { } }

public class Texture2D { }

public static class Cursor
{
    public static Vector2 hotspot;
    /// <summary>
    /// The texture and mode are ignored and only the hotspot is kept, where Unity replaces the
    /// cursor image.
    /// </summary>
    public static void SetCursor(Texture2D t, Vector2 spot, CursorMode mode) => hotspot = spot;
}

public record WaitForSeconds(float seconds);

public class GameObject
{
    public string name, tag = "Untagged";
    public int layer;
    public bool activeSelf = true;
    public Transform transform;
    public List<Component> components = new();

    public GameObject(string name, params Component[] added) {
        this.name = name;
        foreach (var c in added.Prepend(transform = new Transform())) { c.gameObject = this; components.Add(c); }
    }
    public void SetActive(bool value) => activeSelf = value;
    public bool CompareTag(string tag) => this.tag == tag;
    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public T GetComponentInChildren<T>() => transform.GetComponentInChildren<T>();
    public static GameObject Find(string name) => Engine.objects.Find(g => g.activeSelf && g.name == name);
    /// <summary>
    /// Unity throws for a tag that is not defined; this stub just returns an empty array.
    /// </summary>
    public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.Where(g => g.activeSelf && g.tag == tag).ToArray();
}

public class Component
{
    public GameObject gameObject;
    public Transform transform => gameObject.transform;
    public string tag => gameObject.tag;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public T GetComponentInChildren<T>() => transform.children.Select(c => c.GetComponentInChildren<T>()).Prepend(GetComponent<T>()).FirstOrDefault(c => c != null);
    internal Component Clone() => (Component)MemberwiseClone();
}

public class Behaviour : Component { public bool enabled = true; }

// Rotation and scale are ignored.
public class Transform : Component
{
    public Vector3 localPosition;
    public List<Transform> children = new();
    Transform parentTransform;
    public Transform parent {
        get => parentTransform;
        set {
            var keep = position;
            parentTransform?.children.Remove(this);
            (parentTransform = value)?.children.Add(this);
            position = keep;
        }
    }
    public Vector3 position {
        get => localPosition + (parent?.position ?? default);
        set => localPosition = value - (parent?.position ?? default);
    }
    public int childCount => children.Count;
    public Transform GetChild(int index) => children[index];
}

public class Rigidbody : Component { }

public class Collider : Component { public Vector3 size = new(1, 1, 1); } // a box around the position

public class MeshRenderer : Component
{
    public bool isVisible = true, receiveShadows = true;
    public Rendering.ShadowCastingMode shadowCastingMode;
}

public class Animator : Behaviour { public string trigger; public void SetTrigger(string name) => trigger = name; }

public record struct RaycastHit(Vector3 point, Collider collider);

// Looks straight down: screen x, y are world x, z.
public class Camera : Behaviour
{
    public static Camera main => Engine.Live<Camera>().Find(c => c.tag == "MainCamera");
    /// <summary>
    /// Returns a point on the ground plane rather than Unity's Ray from the camera, and
    /// Physics.Raycast below takes that point.
    /// </summary>
    public Vector3 ScreenPointToRay(Vector3 position) => new(position.x, 0, position.y);
}

public static class Physics
{
    // Hits the top of the highest collider under the ray.
    public static bool Raycast(Vector3 ray, out RaycastHit hitInfo) {
        hitInfo = default;
        foreach (var c in Engine.Live<Collider>()) {
            var top = c.transform.position.y + c.size.y / 2;
            if (Over(ray, c.transform.position, c.size) && (hitInfo.collider == null || top > hitInfo.point.y))
                hitInfo = new(ray with { y = top }, c);
        }
        return hitInfo.collider != null;
    }

    // Whether a is in the box of this size around b, seen from above.
    internal static bool Over(Vector3 a, Vector3 b, Vector3 size) => Math.Abs(a.x - b.x) * 2 < size.x && Math.Abs(a.z - b.z) * 2 < size.z;
}

public class MonoBehaviour : Behaviour
{
    internal bool started;
    public static void print(object message) => Console.Error.WriteLine(message);
    public void StartCoroutine(string methodName) => Engine.Run(this, (IEnumerator)Engine.Call(this, methodName));
    public void Invoke(string methodName, float time) => Engine.Run(this, After(time, methodName));
    IEnumerator After(float time, string methodName) {
        yield return new WaitForSeconds(time);
        Engine.Call(this, methodName);
    }
    public static void Destroy(GameObject obj) => Engine.destroyed.Add(obj);

    // Copies the object with its components' fields; the scene's prefabs have no children.
    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) {
        var copy = new GameObject(original.name + "(Clone)", original.components.Skip(1).Select(c => c.Clone()).ToArray()) { tag = original.tag };
        copy.transform.position = position;
        Engine.Add(copy);
        return copy;
    }
}

public static class Engine
{
    public static List<GameObject> objects = new();
    internal static List<GameObject> destroyed = new();
    static List<(MonoBehaviour owner, float at, IEnumerator routine)> timers = new();
    static HashSet<(Collider, Collider)> touching = new();

    public static void Add(GameObject g) {
        objects.Add(g);
        Send(g, "Awake");
    }

    public static void Load(int index) {
        SceneManager.next = -1;
        objects.Clear();
        SceneManager.scenes[index]();
    }

    public static List<T> Live<T>() => objects.Where(g => g.activeSelf).SelectMany(g => g.components).OfType<T>().ToList();

    internal static object Call(object target, string method, params object[] args) => target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(target, args);

    static void Send(GameObject g, string method, params object[] args) {
        foreach (var b in g.components.OfType<MonoBehaviour>()) Call(b, method, args);
    }

    static void Send(string method) {
        foreach (var b in Live<MonoBehaviour>()) if (b.enabled) Call(b, method);
    }

    internal static void Run(MonoBehaviour owner, IEnumerator routine) {
        if (routine.MoveNext()) timers.Add((owner, Time.time + (routine.Current is WaitForSeconds w ? w.seconds : 0), routine));
    }

    // One frame, then destroys and a scene load.
    public static void Step() {
        Time.time += Time.deltaTime;
        foreach (var b in Live<MonoBehaviour>()) if (b.enabled && !b.started) {
            b.started = true;
            Call(b, "Start");
        }
        for (; Time.fixedTime + .02f <= Time.time; Time.fixedTime += .02f) Send("FixedUpdate");
        foreach (var agent in Live<AI.NavMeshAgent>()) agent.Move();
        // OnTriggerEnter goes to both when two boxes start to overlap.
        var colliders = Live<Collider>();
        var now = (from a in colliders from b in colliders
                   where a != b && Physics.Over(a.transform.position, b.transform.position, a.size + b.size) select (a, b)).ToHashSet();
        foreach (var (a, b) in now.Except(touching)) Send(a.gameObject, "OnTriggerEnter", b);
        touching = now;
        Send("Update");
        foreach (var t in timers.ToList()) if (t.at <= Time.time && timers.Remove(t) && objects.Contains(t.owner.gameObject)) Run(t.owner, t.routine);
        Send("LateUpdate");
        foreach (var g in destroyed) Remove(g);
        destroyed.Clear();
        if (SceneManager.next >= 0) Load(SceneManager.next);
        Input.down.Clear();
    }

    static void Remove(GameObject g) {
        objects.Remove(g);
        foreach (var child in g.transform.children) Remove(child.gameObject);
    }
}
