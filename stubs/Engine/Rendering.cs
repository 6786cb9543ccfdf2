// Stand-ins for UnityEngine's rendering and animation data holders (nothing is drawn): renderers, Material,
// textures, Sprite, Animator, AnimationCurve; and UnityEngine.Rendering.ShadowCastingMode.
using System;
using System.Collections.Generic;
namespace UnityEngine
{
	public abstract class Renderer : Component
	{
		Material[] mats = new Material[0];
		[NonSerialized] bool own;
		public bool enabled = true;
		public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;
		/// <summary>As Unity, the first use gives this renderer its own copies of its materials.</summary>
		public Material[] materials
		{
			get { if (!own) mats = Array.ConvertAll(mats, m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }); own = true; return (Material[])mats.Clone(); }
			set { mats = (Material[])value.Clone(); own = true; }
		}
		public Material material { get { if (mats.Length == 0) mats = new[] { new Material() }; return materials[0]; } set => materials = new[] { value }; }
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }
	public class SpriteRenderer : Renderer { public Sprite sprite; }
	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
		public Material() { }
		/// <summary>
		/// Copies only name, color and mainTexture in this stub; Unity's copy constructor copies
		/// the shader and every property.
		/// </summary>
		public Material(Material source) { name = source.name; color = source.color; mainTexture = source.mainTexture; }
	}
	public enum RenderTextureFormat { ARGB32, Default = 7 }
	public class Texture : Object { public int width, height; }
	public class RenderTexture : Texture
	{
		/// <summary>
		/// Depth and format are ignored in this stub, while Unity keeps them on the texture.
		/// </summary>
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format = RenderTextureFormat.Default) { this.width = width; this.height = height; }
		/// <summary>
		/// Always true and allocates nothing in this stub; Unity creates the texture on the GPU.
		/// </summary>
		public bool Create() => true;
	}
	public class Sprite : Object { }

	/// <summary>Keeps parameters; `triggers` lists every trigger set, in order, for hosts and tests.</summary>
	public class Animator : Behaviour
	{
		[NonSerialized] public List<string> triggers = new();
		readonly Dictionary<string, object> values = new();
		T Get<T>(string n) => values.TryGetValue(n, out var v) ? (T)v : default;
		/// <summary>
		/// Only records the name in this stub; Unity sets the trigger parameter for the state
		/// machine.
		/// </summary>
		public void SetTrigger(string name) => triggers.Add(name);
		public void SetFloat(string name, float value) => values[name] = value;
		public float GetFloat(string name) => Get<float>(name);
	}

	public struct Keyframe
	{
		public float time, value;
		public Keyframe(float time, float value) { this.time = time; this.value = value; }
	}
	/// <summary>Linear between keys, clamped at both ends.</summary>
	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys;
		public AnimationCurve(params Keyframe[] keys) => this.keys = keys;
		public float Evaluate(float t)
		{
			var k = keys; int i = 0;
			if (k.Length == 0) return 0;
			while (i < k.Length && k[i].time < t) i++;
			if (i == 0 || i == k.Length) return k[Math.Min(i, k.Length - 1)].value;
			return Mathf.Lerp(k[i - 1].value, k[i].value, Mathf.InverseLerp(k[i - 1].time, k[i].time, t));
		}
	}
}
namespace UnityEngine.Rendering { public enum ShadowCastingMode { On, ShadowsOnly } }
