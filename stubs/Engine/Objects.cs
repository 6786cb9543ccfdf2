// Stand-in for UnityEngine's object model: Object (fake null, Destroy, Instantiate, Find), GameObject, Component,
// Behaviour, MonoBehaviour (life cycle found by reflection, Invoke, coroutines), ScriptableObject, yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
namespace UnityEngine;

public enum SendMessageOptions { RequireReceiver }

public class Object
{
	static int ids;
	internal int m_id = ++ids;
	internal bool m_destroyed, m_dying;
	string m_name = "";
	/// <summary>
	/// A destroyed object's name can still be read and written here; Unity throws
	/// MissingReferenceException instead.
	/// </summary>
	public virtual string name { get => m_name; set => m_name = value; }
	public override int GetHashCode() => m_id;
	public override bool Equals(object o) => o is Object u ? this == u : o == null && m_destroyed;
	public override string ToString() => $"{name} ({GetType().FullName})";
	static bool Dead(Object o) => o is null || o.m_destroyed;
	public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
	public static bool operator !=(Object a, Object b) => !(a == b);
	public static implicit operator bool(Object o) => !Dead(o);

	/// <summary>At the end of the frame, or t seconds later.</summary>
	public static void Destroy(Object obj, float t = 0) { if (!Dead(obj)) Loop.destroys.Add((obj, Loop.now + t)); }
	public static void DestroyImmediate(Object obj) => DestroyNow(obj);
	internal static void DestroyNow(Object o)
	{
		if (Dead(o) || o.m_dying) return;
		if (o is GameObject g) g.DestroyTree();
		else if (o is Component c) c.DestroyComponent();
		else { o.m_dying = true; Msg.Find(o.GetType(), "OnDestroy")?.Call(o); o.m_destroyed = true; }
	}
	/// <summary>
	/// Empty here; Unity marks the root object so that it survives scene loads, while this stub's
	/// LoadScene unloads nothing anyway.
	/// </summary>
	public static void DontDestroyOnLoad(Object target) { }
	public static T FindObjectOfType<T>() where T : Object => (T)Found(typeof(T), true).Find(_ => true);
	public static T[] FindObjectsOfType<T>() where T : Object => Found(typeof(T), false).ConvertAll(o => (T)o).ToArray();
	/// <summary>
	/// Only components on active objects are searched, so FindObjectOfType&lt;GameObject&gt;()
	/// gives null here, whereas Unity returns an active GameObject.
	/// </summary>
	static List<Object> Found(Type type, bool one)
	{
		var r = new List<Object>();
		foreach (var g in Loop.objects)
			if (g.activeInHierarchy)
				foreach (var c in g.m_comps) if (type.IsInstanceOfType(c)) { r.Add(c); if (one) return r; }
		return r;
	}
	public static T Instantiate<T>(T original, Transform parent = null, bool worldPositionStays = false) where T : Object => (T)Cloner.Clone(original, parent, worldPositionStays, null, default);
	public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent = null) where T : Object => (T)Cloner.Clone(original, parent, true, position, rotation);
}

public sealed class GameObject : Object
{
	internal readonly List<Component> m_comps = new();
	internal Transform m_tr;
	internal bool m_active = true;
	public int layer;
	public string tag = "Untagged";
	public GameObject() : this("New Game Object") { }
	public GameObject(string name, params Type[] components)
	{
		this.name = name;
		m_tr = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
		m_tr.m_go = this; m_comps.Add(m_tr); Loop.objects.Add(this);
		foreach (var t in components) AddComponent(t);
	}
	public Transform transform => m_tr;
	public bool activeSelf => m_active;
	public bool activeInHierarchy { get { for (var t = m_tr; t != null; t = t.m_parent) if (!t.m_go.m_active) return false; return !m_destroyed; } }
	public void SetActive(bool value)
	{
		if (m_active == value || m_destroyed) return;
		bool was = activeInHierarchy; m_active = value;
		if (was != activeInHierarchy) RefreshTree();
	}
	// Sends Awake/OnEnable/OnDisable after activeInHierarchy changed (inactive-self objects below do not change).
	internal void RefreshTree()
	{
		foreach (var c in m_comps.ToArray()) (c as MonoBehaviour)?.Refresh();
		foreach (var ch in m_tr.m_children.ToArray()) if (ch.m_go.m_active) ch.m_go.RefreshTree();
	}

	public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
	public Component AddComponent(Type type)
	{
		if (m_destroyed || type == typeof(Transform)) return m_tr;
		if (type == typeof(RectTransform)) return m_tr as RectTransform ?? ToRect();
		foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
			if (!r.type.IsAbstract && GetComponent(r.type) == null) AddComponent(r.type);
		var c = (Component)Activator.CreateInstance(type, true);
		Attach(c);
		(c as MonoBehaviour)?.Refresh();
		return c;
	}
	internal void Attach(Component c) { c.m_go = this; m_comps.Add(c); c.Attached(); }
	// AddComponent<RectTransform>() replaces the object's Transform.
	RectTransform ToRect()
	{
		var o = m_tr; var r = new RectTransform { m_go = this, m_parent = o.m_parent };
		r.CopyFrom(o);
		if (o.m_parent != null) { var l = o.m_parent.m_children; l[l.IndexOf(o)] = r; }
		foreach (var ch in o.m_children) { ch.m_parent = r; r.m_children.Add(ch); }
		o.m_destroyed = true; m_comps[0] = m_tr = r; return r;
	}

