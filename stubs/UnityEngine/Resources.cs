// Stands in for UnityEngine.Resources and UnityEngine.TextAsset of the Unity engine: Resources.Load reads the
// game's data files from EngineHost.ResourcesPath (path without extension; .json, .txt or .bytes give a TextAsset).
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] m_bytes;

		public TextAsset(string text) { m_bytes = Encoding.UTF8.GetBytes(text); }
		internal TextAsset(byte[] bytes) { m_bytes = bytes; }

		public string text { get { return Encoding.UTF8.GetString(m_bytes); } }
		public byte[] bytes { get { return m_bytes; } }
		public override string ToString() { return text; }
	}

	public static class Resources
	{
		static readonly string[] s_extensions = { ".json", ".txt", ".bytes" };

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			if(!systemTypeInstance.IsAssignableFrom(typeof(TextAsset)) || EngineHost.ResourcesPath == null) return null;
			foreach(string ext in s_extensions)
			{
				string file = Path.Combine(EngineHost.ResourcesPath, path + ext);
				if(File.Exists(file))
				{
					TextAsset asset = new TextAsset(File.ReadAllBytes(file));
					asset.name = Path.GetFileName(path);
					return asset;
				}
			}
			return null;
		}
	}
}
