// Stand-in of the Unity player loop: scenes, prefabs, the frame (Awake, Start, Update,
// coroutines, deferred Destroy and LoadLevel) and the pointer. The player (example/) registers
// the scenes, runs the frames and delivers the taps through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	public static class Engine
	{
		class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator body;
			public int frame;
			public float until;
			public bool stopped;
		}

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		internal static bool buildingPrefab;
		internal static string pendingLevel;
		internal static float time;
		internal static int frame;
		static readonly List<Routine> routines = new List<Routine>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static int building;
		static GameObject pressed;

		/// <summary>
		/// Each Frame moves this stub's clock by exactly this step, so timed scripts behave the
		/// same on every run; in Unity the time between frames follows the real frame rate.
		/// </summary>
		public const float step = 1f / 30f;

		/// <summary>Set by Application.Quit.</summary>
		public static bool quit { get; internal set; }

		/// <summary>Forgets every object, scene and coroutine (a fresh start of the player).</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects)
			{
				go.destroyed = true;
				foreach (Component c in go.components) c.destroyed = true;
			}
			objects.Clear(); destroyQueue.Clear(); routines.Clear(); scenes.Clear();
			pendingLevel = null; pressed = null; quit = false; time = 0; frame = 0;
			Application.loadedLevelName = null;
		}

		public static void AddScene(string name, Action build) { scenes[name] = build; }

		/// <summary>Builds a prefab: the objects made by build are assets, never awake nor found.</summary>
		public static GameObject Prefab(string name, Action<GameObject> build)
		{
			buildingPrefab = true;
			try { GameObject root = new GameObject(name); build(root); return root; }
			finally { buildingPrefab = false; }
		}

		public static void LoadLevel(string name)
		{
			pendingLevel = name;
			EndOfFrame();
		}

		public static void Frame()
		{
			frame++;
			time += step;
			foreach (MonoBehaviour b in Behaviours())
			{
				if (b.awoken && !b.started && Runs(b)) { b.started = true; Send(b, "Start"); }
			}
			foreach (MonoBehaviour b in Behaviours())
			{
				if (b.started && Runs(b)) Send(b, "Update");
			}
			foreach (Routine r in routines.ToArray())
			{
				if (r.stopped || !Ready(r)) continue;
				if (!Advance(r) || r.stopped) routines.Remove(r);
			}
			EndOfFrame();
		}

		// The pointer: the player presses on an object, moves and lets go.
		public static void Press(GameObject target, Vector3 screenPosition)
		{
			Input.mousePosition = screenPosition;
			Input.pressFrame = frame + 1;
			pressed = target;
			// The message goes straight to every script on the target, with no collider or pointer
			// test. Unity sends OnMouseDown only when the press lands over the object's collider.
			SendAll(target, "OnMouseDown");
		}

		public static void Release()
		{
			if (pressed != null) SendAll(pressed, "OnMouseUp");
			pressed = null;
		}

		public static GameObject[] Active() { return objects.Where(go => go.activeInHierarchy).ToArray(); }

		static MonoBehaviour[] Behaviours() { return objects.SelectMany(go => go.components).OfType<MonoBehaviour>().ToArray(); }

		static bool Runs(MonoBehaviour b) { return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy; }

		internal static GameObject Clone(GameObject original)
		{
			var map = new Dictionary<object, object>();
			GameObject copy;
			building++;
			try
			{
				copy = CloneTree(original, null, map);
				foreach (KeyValuePair<object, object> pair in map.ToArray())
				{
					if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
				}
				copy.name = original.name + "(Clone)";
			}
			finally { building--; }
			AwakeTree(copy);
			return copy;
		}

		static GameObject CloneTree(GameObject original, Transform parent, Dictionary<object, object> map)
		{
			GameObject copy = new GameObject(original.name) { tag = original.tag };
			map[original] = copy;
			map[original.transform] = copy.transform;
			copy.transform.parent = parent;
			copy.transform.position = original.transform.position;
			copy.transform.rotation = original.transform.rotation;
			copy.transform.localScale = original.transform.localScale;
			foreach (Component c in original.components.Where(c => !(c is Transform)))
			{
				map[c] = copy.Attach((Component)Activator.CreateInstance(c.GetType()));
			}
			foreach (Transform child in original.transform.children) CloneTree(child.gameObject, copy.transform, map);
			if (!original.activeSelf) copy.SetActive(false);
			return copy;
		}

		// Copies what Unity serializes: public and [SerializeField] fields of plain values, engine
		// objects, arrays of them and [Serializable] classes. References into the copied hierarchy
		// point at the copies.
		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && Serialized(f.FieldType))
						f.SetValue(to, CopyValue(f.GetValue(from), map));
				}
			}
		}

		static bool Serialized(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && Serialized(t.GetElementType());
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
				|| (t.IsValueType && t.Namespace == "UnityEngine")
				|| (t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t));
		}

		static object CopyValue(object value, Dictionary<object, object> map)
		{
			if (value is Object) return map.TryGetValue(value, out object copy) ? copy : value;
			if (value is Array)
			{
				Array source = (Array)value, array = Array.CreateInstance(source.GetType().GetElementType(), source.Length);
				for (int i = 0; i < source.Length; i++) array.SetValue(CopyValue(source.GetValue(i), map), i);
				return array;
			}
			if (value == null || value is string || value.GetType().IsValueType) return value;
			object instance = Activator.CreateInstance(value.GetType());
			CopyFields(value, instance, map);
			return instance;
		}

		// Awake, in hierarchy order, for the behaviours of active objects that have not had it;
		// held back while a scene or a copy is being built.
		internal static void AwakeTree(GameObject go)
		{
			if (building > 0 || go.asset) return;
			foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray())
			{
				if (b.awoken || !go.activeInHierarchy) continue;
				b.awoken = true;
				Send(b, "Awake");
			}
			foreach (Transform child in go.transform.children.ToArray()) AwakeTree(child.gameObject);
		}

		internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
		{
			Routine r = new Routine { owner = owner, body = body };
			if (Advance(r)) routines.Add(r);
		}

		static bool Advance(Routine r)
		{
			if (!r.body.MoveNext()) return false;
			r.frame = frame;
			WaitForSeconds wait = r.body.Current as WaitForSeconds;
			if (wait != null) r.until = time + wait.seconds;
			return true;
		}

		static bool Ready(Routine r)
		{
			if (r.body.Current is WWW) return ((WWW)r.body.Current).isDone;
			if (r.body.Current is WaitForSeconds) return time >= r.until - 1e-4f;
			// Any other yielded value, null or a nested coroutine alike, resumes on the next
			// frame. In Unity, a yielded Coroutine holds the caller until it finishes.
			return frame > r.frame;
		}

		internal static void StopInactiveCoroutines()
		{
			foreach (Routine r in routines)
			{
				if (!r.owner.gameObject.activeInHierarchy) r.stopped = true;
			}
		}

		static void EndOfFrame()
		{
			DestroyQueued();
			if (pendingLevel == null) return;
			string level = pendingLevel;
			pendingLevel = null;
			foreach (GameObject go in objects.Where(go => go.transform.parent == null && !go.kept).ToArray()) DestroyNow(go);
			DestroyQueued();
			if (!scenes.ContainsKey(level)) throw new ArgumentException("Scene '" + level + "' couldn't be loaded.");
			Application.loadedLevelName = level;
			int first = objects.Count;
			building++;
			try { scenes[level](); }
			finally { building--; }
			foreach (GameObject go in objects.Skip(first).Where(go => go.transform.parent == null).ToArray()) AwakeTree(go);
		}

		static void DestroyQueued()
		{
			while (destroyQueue.Count > 0)
			{
				Object o = destroyQueue[0];
				destroyQueue.RemoveAt(0);
				DestroyNow(o);
			}
		}

		static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			o.destroyed = true;
			if (o is Component c)
			{
				c.gameObject.components.Remove(c);
				Ended(c);
				return;
			}
			if (!(o is GameObject go)) return;
			objects.Remove(go);
			go.transform.parent = null;
			foreach (Component part in go.components) part.destroyed = true;
			foreach (Component part in go.components) Ended(part);
			foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
		}

		static void Ended(Component c)
		{
			routines.RemoveAll(r => r.owner == (object)c);
			// c is already destroyed, so it compares equal to null: test its type, not == null.
			if (c is MonoBehaviour b && b.awoken) Send(b, "OnDestroy");
		}

		static void SendAll(GameObject go, string message)
		{
			foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray()) Send(b, message);
		}

		static void Send(MonoBehaviour b, string message)
		{
			MethodInfo m = Method(b.GetType(), message);
			if (m != null) Invoke(m, b);
		}

		// Lets a script's exception through as it was thrown.
		internal static object Invoke(MethodInfo m, object target)
		{
			try { return m.Invoke(target, null); }
			catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
		}

		// The most derived method of that name with no parameters, public or not, as Unity finds its messages.
		internal static MethodInfo Method(Type type, string name)
		{
			string key = type.FullName + "." + name;
			if (methods.TryGetValue(key, out MethodInfo found)) return found;
			for (Type t = type; found == null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == 0);
			}
			return methods[key] = found;
		}
	}
}
