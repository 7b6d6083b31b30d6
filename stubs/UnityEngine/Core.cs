/*
 * Stand-in for Unity's object model (Object, GameObject, Component, Transform, MonoBehaviour, Time,
 * coroutines) and Frames, the host's frame loop. A transform has a position and a forward, no
 * rotation or scale; a child moves with its parent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public enum HideFlags { HideAndDontSave = 61 }

#pragma warning disable CS0660, CS0661 // == stays reference equality but for destroyed objects
public class Object
{
    internal bool destroyed;
    public string name = string.Empty;
    public HideFlags hideFlags;

    // As in Unity, a destroyed object compares equal to null.
    public static bool operator ==(Object a, Object b)
    {
        bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
        return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
    }

    public static bool operator !=(Object a, Object b) => !(a == b);

    public static void Destroy(Object obj, float t = 0f)
    {
        if (obj is null || obj.destroyed) return;
        // With no delay the object is destroyed at once here; Unity destroys it after the current
        // Update loop, before rendering.
        if (t > 0f) Frames.destroyAt.Add((obj, Time.time + t));
        else obj.Kill();
    }

    internal virtual void Kill() => destroyed = true;

    public static void DontDestroyOnLoad(Object target) { } // the one scene is never unloaded

    public static T[] FindObjectsOfType<T>() where T : Object =>
        GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
}

public sealed class GameObject : Object
{
    internal static readonly List<GameObject> all = new();
    internal readonly List<Component> components = new();

    public GameObject(string name)
    {
        this.name = name;
        all.Add(this);
        AddComponent<Transform>();
    }

    public Transform transform => (Transform)components[0];
    public bool activeSelf { get; private set; } = true;
    public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
    public void SetActive(bool value) => activeSelf = value;

    public T AddComponent<T>() where T : Component => (T)Attach((Component)Activator.CreateInstance(typeof(T), true));

    /// <summary>
    /// Awake runs at once even on an inactive object, and SetActive calls nothing here; Unity
    /// defers Awake until activation and calls OnEnable.
    /// </summary>
    private Component Attach(Component component)
    {
        component.gameObject = this;
        components.Add(component);
        (component as MonoBehaviour)?.Call("Awake");
        return component;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    /// <summary>
    /// includeInactive is ignored and inactive objects are always searched; Unity skips them when
    /// it is false.
    /// </summary>
    public T GetComponentInChildren<T>(bool includeInactive)
    {
        T found = GetComponent<T>();
        foreach (Transform child in transform.children)
            if (found == null) found = child.gameObject.GetComponentInChildren<T>(includeInactive);
        return found;
    }

    // What Instantiate makes: a copy of the object, its components' fields and its children.
    internal static GameObject Copy(GameObject original, Transform parent = null)
    {
        // The copy keeps the original's name; Unity's Instantiate adds (Clone).
        GameObject copy = new GameObject(original.name) { activeSelf = original.activeSelf };
        copy.transform.SetParent(parent, false);
        copy.transform.local = original.transform.local;
        // Fields are copied shallowly, so lists stay shared with the original; Unity's Instantiate
        // gives the copy its own.
        foreach (Component c in original.components.Skip(1)) copy.Attach(c.Clone());
        foreach (Transform child in original.transform.children.ToArray()) Copy(child.gameObject, copy.transform);
        return copy;
    }

    internal override void Kill()
    {
        base.Kill();
        all.Remove(this);
        foreach (Transform child in transform.children.ToArray()) child.gameObject.Kill();
        foreach (Component c in components) c.destroyed = true;
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;

    public T GetComponentInParent<T>()
    {
        for (Transform t = transform; t != null; t = t.parent)
        {
            T found = t.gameObject.GetComponent<T>();
            if (found != null) return found;
        }
        return default;
    }

    internal Component Clone() => (Component)MemberwiseClone();

    internal override void Kill()
    {
        base.Kill();
        gameObject.components.Remove(this);
    }
}

public class Transform : Component
{
    internal readonly List<Transform> children = new();
    internal Vector3 local;
    private Transform _parent;
    public Vector3 forward = new Vector3(0f, 0f, 1f);

    public Vector3 position
    {
        get => _parent == null ? local : _parent.position + local;
        set => local = _parent == null ? value : value - _parent.position;
    }

    public Transform parent
    {
        get => _parent;
        set => SetParent(value, true);
    }

    public void SetParent(Transform parent, bool worldPositionStays)
    {
        Vector3 world = position;
        _parent?.children.Remove(this);
        _parent = parent;
        parent?.children.Add(this);
        if (worldPositionStays) position = world;
    }

    public bool IsChildOf(Transform parent)
    {
        for (Transform t = this; t != null; t = t._parent)
            if (t == parent) return true;
        return false;
    }
}

public class MonoBehaviour : Component
{
    public Coroutine StartCoroutine(IEnumerator routine)
    {
        Coroutine coroutine = new Coroutine { owner = this, routine = routine };
        // Whatever a step yields, WaitForSeconds included, the next step comes one frame later
        // here; Unity waits as the yielded value asks.
        if (routine.MoveNext()) Frames.coroutines.Add(coroutine);
        return coroutine;
    }

    internal void Call(string message)
    {
        MethodInfo m = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if (m != null) ((Action)Delegate.CreateDelegate(typeof(Action), this, m))();
    }
}

public sealed class Coroutine
{
    internal MonoBehaviour owner;
    internal IEnumerator routine;
}

public static class Time
{
    public static float time { get; internal set; }
}

/// <summary>The host's frame loop: each frame advances Time.time, runs Update on every active
/// MonoBehaviour, steps each coroutine once and ends the delayed destroys that are due.</summary>
public static class Frames
{
    internal static readonly List<Coroutine> coroutines = new();
    internal static readonly List<(Object obj, float at)> destroyAt = new();

    public static void Run(float seconds, float deltaTime = 1f / 60f)
    {
        for (int frames = (int)Math.Round(seconds / deltaTime); frames > 0; frames--)
        {
            Time.time += deltaTime;
            foreach (MonoBehaviour m in Object.FindObjectsOfType<MonoBehaviour>()) if (m != null) m.Call("Update");
            foreach (Coroutine c in coroutines.ToArray())
                if (c.owner == null || !c.routine.MoveNext()) coroutines.Remove(c);
            foreach (var due in destroyAt.Where(d => d.at <= Time.time).ToArray())
            {
                destroyAt.Remove(due);
                Object.Destroy(due.obj);
            }
        }
    }

    public static void Reset()
    {
        foreach (GameObject g in GameObject.all.ToArray()) Object.Destroy(g);
        coroutines.Clear();
        destroyAt.Clear();
        AI.NavMesh.floors.Clear();
        Time.time = 0f;
    }
}
