// Stands in for the Unity engine's Object.Instantiate copy: a GameObject is copied with its children and
// components; new components are made with their constructors (field initialisers run), then the serialized
// fields of scripts (public or [SerializeField], not [NonSerialized]/static/const/readonly) are copied, walking
// base classes. References to objects inside the copied hierarchy are pointed at the copies, [Serializable]
// classes and structs are copied deeply, lists and arrays are copied; other objects (prefabs, assets) are kept.
// The engine's own stand-in components (declared in this assembly) keep all their fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags k_fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		const int k_maxDepth = 10;
		static readonly Assembly s_engineAssembly = typeof(Object).Assembly;

		public static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
		{
			if(original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject;
			if(srcGo == null && original is Component) srcGo = ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			if(srcGo == null)
			{
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				map[original] = copy;
				CopyFields(original, copy, map);
				copy.name = original.name + "(Clone)";
				if(copy is ScriptableObject)
				{
					ScriptMessages.Send(copy, "Awake");
					ScriptMessages.Send(copy, "OnEnable");
				}
				return copy;
			}

			GameObject root = CopyObjects(srcGo, map);
			foreach(KeyValuePair<Object, Object> pair in new List<KeyValuePair<Object, Object>>(map))
				if(pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
			root.name = srcGo.name + "(Clone)";

			Transform t = root.m_transform;
			Transform src = srcGo.m_transform;
			if(parent == null)
			{
				t.m_localPosition = src.position;
				t.m_localRotation = src.rotation;
			}
			else
			{
				t.m_parent = parent;
				parent.m_children.Add(t);
				if(worldSpace)
				{
					t.position = src.position;
					t.rotation = src.rotation;
				}
			}
			if(position.HasValue) t.position = position.Value;
			if(rotation.HasValue) t.rotation = rotation.Value;

			if(root.activeInHierarchy) EngineHost.HierarchyActiveChanged(root, true);
			return map[original];
		}

		// Makes the GameObjects and (blank) components of the hierarchy, child transforms attached.
		static GameObject CopyObjects(GameObject src, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src.name);
			go.m_activeSelf = src.m_activeSelf;
			go.tag = src.tag;
			go.layer = src.layer;
			map[src] = go;
			Transform srcT = src.m_transform;
			if(srcT.GetType() != typeof(Transform)) EngineHost.ReplaceTransform(go, srcT.GetType());
			Transform t = go.m_transform;
			t.m_localPosition = srcT.m_localPosition;
			t.m_localRotation = srcT.m_localRotation;
			t.m_localScale = srcT.m_localScale;
			map[srcT] = t;
			foreach(Component c in src.m_components)
			{
				if(c.m_destroyed || c is Transform) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.m_gameObject = go;
				Behaviour b = copy as Behaviour;
				if(b != null) b.m_enabled = ((Behaviour)c).m_enabled;
				go.m_components.Add(copy);
				EngineHost.ComponentCopied(copy);
				map[c] = copy;
			}
			foreach(Transform child in srcT.m_children)
			{
				if(child.m_destroyed) continue;
				GameObject childCopy = CopyObjects(child.m_gameObject, map);
				childCopy.m_transform.m_parent = t;
				t.m_children.Add(childCopy.m_transform);
			}
			return go;
		}

		static readonly HashSet<Type> s_coreTypes = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(ScriptableObject) };

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			CopyFields(src, dst, src.GetType(), map, 0);
		}

		static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map, int depth)
		{
			for(Type t = type; t != null && t != typeof(object) && !s_coreTypes.Contains(t); t = t.BaseType)
			{
				bool engineType = t.Assembly == s_engineAssembly;
				foreach(FieldInfo f in t.GetFields(k_fields))
				{
					if(f.IsLiteral || f.IsStatic) continue;
					if(engineType)
					{
						f.SetValue(dst, CopyAny(f.GetValue(src), map, depth));
						continue;
					}
					if(!IsSerializedField(f) || !IsSerializableType(f.FieldType, 0)) continue;
					f.SetValue(dst, CopySerialized(f.GetValue(src), map, depth));
				}
			}
		}

		static bool IsSerializedField(FieldInfo f)
		{
			if(f.IsNotSerialized || f.IsInitOnly) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}

		static bool IsSerializableType(Type t, int depth)
		{
			if(depth > 1) return false;
			if(t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
			if(typeof(Object).IsAssignableFrom(t)) return true;
			if(t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), depth + 1);
			if(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0], depth + 1);
			if(typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract) return false;
			if(t.Assembly == s_engineAssembly) return true;
			return t.IsSerializable && !t.IsGenericType && t.Namespace != "System" && !(t.Namespace ?? "").StartsWith("System.");
		}

		// A serialized field's value in a copy.
		static object CopySerialized(object value, Dictionary<Object, Object> map, int depth)
		{
			// A null field stays null in this stub; Unity's serializer keeps no null for a
			// [Serializable] class, array or list field, so in Unity the copy gets a new empty
			// instance there instead.
			if(value == null) return null;
			Type t = value.GetType();
			if(t.IsPrimitive || t.IsEnum || value is string) return value;
			Object o = value as Object;
			if(!ReferenceEquals(o, null)) return o.m_destroyed ? o : Remap(o, map);
			if(depth >= k_maxDepth) return null;
			if(t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))) return CopyList(value, map, depth, CopySerialized);
			// The copy takes the value's runtime type and walks that type's fields; Unity's plain
			// serialization (without SerializeReference) goes by the field's declared type, so in
			// Unity a subclass instance comes back as the base class and loses its extra fields.
			object copy = t.IsValueType ? value : Activator.CreateInstance(t, true);
			CopyFields(value, copy, t, map, depth + 1);
			return copy;
		}

		// A field of an engine stand-in in a copy: every value kept, with the same remapping and list copies.
		static object CopyAny(object value, Dictionary<Object, Object> map, int depth)
		{
			if(value == null) return null;
			Type t = value.GetType();
			if(t.IsPrimitive || t.IsEnum || value is string) return value;
			Object o = value as Object;
			if(!ReferenceEquals(o, null)) return o.m_destroyed ? o : Remap(o, map);
			Delegate d = value as Delegate;
			if(d != null) return RemapDelegate(d, map);
			if(depth >= k_maxDepth) return value;
			if(t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))) return CopyList(value, map, depth, CopyAny);
			if(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
			{
				IDictionary dict = (IDictionary)Activator.CreateInstance(t);
				foreach(DictionaryEntry e in (IDictionary)value) dict[e.Key] = CopyAny(e.Value, map, depth + 1);
				return dict;
			}
			if(t.Assembly == s_engineAssembly || (!t.IsValueType && t.IsSerializable && t.Assembly != typeof(object).Assembly))
			{
				object copy = t.IsValueType ? value : Activator.CreateInstance(t, true);
				CopyFields(value, copy, t, map, depth + 1);
				return copy;
			}
			return value;
		}

		static object CopyList(object value, Dictionary<Object, Object> map, int depth, Func<object, Dictionary<Object, Object>, int, object> copyItem)
		{
			if(value is Array)
			{
				Array src = (Array)value;
				Array dst = Array.CreateInstance(value.GetType().GetElementType(), src.Length);
				for(int i = 0; i < src.Length; i++) dst.SetValue(copyItem(src.GetValue(i), map, depth + 1), i);
				return dst;
			}
			IList list = (IList)Activator.CreateInstance(value.GetType());
			foreach(object item in (IList)value) list.Add(copyItem(item, map, depth + 1));
			return list;
		}

		static Object Remap(Object o, Dictionary<Object, Object> map)
		{
			Object copy;
			return map.TryGetValue(o, out copy) ? copy : o;
		}

		static Delegate RemapDelegate(Delegate d, Dictionary<Object, Object> map)
		{
			Delegate result = null;
			foreach(Delegate single in d.GetInvocationList())
			{
				Delegate part = single;
				Object target = single.Target as Object;
				Object copy;
				if(!ReferenceEquals(target, null) && map.TryGetValue(target, out copy))
					part = Delegate.CreateDelegate(single.GetType(), copy, single.Method);
				result = Delegate.Combine(result, part);
			}
			return result;
		}
	}
}