	// Components are matched with `is T`, so interfaces work too; children depth first, this object first.
	internal bool Gather<T>(List<T> res, Type type, bool kids, bool inactive, bool one)
	{
		foreach (var c in m_comps)
			if (type == null ? c is T : type.IsInstanceOfType(c)) { res.Add((T)(object)c); if (one) return true; }
		if (kids) foreach (var ch in m_tr.m_children) if ((inactive || ch.m_go.m_active) && ch.m_go.Gather(res, type, true, inactive, one)) return true;
		return false;
	}
	List<T> Down<T>(Type type, bool inactive, bool one) { var r = new List<T>(); if (inactive || activeInHierarchy) Gather(r, type, true, inactive, one); return r; }
	static T First<T>(List<T> l) => l.Count > 0 ? l[0] : default;
	/// <summary>
	/// A T that is neither a component type nor an interface just yields default here; Unity throws
	/// an ArgumentException for it.
	/// </summary>
	public T GetComponent<T>() { foreach (var c in m_comps) if (c is T t) return t; return default; }
	public Component GetComponent(Type type) => m_comps.Find(type.IsInstanceOfType);
	public T[] GetComponents<T>() { var r = new List<T>(); Gather(r, null, false, true, false); return r.ToArray(); }
	public T GetComponentInChildren<T>(bool includeInactive = false) => First(Down<T>(null, includeInactive, true));
	public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Down<T>(null, includeInactive, false).ToArray();
	public T GetComponentInParent<T>(bool includeInactive = false)
	{
		for (var t = m_tr; t != null; t = t.m_parent) if ((includeInactive || t.m_go.activeInHierarchy) && t.m_go.GetComponent<T>() is T c && c != null) return c;
		return default;
	}
	/// <summary>Calls the named method on this object's behaviours (the host sends OnCollisionEnter this way).</summary>
	public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
	{
		if (!(activeInHierarchy && Message(methodName, value)) && options == 0) Debug.LogError($"SendMessage {methodName} has no receiver!");
	}
	// To every MonoBehaviour, disabled ones too, as Unity's messages.
	internal bool Message(string method, object arg)
	{
		bool any = false;
		foreach (var c in m_comps.ToArray())
			if (c is MonoBehaviour mb && !mb.m_destroyed && Msg.Find(mb.GetType(), method) is Msg m) { any = true; m.Call(mb, arg); }
		return any;
	}
	internal void DestroyTree()
	{
		var all = new List<Transform>(); Gather(all, null, true, true, false);
		void Each(Action<Component> f) { foreach (var t in all) foreach (var c in t.m_go.m_comps.ToArray()) f(c); }
		foreach (var t in all) t.m_go.m_dying = true;
		Each(c => c.m_dying = true);
		Each(c => (c as MonoBehaviour)?.Refresh());
		Each(c => { if (c is MonoBehaviour { m_awoken: true } mb) mb.m_life.OnDestroy?.Call(mb); });
		m_tr.RawParent(null);
		Each(c => c.m_destroyed = true);
		foreach (var t in all) t.m_go.m_destroyed = true;
		Loop.dirty = true;
	}
}

