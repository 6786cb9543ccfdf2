// Stand-in for Unity's Instantiate: copies a hierarchy (or an asset) field by field; references into the
// copied hierarchy are pointed at the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
#pragma warning disable SYSLIB0050 // the attributes Unity's serialization reads
namespace UnityEngine;

internal static class Cloner
{
	static readonly object Keep = new();
	static readonly Dictionary<Type, FieldInfo[]> plans = new();
	const BindingFlags All = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
	static readonly MethodInfo copy = typeof(object).GetMethod("MemberwiseClone", All);

	internal static Object Clone(Object orig, Transform parent, bool world, Vector3? pos, Quaternion rot)
	{
		if (!orig) throw new ArgumentException("The Object you want to instantiate is null.");
		if (orig is not GameObject && orig is not Component)
		{
			var n = orig is Material m ? new Material(m) : (Object)Activator.CreateInstance(orig.GetType(), true);
			if (orig is not Material) Fields(orig, n, null, 0);
			n.name = orig.name + "(Clone)";
			return n is ScriptableObject s ? ScriptableObject.Wake(s) : n;
		}
		var root = orig as GameObject ?? ((Component)orig).m_go;
		var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
		var pairs = new List<(Component, Component)>();
		var c = Build(root, map, pairs);
		c.name += "(Clone)";
		foreach (var (o, n) in pairs) Fields(o, n, map, 0);
		var t = c.m_tr;
		t.RawParent(parent);
		if (pos != null || parent == null || world) t.SetPositionAndRotation(pos ?? root.m_tr.position, pos != null ? rot : root.m_tr.rotation);
		if (c.activeInHierarchy) c.RefreshTree();
		return orig is GameObject ? c : (Object)map[orig];
	}

	// Objects and components are made without their life cycle running.
	static GameObject Build(GameObject g, Dictionary<object, object> map, List<(Component, Component)> pairs)
	{
		var c = new GameObject(g.name, g.m_tr is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes) { layer = g.layer, tag = g.tag, m_active = g.m_active };
		map[g] = c; map[g.m_tr] = c.m_tr; c.m_tr.CopyFrom(g.m_tr);
		foreach (var o in g.m_comps)
		{
			if (o is Transform || o.m_destroyed) continue;
			var n = (Component)Activator.CreateInstance(o.GetType(), true);
			if (o is Behaviour b) ((Behaviour)n).m_enabled = b.m_enabled;
			c.Attach(n); map[o] = n; pairs.Add((o, n));
		}
		foreach (var ch in g.m_tr.m_children) Build(ch.m_go, map, pairs).m_tr.RawParent(c.m_tr);
		return c;
	}

	// Instance fields below the stand-in's base classes, public and private, except [NonSerialized] ones.
	static FieldInfo[] Plan(Type t)
	{
		if (plans.TryGetValue(t, out var p)) return p;
		var l = new List<FieldInfo>();
		for (var b = t; b != null && b != typeof(object) && b != typeof(Object) && b != typeof(Component) && b != typeof(Behaviour)
			&& b != typeof(MonoBehaviour) && b != typeof(ScriptableObject) && b != typeof(Transform) && b != typeof(RectTransform); b = b.BaseType)
			foreach (var f in b.GetFields(All)) if (!f.IsNotSerialized) l.Add(f);
		return plans[t] = l.ToArray();
	}

	static void Fields(object o, object c, Dictionary<object, object> map, int depth)
	{
		foreach (var f in Plan(o.GetType()))
		{
			var v = f.GetValue(o); var n = Copy(v, map, depth);
			if (n != Keep || f.GetValue(c) == null) f.SetValue(c, n == Keep ? v : n);
		}
	}

	// Delegates become null; Objects are remapped; arrays and List<T> become new collections; structs and
	// [Serializable] game classes are copied deeply; other references (dictionaries...) keep the copy's own
	// initial value, or are shared when it has none.
	static object Copy(object v, Dictionary<object, object> map, int depth)
	{
		if (v is null or string || depth > 10) return v;
		if (v is Delegate) return null;
		if (v is Object u) return map != null && map.TryGetValue(u, out var m) ? m : u;
		var t = v.GetType();
		if (t.IsPrimitive || t.IsEnum) return v;
		object E(object x) { var y = Copy(x, map, depth + 1); return y == Keep ? x : y; }
		if (v is Array a && a.Rank == 1)
		{
			var r = Array.CreateInstance(t.GetElementType(), a.Length);
			for (int i = 0; i < a.Length; i++) r.SetValue(E(a.GetValue(i)), i);
			return r;
		}
		if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
		{
			var l = (IList)Activator.CreateInstance(t);
			foreach (var x in (IList)v) l.Add(E(x));
			return l;
		}
		if (t.IsValueType) { Fields(v, v, map, depth + 1); return v; }
		// Unity does not serialize dictionaries, other System collections or non-[Serializable]
		// classes, so its clone keeps whatever its own initialiser made, null included, rather
		// than sharing the original's reference.
		if (!t.IsSerializable || (t.Namespace ?? "").StartsWith("System")) return Keep;
		var n = copy.Invoke(v, null); Fields(v, n, map, depth + 1); return n;
	}
}
