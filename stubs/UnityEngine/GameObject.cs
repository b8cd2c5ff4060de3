// Stands in for UnityEngine.GameObject of the Unity engine: holds its components and its Transform,
// its active state, tag and layer; finds objects by name and tag; sends messages by name.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal Transform m_transform;
		internal bool m_activeSelf = true;
		internal bool m_dontDestroyOnLoad;
		string m_tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			m_transform = new Transform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			EngineHost.Register(this);
			foreach(Type t in components) AddComponent(t);
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_activeSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				if(!m_activeSelf || m_destroyed) return false;
				Transform p = m_transform.m_parent;
				return p == null || p.m_gameObject.activeInHierarchy;
			}
		}
		/// <summary>
		/// Any int is stored as the layer here, whereas Unity rejects values outside 0 to 31 with
		/// an error.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is accepted as a tag here, whereas Unity throws a UnityException when the tag
		/// is not defined in the project's tag list.
		/// </summary>
		public string tag
		{
			get { return m_tag; }
			set { m_tag = value; }
		}
		/// <summary>
		/// This is a plain string comparison, whereas Unity also logs an error when the tag is not
		/// defined in the project.
		/// </summary>
		public bool CompareTag(string tag) { return m_tag == tag; }

		public void SetActive(bool value)
		{
			if(m_activeSelf == value) return;
			bool wasActive = activeInHierarchy;
			m_activeSelf = value;
			bool isActive = activeInHierarchy;
			if(wasActive != isActive) EngineHost.HierarchyActiveChanged(this, isActive);
		}

		// ---- components ----
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		/// <summary>
		/// This stub makes no DisallowMultipleComponent check, so a second copy of such a component
		/// is always added, whereas Unity refuses it and logs an error.
		/// </summary>
		public Component AddComponent(Type componentType)
		{
			if(typeof(Transform).IsAssignableFrom(componentType))
				return m_transform.GetType() == componentType ? m_transform : EngineHost.ReplaceTransform(this, componentType);
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.m_gameObject = this;
			m_components.Add(c);
			foreach(object a in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				RequireComponent rc = (RequireComponent)a;
				foreach(Type req in new Type[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if(req != null && GetComponent(req) == null) AddComponent(req);
			}
			EngineHost.ComponentAdded(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach(Component c in m_components) if(!c.m_destroyed && c is T) return (T)(object)c;
			return default(T);
		}
		public Component GetComponent(Type type)
		{
			foreach(Component c in m_components) if(!c.m_destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public Component GetComponent(string type)
		{
			foreach(Component c in m_components)
				if(!c.m_destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
			return null;
		}
		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach(Component c in m_components) if(!c.m_destroyed && c is T) list.Add((T)(object)c);
			return list.ToArray();
		}
		public Component[] GetComponents(Type type)
		{
			List<Component> list = new List<Component>();
			foreach(Component c in m_components) if(!c.m_destroyed && type.IsInstanceOfType(c)) list.Add(c);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			foreach(T t in GetComponentsInChildren<T>(includeInactive)) return t;
			return default(T);
		}
		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			foreach(Component c in GetComponentsInChildren(type, includeInactive)) return c;
			return null;
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			CollectInChildren(this, includeInactive, c => { if(c is T) list.Add((T)(object)c); });
			return list.ToArray();
		}
		public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> list = new List<Component>();
			CollectInChildren(this, includeInactive, c => { if(type.IsInstanceOfType(c)) list.Add(c); });
			return list.ToArray();
		}
		static void CollectInChildren(GameObject go, bool includeInactive, Action<Component> add)
		{
			if(go.m_destroyed || (!includeInactive && !go.activeInHierarchy)) return;
			foreach(Component c in go.m_components) if(!c.m_destroyed) add(c);
			foreach(Transform child in go.m_transform.m_children.ToArray()) CollectInChildren(child.m_gameObject, includeInactive, add);
		}

		public T GetComponentInParent<T>()
		{
			for(Transform t = m_transform; t != null; t = t.m_parent)
			{
				if(!t.m_gameObject.activeInHierarchy) continue;
				T found = t.m_gameObject.GetComponent<T>();
				if(found != null) return found;
			}
			return default(T);
		}
		public Component GetComponentInParent(Type type)
		{
			for(Transform t = m_transform; t != null; t = t.m_parent)
			{
				if(!t.m_gameObject.activeInHierarchy) continue;
				Component found = t.m_gameObject.GetComponent(type);
				if(found != null) return found;
			}
			return null;
		}

		// ---- messages ----
		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = ScriptMessages.SendToObject(this, methodName, value);
			if(!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object value) { BroadcastMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			CollectObjects(this, go => received |= ScriptMessages.SendToObject(go, methodName, value));
			if(!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}
		static void CollectObjects(GameObject go, Action<GameObject> visit)
		{
			if(!go.activeInHierarchy) return;
			visit(go);
			foreach(Transform child in go.m_transform.m_children.ToArray()) CollectObjects(child.m_gameObject, visit);
		}

		// ---- finding ----
		public static GameObject Find(string name)
		{
			// Only the whole name is matched here, whereas Unity treats a name containing '/' as a
			// path down the hierarchy.
			foreach(GameObject go in EngineHost.AllObjects())
				if(go.activeInHierarchy && go.name == name) return go;
			return null;
		}
		/// <summary>
		/// An undefined tag simply finds nothing here and gives null, whereas Unity throws a
		/// UnityException.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach(GameObject go in EngineHost.AllObjects())
				if(go.activeInHierarchy && go.CompareTag(tag)) return go;
			return null;
		}
		/// <summary>
		/// In the same way, an undefined tag gives an empty array here instead of Unity's
		/// exception.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> list = new List<GameObject>();
			foreach(GameObject go in EngineHost.AllObjects())
				if(go.activeInHierarchy && go.CompareTag(tag)) list.Add(go);
			return list.ToArray();
		}
	}
}
