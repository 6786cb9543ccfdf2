// Stand-in for UnityEngine.Transform and RectTransform: the hierarchy and local/world placement.
using System.Collections;
using System.Collections.Generic;
namespace UnityEngine;

public class Transform : Component, IEnumerable
{
	internal Transform m_parent;
	internal readonly List<Transform> m_children = new();
	internal Vector3 m_lp, m_ls = Vector3.one;
	internal Quaternion m_lr = Quaternion.identity;
	internal Transform() { }
	public Vector3 localPosition { get => m_lp; set => m_lp = value; }
	public Vector3 localScale { get => m_ls; set => m_ls = value; }
	public Vector3 localEulerAngles { get => m_lr.eulerAngles; set => m_lr = Quaternion.Euler(value); }
	public Vector3 position { get => m_parent == null ? m_lp : m_parent.TransformPoint(m_lp); set => m_lp = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
	public Quaternion rotation { get => m_parent == null ? m_lr : m_parent.rotation * m_lr; set => m_lr = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
	public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
	/// <summary>
	/// Multiplies the scales component by component, ignoring rotation; Unity's lossyScale also
	/// accounts for the skew that a rotated parent with non-uniform scale causes, so results can
	/// differ.
	/// </summary>
	public Vector3 lossyScale => m_parent == null ? m_ls : Vector3.Scale(m_parent.lossyScale, m_ls);
	public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
	public Vector3 up => rotation * Vector3.up;
	public Vector3 right => rotation * Vector3.right;
	public Transform parent { get => m_parent; set => SetParent(value); }
	public Transform root => m_parent == null ? this : m_parent.root;
	public int childCount => m_children.Count;
	public Transform GetChild(int index) => m_children[index];
	public IEnumerator GetEnumerator() => m_children.ToArray().GetEnumerator();
	public bool IsChildOf(Transform p) => ReferenceEquals(this, p) || m_parent != null && m_parent.IsChildOf(p);
	/// <summary>Through direct children, a path with '/'; inactive children are found too.</summary>
	public Transform Find(string n)
	{
		var t = this;
		foreach (var part in n.Split('/', System.StringSplitOptions.RemoveEmptyEntries))
			if ((t = t.m_children.Find(c => c.m_go.name == part)) == null) return null;
		return t;
	}
	public void SetParent(Transform p, bool worldPositionStays = true)
	{
		if (ReferenceEquals(p, m_parent)) return;
		if (p != null && p.IsChildOf(this)) { Debug.LogError($"Can't make {name} a child of its own child {p.name}"); return; }
		bool was = m_go.activeInHierarchy; Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
		RawParent(p);
		if (worldPositionStays)
		{
			SetPositionAndRotation(wp, wr);
			var s = p == null ? Vector3.one : p.lossyScale;
			m_ls = new(s.x == 0 ? ws.x : ws.x / s.x, s.y == 0 ? ws.y : ws.y / s.y, s.z == 0 ? ws.z : ws.z / s.z);
		}
		if (was != m_go.activeInHierarchy) m_go.RefreshTree();
	}
	internal void RawParent(Transform p) { m_parent?.m_children.Remove(this); m_parent = p; p?.m_children.Add(this); }
	public Vector3 TransformPoint(Vector3 p) { var v = m_lp + m_lr * Vector3.Scale(m_ls, p); return m_parent == null ? v : m_parent.TransformPoint(v); }
	public Vector3 InverseTransformPoint(Vector3 p)
	{
		var v = Quaternion.Inverse(m_lr) * ((m_parent == null ? p : m_parent.InverseTransformPoint(p)) - m_lp);
		return new(m_ls.x == 0 ? 0 : v.x / m_ls.x, m_ls.y == 0 ? 0 : v.y / m_ls.y, m_ls.z == 0 ? 0 : v.z / m_ls.z);
	}
	public void LookAt(Transform target) => LookAt(target, Vector3.up);
	public void LookAt(Transform target, Vector3 worldUp) { if (target != null) LookAt(target.position, worldUp); }
	public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
	public void LookAt(Vector3 worldPosition, Vector3 worldUp) { var d = worldPosition - position; if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d, worldUp); }
	public void SetPositionAndRotation(Vector3 p, Quaternion r) { position = p; rotation = r; }
	internal virtual void CopyFrom(Transform o) { m_lp = o.m_lp; m_lr = o.m_lr; m_ls = o.m_ls; }
}

public sealed class RectTransform : Transform
{
	internal RectTransform() { }
	public Vector2 sizeDelta = new(100, 100);
	internal override void CopyFrom(Transform o) { base.CopyFrom(o); if (o is RectTransform r) sizeDelta = r.sizeDelta; }
}
