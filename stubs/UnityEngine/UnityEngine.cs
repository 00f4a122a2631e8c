// Stand-in for the Unity engine (not the engine itself): the frame loop that the host drives,
// objects, components, assets, math, input and box physics.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public static class Engine
{
    internal static List<GameObject> objects = new();
    internal static List<(Object target, float time)> destroys = new();
    private static List<(MonoBehaviour owner, IEnumerator routine, float wake)> coroutines = new();
    private static HashSet<(Collider, Collider)> touching = new();

    // Prefabs are kept inactive and so are left out.
    public static List<T> All<T>() where T : Component => objects.Where(o => o.activeSelf).SelectMany(o => o.components.OfType<T>()).ToList();

    public static void Step(float dt)
    {
        Time.deltaTime = dt;
        Time.time += dt;
        var due = coroutines.Where(c => Time.time + 0.0001f >= c.wake).ToList();
        foreach (MonoBehaviour behaviour in All<MonoBehaviour>())
        {
            if (!behaviour.started)
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            Send(behaviour, "Update");
        }
        foreach (var coroutine in due)
        {
            coroutines.Remove(coroutine);
            if (!coroutine.owner.destroyed) Run(coroutine.owner, coroutine.routine);
        }
        // Bodies move and triggers fire here, after every Update and coroutine, once per step with
        // the frame's dt; Unity runs physics at its own fixed step before Update.
        foreach (Rigidbody body in All<Rigidbody>())
        {
            if (!body.isKinematic)
            {
                body.velocity += body.force * dt;
                body.transform.position += body.velocity * dt;
            }
            body.force = Vector3.zero;
        }
        List<Collider> colliders = All<Collider>();
        foreach (Collider trigger in colliders.Where(c => c.isTrigger))
        {
            foreach (Collider body in colliders.Where(c => c.gameObject != trigger.gameObject && c.GetComponent<Rigidbody>() != null))
            {
                bool overlaps = trigger.Overlaps(body);
                if (overlaps && touching.Add((trigger, body))) Trigger("OnTriggerEnter", trigger, body);
                if (!overlaps && touching.Remove((trigger, body))) Trigger("OnTriggerExit", trigger, body);
            }
        }
        foreach (var destroy in destroys.Where(d => d.time <= Time.time + 0.0001f).ToList())
        {
            destroys.Remove(destroy);
            Remove(destroy.target);
        }
        Input.pressed.Clear();
    }

    public static void Clear()
    {
        objects.ToList().ForEach(Remove);
        destroys.Clear();
        coroutines.Clear();
        Input.axes.Clear();
    }

    internal static void Send(Component target, string message, params object[] args)
    {
        MethodInfo method = target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if (target is MonoBehaviour behaviour && method?.Invoke(target, args) is IEnumerator routine) Run(behaviour, routine);
    }

    internal static void Run(MonoBehaviour owner, IEnumerator routine)
    {
        // Any yielded value other than WaitForSeconds, a nested IEnumerator included, resumes at
        // the next step here; Unity waits for a nested routine to finish.
        if (routine.MoveNext()) coroutines.Add((owner, routine, Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
    }

    private static void Trigger(string message, Collider trigger, Collider body)
    {
        trigger.gameObject.components.ToList().ForEach(c => Send(c, message, body));
        body.gameObject.components.ToList().ForEach(c => Send(c, message, trigger));
    }

    private static void Remove(Object target)
    {
        target.destroyed = true;
        if (target is Component component) component.gameObject.components.Remove(component);
        if (target is GameObject gameObject && objects.Remove(gameObject)) gameObject.components.ForEach(c => c.destroyed = true);
    }
}

public static class Time
{
    public static float deltaTime { get; internal set; }
    public static float time { get; internal set; }
}

public static class Input
{
    internal static Dictionary<string, float> axes = new();
    internal static HashSet<string> pressed = new();

    /// <summary>
    /// An axis that was never set gives 0 here, and buttons are not checked either; Unity throws
    /// for an axis or button that is not set up in its input settings.
    /// </summary>
    public static float GetAxis(string axisName) => axes.GetValueOrDefault(axisName);

    public static bool GetButtonDown(string buttonName) => pressed.Contains(buttonName);

    public static void SetAxis(string axisName, float value) => axes[axisName] = value;

    public static void PressButton(string buttonName) => pressed.Add(buttonName);
}

// Mass 1 and no engine gravity: the scripts add their own.
public class Rigidbody : Component
{
    public Vector3 velocity, angularVelocity;
    public bool isKinematic;
    internal Vector3 force;

    public void AddForce(Vector3 force) => this.force += force;

    public void AddForce(float x, float y, float z) => AddForce(new Vector3(x, y, z));
}

// A box of the given size around transform.position.
public class Collider : Component
{
    public bool isTrigger;
    public Vector3 size = new Vector3(1, 1, 1);

    internal Vector3 min => transform.position - size / 2;
    internal Vector3 max => transform.position + size / 2;

    internal bool Overlaps(Collider other) => Enumerable.Range(0, 3).All(i => min[i] < other.max[i] && other.min[i] < max[i]);
}

public struct Ray
{
    public Vector3 origin, direction;

    public Ray(Vector3 origin, Vector3 direction) => (this.origin, this.direction) = (origin, direction.normalized);
}

public struct RaycastHit
{
    public Vector3 point;
}

public static class Physics
{
    // The nearest box that the ray enters, triggers too; a box that holds the origin is skipped.
    public static bool Raycast(Ray ray, out RaycastHit hitInfo)
    {
        float nearest = float.PositiveInfinity;
        foreach (Collider collider in Engine.All<Collider>())
        {
            var slabs = Enumerable.Range(0, 3).Select(i => ((collider.min[i] - ray.origin[i]) / ray.direction[i], (collider.max[i] - ray.origin[i]) / ray.direction[i]));
            float enter = slabs.Max(s => Math.Min(s.Item1, s.Item2)), exit = slabs.Min(s => Math.Max(s.Item1, s.Item2));
            if (enter > 0 && enter <= exit) nearest = Math.Min(nearest, enter);
        }
        hitInfo = new RaycastHit { point = ray.origin + ray.direction * nearest };
        return nearest < float.PositiveInfinity;
    }
}

public static class Debug
{
    /// <summary>
    /// Draws nothing in this stub, unlike Unity, which shows the line in the Scene view.
    /// </summary>
    public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
}

public class Object
{
    public string name;
    internal bool destroyed;

    // A destroyed object compares equal to null.
    public static bool operator ==(Object a, Object b) => b is null ? a is null || a.destroyed : a is null ? b.destroyed : ReferenceEquals(a, b);

    public static bool operator !=(Object a, Object b) => !(a == b);

    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
    {
        return Instantiate(original, transform =>
        {
            transform.position = position;
            transform.rotation = rotation;
        });
    }

    public static T Instantiate<T>(T original, Transform parent) where T : Object
    {
        return Instantiate(original, transform => transform.parent = parent);
    }

    private static T Instantiate<T>(T original, Action<Transform> place) where T : Object
    {
        Component component = original as Component;
        GameObject source = component is null ? original as GameObject : component.gameObject;
        // The clone here always starts active, and every one of its components gets Awake even
        // when the original is inactive, as the prefabs are; Unity keeps the original's active
        // state and holds back Awake for an inactive clone.
        GameObject clone = new GameObject(source.name + "(Clone)");
        clone.components = source.components.Select(c => (Component)c.MemberwiseClone()).ToList();
        clone.components.ForEach(c => c.gameObject = clone);
        place(clone.transform);
        clone.components.ForEach(c => Engine.Send(c, "Awake"));
        return component is null ? clone as T : clone.components[source.components.IndexOf(component)] as T;
    }

    public static void Destroy(Object obj, float t = 0) => Engine.destroys.Add((obj, Time.time + t));

    // There are no scenes to load.
    public static void DontDestroyOnLoad(Object target) { }
}

public class GameObject : Object
{
    internal List<Component> components = new();

    public bool activeSelf { get; private set; } = true;
    public Transform transform => (Transform)components[0];

    public GameObject(string name, params Type[] components)
    {
        this.name = name;
        Engine.objects.Add(this);
        AddComponent(typeof(Transform));
        foreach (Type type in components) AddComponent(type);
    }

    /// <summary>
    /// Only the flag changes in this stub, so activating an object sends no Awake; Unity calls
    /// Awake on the object's components the first time it becomes active.
    /// </summary>
    public void SetActive(bool value) => activeSelf = value;

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    public Component AddComponent(Type type)
    {
        Component component = (Component)Activator.CreateInstance(type);
        component.gameObject = this;
        components.Add(component);
        if (activeSelf) Engine.Send(component, "Awake");
        return component;
    }

    public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

    public T GetComponentInChildren<T>() where T : Component
    {
        T found = GetComponent<T>();
        foreach (Transform child in transform.children) found ??= child.gameObject.GetComponentInChildren<T>();
        return found;
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;

    public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();

    public T GetComponentInChildren<T>() where T : Component => gameObject.GetComponentInChildren<T>();
}

// A parent does not move its children: local and world position are one.
public class Transform : Component
{
    public Vector3 position;
    public Quaternion rotation = Quaternion.identity;
    public Transform parent;

    public Vector3 localPosition { get => position; set => position = value; }
    public IEnumerable<Transform> children => Engine.objects.Select(o => o.transform).Where(t => t.parent == this);

    public void Rotate(Vector3 axis, float angle) => rotation = rotation * Quaternion.AngleAxis(angle, axis);
}

public class RectTransform : Component
{
    public Vector2 anchorMin, anchorMax, anchoredPosition, sizeDelta;
}

public class MonoBehaviour : Component
{
    internal bool started;

    public void StartCoroutine(IEnumerator routine) => Engine.Run(this, routine);
}

public class WaitForSeconds(float seconds)
{
    internal float seconds = seconds;
}

public class HeaderAttribute(string header) : Attribute { }

public class SerializeField : Attribute { }

public class Material : Object { }

public class Sprite : Object { }

public class AudioClip : Object { }

public class Renderer : Component
{
    public Material material;
}

public class ParticleSystem : Component
{
    public float startLifetime = 5; // Unity's default
}

// There is no sound device: a clip that plays is printed by name.
public class AudioSource : Component
{
    public AudioClip clip;
    public bool loop;

    public void Play() => Console.WriteLine("sound: " + clip.name);
}

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z = 0) => (this.x, this.y, this.z) = (x, y, z);

    public static Vector3 zero => default;
    public static Vector3 up => new Vector3(0, 1);
    public static Vector3 down => new Vector3(0, -1);
    public static Vector3 left => new Vector3(-1, 0);
    public static Vector3 right => new Vector3(1, 0);
    public static Vector3 forward => new Vector3(0, 0, 1);

    /// <summary>
    /// Any index other than 0 or 1 gives z here, where Unity throws for an index outside 0 to 2.
    /// </summary>
    public float this[int index] => index == 0 ? x : index == 1 ? y : z;
    public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
    public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;

    public void Normalize() => this = normalized;

    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator /(Vector3 a, float d) => a * (1 / d);

    public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
}

public struct Vector2
{
    public float x, y;

    public Vector2(float x, float y) => (this.x, this.y) = (x, y);

    public static Vector2 zero => default;
}

public struct Quaternion
{
    public float x, y, z, w;

    public Quaternion(float x, float y, float z, float w) => (this.x, this.y, this.z, this.w) = (x, y, z, w);

    public static Quaternion identity => new Quaternion(0, 0, 0, 1);

    public static Quaternion AngleAxis(float angle, Vector3 axis)
    {
        Vector3 v = axis.normalized * MathF.Sin(angle * MathF.PI / 360);
        return new Quaternion(v.x, v.y, v.z, MathF.Cos(angle * MathF.PI / 360));
    }

    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
        a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
}

public static class Mathf
{
    public const float Rad2Deg = 180 / MathF.PI;

    public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);

    public static float Atan2(float y, float x) => MathF.Atan2(y, x);

    public static int RoundToInt(float f) => (int)MathF.Round(f);
}

public struct Color
{
    /// <summary>
    /// Gives an all-zero colour in this stub, unlike Unity's green, which is (0, 1, 0, 1).
    /// </summary>
    public static Color green => new Color();
}
