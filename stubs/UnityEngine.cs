// A plain stand-in for the Unity engine, which these machines lack: only what the scripts in src/
// call, plus the few calls a host needs to drive it (Engine.Step plays one frame). Physics is plain
// axis-aligned boxes; there is no renderer, and nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class SerializeField : Attribute
{
}

public enum KeyCode
{
    None, Space, E, V, W, LeftShift, LeftControl, LeftArrow, RightArrow, UpArrow, DownArrow
}

public struct Vector2
{
    public float x, y;

    public Vector2(float x, float y)
    {
        this.x = x;
        this.y = y;
    }

    public static Vector2 down => new Vector2(0, -1);
    public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y);
    public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    public override string ToString() => ((Vector3)this).ToString();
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

    public float this[int i]
    {
        get => i == 0 ? x : i == 1 ? y : z;
        set
        {
            if (i == 0) x = value; else if (i == 1) y = value; else z = value;
        }
    }

    /// <summary>
    /// Prints only x and y with two decimals, unlike Unity, whose Vector3 text also shows z.
    /// </summary>
    public override string ToString() => $"({x:0.00}, {y:0.00})";
}

public struct Quaternion
{
    public static Quaternion identity => new Quaternion();
}

public struct Bounds
{
    public Vector3 center, size;

    public Bounds(Vector3 center, Vector3 size)
    {
        this.center = center;
        this.size = size;
    }
}

public struct LayerMask
{
    public int value;
    public static implicit operator int(LayerMask mask) => mask.value;
    public static implicit operator LayerMask(int value) => new LayerMask { value = value };
}

public static class Mathf
{
    public static float Abs(float f) => Math.Abs(f);
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
}

public static class Application
{
    public static bool quitRequested;
    public static void Quit() => quitRequested = true;
}

public static class Time
{
    public static float time;
    /// <summary>
    /// Fixed at one sixtieth of a second, unlike Unity, where deltaTime varies from frame to frame.
    /// </summary>
    public static float deltaTime => 1f / 60;
}

public static class Input
{
    static HashSet<KeyCode> held = new(), last = new();

    internal static void Hold(IEnumerable<KeyCode> keys)
    {
        last = held;
        held = new HashSet<KeyCode>(keys);
    }

    public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !last.Contains(key);

    public static float GetAxisRaw(string axisName) => axisName == "Horizontal"
        ? Axis(KeyCode.RightArrow, KeyCode.LeftArrow) : Axis(KeyCode.UpArrow, KeyCode.DownArrow);

    static float Axis(KeyCode plus, KeyCode minus) => (held.Contains(plus) ? 1 : 0) - (held.Contains(minus) ? 1 : 0);
}

public class Object
{
    internal virtual bool dead => false;

    public static bool operator ==(Object a, Object b) => a is null || a.dead ? b is null || b.dead : ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);

    /// <summary>
    /// Removes the object at once and ignores anything that is not a GameObject, unlike Unity,
    /// which defers destruction to the end of the frame and can also destroy a single component.
    /// </summary>
    public static void Destroy(Object obj)
    {
        if (obj is GameObject gameObject)
        {
            gameObject.destroyed = true;
            Engine.scene.Remove(gameObject);
        }
    }

    /// <summary>
    /// The rotation is ignored, and the copy keeps the original's name, unlike Unity, which appends
    /// "(Clone)".
    /// </summary>
    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
    {
        var copy = new GameObject(original.name) { tag = original.tag, layer = original.layer };
        copy.transform.position = position;
        copy.transform.localScale = original.transform.localScale;
        foreach (var component in original.components)
        {
            var clone = (Component)component.MemberwiseClone();
            clone.gameObject = copy;
            copy.components.Add(clone);
        }
        return copy;
    }

    /// <summary>
    /// Also finds components on inactive objects, unlike Unity, which skips them by default.
    /// </summary>
    public static T FindObjectOfType<T>() => Engine.scene.SelectMany(o => o.components).OfType<T>().FirstOrDefault();
}

public class GameObject : Object
{
    public string name, tag = "Untagged";
    public int layer;
    public Transform transform;
    public bool activeSelf { get; private set; } = true;
    internal bool destroyed;
    internal List<Component> components = new();
    internal override bool dead => destroyed;

