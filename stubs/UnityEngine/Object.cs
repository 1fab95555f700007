// Stand-in for the engine's Object, GameObject and Component: headless scene objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string objectName = "";

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a.destroyed;
			bool bNull = (object)b == null || b.destroyed;
			if ((object)a == null || (object)b == null)
				return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return o != null;
		}

		public override bool Equals(object o)
		{
			return base.Equals(o);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Clone(original, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Clone(original, true, position, rotation);
		}

		// Copies the whole hierarchy; references into it are pointed at the copies, as the engine does.
		static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			GameObject source = original is Component ? ((Component)original).gameObject : original as GameObject;
			if ((object)source == null)
				return (Object)original.MemberwiseClone();
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CloneTree(source, null, map);
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component)
					foreach (FieldInfo f in Engine.SerializedFields(pair.Key.GetType()))
						f.SetValue(pair.Value, Remap(f.GetValue(pair.Key), map));
			copy.name = source.name + "(Clone)";
			copy.transform.position = place ? position : source.transform.position;
			if (place)
				copy.transform.rotation = rotation;
			Engine.Wake(copy);
			return map[original];
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name, parent, false);
			copy.active = source.active;
			map[source] = copy;
			map[source.transform] = copy.transform;
			foreach (Component c in source.components)
				if (!(c is Transform))
				{
					Component component = (Component)Activator.CreateInstance(c.GetType(), true);
					component.gameObject = copy;
					copy.components.Add(component);
					map[c] = component;
				}
			foreach (Transform child in source.transform.children)
				CloneTree(child.gameObject, copy.transform, map);
			return copy;
		}

		// Runtime listeners are not copied, as on the engine; arrays and lists are copied.
		static object Remap(object value, Dictionary<Object, Object> map)
		{
			Object o = value as Object;
			Object mapped;
			if ((object)o != null)
				return map.TryGetValue(o, out mapped) ? mapped : o;
			if (value is UnityEventBase)
				return Activator.CreateInstance(value.GetType());
			Array array = value as Array;
			if (array != null)
			{
				Array copy = (Array)array.Clone();
				for (int i = 0; i < array.Length; i++)
					copy.SetValue(Remap(array.GetValue(i), map), i);
				return copy;
			}
			IList list = value as IList;
			if (list != null && value.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list)
					copy.Add(Remap(item, map));
				return copy;
			}
			return value;
		}

		public static void Destroy(Object obj)
		{
			if (obj)
				Engine.pending.Add(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (!obj)
				return;
			GameObject go = obj as GameObject;
			Component c = obj as Component;
			// A Transform passed alone is left in place without a message; Unity also keeps it but
			// logs an error.
			if (go != null)
			{
				Engine.Kill(go);
				go.transform.Detach();
			}
			else if (c != null && !(c is Transform))
			{
				Engine.Kill(c);
				c.gameObject.components.Remove(c);
			}
			else if (c == null)
				obj.destroyed = true;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			T[] all = FindObjectsOfType<T>();
			return all.Length > 0 ? all[0] : null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> found = new List<T>();
			foreach (GameObject go in Engine.ActiveObjects())
			{
				if (go is T g)
					found.Add(g);
				foreach (Component c in go.components)
					if (c is T t)
						found.Add(t);
			}
			return found.ToArray();
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool isAsset;
		internal bool active = true;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, null, false)
		{
		}

		internal GameObject(string name, Transform parent, bool asset)
		{
			this.name = name;
			isAsset = asset;
			// Every object here gets a RectTransform; Unity's new GameObject gets a plain
			// Transform.
			RectTransform t = new RectTransform();
			t.gameObject = this;
			components.Add(t);
			if (parent != null)
			{
				t.parentTransform = parent;
				parent.children.Add(t);
			}
			else if (!asset)
				Engine.Roots.Add(this);
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public Transform transform
		{
			get { return (Transform)components[0]; }
		}

		public bool activeSelf
		{
			get { return active; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (destroyed || !active)
					return false;
				Transform p = transform.parentTransform;
				return (object)p == null ? !isAsset : p.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			// Only Awake is sent here, and only on activation; Unity also sends OnEnable when
			// activating and OnDisable when deactivating.
			active = value;
			if (value)
				Engine.Wake(this);
		}

		internal T Peek<T>() where T : Component
		{
			foreach (Component c in components)
				if (c is T t)
					return t;
			return null;
		}

		internal Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c))
					return c;
			// When no component matches, a concrete type is added and populated here; Unity's
			// GetComponent returns null instead.
			return type.IsAbstract ? null : AddComponent(type);
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
				if (c is T t)
					return t;
			// As in the non-generic form, a missing concrete component is added here, where Unity
			// returns null.
			if (typeof(Component).IsAssignableFrom(typeof(T)) && !typeof(T).IsAbstract)
				return (T)(object)AddComponent(typeof(T));
			return default(T);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		internal Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			Engine.Populate(c);
			Behaviour b = c as Behaviour;
			if (b != null && activeInHierarchy)
				Engine.Awake(b);
			return c;
		}

		public T GetComponentInChildren<T>()
		{
			if (!activeInHierarchy)
				return default(T);
			foreach (Component c in components)
				if (c is T t)
					return t;
			foreach (Transform child in transform)
			{
				T found = child.gameObject.GetComponentInChildren<T>();
				if (found != null)
					return found;
			}
			return default(T);
		}

		public void SendMessage(string methodName)
		{
			// A name that no component handles is ignored here; Unity's default requires a
			// receiver and logs an error.
			foreach (Component c in components.ToArray())
				Engine.Send(c, methodName);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public override string name
		{
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public Transform transform
		{
			get { return gameObject.transform; }
		}

		public T GetComponent<T>()
		{
			return gameObject.GetComponent<T>();
		}

		public void SendMessage(string methodName)
		{
			gameObject.SendMessage(methodName);
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute
	{
	}
}
