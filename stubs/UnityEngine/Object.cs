// Stand-in of the Unity engine's object model (UnityEngine.Object, GameObject, Component,
// Transform, MonoBehaviour). Only what the game's scripts and the player (example/) call.
// Positions and rotations are kept in world space: moving a parent does not move its children.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;

		public string name { get; set; }

		static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

		// A destroyed object compares equal to null, as in Unity.
		public static bool operator ==(Object a, Object b) { return (Alive(a) || Alive(b)) ? ReferenceEquals(a, b) : true; }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return Alive(o); }
		public override bool Equals(object other) { return ReferenceEquals(this, other); }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static Object Instantiate(Object original)
		{
			if (original is TextAsset)
				return new TextAsset(((TextAsset)original).text) { name = original.name + "(Clone)" };
			if (original is GameObject)
				return Engine.Clone((GameObject)original);
			// Here any original that is not a TextAsset or GameObject throws, a Component
			// included; Unity clones a component's GameObject and returns the copy of that
			// component.
			throw new ArgumentException("The Object you want to instantiate is null.");
		}

		// Takes effect at the end of the frame.
		public static void Destroy(Object obj) { if (obj != null) Engine.destroyQueue.Add(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			Transform t = target is Component ? ((Component)target).transform : ((GameObject)target).transform;
			while (t.parent != null) t = t.parent;
			t.gameObject.kept = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			return Engine.Active().SelectMany(go => go.components).FirstOrDefault(type.IsInstanceOfType);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public void StartCoroutine(IEnumerator routine) { Engine.StartCoroutine(this, routine); }

		public void StartCoroutine(string methodName)
		{
			StartCoroutine((IEnumerator)Engine.Invoke(Engine.Method(GetType(), methodName), this));
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal readonly bool asset;   // part of a prefab: never in the scene
		internal bool kept;             // DontDestroyOnLoad
		bool active = true;

		public string tag { get; set; } = "Untagged";
		public Transform transform { get; }

		public GameObject(string name)
		{
			this.name = name;
			asset = Engine.buildingPrefab;
			transform = (Transform)Attach(new Transform());
			if (!asset) Engine.objects.Add(this);
		}

		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		public void SetActive(bool value)
		{
			if (active == value) return;
			active = value;
			if (value) Engine.AwakeTree(this);
			else Engine.StopInactiveCoroutines();
		}

		public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(string className)
		{
			Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className)).First(t => t != null);
			return AddComponent(type);
		}

		public Component AddComponent(Type type)
		{
			Component c = Attach((Component)Activator.CreateInstance(type));
			Engine.AwakeTree(this);
			return c;
		}

		internal Component Attach(Component c)
		{
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public static GameObject Find(string name) { return Engine.Active().FirstOrDefault(go => go.name == name); }

		public static GameObject FindGameObjectWithTag(string tag) { return Engine.Active().FirstOrDefault(go => go.tag == tag); }
	}

	public sealed class Transform : Component
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentTransform;

		public Vector3 position { get; set; }
		public Vector3 localScale { get; set; } = Vector3.one;
		public Quaternion rotation { get; set; }
		/// <summary>
		/// Gives the world rotation with no setter; in Unity localRotation is relative to the
		/// parent and can be set.
		/// </summary>
		public Quaternion localRotation { get { return rotation; } }

		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				if (parentTransform != null) parentTransform.children.Remove(this);
				parentTransform = value;
				if (value != null) value.children.Add(this);
			}
		}

		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public Transform FindChild(string name) { return children.FirstOrDefault(c => c.gameObject.name == name); }
	}
}
