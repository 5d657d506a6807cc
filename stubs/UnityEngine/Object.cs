// Stand-in for Unity's engine (UnityEngine.dll): the object model of the scripts that 001_part
// and 002_part call. Plain: no rendering, no sound, no editor. See Engine.cs for the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		readonly int instanceId = ++nextId;
		internal bool destroyed;

		public virtual string name { get; set; }

		public int GetInstanceID() => instanceId;

		static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

		/// <summary>A destroyed object equals null.</summary>
		public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);

		public static bool operator !=(Object a, Object b) => !(a == b);

		public static implicit operator bool(Object o) => !IsNull(o);

		public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);

		public override int GetHashCode() => instanceId;

		public static Object Instantiate(Object original) => Engine.Clone(original, null, null);

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Engine.Clone(original, position, rotation);

		public static void Destroy(Object obj) => Engine.Destroy(obj);

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject gameObject = target as GameObject ?? (target as Component)?.gameObject;
			gameObject.transform.root.gameObject.keepOnLoad = true;
		}

		/// <summary>Active objects of the scene of the asked type, as an array of that type.</summary>
		public static Object[] FindObjectsOfType(Type type)
		{
			IEnumerable<Object> found = typeof(Component).IsAssignableFrom(type)
				? Engine.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).Where(type.IsInstanceOfType)
				: Engine.SceneObjects().Where(g => g.activeInHierarchy && type.IsInstanceOfType(g));
			Object[] list = found.ToArray();
			Object[] result = (Object[])System.Array.CreateInstance(type, list.Length);
			System.Array.Copy(list, result, list.Length);
			return result;
		}
	}

	public sealed class GameObject : Object
	{
		/// <summary>
		/// Any string is accepted as a tag here, unlike Unity, which throws when a tag that is not
		/// defined in its tag manager is set.
		/// </summary>
		public string tag = "Untagged";
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelf = true;
		internal bool inScene = true;
		internal bool keepOnLoad;

		/// <summary>A RectTransform among the components becomes the object's transform.</summary>
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			Attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
			Engine.Register(this);
			foreach (Type type in components.Where(t => t != typeof(RectTransform)))
			{
				AddComponent(type);
			}
		}

		public Transform transform => (Transform)components[0];

		public GameObject gameObject => this;

		public Rigidbody rigidbody => GetComponent<Rigidbody>();

		public bool active
		{
			get => activeSelf;
			set => SetActive(value);
		}

		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			activeSelf = value;
			Engine.Refresh(this);
		}

		internal T Attach<T>(T component) where T : Component
		{
			component.owner = this;
			components.Add(component);
			return component;
		}

		public Component AddComponent(Type type)
		{
			Component component = Attach((Component)Activator.CreateInstance(type));
			Engine.Refresh(this);
			return component;
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

		public Component GetComponent(string type) => components.FirstOrDefault(c => c.GetType().Name == type || c.GetType().FullName == type);

		public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));

		public Component[] GetComponents(Type type) => components.Where(type.IsInstanceOfType).ToArray();

		/// <summary>
		/// Matches the whole name only, unlike Unity, which also reads a name containing '/' as a
		/// path through the hierarchy.
		/// </summary>
		public static GameObject Find(string name) => Engine.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);

		/// <summary>
		/// A tag that is not defined gives an empty array here, unlike Unity, which throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.SceneObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
	}

	public class Component : Object
	{
		internal GameObject owner;

		public GameObject gameObject => owner;

		public Transform transform => owner.transform;

		public override string name
		{
			get => owner.name;
			set => owner.name = value;
		}

		public string tag
		{
			get => owner.tag;
			set => owner.tag = value;
		}

		public Rigidbody rigidbody => GetComponent<Rigidbody>();

		public Collider collider => GetComponent<Collider>();

		public AudioSource audio => GetComponent<AudioSource>();

		public Component GetComponent(Type type) => owner.GetComponent(type);

		public Component GetComponent(string type) => owner.GetComponent(type);

		public T GetComponent<T>() where T : Component => owner.GetComponent<T>();
	}

	public class Behaviour : Component
	{
		internal bool enabledSelf = true;
		internal bool awoken;
		internal bool live;
		internal bool started;

		public bool enabled
		{
			get => enabledSelf;
			set
			{
				enabledSelf = value;
				Engine.Refresh(gameObject);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
	}

	public class Transform : Component, IEnumerable
	{
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		public Transform parent
		{
			get => parentTransform;
			set => SetParent(value);
		}

		public Vector3 position
		{
			get => parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition);
			set => localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
		}

		public Quaternion rotation
		{
			get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
			set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
		}

		public Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);

		public Transform root => parentTransform == null ? this : parentTransform.root;

		public int childCount => children.Count;

		public Vector3 TransformPoint(Vector3 point) => position + rotation * Vector3.Scale(lossyScale, point);

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 local = Quaternion.Inverse(rotation) * (point - position);
			Vector3 scale = lossyScale;
			return new Vector3(local.x / scale.x, local.y / scale.y, local.z / scale.z);
		}

		public void SetParent(Transform newParent) => SetParent(newParent, true);

		/// <summary>By default the world position, rotation and scale stay as they are.</summary>
		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			Vector3 worldScale = lossyScale;
			parentTransform?.children.Remove(this);
			parentTransform = newParent;
			newParent?.children.Add(this);
			if (worldPositionStays)
			{
				position = worldPosition;
				rotation = worldRotation;
				Vector3 parentScale = newParent == null ? Vector3.one : newParent.lossyScale;
				localScale = new Vector3(worldScale.x / parentScale.x, worldScale.y / parentScale.y, worldScale.z / parentScale.z);
			}
			Engine.Refresh(gameObject);
		}

		public Transform GetChild(int index) => children[index];

		public Transform FindChild(string name) => children.FirstOrDefault(c => c.name == name);

		public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
	}
}
