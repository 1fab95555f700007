// Stand-in for the engine's player loop (Engine: the host/test API), Time, Screen, Application and Debug.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
	public static class Engine
	{
		public static readonly List<GameObject> Roots = new List<GameObject>();
		public static bool QuitRequested;

		internal static readonly List<Routine> routines = new List<Routine>();
		internal static readonly List<Object> pending = new List<Object>();
		internal static int frameCount;
		static readonly List<Type> populating = new List<Type>();
		static readonly Dictionary<Type, List<FieldInfo>> fields = new Dictionary<Type, List<FieldInfo>>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

		public static void Step(float deltaTime)
		{
			frameCount++;
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			List<Behaviour> behaviours = ActiveBehaviours();
			foreach (Behaviour b in behaviours)
				if (Running(b) && !b.started)
				{
					b.started = true;
					Send(b, "Start");
				}
			// Only Start and Update are sent each step; Unity's player loop also sends FixedUpdate
			// and LateUpdate.
			foreach (Behaviour b in behaviours)
				if (Running(b) && b.started)
					Send(b, "Update");
			foreach (Routine r in routines.ToArray())
			{
				if (!routines.Contains(r))
					continue;
				if (!r.owner || !r.owner.gameObject.activeInHierarchy || (r.Ready && !r.Run()))
					routines.Remove(r);
			}
			while (pending.Count > 0)
			{
				Object o = pending[0];
				pending.RemoveAt(0);
				Object.DestroyImmediate(o);
			}
			Input.Clear();
		}

		public static void Click(GameObject go)
		{
			Input.mouseDown = true;
			Input.pointerOver = true;
			EventSystem.current.currentSelectedGameObject = go;
			Button button = go.Peek<Button>();
			if (Clickable(button))
				button.onClick.Invoke();
			Toggle toggle = go.Peek<Toggle>();
			if (Clickable(toggle))
				toggle.isOn = !toggle.isOn;
		}

		static bool Clickable(Selectable s)
		{
			return s != null && s.interactable && s.enabled && s.gameObject.activeInHierarchy;
		}

		public static void Drag(GameObject from, GameObject to)
		{
			if (Touchable(from))
				from.SendMessage("OnMouseDown");
			if (Touchable(to))
				to.SendMessage("OnMouseEnter");
			if (Touchable(from))
				from.SendMessage("OnMouseUp");
		}

		static bool Touchable(GameObject go)
		{
			if (!go || !go.activeInHierarchy)
				return false;
			BoxCollider2D collider = go.Peek<BoxCollider2D>();
			return collider != null && collider.enabled;
		}

		public static void KeyDown(KeyCode key)
		{
			Input.keysDown.Add(key);
		}

		public static void ApplicationPause(bool paused)
		{
			foreach (Behaviour b in ActiveBehaviours())
				Send(b, "OnApplicationPause", paused);
		}

		// A root and its descendants by names ("a/b"), where "NAME#k" is the k-th of the siblings named NAME; null when missing.
		public static GameObject Find(string path)
		{
			List<Transform> level = Roots.ConvertAll(root => root.transform);
			Transform found = null;
			foreach (string part in path.Split('/'))
			{
				int hash = part.LastIndexOf('#'), k;
				if (hash <= 0 || !int.TryParse(part.Substring(hash + 1), out k))
				{
					hash = part.Length;
					k = 1;
				}
				string name = part.Substring(0, hash);
				List<Transform> named = level.FindAll(t => t.name == name);
				if (k < 1 || k > named.Count)
					return null;
				found = named[k - 1];
				level = found.children;
			}
			return found.gameObject;
		}

		// Empties the scene for the next test; PlayerPrefs are kept.
		public static void Reset()
		{
			foreach (GameObject go in Roots.ToArray())
				Object.DestroyImmediate(go);
			routines.Clear();
			pending.Clear();
			Input.Clear();
			frameCount = 0;
			Time.time = 0;
			Time.deltaTime = 0;
			QuitRequested = false;
			Screen.SetResolution(1136, 640, false);
		}

		internal static List<GameObject> ActiveObjects()
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject root in Roots.ToArray())
				Collect(root, list);
			return list;
		}

		static void Collect(GameObject go, List<GameObject> list)
		{
			if (!go.active || go.destroyed)
				return;
			list.Add(go);
			foreach (Transform child in go.transform.children)
				Collect(child.gameObject, list);
		}

		static List<Behaviour> ActiveBehaviours()
		{
			List<Behaviour> list = new List<Behaviour>();
			foreach (GameObject go in ActiveObjects())
				foreach (Component c in go.components)
					if (c is Behaviour)
						list.Add((Behaviour)c);
			return list;
		}

		static bool Running(Behaviour b)
		{
			return b && b.enabled && b.gameObject.activeInHierarchy;
		}

		// Awake for every behaviour under go that has become active in the hierarchy.
		internal static void Wake(GameObject go)
		{
			if (!go.activeInHierarchy)
				return;
			foreach (Component c in go.components.ToArray())
			{
				Behaviour b = c as Behaviour;
				if (b != null && !b.awoken && !b.destroyed && go.activeInHierarchy)
					Awake(b);
			}
			foreach (Transform child in go.transform.children.ToArray())
				Wake(child.gameObject);
		}

		// Awake; then a child made for a null field goes when no field points into it any more.
		internal static void Awake(Behaviour b)
		{
			b.awoken = true;
			Send(b, "Awake");
			foreach (GameObject child in b.made)
				if (!SerializedFields(b.GetType()).Exists(f => Into(f.GetValue(b), child)))
					Object.DestroyImmediate(child);
			b.made.Clear();
		}

		static bool Into(object value, GameObject child)
		{
			IList list = value as IList;
			if (list != null)
			{
				foreach (object item in list)
					if (Into(item, child))
						return true;
				return false;
			}
			GameObject go = value is Component ? ((Component)value).gameObject : value as GameObject;
			return (object)go != null && go.transform.IsChildOf(child.transform);
		}

		internal static void Kill(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
				Kill(c);
			foreach (Transform child in go.transform.children.ToArray())
				Kill(child.gameObject);
			go.destroyed = true;
		}

		internal static void Kill(Component c)
		{
			Behaviour b = c as Behaviour;
			if (b != null && b.awoken && !b.destroyed)
				Send(b, "OnDestroy");
			c.destroyed = true;
		}

		// A message by name, as the engine sends it: the most-derived method, public or not; none is fine.
		internal static void Send(Component c, string name, params object[] args)
		{
			(Type, string, int) key = (c.GetType(), name, args.Length);
			MethodInfo m;
			if (!methods.TryGetValue(key, out m))
			{
				for (Type t = c.GetType(); m == null && t != null; t = t.BaseType)
					foreach (MethodInfo candidate in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
						if (candidate.Name == name && candidate.GetParameters().Length == args.Length)
						{
							m = candidate;
							break;
						}
				methods[key] = m;
			}
			if (m == null)
				return;
			IEnumerator routine = m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null) as IEnumerator;
			if (routine != null)
				((MonoBehaviour)c).StartCoroutine(routine);
		}

		// The fields the engine would keep in the scene: public or [SerializeField], instance, not readonly.
		internal static List<FieldInfo> SerializedFields(Type type)
		{
			List<FieldInfo> list;
			if (fields.TryGetValue(type, out list))
				return list;
			list = new List<FieldInfo>();
			for (Type t = type; t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false))
						list.Add(f);
			fields[type] = list;
			return list;
		}

		// Stands in for the scene's data: null object fields get a child named after the field.
		// A field that could point back at a component being filled further up stays null.
		internal static void Populate(Component c)
		{
			populating.Add(c.GetType());
			try
			{
				foreach (FieldInfo f in SerializedFields(c.GetType()))
				{
					object value = f.GetValue(c);
					Array array = value as Array;
					if (value == null)
						f.SetValue(c, Make(c, f.FieldType, f.Name));
					else if (array != null)
						for (int i = 0; i < array.Length; i++)
							if (array.GetValue(i) == null)
								array.SetValue(Make(c, f.FieldType.GetElementType(), f.Name + i), i);
				}
			}
			finally
			{
				populating.RemoveAt(populating.Count - 1);
			}
		}

		static object Make(Component owner, Type type, string name)
		{
			if (type == typeof(TextAsset))
				return Resources.Text(owner.GetType().Name + "." + name);
			if (type == typeof(GameObject))
				return Child(owner, name);
			if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !populating.Exists(t => type.IsAssignableFrom(t)))
				return Child(owner, name).GetComponent(type);
			return null;
		}

		static GameObject Child(Component owner, string name)
		{
			Transform child = owner.transform.children.Find(t => t.name == name);
			if (child != null)
				return child.gameObject;
			GameObject made = owner.transform.FindChild(name).gameObject;
			if (owner is Behaviour)
				((Behaviour)owner).made.Add(made);
			return made;
		}
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
	}

	public static class Screen
	{
		/// <summary>
		/// Starts at a fixed 1136 by 640; Unity reports the actual window or device size.
		/// </summary>
		public static int width { get; private set; } = 1136;
		public static int height { get; private set; } = 640;

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			// The fullscreen argument is ignored here; Unity also applies it to the display.
			Screen.width = width;
			Screen.height = height;
		}
	}

	public static class Application
	{
		public static void Quit()
		{
			// Only raises a flag for the host to read; Unity's Quit shuts the player down and is
			// ignored in the Editor.
			Engine.QuitRequested = true;
		}
	}

	public static class Debug
	{
		public static TextWriter Output = Console.Error;

		public static void Log(object message)
		{
			Output.WriteLine(message);
		}

		public static void LogWarning(object message)
		{
			// Severity becomes a text prefix on the same writer; Unity records it as the log
			// entry's type.
			Output.WriteLine("Warning: " + message);
		}

		public static void LogError(object message)
		{
			Output.WriteLine("Error: " + message);
		}
	}
}
