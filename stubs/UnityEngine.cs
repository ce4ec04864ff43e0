// Stand-in for the Unity engine's object model (UnityEngine): objects, components, behaviours,
// their frame calls and scene loading, only as far as the game's scripts call them.
// Time.PlayFrame is not Unity's: the example and the tests play frames with it.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public virtual string name { get; set; }
		internal bool destroyed;

		// As in Unity, a destroyed object compares equal to null.
		public static bool operator ==(Object a, Object b) => Gone(a) ? Gone(b) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object other) => ReferenceEquals(this, other);
		public override int GetHashCode() => base.GetHashCode();
		static bool Gone(Object o) => ReferenceEquals(o, null) || o.destroyed;

		public static void Destroy(Object obj) => DestroyImmediate(obj);

		public static void DestroyImmediate(Object obj)
		{
			if (obj is GameObject go)
			{
				GameObject.all.Remove(go);
				foreach (Component c in go.components)
					c.destroyed = true;
			}
			else if (obj is Component component)
				component.gameObject.components.Remove(component);
			obj.destroyed = true;
		}

		/// <summary>
		/// Copies the whole GameObject of original with all its components; the copy is active.
		/// </summary>
		public static T Instantiate<T>(T original) where T : Component
		{
			GameObject copy = new GameObject(original.gameObject.name + "(Clone)");
			copy.components.Clear();
			T result = null;
			foreach (Component c in original.gameObject.components)
			{
				Component clone = (Component)c.MemberwiseClone();
				clone.gameObject = copy;
				if (clone is MonoBehaviour behaviour)
					behaviour.started = false;
				copy.components.Add(clone);
				if (ReferenceEquals(c, original))
					result = (T)clone;
			}
			foreach (Component c in copy.components.ToArray())
				Call(c, "Awake");
			return result;
		}

		/// <summary>
		/// Components of type T on active GameObjects only, so an inactive GameObject serves as a prefab.
		/// </summary>
		public static T[] FindObjectsOfType<T>() where T : Component
		{
			return GameObject.all.Where(go => go.activeSelf).SelectMany(go => go.components.OfType<T>()).ToArray();
		}

		public static T FindObjectOfType<T>() where T : Component => FindObjectsOfType<T>().FirstOrDefault();

		internal static void Call(object target, string method, object arg = null)
		{
			MethodInfo m = target.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			if (m != null)
				m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { arg }, null);
		}
	}

	public class GameObject : Object
	{
		internal static List<GameObject> all = new List<GameObject>();
		internal List<Component> components = new List<Component>();

		public GameObject(string name)
		{
			this.name = name;
			all.Add(this);
			AddComponent<Transform>();
		}

		public bool activeSelf { get; private set; } = true;
		public Transform transform => GetComponent<Transform>();
		public void SetActive(bool value) => activeSelf = value;

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			component.gameObject = this;
			components.Add(component);
			Call(component, "Awake");
			return component;
		}

		public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();
		public T GetComponentInChildren<T>() where T : Component => GetComponent<T>();

		public void SendMessage(string methodName, object value)
		{
			foreach (Component c in components.ToArray())
				Call(c, methodName, value);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
		public T GetComponentInChildren<T>() where T : Component => gameObject.GetComponentInChildren<T>();
	}

	public class MonoBehaviour : Component
	{
		internal bool started;

		/// <summary>
		/// Runs the routine to its first yield at once; the rest runs in the frames after.
		/// </summary>
		public void StartCoroutine(IEnumerator routine) => Time.Step(this, routine);

		public void Invoke(string methodName, float time)
		{
			Time.waiting.Add(new Time.Waiting { owner = this, method = methodName, at = Time.time + time, frame = Time.frame });
		}
	}

	public class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds(float seconds) => this.seconds = seconds;
	}

	public static class Time
	{
		public static float deltaTime;
		public static float time;
		public static float timeScale = 1;

		internal class Waiting
		{
			public MonoBehaviour owner;
			public IEnumerator routine;
			public string method;
			public float at;
			public int frame;
		}
		internal static List<Waiting> waiting = new List<Waiting>();
		internal static int frame;

		internal static void Step(MonoBehaviour owner, IEnumerator routine)
		{
			if (!routine.MoveNext())
				return;
			float wait = routine.Current is WaitForSeconds w ? w.seconds : 0;
			waiting.Add(new Waiting { owner = owner, routine = routine, at = time + wait, frame = frame });
		}

		static bool Alive(MonoBehaviour b) => !b.destroyed && b.gameObject.activeSelf;

		/// <summary>
		/// Plays one frame of the given length: Start once for each new active behaviour, then
		/// Update, then the coroutines and the Invokes that are due, in scaled time.
		/// </summary>
		public static void PlayFrame(float length)
		{
			frame++;
			deltaTime = length * timeScale;
			time += deltaTime;
			MonoBehaviour[] behaviours = Object.FindObjectsOfType<MonoBehaviour>();
			foreach (MonoBehaviour b in behaviours.Where(b => !b.started && Alive(b)))
			{
				b.started = true;
				Object.Call(b, "Start");
			}
			foreach (MonoBehaviour b in behaviours.Where(Alive))
				Object.Call(b, "Update");
			foreach (Waiting w in waiting.Where(w => w.frame < frame && w.at <= time).OrderBy(w => w.routine == null).ToArray())
			{
				waiting.Remove(w);
				if (!Alive(w.owner))
					continue;
				if (w.routine != null)
					Step(w.owner, w.routine);
				else
					Object.Call(w.owner, w.method);
			}
		}
	}

	public enum RuntimePlatform { LinuxPlayer, Android, IPhonePlayer }

	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static string persistentDataPath = System.IO.Path.GetTempPath();
		public static int loadedLevel;
		public static string loadedLevelName = "";

		public static void LoadLevel(int index)
		{
			loadedLevel = index;
			Unload();
		}

		public static void LoadLevel(string name)
		{
			loadedLevelName = name;
			Unload();
		}

		// A scene change destroys every active GameObject; inactive prefabs stay.
		static void Unload()
		{
			foreach (GameObject go in GameObject.all.Where(go => go.activeSelf).ToArray())
				Object.Destroy(go);
		}
	}
}
