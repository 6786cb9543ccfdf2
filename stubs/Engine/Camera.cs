// Stand-in for UnityEngine.Camera: a pinhole model from the vertical fieldOfView and the screen (or target
// texture) size.
using System.Collections.Generic;
namespace UnityEngine;

public class Camera : Behaviour
{
	internal static readonly List<Camera> all = new();
	internal override void Attached() => all.Add(this);
	/// <summary>The first enabled camera of an active object, in creation order.</summary>
	public static Camera main => all.Find(c => c.isActiveAndEnabled && !c.m_dying);
	public float fieldOfView = 60, nearClipPlane = 0.3f;
	public RenderTexture targetTexture;
	public int pixelWidth => targetTexture?.width ?? Screen.width;
	public int pixelHeight => targetTexture?.height ?? Screen.height;
	Vector3 Tan => new(Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2) * pixelWidth / pixelHeight, Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2), 1);
	/// <summary>From the near plane through the pixel.</summary>
	public Ray ScreenPointToRay(Vector3 p)
	{
		var d = Vector3.Scale(new(p.x / pixelWidth * 2 - 1, p.y / pixelHeight * 2 - 1, 1), Tan); var r = transform.rotation;
		return new(transform.position + r * d * nearClipPlane, r * d);
	}
	/// <summary>Pixels, and z = depth along the view.</summary>
	public Vector3 WorldToScreenPoint(Vector3 w)
	{
		var l = Quaternion.Inverse(transform.rotation) * (w - transform.position); var t = Tan; float z = l.z == 0 ? 1e-6f : l.z;
		return new((l.x / z / t.x + 1) / 2 * pixelWidth, (l.y / z / t.y + 1) / 2 * pixelHeight, l.z);
	}
}