    // A prefab is made with inScene false: it stays out of the scene until instantiated.
    public GameObject(string name, bool inScene = true)
    {
        this.name = name;
        transform = new Transform { gameObject = this };
        if (inScene)
        {
            Engine.scene.Add(this);
        }
    }

    public void SetActive(bool value) => activeSelf = value;
    /// <summary>
    /// Transform is kept out of the component list, so GetComponent&lt;Transform&gt;() gives null
    /// here, unlike Unity.
    /// </summary>
    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public T AddComponent<T>() where T : Component, new()
    {
        var component = new T { gameObject = this };
        components.Add(component);
        return component;
    }

    public static GameObject FindWithTag(string tag) => Engine.scene.FirstOrDefault(o => o.activeSelf && o.tag == tag);

    internal void Send(string message, object argument)
    {
        foreach (var behaviour in components.OfType<MonoBehaviour>().ToList())
        {
            behaviour.Send(message, argument);
        }
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    internal override bool dead => gameObject.dead;
    public Transform transform => gameObject.transform;
    public string tag => gameObject.tag;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
}

public class Transform : Component
{
    public Vector3 position;
    public Vector3 localScale = new Vector3(1, 1, 1);
}

public class Rigidbody2D : Component
{
    public Vector2 velocity;
}

public class Collider2D : Component
{
    public bool isTrigger;
    public Vector2 size = new Vector2(1, 1);
    /// <summary>
    /// Ignores localScale and any offset, unlike Unity's bounds, which follow the transform's
    /// scale.
    /// </summary>
    public Bounds bounds => new Bounds(transform.position, size);
}

public class BoxCollider2D : Collider2D
{
}

public class Collision2D
{
    public GameObject gameObject;
}

public struct RaycastHit2D
{
    public Collider2D collider;
}

public class Animator : Component
{
    readonly Dictionary<string, object> values = new();
    public void SetBool(string name, bool value) => values[name] = value;
    public void SetInteger(string name, int value) => values[name] = value;
    public void SetFloat(string name, float value) => values[name] = value;
    public float GetFloat(string name) => (float)values[name];
}

public class MonoBehaviour : Component
{
    internal bool started;

    public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Time.time + time));

    // Messages such as Update reach private methods by name, as in the engine.
    internal void Send(string message, object argument = null)
    {
        var method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        method?.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { argument });
    }
}

public static class Physics2D
{
    /// <summary>
    /// The angle is ignored, and the hit is the first overlapping collider in scene order rather
    /// than the nearest one as in Unity. Only collider is filled in.
    /// </summary>
    public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance, int layerMask)
    {
        var swept = new Bounds(new Vector2(origin.x + direction.x * distance / 2, origin.y + direction.y * distance / 2),
            new Vector2(size.x + Math.Abs(direction.x) * distance, size.y + Math.Abs(direction.y) * distance));
        return new RaycastHit2D
        {
            collider = Engine.Colliders().FirstOrDefault(c => (layerMask & 1 << c.gameObject.layer) != 0 && Engine.Overlap(swept, c.bounds, -Engine.Slop))
        };
    }
}

// The host's side: the objects of the scene and one frame of the loop.
public static class Engine
{
    public static readonly List<GameObject> scene = new();
    internal static readonly List<(MonoBehaviour behaviour, string method, float time)> invokes = new();
    internal const float Slop = 0.0001f;
    public const float Gravity = 9.81f;
    static List<Rigidbody2D> grounded = new();
    static HashSet<(Collider2D, Collider2D)> touching = new(), overlapping = new();

    internal static List<Collider2D> Colliders() => scene.Where(o => o.activeSelf).SelectMany(o => o.components.OfType<Collider2D>()).ToList();

    internal static bool Overlap(Bounds a, Bounds b, float margin) =>
        Math.Abs(a.center.x - b.center.x) < (a.size.x + b.size.x) / 2 + margin && Math.Abs(a.center.y - b.center.y) < (a.size.y + b.size.y) / 2 + margin;

