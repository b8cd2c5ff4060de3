// Stands in for the Unity engine's rendering: Renderer, MeshRenderer, LineRenderer, Material, Shader (global
// properties and keywords), Texture, Sprite, Mesh, TextMesh, ParticleSystem, Camera and RenderSettings.
// Nothing is drawn: each keeps its values. Renderer.material(s) hands out a copy named "<name> (Instance)" the
// first time, as Unity does, so tinting one renderer leaves the shared asset alone.
// A ParticleSystem plays on awake: its clock (Time.time) starts when it is first looked at in an active object.
// Camera projects with a plain pinhole (or orthographic) model over Screen.width x Screen.height and its transform.
// Host/test hooks: Renderer.sharedMaterial(s) set a renderer's materials; Material.Get* and Shader.GetGlobal*/
// IsKeywordEnabled read values back; Shader.Reset() and RenderSettings.Reset() clear the globals.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
	}

	public class Sprite : Object
	{
	}

	public class Mesh : Object
	{
		Vector3[] m_vertices = new Vector3[0];
		Vector3[] m_normals = new Vector3[0];

		// Unity hands out and takes copies of the arrays.
		public Vector3[] vertices { get { return (Vector3[])m_vertices.Clone(); } set { m_vertices = (Vector3[])value.Clone(); } }
		public Vector3[] normals { get { return (Vector3[])m_normals.Clone(); } set { m_normals = (Vector3[])value.Clone(); } }
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Color> s_colors = new Dictionary<string, Color>();
		static readonly Dictionary<string, float> s_floats = new Dictionary<string, float>();
		static readonly HashSet<string> s_keywords = new HashSet<string>();

		public static void SetGlobalColor(string name, Color value) { s_colors[name] = value; }
		public static Color GetGlobalColor(string name) { Color c; return s_colors.TryGetValue(name, out c) ? c : default(Color); }
		public static void SetGlobalFloat(string name, float value) { s_floats[name] = value; }
		public static float GetGlobalFloat(string name) { float f; return s_floats.TryGetValue(name, out f) ? f : 0f; }

		public static void EnableKeyword(string keyword) { s_keywords.Add(keyword); }
		public static void DisableKeyword(string keyword) { s_keywords.Remove(keyword); }
		public static bool IsKeywordEnabled(string keyword) { return s_keywords.Contains(keyword); }

		/// <summary>Host/test hook: clears the global properties and keywords.</summary>
		public static void Reset()
		{
			s_colors.Clear(); s_floats.Clear(); s_keywords.Clear();
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
		readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();
		readonly Dictionary<string, Vector4> m_vectors = new Dictionary<string, Vector4>();
		readonly Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();
		internal Renderer m_instanceOwner;     // the renderer that made this copy through .material(s)

		public Shader shader;

		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			foreach(var p in source.m_colors) m_colors[p.Key] = p.Value;
			foreach(var p in source.m_floats) m_floats[p.Key] = p.Value;
			foreach(var p in source.m_vectors) m_vectors[p.Key] = p.Value;
			foreach(var p in source.m_textures) m_textures[p.Key] = p.Value;
		}

		public void SetColor(string name, Color value) { m_colors[name] = value; }
		public Color GetColor(string name) { Color c; return m_colors.TryGetValue(name, out c) ? c : default(Color); }
		public void SetFloat(string name, float value) { m_floats[name] = value; }
		public float GetFloat(string name) { float f; return m_floats.TryGetValue(name, out f) ? f : 0f; }
		public void SetVector(string name, Vector4 value) { m_vectors[name] = value; }
		public Vector4 GetVector(string name) { Vector4 v; return m_vectors.TryGetValue(name, out v) ? v : default(Vector4); }
		public void SetTexture(string name, Texture value) { m_textures[name] = value; }
		public Texture GetTexture(string name) { Texture t; return m_textures.TryGetValue(name, out t) ? t : null; }
	}

	public class Renderer : Component
	{
		[SerializeField] bool m_enabled = true;
		[SerializeField] Material[] m_materials = new Material[0];

		public bool enabled { get { return m_enabled; } set { m_enabled = value; } }

		public Material sharedMaterial
		{
			get { return m_materials.Length > 0 ? m_materials[0] : null; }
			set { if(m_materials.Length == 0) m_materials = new Material[] { value }; else m_materials[0] = value; }
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_materials.Clone(); }
			set { m_materials = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		/// <summary>This renderer's own copy of its first material, made on first use.</summary>
		public Material material
		{
			get
			{
				if(m_materials.Length == 0) return null;
				m_materials[0] = Instance(m_materials[0]);
				return m_materials[0];
			}
			set { sharedMaterial = value; }
		}

		/// <summary>This renderer's own copies of all its materials, made on first use.</summary>
		public Material[] materials
		{
			get
			{
				for(int i = 0; i < m_materials.Length; i++) m_materials[i] = Instance(m_materials[i]);
				return (Material[])m_materials.Clone();
			}
			set { sharedMaterials = value; }
		}

		Material Instance(Material source)
		{
			if(source == null || ReferenceEquals(source.m_instanceOwner, this)) return source;
			Material copy = new Material(source);
			copy.name = source.name + " (Instance)";
			copy.m_instanceOwner = this;
			return copy;
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class LineRenderer : Renderer
	{
		public Color startColor = Color.white;
		public Color endColor = Color.white;

		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
	}

	public class TextMesh : Component
	{
		public string text = "";
		public float offsetZ;
	}

	public enum ParticleSystemCurveMode { Constant = 0, Curve = 1 }

	/// <summary>A particle value: a constant, or a curve times a multiplier.</summary>
	[Serializable]
	public struct MinMaxCurve
	{
		[SerializeField] ParticleSystemCurveMode m_mode;
		[SerializeField] float m_constant;
		[SerializeField] AnimationCurve m_curve;
		[SerializeField] float m_curveMultiplier;

		public MinMaxCurve(float constant) { m_mode = ParticleSystemCurveMode.Constant; m_constant = constant; m_curve = null; m_curveMultiplier = 0f; }
		public MinMaxCurve(float multiplier, AnimationCurve curve) { m_mode = ParticleSystemCurveMode.Curve; m_constant = 0f; m_curve = curve; m_curveMultiplier = multiplier; }

		public float Evaluate(float time)
		{
			if(m_mode == ParticleSystemCurveMode.Curve) return m_curve != null ? m_curve.Evaluate(time) * m_curveMultiplier : 0f;
			return m_constant;
		}

		public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
	}

	/// <summary>
	/// Plays on awake: its clock starts the first time it is looked at in an active object (nothing else starts
	/// it here), and runs on Time.time through duration, over again if it loops.
	/// </summary>
	public class ParticleSystem : Component
	{
		public float duration = 5f;
		public bool loop = true;
		public bool playOnAwake = true;
		public float startSize = 1f;
		[SerializeField] MinMaxCurve m_sizeOverLifetime = new MinMaxCurve(1f);

		bool m_started;
		float m_startTime;

		public struct SizeOverLifetimeModule
		{
			readonly ParticleSystem m_system;
			internal SizeOverLifetimeModule(ParticleSystem system) { m_system = system; }
			public MinMaxCurve size { get { return m_system.m_sizeOverLifetime; } set { m_system.m_sizeOverLifetime = value; } }
		}

		public SizeOverLifetimeModule sizeOverLifetime { get { return new SizeOverLifetimeModule(this); } }

		/// <summary>Playback position in seconds, within duration.</summary>
		public float time
		{
			get
			{
				if(!m_started && playOnAwake && gameObject != null && gameObject.activeInHierarchy)
				{
					m_started = true;
					m_startTime = Time.time;
				}
				if(!m_started || duration <= 0f) return 0f;
				float elapsed = Time.time - m_startTime;
				return loop ? elapsed % duration : Math.Min(elapsed, duration);
			}
		}
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public bool orthographic;
		public float orthographicSize = 5f;

		/// <summary>The first enabled camera tagged "MainCamera", else the first enabled camera.</summary>
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach(Camera c in FindObjectsOfType<Camera>())
				{
					if(!c.isActiveAndEnabled) continue;
					if(c.CompareTag("MainCamera")) return c;
					if(first == null) first = c;
				}
				return first;
			}
		}

		/// <summary>
		/// World point → screen pixels (0..Screen.width, 0..Screen.height), z = distance in front of the camera.
		/// Pinhole projection (or orthographic); a point behind the camera comes out mirrored.
		/// </summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float aspect = Screen.height > 0 ? (float)Screen.width / Screen.height : 1f;
			float halfH = orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float halfW = halfH * aspect;
			float x = local.x, y = local.y;
			if(!orthographic) { x /= local.z; y /= local.z; }
			return new Vector3((x / halfW + 1f) * 0.5f * Screen.width, (y / halfH + 1f) * 0.5f * Screen.height, local.z);
		}
	}

	public static class RenderSettings
	{
		public static float fogStartDistance = 0f;
		public static float fogEndDistance = 300f;

		/// <summary>Host/test hook: back to Unity's defaults for a new scene.</summary>
		public static void Reset()
		{
			fogStartDistance = 0f;
			fogEndDistance = 300f;
		}
	}
}
