// Stand-in for the Unity engine (UnityEngine.Object): written from the project's callers, not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int g_nextId = 1;

		string m_name = "";
		internal bool m_destroyed;
		internal bool m_destroyQueued;
		internal bool m_dontDestroyOnLoad;
		/// <summary>
		/// IDs count up from 1 for every object here; Unity gives objects created at run time
		/// negative IDs.
		/// </summary>
		int m_id = g_nextId++;

		public virtual string name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		public int GetInstanceID()
		{
			return m_id;
		}

		public override string ToString()
		{
			return IsAlive(this) ? name + " (" + GetType().FullName + ")" : "null";
		}

		internal static bool IsAlive(Object o)
		{
			return !ReferenceEquals(o, null) && !o.m_destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aAlive = IsAlive(a);
			bool bAlive = IsAlive(b);
			if (!aAlive || !bAlive)
			{
				return !aAlive && !bAlive;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return IsAlive(o);
		}

		public override bool Equals(object other)
		{
			if (other is Object o)
			{
				return this == o;
			}
			return other == null && !IsAlive(this);
		}

		public override int GetHashCode()
		{
			return m_id;
		}

		public static Object Instantiate(Object original)
		{
			return Cloner.Clone(original, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Clone(original, position, rotation);
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0.0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (!IsAlive(obj))
			{
				return;
			}
			if (t > 0.0f)
			{
				Engine.QueueDelayedDestroy(obj, Time.time + t);
				return;
			}
			if (!obj.m_destroyQueued)
			{
				obj.m_destroyQueued = true;
				Engine.QueueDestroy(obj);
			}
		}

		public static void DestroyImmediate(Object obj)
		{
			if (IsAlive(obj))
			{
				obj.DestroyNow();
			}
		}

		internal Object ShallowCopy()
		{
			Object copy = (Object)MemberwiseClone();
			copy.m_id = g_nextId++;
			copy.m_destroyQueued = false;
			copy.m_dontDestroyOnLoad = false;
			return copy;
		}

		internal virtual void DestroyNow()
		{
			m_destroyed = true;
		}

		public static void DontDestroyOnLoad(Object target)
		{
			if (!IsAlive(target))
			{
				return;
			}
			GameObject go = target as GameObject;
			if (go == null && target is Component)
			{
				go = ((Component)target).gameObject;
			}
			if (go != null)
			{
				go.transform.root.gameObject.m_dontDestroyOnLoad = true;
			}
			target.m_dontDestroyOnLoad = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] found = FindObjectsOfType(type);
			return found.Length > 0 ? found[0] : null;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			// Only active scene GameObjects and their components are searched, so assets such as
			// ScriptableObjects or materials are never found, while Unity also returns loaded
			// objects of those types.
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				if (type.IsInstanceOfType(go))
				{
					found.Add(go);
					continue;
				}
				foreach (Component c in go.m_components)
				{
					if (IsAlive(c) && type.IsInstanceOfType(c))
					{
						found.Add(c);
					}
				}
			}
			Array result = Array.CreateInstance(type.IsSubclassOf(typeof(Object)) || type == typeof(Object) ? type : typeof(Object), found.Count);
			for (int i = 0; i < found.Count; ++i)
			{
				result.SetValue(found[i], i);
			}
			return (Object[])result;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return (T[])FindObjectsOfType(typeof(T));
		}
	}

	/// <summary>What Unity's serializer keeps of a script: public or [SerializeField] fields of serializable types.</summary>
	internal static class Serialization
	{
		const int kMaxDepth = 7;
		static readonly Dictionary<Type, FieldInfo[]> g_fields = new Dictionary<Type, FieldInfo[]>();

		static bool IsEngineType(Type t)
		{
			return t.Assembly == typeof(Object).Assembly;
		}

		static bool IsFramework(Type t)
		{
			string ns = t.Namespace ?? "";
			return ns == "System" || ns.StartsWith("System.") || ns.StartsWith("Microsoft.");
		}

		static bool IsCustomSerializable(Type t)
		{
			return (t.IsClass || (t.IsValueType && !t.IsPrimitive && !t.IsEnum)) && !t.IsAbstract && !t.IsGenericType && !IsEngineType(t)
				&& t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(t)
				&& !typeof(Delegate).IsAssignableFrom(t) && !IsFramework(t);
		}

		static Type ElementType(Type t)
		{
			if (t.IsArray && t.GetArrayRank() == 1)
			{
				return t.GetElementType();
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				return t.GetGenericArguments()[0];
			}
			return null;
		}

		static bool IsSerializable(Type t, bool allowCollection)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
			{
				return true;
			}
			Type element = ElementType(t);
			if (element != null)
			{
				return allowCollection && IsSerializable(element, false);
			}
			return IsCustomSerializable(t) || (IsEngineType(t) && (t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false)));
		}

		/// <summary>The serialized fields of a script or [Serializable] type (all fields for the engine's own components).</summary>
		static FieldInfo[] Fields(Type type)
		{
			FieldInfo[] found;
			if (g_fields.TryGetValue(type, out found))
			{
				return found;
			}
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (IsEngineType(t) && typeof(Component).IsAssignableFrom(t))
					{
						list.Add(f);
					}
					else if (!f.IsInitOnly && (f.Attributes & FieldAttributes.NotSerialized) == 0 && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType, true))
					{
						list.Add(f);
					}
				}
			}
			found = list.ToArray();
			g_fields[type] = found;
			return found;
		}

		/// <summary>Gives null serialized strings, arrays, Lists and [Serializable] objects (also as elements) an empty value, as a deserialized object has.</summary>
		internal static void FillNulls(object target)
		{
			FillNulls(target, 0);
		}

		static void FillNulls(object target, int depth)
		{
			if (IsEngineType(target.GetType()) || depth > kMaxDepth)
			{
				return;
			}
			foreach (FieldInfo f in Fields(target.GetType()))
			{
				object value = f.GetValue(target);
				if (value == null)
				{
					value = Blank(f.FieldType, depth);
					if (value != null)
					{
						f.SetValue(target, value);
					}
				}
				else if (IsCustomSerializable(f.FieldType) && !f.FieldType.IsValueType)
				{
					FillNulls(value, depth + 1);
				}
				else if (ElementType(f.FieldType) != null && IsCustomSerializable(ElementType(f.FieldType)) && !ElementType(f.FieldType).IsValueType)
				{
					// A null element of a serialized list of [Serializable] objects deserializes as a new object.
					System.Collections.IList list = (System.Collections.IList)value;
					for (int i = 0; i < list.Count; i++)
					{
						if (list[i] == null)
						{
							list[i] = Blank(ElementType(f.FieldType), depth + 1);
						}
					}
				}
			}
		}

		static object Blank(Type t, int depth)
		{
			if (t == typeof(string))
			{
				return "";
			}
			if (t.IsArray)
			{
				return Array.CreateInstance(t.GetElementType(), 0);
			}
			if (ElementType(t) != null)
			{
				return Activator.CreateInstance(t);
			}
			if (IsEngineType(t) && t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false))
			{
				return New(t);
			}
			if (IsCustomSerializable(t) && !t.IsValueType && depth < kMaxDepth)
			{
				object o = New(t);
				if (o != null)
				{
					FillNulls(o, depth + 1);
				}
				return o;
			}
			return null;
		}

		static object New(Type t)
		{
			try
			{
				return Activator.CreateInstance(t, true);
			}
			catch (MissingMethodException)
			{
				return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}

		/// <summary>Copies the serialized fields of source to target; references to objects in map go to their copies.</summary>
		internal static void CopyFields(object source, object target, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in Fields(source.GetType()))
			{
				f.SetValue(target, Copy(f.FieldType, f.GetValue(source), map, 0, IsEngineType(f.DeclaringType)));
			}
		}

		static object Copy(Type type, object value, Dictionary<Object, Object> map, int depth, bool engineField)
		{
			Object obj = value as Object;
			if (obj != null)
			{
				Object mapped;
				return map.TryGetValue(obj, out mapped) ? mapped : value;
			}
			if (value == null)
			{
				return engineField ? null : Blank(type, depth);
			}
			if (value is string || type.IsPrimitive || type.IsEnum)
			{
				return value;
			}
			Type element = ElementType(type);
			if (element != null)
			{
				IList source = (IList)value;
				if (type.IsArray)
				{
					Array array = Array.CreateInstance(element, source.Count);
					for (int i = 0; i < source.Count; ++i)
					{
						array.SetValue(Copy(element, source[i], map, depth + 1, engineField), i);
					}
					return array;
				}
				IList list = (IList)Activator.CreateInstance(type);
				foreach (object item in source)
				{
					list.Add(Copy(element, item, map, depth + 1, engineField));
				}
				return list;
			}
			if (IsCustomSerializable(type) && depth < kMaxDepth)
			{
				object copy = type.IsValueType ? value : New(type);
				foreach (FieldInfo f in Fields(type))
				{
					f.SetValue(copy, Copy(f.FieldType, f.GetValue(value), map, depth + 1, false));
				}
				return copy;
			}
			return value;
		}
	}

	/// <summary>Instantiate: copies a GameObject hierarchy with its components, then wakes the copy.</summary>
	internal static class Cloner
	{
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (!Object.IsAlive(original))
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject sourceGo = original as GameObject;
			Component sourceComponent = original as Component;
			if (sourceGo == null && sourceComponent == null)
			{
				// Other objects get a memberwise copy, so their array, List and object fields stay
				// shared with the original, whereas Unity copies their serialized data.
				Object copy = original.ShallowCopy();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			if (sourceGo == null)
			{
				sourceGo = sourceComponent.gameObject;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CopyHierarchy(sourceGo.transform, null, map, pairs);
			root.name = sourceGo.name + "(Clone)";
			root.transform.localPosition = position ?? sourceGo.transform.position;
			root.transform.localRotation = rotation ?? sourceGo.transform.rotation;
			root.transform.localScale = sourceGo.transform.localScale;
			foreach (KeyValuePair<Component, Component> pair in pairs)
			{
				Serialization.CopyFields(pair.Key, pair.Value, map);
				Behaviour b = pair.Key as Behaviour;
				if (b != null)
				{
					((Behaviour)pair.Value).m_enabledRaw = b.enabled;
				}
			}
			Engine.ActivationChanged(root, new List<GameObject>());
			return sourceComponent != null ? map[sourceComponent] : root;
		}

		static GameObject CopyHierarchy(Transform source, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject sourceGo = source.gameObject;
			GameObject go = new GameObject(sourceGo.name);
			go.m_activeSelf = sourceGo.m_activeSelf;
			go.tag = sourceGo.tag;
			go.layer = sourceGo.layer;
			map[sourceGo] = go;
			map[source] = go.transform;
			if (parent != null)
			{
				go.transform.m_parent = parent;
				parent.m_children.Add(go.transform);
			}
			go.transform.localPosition = source.localPosition;
			go.transform.localRotation = source.localRotation;
			go.transform.localScale = source.localScale;
			foreach (Component c in sourceGo.m_components)
			{
				if (c is Transform || !Object.IsAlive(c))
				{
					continue;
				}
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.m_gameObject = go;
				go.m_components.Add(copy);
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (Transform child in source.m_children)
			{
				CopyHierarchy(child, go.transform, map, pairs);
			}
			return go;
		}
	}
}