    internal static void Clear()
    {
        foreach (var gameObject in scene.ToList())
        {
            Object.Destroy(gameObject);
        }
        touching.Clear();
        overlapping.Clear();
        Input.Hold(new KeyCode[0]);
    }

    public static void Step(params KeyCode[] keys)
    {
        Input.Hold(keys);
        // Friction (0.4) slows what rests on a solid; a script that sets the velocity overrides it.
        foreach (var body in grounded.Where(b => b != null))
        {
            body.velocity.x -= Math.Sign(body.velocity.x) * Math.Min(Math.Abs(body.velocity.x), 0.4f * Gravity * Time.deltaTime);
        }
        var behaviours = scene.Where(o => o.activeSelf).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
        foreach (var behaviour in behaviours.Where(b => !b.started))
        {
            behaviour.started = true;
            behaviour.Send("Start");
        }
        foreach (var behaviour in behaviours.Where(b => b != null && b.gameObject.activeSelf))
        {
            behaviour.Send("Update");
        }
        Time.time += Time.deltaTime;
        foreach (var call in invokes.Where(i => i.time <= Time.time).ToList())
        {
            invokes.Remove(call);
            if (call.behaviour != null)
            {
                call.behaviour.Send(call.method);
            }
        }
        Physics();
    }

    // Gravity and velocity move each body; it stops flush against solid colliders without a body.
    static void Physics()
    {
        var colliders = Colliders();
        var solids = colliders.Where(c => !c.isTrigger && c.GetComponent<Rigidbody2D>() == null).ToList();
        grounded.Clear();
        foreach (var body in colliders.Select(c => c.GetComponent<Rigidbody2D>()).Where(b => b != null).Distinct().ToList())
        {
            if (body == null)
            {
                continue;
            }
            var box = body.gameObject.components.OfType<Collider2D>().First(c => !c.isTrigger);
            body.velocity.y -= Gravity * Time.deltaTime;
            bool falling = body.velocity.y < 0;
            Move(body, box, solids, 0);
            if (Move(body, box, solids, 1) && falling)
            {
                grounded.Add(body);
            }
            foreach (var solid in solids.Where(s => body != null && s != null))
            {
                bool now = Overlap(box.bounds, solid.bounds, 0.001f);
                if (now && touching.Add((box, solid)))
                {
                    body.gameObject.Send("OnCollisionEnter2D", new Collision2D { gameObject = solid.gameObject });
                    solid.gameObject.Send("OnCollisionEnter2D", new Collision2D { gameObject = body.gameObject });
                }
                if (!now)
                {
                    touching.Remove((box, solid));
                }
            }
        }
        colliders = Colliders();
        // Trigger messages go to any overlapping pair that has a trigger, even with no Rigidbody2D
        // on either side, unlike Unity, which needs a body on one of them.
        var pairs = new HashSet<(Collider2D, Collider2D)>(colliders.SelectMany(a => colliders
            .Where(b => a.gameObject != b.gameObject && (a.isTrigger || b.isTrigger) && Overlap(a.bounds, b.bounds, -Slop))
            .Select(b => (a, b))));
        foreach (var (a, b) in pairs.Except(overlapping).ToList())
        {
            if (a != null)
            {
                a.gameObject.Send("OnTriggerEnter2D", b);
            }
        }
        foreach (var (a, b) in overlapping.Except(pairs).ToList())
        {
            if (a != null)
            {
                a.gameObject.Send("OnTriggerExit2D", b);
            }
        }
        overlapping = pairs;
    }

    // Moves the body along one axis; returns whether a solid stopped it.
    static bool Move(Rigidbody2D body, Collider2D box, List<Collider2D> solids, int axis)
    {
        Vector3 position = body.transform.position, velocity = body.velocity;
        float speed = velocity[axis];
        position[axis] += speed * Time.deltaTime;
        body.transform.position = position;
        foreach (var solid in solids.Where(s => Overlap(box.bounds, s.bounds, -Slop)))
        {
            float reach = (box.bounds.size[axis] + solid.bounds.size[axis]) / 2;
            position[axis] = solid.bounds.center[axis] + (speed > 0 ? -reach : reach);
            velocity[axis] = 0;
            body.transform.position = position;
        }
        body.velocity = velocity;
        return velocity[axis] != speed;
    }
}
