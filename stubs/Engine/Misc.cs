// Stand-ins for UnityEngine's inspector attributes, UnityEngine.SceneManagement (LoadScene raises sceneLoaded)
// and UnityEngine.Animations.ParentConstraint.
using System;
using System.Collections.Generic;
namespace UnityEngine
{
	public sealed class HideInInspector : Attribute { }
	public abstract class PropertyAttribute : Attribute { }
	public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
	public class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
	public class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
	public class SpaceAttribute : PropertyAttribute { public SpaceAttribute(float height = 8) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute { internal Type type; public RequireComponent(Type requiredComponent) => type = requiredComponent; }
	public sealed class CreateAssetMenuAttribute : Attribute { public string menuName; }
}
namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { }
	public struct Scene { public string name { get; internal set; } }
	/// <summary>Scenes are names: LoadScene makes the named scene the active one and raises sceneLoaded at once
	/// (no object is unloaded: the host builds what a scene holds).</summary>
	public static class SceneManager
	{
		static Scene active;
		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		public static Scene GetActiveScene() => active;
		public static void LoadScene(string sceneName, LoadSceneMode mode = 0) => sceneLoaded?.Invoke(active = new Scene { name = sceneName }, mode);
		internal static void Clear() { active = default; sceneLoaded = null; }
	}
}
namespace UnityEngine.Animations
{
	public struct ConstraintSource { public Transform sourceTransform; public float weight; }
	/// <summary>While active and enabled, after LateUpdate, puts its object at its first source's world position
	/// and rotation.</summary>
	public class ParentConstraint : Behaviour
	{
		internal static readonly List<ParentConstraint> all = new();
		internal override void Attached() => all.Add(this);
		readonly List<ConstraintSource> sources = new();
		public bool constraintActive;
		public int AddSource(ConstraintSource source) { sources.Add(source); return sources.Count - 1; }
		internal static void Apply()
		{
			foreach (var c in all)
				if (c.constraintActive && c.isActiveAndEnabled && !c.m_dying && c.sources.Count > 0 && c.sources[0].sourceTransform is Transform s && s)
					c.transform.SetPositionAndRotation(s.position, s.rotation);
		}
	}
}
