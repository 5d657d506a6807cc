// Stand-in for Unity's engine: the frame loop, scene loading and the plain physics step that
// Unity runs around the scripts. The console host (example/) drives it through Engine.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>The host's side of the engine: builds scenes and runs frames.</summary>
	public static class Engine
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
		static bool building;
		internal static string pendingLevel;

		/// <summary>Builds the objects of the named scene; set by the host.</summary>
		public static Action<string> SceneBuilder;

		/// <summary>The name of the scene that was loaded last.</summary>
		public static string loadedLevel;

		/// <summary>Set by Application.Quit.</summary>
		public static bool quitRequested;

		public static IEnumerable<GameObject> SceneObjects() => objects.Where(g => g.inScene && !g.destroyed).ToList();

		internal static void Register(GameObject gameObject) => objects.Add(gameObject);

		/// <summary>Takes a hierarchy out of the scene, as an asset to instantiate.</summary>
		public static GameObject Prefab(GameObject root)
		{
			foreach (GameObject part in Hierarchy(root))
			{
				part.inScene = false;
			}
			return root;
		}

		static IEnumerable<GameObject> Hierarchy(GameObject root) =>
			new[] { root }.Concat(root.transform.children.ToList().SelectMany(c => Hierarchy(c.gameObject)));

		/// <summary>Runs build with messages held back, then wakes what it made, as a scene load does.</summary>
		static void Build(Action build)
		{
			int first = objects.Count;
			building = true;
			try
			{
				build();
			}
			finally
			{
				building = false;
			}
			foreach (GameObject gameObject in objects.Skip(first).Where(g => g.transform.parent == null).ToList())
			{
				Refresh(gameObject);
			}
		}

		/// <summary>
		/// Sends Awake, OnEnable and OnDisable where a behaviour's state in the scene has changed.
		/// </summary>
		internal static void Refresh(GameObject root)
		{
			if (building || !root.inScene)
			{
				return;
			}
			foreach (GameObject gameObject in Hierarchy(root))
			{
				bool active = gameObject.activeInHierarchy && !gameObject.destroyed;
				foreach (Behaviour behaviour in gameObject.components.OfType<Behaviour>().ToList())
				{
					if (active && !behaviour.awoken)
					{
						behaviour.awoken = true;
						Send(behaviour, "Awake");
					}
					bool live = active && behaviour.enabledSelf && behaviour.awoken && !behaviour.destroyed;
					if (live != behaviour.live)
					{
						behaviour.live = live;
						Send(behaviour, live ? "OnEnable" : "OnDisable");
					}
				}
			}
		}

		/// <summary>Calls a message by name, public or private, inherited included.</summary>
		internal static void Send(Component target, string message, params object[] args)
		{
			Type type = target.GetType();
			if (!messages.TryGetValue((type, message), out MethodInfo method))
			{
				for (Type t = type; t != null && method == null; t = t.BaseType)
				{
					method = t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly)
						.FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
				}
				messages[(type, message)] = method;
			}
			try
			{
				method?.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				// As in Unity, a script's exception is logged and the frame goes on.
				Debug.Log(e.InnerException);
			}
		}

		static IEnumerable<Behaviour> Live() => SceneObjects().SelectMany(g => g.components.OfType<Behaviour>()).Where(b => b.live).ToList();

		/// <summary>
		/// One frame: Start, one fixed step with its physics, Update, LateUpdate, then a pending
		/// load. Returns whether a scene was loaded.
		/// </summary>
		public static bool Frame()
		{
			foreach (Behaviour behaviour in Live().Where(b => !b.started))
			{
				behaviour.started = true;
				Send(behaviour, "Start");
			}
			if (Time.timeScale > 0)
			{
				Each("FixedUpdate");
				Physics.Step(Time.fixedDeltaTime);
			}
			Each("Update");
			Each("LateUpdate");
			if (pendingLevel != null)
			{
				string level = pendingLevel;
				pendingLevel = null;
				Load(level);
				return true;
			}
			return false;
		}

		static void Each(string message)
		{
			foreach (Behaviour behaviour in Live().Where(b => b.live && b.started))
			{
				Send(behaviour, message);
			}
		}

		/// <summary>Destroys the roots not kept by DontDestroyOnLoad and builds the named scene.</summary>
		public static void Load(string level)
		{
			foreach (GameObject root in SceneObjects().Where(g => g.transform.parent == null && !g.keepOnLoad))
			{
				Destroy(root);
			}
			loadedLevel = level;
			Build(() => SceneBuilder(level));
		}

		/// <summary>Forgets every object, the kept ones too, and sets time and input back.</summary>
		public static void Reset()
		{
			objects.Clear();
			pendingLevel = null;
			quitRequested = false;
			Time.timeScale = 1f;
			Input.axes.Clear();
		}

		public static void SetAxis(string axis, float value) => Input.axes[axis] = value;

		internal static void Destroy(Object target)
		{
			if (target is Component component)
			{
				component.destroyed = true;
				component.owner.components.Remove(component);
				return;
			}
			GameObject gameObject = (GameObject)target;
			List<GameObject> hierarchy = Hierarchy(gameObject).ToList();
			gameObject.activeSelf = false;
			Refresh(gameObject);
			gameObject.transform.parent?.children.Remove(gameObject.transform);
			foreach (GameObject part in hierarchy)
			{
				part.destroyed = true;
				part.components.ForEach(c => c.destroyed = true);
				objects.Remove(part);
			}
		}

		/// <summary>
		/// Clones a hierarchy with new component instances and copies the public fields of the
		/// kinds Unity serializes; references into the original point into the clone.
		/// </summary>
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			bool wasBuilding = building;
			building = true;
			GameObject copy = CloneObject(source, null, map);
			building = wasBuilding;
			foreach (KeyValuePair<Object, Object> pair in map.Where(p => p.Key is Component).ToList())
			{
				CopyFields(pair.Key, pair.Value, map);
			}
			copy.name = source.name + "(Clone)";
			if (position.HasValue)
			{
				copy.transform.position = position.Value;
				copy.transform.rotation = rotation.Value;
			}
			Refresh(copy);
			return map[original];
		}

		static GameObject CloneObject(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.tag = source.tag;
			copy.activeSelf = source.activeSelf;
			foreach (Component component in source.components.Skip(1))
			{
				Component clone = copy.Attach((Component)Activator.CreateInstance(component.GetType()));
				if (component is Behaviour behaviour)
				{
					((Behaviour)clone).enabledSelf = behaviour.enabledSelf;
				}
				map[component] = clone;
			}
			copy.transform.SetParent(parent, false);
			foreach (Transform child in source.transform.children.ToList())
			{
				CloneObject(child.gameObject, copy.transform, map);
			}
			return copy;
		}

		static void CopyFields(Object source, Object target, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo field in source.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).Where(f => !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && Serialized(f.FieldType)))
			{
				object value = field.GetValue(source);
				if (value is System.Array array)
				{
					System.Array copy = (System.Array)array.Clone();
					for (int i = 0; i < copy.Length; i++)
					{
						copy.SetValue(Remap(copy.GetValue(i), map), i);
					}
					value = copy;
				}
				field.SetValue(target, Remap(value, map));
			}
		}

		static object Remap(object value, Dictionary<Object, Object> map) => value is Object o && map.TryGetValue(o, out Object clone) ? clone : value;

		static bool Serialized(Type type) => type.IsArray ? Serialized(type.GetElementType())
			: type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(Vector3) || type == typeof(Vector2)
				|| type == typeof(Quaternion) || type == typeof(Color) || typeof(Object).IsAssignableFrom(type);
	}
}