public class Component : Object
{
	internal GameObject m_go;
	/// <summary>
	/// These still answer after the component is destroyed; Unity throws MissingReferenceException.
	/// </summary>
	public GameObject gameObject => m_go;
	public Transform transform => m_go?.m_tr;
	public override string name { get => m_go?.name ?? base.name; set { if (m_go is null) base.name = value; else m_go.name = value; } }
	internal virtual void Attached() { }
	internal void DestroyComponent()
	{
		if (this is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
		m_dying = true;
		if (this is MonoBehaviour mb) { mb.Refresh(); if (mb.m_awoken) mb.m_life.OnDestroy?.Call(mb); }
		m_go.m_comps.Remove(this); m_destroyed = Loop.dirty = true;
	}
	public T GetComponent<T>() => m_go.GetComponent<T>();
	public T[] GetComponents<T>() => m_go.GetComponents<T>();
	public T GetComponentInChildren<T>(bool includeInactive = false) => m_go.GetComponentInChildren<T>(includeInactive);
	public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_go.GetComponentsInChildren<T>(includeInactive);
	public T GetComponentInParent<T>(bool includeInactive = false) => m_go.GetComponentInParent<T>(includeInactive);
}

public class Behaviour : Component
{
	internal bool m_enabled = true;
	public bool enabled { get => m_enabled; set { if (m_enabled != value) { m_enabled = value; (this as MonoBehaviour)?.Refresh(); } } }
	public bool isActiveAndEnabled => m_enabled && !m_destroyed && m_go.activeInHierarchy;
}

public class MonoBehaviour : Behaviour
{
	internal bool m_awoken, m_live, m_started;
	internal Life m_life;
	internal Action m_update, m_late;
	internal override void Attached()
	{
		m_life = Life.Get(GetType());
		m_update = m_life.Update?.Bind(this); m_late = m_life.LateUpdate?.Bind(this);
		Loop.behaviours.Add(this);
	}
	// Brings the life cycle in line with the object's state: Awake once active, OnEnable/OnDisable, Start queued.
	internal void Refresh()
	{
		bool Act() => !m_dying && !m_go.m_dying && m_go.activeInHierarchy;
		if (!m_awoken && Act()) { m_awoken = true; m_life.Awake?.Call(this); }
		bool act = Act(), want = act && m_enabled;
		if (want && !m_live) { m_live = true; m_life.OnEnable?.Call(this); if (!m_started) Loop.starts.Add(this); }
		else if (!want && m_live) { m_live = false; m_life.OnDisable?.Call(this); }
		if (!act) StopAllCoroutines();
	}
	/// <summary>A method with parameters can't be invoked: an error is logged and nothing runs (as Unity).</summary>
	public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, -1);
	public void InvokeRepeating(string methodName, float time, float repeatRate)
	{
		var m = Msg.Find(GetType(), methodName);
		if (m == null || m.N != 0) Debug.LogError($"Trying to Invoke method: {GetType().Name}.{methodName} couldn't be called.");
		else Loop.invokes.Add(new() { owner = this, name = methodName, m = m, due = Loop.now + time, rate = repeatRate });
	}
	public void CancelInvoke(string methodName = null) { foreach (var i in Loop.invokes) if (i.owner == (object)this && (methodName == null || i.name == methodName)) i.dead = true; }
	public Coroutine StartCoroutine(IEnumerator routine)
	{
		if (!m_go.activeInHierarchy || m_dying) { Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!"); return null; }
		var c = new Coroutine { owner = this };
		c.stack.Push(routine); Loop.coroutines.Add(c); Loop.Resume(c);
		return c;
	}
	public void StopAllCoroutines() { foreach (var c in Loop.coroutines) if (c.owner == (object)this) c.dead = true; }
}

public class ScriptableObject : Object
{
	public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
	public static ScriptableObject CreateInstance(Type type) => Wake((ScriptableObject)Activator.CreateInstance(type, true));
	internal static ScriptableObject Wake(ScriptableObject s) { Msg.Find(s.GetType(), "Awake")?.Call(s); Msg.Find(s.GetType(), "OnEnable")?.Call(s); return s; }
}

public class YieldInstruction { }
public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) => this.seconds = seconds; }
public sealed class Coroutine : YieldInstruction
{
	internal Coroutine() { }
	internal readonly Stack<IEnumerator> stack = new();
	internal MonoBehaviour owner; internal double until; internal int frame; internal Coroutine wait; internal bool dead;
}

// A message method: the first of that name from the most-derived type down (private too).
internal sealed class Msg
{
	static readonly Dictionary<(Type, string), Msg> cache = new();
	internal MethodInfo M; internal int N; internal object Def;
	internal static Msg Find(Type t, string name)
	{
		if (cache.TryGetValue((t, name), out var m)) return m;
		for (var b = t; m == null && b != typeof(MonoBehaviour) && b != typeof(ScriptableObject) && b != typeof(object); b = b.BaseType)
			foreach (var mi in b.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				if (mi.Name == name && !mi.IsGenericMethodDefinition && !mi.IsAbstract)
				{
					var ps = mi.GetParameters();
					m = new Msg { M = mi, N = ps.Length, Def = ps.Length == 1 && ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null };
					break;
				}
		return cache[(t, name)] = m;
	}
	// An IEnumerator result (e.g. `IEnumerator Start()`) runs as a coroutine.
	internal void Call(object target, object arg = null)
	{
		try { if (M.Invoke(target, N == 0 ? null : N == 1 ? new[] { arg ?? Def } : new object[N]) is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e); }
		catch (TargetInvocationException e) { Loop.Report(e.InnerException); }
		catch (ArgumentException e) { Loop.Report(e); }
	}
	internal Action Bind(object target) => N == 0 && M.ReturnType == typeof(void) ? M.CreateDelegate<Action>(target) : () => Call(target);
}

internal sealed class Life
{
	static readonly Dictionary<Type, Life> cache = new();
	internal Msg Awake, OnEnable, OnDisable, Start, Update, LateUpdate, OnDestroy;
	internal static Life Get(Type t)
	{
		if (!cache.TryGetValue(t, out var l))
			cache[t] = l = new Life { Awake = Msg.Find(t, "Awake"), OnEnable = Msg.Find(t, "OnEnable"), OnDisable = Msg.Find(t, "OnDisable"), Start = Msg.Find(t, "Start"),
				Update = Msg.Find(t, "Update"), LateUpdate = Msg.Find(t, "LateUpdate"), OnDestroy = Msg.Find(t, "OnDestroy") };
		return l;
	}
}
