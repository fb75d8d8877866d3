// Stand-in for the Unity engine's core: Object, GameObject, Component, Behaviour, MonoBehaviour (messages by name,
// Invoke, coroutines), Transform, Instantiate with Unity's serialised-field copy, scenes, Time, Input, PlayerPrefs,
// Resources, Debug, Application and Screen. Engine is the part a host program drives: it registers assets and
// scene builders and steps frames. Not Unity itself: no renderer, only what the game's scripts rely on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string m_name = "";

		public virtual string name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b))
			{
				return IsNull(a) && IsNull(b);
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		public override string ToString()
		{
			// Returns only the name here; Unity adds the type in brackets, as in Ship
			// (UnityEngine.GameObject).
			return name;
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Engine.Clone(original, null, Quaternion.identity);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Engine.Clone(original, position, rotation);
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (obj)
			{
				Engine.destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
			}
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? ((Component)target).gameObject;
			// Marks the root of whatever object is passed as kept; Unity applies DontDestroyOnLoad
			// only to root objects and warns for others.
			go.transform.root.gameObject.kept = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			return FindObjectsOfType(type).FirstOrDefault();
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			return Engine.Live().Where(go => go.activeInHierarchy).SelectMany(go => go.components).Where(c => type.IsInstanceOfType(c)).ToArray();
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool isAsset;
		internal bool kept;
		[SerializeField] bool m_Active = true;
		Transform m_Transform;

		/// <summary>
		/// Any string can be set as a tag here; Unity throws for tags not defined in the project.
		/// </summary>
		public string tag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			isAsset = Engine.buildingAsset;
			m_Transform = new Transform();
			Attach(m_Transform);
			Engine.Register(this);
		}

		internal void Attach(Component c)
		{
			c.gameObject = this;
			components.Add(c);
		}

		public Transform transform { get { return m_Transform; } }
		public bool activeSelf { get { return m_Active; } }

		public bool activeInHierarchy
		{
			get { return m_Active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			bool was = activeInHierarchy;
			m_Active = value;
			Engine.ActiveChanged(this, was);
		}

		public bool CompareTag(string t)
		{
			return tag == t;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (activeInHierarchy && Engine.Awakes(this))
			{
				Engine.Activate(c);
			}
			return c;
		}

		public T GetComponent<T>()
		{
			return components.OfType<T>().FirstOrDefault();
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentsInChildren<T>().FirstOrDefault();
		}

		public T[] GetComponentsInChildren<T>()
		{
			List<T> found = new List<T>();
			transform.Walk(t => t.gameObject.activeInHierarchy, t => found.AddRange(t.gameObject.components.OfType<T>()));
			return found.ToArray();
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				T c = t.GetComponent<T>();
				if (c != null)
				{
					return c;
				}
			}
			return default(T);
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			// An undefined tag gives null in this stub, unlike Unity, which throws.
			return Engine.Live().FirstOrDefault(go => go.activeInHierarchy && go.tag == tag);
		}
	}

	public class Component : Object
	{
		GameObject m_GameObject;

		public GameObject gameObject
		{
			get { return m_GameObject; }
			internal set { m_GameObject = value; }
		}

		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public string tag
		{
			get { return gameObject.tag; }
			set { gameObject.tag = value; }
		}

		public bool CompareTag(string t) { return gameObject.CompareTag(t); }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
		public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
	}

	public class Behaviour : Component
	{
		[SerializeField] bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				m_Enabled = value;
				if (this is MonoBehaviour && gameObject.activeInHierarchy && Engine.Awakes(gameObject))
				{
					Engine.Activate(this);
				}
			}
		}

		public bool isActiveAndEnabled { get { return m_Enabled && gameObject.activeInHierarchy; } }
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal int startFrame;
		internal bool done;
	}

	public class WaitForSeconds
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool onEnableCalled;
		internal bool started;

		public void Invoke(string methodName, float time)
		{
			Engine.invokes.Add(new Engine.Invocation { owner = this, method = methodName, due = Time.time + time, rate = -1 });
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Engine.invokes.Add(new Engine.Invocation { owner = this, method = methodName, due = Time.time + time, rate = repeatRate });
		}

		public void CancelInvoke()
		{
			Engine.invokes.RemoveAll(i => i.owner == this);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine((IEnumerator)Engine.Method(GetType(), methodName, 0).Invoke(this, null));
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine co = new Coroutine { owner = this, startFrame = Engine.frame };
			co.stack.Push(routine);
			Engine.coroutines.Add(co);
			Engine.Advance(co);
			return co;
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine co in Engine.coroutines.Where(c => c.owner == this))
			{
				co.done = true;
			}
		}
	}

	public class Transform : Component
	{
		internal Vector3 m_LocalPosition;
		internal Quaternion m_LocalRotation = Quaternion.identity;
		internal Vector3 m_LocalScale = Vector3.one;
		Transform m_Parent;
		internal List<Transform> children = new List<Transform>();

		public Vector3 localPosition
		{
			get { return m_LocalPosition; }
			set { m_LocalPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return m_LocalRotation; }
			set { m_LocalRotation = value; }
		}

		public Vector3 localScale
		{
			get { return m_LocalScale; }
			set { m_LocalScale = value; }
		}

		public Vector3 position
		{
			// Parent scale is left out: position applies only the parent's position and rotation,
			// while Unity also scales by the parent.
			get { return m_Parent == null ? m_LocalPosition : m_Parent.position + m_Parent.rotation * m_LocalPosition; }
			set { m_LocalPosition = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * (value - m_Parent.position); }
		}

		public Quaternion rotation
		{
			get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		public Transform parent
		{
			get { return m_Parent; }
			set
			{
				Vector3 p = position;
				Quaternion r = rotation;
				bool was = gameObject.activeInHierarchy;
				SetParentRaw(value);
				position = p;
				rotation = r;
				Engine.ActiveChanged(gameObject, was);
			}
		}

		internal void SetParentRaw(Transform value)
		{
			if (m_Parent != null)
			{
				m_Parent.children.Remove(this);
			}
			m_Parent = value;
			if (value != null)
			{
				value.children.Add(this);
			}
		}

		public Transform root { get { return m_Parent == null ? this : m_Parent.root; } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public void Translate(Vector3 translation, Space relativeTo)
		{
			position += relativeTo == Space.Self ? rotation * translation : translation;
		}

		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			if (relativeTo == Space.Self)
			{
				localRotation = localRotation * Quaternion.Euler(eulers);
			}
			else
			{
				rotation = Quaternion.Euler(eulers) * rotation;
			}
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		internal void Walk(Func<Transform, bool> enter, Action<Transform> visit)
		{
			if (!enter(this))
			{
				return;
			}
			visit(this);
			foreach (Transform child in children.ToArray())
			{
				child.Walk(enter, visit);
			}
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class HeaderAttribute : Attribute
	{
		public HeaderAttribute(string header)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class SpaceAttribute : Attribute
	{
		public SpaceAttribute(float height)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class RangeAttribute : Attribute
	{
		public RangeAttribute(float min, float max)
		{
		}
	}

	public static class Time
	{
		/// <summary>
		/// Every frame lasts 1/60 s of unscaled time here, so deltaTime is 1/60 times timeScale;
		/// Unity's frame times vary.
		/// </summary>
		public static float deltaTime { get; internal set; }
		public static float timeScale = 1f;
		public static float time { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
	}

	public static class Input
	{
		public static bool GetMouseButton(int button)
		{
			// Only button 0 exists here, down while the host's hold runs; Unity reads the real
			// mouse or touch.
			return button == 0 && Engine.pointer;
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Engine.log(message == null ? "Null" : message.ToString());
		}

		public static void LogWarning(object message)
		{
			// The text is prefixed and logged as a plain line; Unity logs it at warning level
			// without a prefix.
			Log("Warning: " + message);
		}

		public static void LogError(object message)
		{
			Log("Error: " + message);
		}

		public static void Break()
		{
			// Only logs here; Unity pauses the editor and does nothing in a player build.
			Log("Debug.Break: the editor would pause the game here.");
		}
	}

	public enum RuntimePlatform
	{
		Android,
		IPhonePlayer
	}

	public static class Application
	{
		/// <summary>
		/// Always Android here unless changed; Unity reports the platform the game runs on.
		/// </summary>
		public static RuntimePlatform platform = RuntimePlatform.Android;

		public static void OpenURL(string url)
		{
			// Only logs the address; Unity opens it.
			Debug.Log("Application.OpenURL: " + url);
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Always 160 here; Unity reports the device's screen density.
		/// </summary>
		public static float dpi { get { return 160f; } }
	}

	public class TextAsset : Object
	{
		public string text;
	}

	public static class Resources
	{
		static Dictionary<string, Object> s_placeholders = new Dictionary<string, Object>();

		public static Object Load(string path)
		{
			Object asset;
			return Engine.assets.TryGetValue(path, out asset) ? asset : null;
		}

		/// <summary>
		/// A missing Sprite, AudioClip or GameObject gives a placeholder here, cached per type and
		/// path and named after the last path segment; Unity gives null for a missing asset.
		/// </summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			Object asset = Load(path);
			if (systemTypeInstance.IsInstanceOfType(asset))
			{
				return asset;
			}
			if (systemTypeInstance != typeof(Sprite) && systemTypeInstance != typeof(AudioClip) && systemTypeInstance != typeof(GameObject))
			{
				return null;
			}
			string key = systemTypeInstance.Name + ":" + path;
			if (!s_placeholders.TryGetValue(key, out asset))
			{
				bool was = Engine.buildingAsset;
				Engine.buildingAsset = true;
				asset = systemTypeInstance == typeof(GameObject) ? new GameObject(path) : (Object)Activator.CreateInstance(systemTypeInstance);
				Engine.buildingAsset = was;
				asset.name = path.Substring(path.LastIndexOf('/') + 1);
				s_placeholders[key] = asset;
			}
			return asset;
		}
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_prefs = new Dictionary<string, object>();

		static T Get<T>(string key, T defaultValue)
		{
			object v;
			return s_prefs.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
		}

		public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
		public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { s_prefs[key] = value; }
		public static void SetFloat(string key, float value) { s_prefs[key] = value; }
		public static void SetString(string key, string value) { s_prefs[key] = value; }
		public static bool HasKey(string key) { return s_prefs.ContainsKey(key); }

		public static void DeleteAll()
		{
			s_prefs.Clear();
		}

		public static void Save()
		{
			// Writes a tab-separated file with one key, type letter and value per line, only when
			// called; Unity also saves prefs when the application quits.
			if (Engine.prefsPath != null)
			{
				File.WriteAllLines(Engine.prefsPath, s_prefs.Select(p => p.Key + "\t" + (p.Value is int ? "i" : p.Value is float ? "f" : "s") + "\t" + Convert.ToString(p.Value, CultureInfo.InvariantCulture)));
			}
		}

		internal static void Read(string path)
		{
			s_prefs.Clear();
			if (!File.Exists(path))
			{
				return;
			}
			foreach (string[] f in File.ReadAllLines(path).Select(l => l.Split('\t')).Where(f => f.Length == 3))
			{
				s_prefs[f[0]] = f[1] == "i" ? int.Parse(f[2]) : f[1] == "f" ? float.Parse(f[2], CultureInfo.InvariantCulture) : (object)f[2];
			}
		}
	}

	/// <summary>
	/// What the host drives: assets, scene builders, frames, the pointer, the console and the sounds heard.
	/// </summary>
	public static class Engine
	{
		internal class Invocation
		{
			public MonoBehaviour owner;
			public string method;
			public float due;
			public float rate;
		}

		public const float frameStep = 1f / 60f;
		public static bool pointer;
		public static bool pointerOverUI;
		public static Action<string> log = Console.WriteLine;
		public static List<string> heard = new List<string>();
		public static string prefsPath;
		public static int frame;

		internal static bool buildingAsset;
		static bool s_buildingScene;
		static bool s_inFrame;
		static string s_pendingScene;
		static string s_activeScene = "";
		static List<GameObject> s_live = new List<GameObject>();
		static List<Action> s_posted = new List<Action>();
		static HashSet<Tuple<Collider, Collider>> s_touching = new HashSet<Tuple<Collider, Collider>>();
		internal static Dictionary<string, Object> assets = new Dictionary<string, Object>();
		internal static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static List<Invocation> invokes = new List<Invocation>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();

		public static string activeScene { get { return s_activeScene; } }

		public static void RegisterAsset(string path, Object asset)
		{
			assets[path] = asset;
		}

		public static void RegisterScene(string name, Action builder)
		{
			scenes[name] = builder;
		}

		/// <summary>A template: an asset with no messages, no updates and no physics, never found or unloaded.</summary>
		public static GameObject Prefab(string path, Action<GameObject> build)
		{
			bool was = buildingAsset;
			buildingAsset = true;
			GameObject go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
			build(go);
			buildingAsset = was;
			RegisterAsset(path, go);
			return go;
		}

		public static void Post(Action action)
		{
			s_posted.Add(action);
		}

		public static void LoadPrefs(string path)
		{
			prefsPath = path;
			PlayerPrefs.Read(path);
		}

		/// <summary>Forgets every object and pending call without messages, and sets time back, for a test.</summary>
		public static void Reset()
		{
			foreach (GameObject go in s_live)
			{
				go.destroyed = true;
				go.components.ForEach(c => c.destroyed = true);
			}
			s_live.Clear();
			s_posted.Clear();
			s_touching.Clear();
			invokes.Clear();
			coroutines.Clear();
			destroys.Clear();
			heard.Clear();
			s_pendingScene = null;
			pointer = pointerOverUI = false;
			Time.timeScale = 1f;
			Time.time = Time.unscaledTime = 0f;
		}

		internal static IEnumerable<GameObject> Live()
		{
			return s_live.Where(go => !go.destroyed).ToArray();
		}

		internal static void Register(GameObject go)
		{
			if (!go.isAsset)
			{
				s_live.Add(go);
			}
		}

		internal static bool Awakes(GameObject go)
		{
			return !go.isAsset && !s_buildingScene;
		}

		internal static void Activate(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || mb.destroyed)
			{
				return;
			}
			if (!mb.awoken)
			{
				if (!mb.gameObject.activeInHierarchy)
				{
					return;
				}
				mb.awoken = true;
				Send(mb, "Awake");
			}
			bool on = mb.enabled && mb.gameObject.activeInHierarchy;
			if (on != mb.onEnableCalled)
			{
				mb.onEnableCalled = on;
				Send(mb, on ? "OnEnable" : "OnDisable");
			}
		}

		internal static void ActiveChanged(GameObject go, bool was)
		{
			if (was == go.activeInHierarchy || !Awakes(go))
			{
				return;
			}
			go.transform.Walk(t => t == go.transform || t.gameObject.activeSelf, t =>
			{
				foreach (Component c in t.gameObject.components.ToArray())
				{
					Activate(c);
				}
				if (!go.activeInHierarchy)
				{
					coroutines.ForEach(co => co.done |= co.owner.gameObject == t.gameObject);
				}
			});
		}

		internal static MethodInfo Method(Type type, string name, int args)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(mi => mi.Name == name && mi.GetParameters().Length == args);
				if (m != null)
				{
					return m;
				}
			}
			return null;
		}

		internal static void Send(Component target, string message, params object[] args)
		{
			MethodInfo m = Method(target.GetType(), message, args.Length);
			if (m != null)
			{
				Guard(() => m.Invoke(target, args));
			}
		}

		/// <summary>Runs a call as Unity's player loop does: an exception is logged and the frame goes on.</summary>
		public static void Guard(Action call)
		{
			try
			{
				call();
			}
			catch (Exception e)
			{
				while (e is TargetInvocationException && e.InnerException != null)
				{
					e = e.InnerException;
				}
				string at = e.StackTrace == null ? "" : e.StackTrace.Split('\n')[0].Trim();
				Debug.Log(e.GetType().Name + ": " + e.Message + " " + at);
			}
		}

		internal static void Advance(Coroutine co)
		{
			Guard(() =>
			{
				while (!co.done && co.stack.Count > 0)
				{
					IEnumerator top = co.stack.Peek();
					if (!top.MoveNext())
					{
						co.stack.Pop();
						continue;
					}
					co.wait = top.Current;
					WaitForSeconds w = co.wait as WaitForSeconds;
					if (w != null)
					{
						co.wait = Time.time + w.seconds;
					}
					IEnumerator nested = co.wait as IEnumerator;
					if (nested != null)
					{
						co.stack.Push(nested);
						continue;
					}
					return;
				}
				co.done = true;
			});
			co.done |= co.stack.Count == 0;
		}

		static bool Ready(Coroutine co)
		{
			if (co.wait is float)
			{
				return Time.time >= (float)co.wait;
			}
			Coroutine other = co.wait as Coroutine;
			return other == null || other.done;
		}

		internal static Object Clone(Object original, Vector3? position, Quaternion rotation)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			bool was = buildingAsset;
			buildingAsset = false;
			GameObject copy = CloneTree(source, null, map);
			buildingAsset = was;
			copy.name = source.name + "(Clone)";
			if (position.HasValue)
			{
				copy.transform.position = position.Value;
				copy.transform.rotation = rotation;
			}
			foreach (KeyValuePair<Object, Object> pair in map.ToArray())
			{
				if (!(pair.Key is Transform))
				{
					CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map);
				}
			}
			if (copy.activeInHierarchy && Awakes(copy))
			{
				copy.transform.Walk(t => t.gameObject.activeSelf, t => t.gameObject.components.ToList().ForEach(Activate));
			}
			return map[original];
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.name);
			go.tag = source.tag;
			map[source] = go;
			map[source.transform] = go.transform;
			go.transform.SetParentRaw(parent);
			go.transform.m_LocalPosition = source.transform.m_LocalPosition;
			go.transform.m_LocalRotation = source.transform.m_LocalRotation;
			go.transform.m_LocalScale = source.transform.m_LocalScale;
			foreach (Component c in source.components.Skip(1))
			{
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(copy);
				map[c] = copy;
			}
			foreach (Transform child in source.transform.children)
			{
				CloneTree(child.gameObject, go.transform, map);
			}
			return go;
		}

		static bool Serialized(Type t)
		{
			if (t.IsArray)
			{
				return Serialized(t.GetElementType());
			}
			if (t.IsGenericType)
			{
				return t.GetGenericTypeDefinition() == typeof(List<>) && Serialized(t.GetGenericArguments()[0]);
			}
			return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
				|| ((t.Attributes & TypeAttributes.Serializable) != 0 && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t));
		}

		static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map)
		{
			for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && !f.IsInitOnly && Serialized(f.FieldType))
					{
						f.SetValue(to, CopyValue(f.GetValue(from), map));
					}
				}
			}
		}

		static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			Object o = v as Object;
			if (!ReferenceEquals(o, null))
			{
				Object copy;
				return map.TryGetValue(o, out copy) ? copy : o;
			}
			if (v == null || v is string || v.GetType().IsValueType)
			{
				return v;
			}
			Array array = v as Array;
			if (array != null)
			{
				Array result = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					result.SetValue(CopyValue(array.GetValue(i), map), i);
				}
				return result;
			}
			IList list = v as IList;
			object made = Activator.CreateInstance(v.GetType(), true);
			if (list != null)
			{
				foreach (object item in list)
				{
					((IList)made).Add(CopyValue(item, map));
				}
				return made;
			}
			CopyFields(v, made, v.GetType(), map);
			return made;
		}

		static void DestroyNow(Object obj)
		{
			GameObject go = obj as GameObject;
			if (obj.destroyed)
			{
				return;
			}
			if (go == null)
			{
				Component c = (Component)obj;
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && mb.onEnableCalled)
				{
					mb.onEnableCalled = false;
					Send(mb, "OnDisable");
				}
				if (mb != null && mb.awoken)
				{
					Send(mb, "OnDestroy");
				}
				c.destroyed = true;
				c.gameObject.components.Remove(c);
				return;
			}
			List<GameObject> tree = new List<GameObject>();
			go.transform.Walk(t => true, t => tree.Add(t.gameObject));
			foreach (GameObject g in tree)
			{
				foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().Where(m => m.onEnableCalled))
				{
					mb.onEnableCalled = false;
					Send(mb, "OnDisable");
				}
			}
			foreach (GameObject g in tree)
			{
				foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().Where(m => m.awoken))
				{
					Send(mb, "OnDestroy");
				}
				g.destroyed = true;
				g.components.ForEach(c => c.destroyed = true);
			}
			go.transform.SetParentRaw(null);
			s_live.RemoveAll(g => g.destroyed);
		}

		/// <summary>Loads a scene: at once between frames, at the end of the frame during one.</summary>
		public static void LoadScene(string name)
		{
			if (s_inFrame)
			{
				s_pendingScene = name;
				return;
			}
			foreach (GameObject go in Live().Where(g => g.transform.parent == null && !g.kept))
			{
				DestroyNow(go);
			}
			s_activeScene = name;
			int first = s_live.Count;
			s_buildingScene = true;
			scenes[name]();
			s_buildingScene = false;
			foreach (GameObject go in s_live.Skip(first).ToArray())
			{
				if (go.activeInHierarchy)
				{
					go.components.ToList().ForEach(Activate);
				}
			}
		}

		static IEnumerable<MonoBehaviour> Running()
		{
			return Live().Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<MonoBehaviour>())
				.Where(mb => mb.enabled && mb.awoken).ToArray();
		}

		static void SendToStarted(string message)
		{
			foreach (MonoBehaviour mb in Running().Where(m => m.started))
			{
				if (!mb.destroyed && mb.isActiveAndEnabled)
				{
					Send(mb, message);
				}
			}
		}

		/// <summary>One frame: Start, Update, Invokes and coroutines, LateUpdate, triggers, destroys, scene load.</summary>
		public static void Step()
		{
			s_inFrame = true;
			frame++;
			Time.unscaledDeltaTime = frameStep;
			Time.unscaledTime += frameStep;
			Time.deltaTime = frameStep * Time.timeScale;
			Time.time += Time.deltaTime;
			Action[] posted = s_posted.ToArray();
			s_posted.Clear();
			foreach (Action a in posted)
			{
				Guard(a);
			}
			foreach (MonoBehaviour mb in Running().Where(m => !m.started))
			{
				if (!mb.destroyed && mb.isActiveAndEnabled)
				{
					mb.started = true;
					Send(mb, "Start");
				}
			}
			SendToStarted("Update");
			foreach (Invocation i in invokes.Where(i => i.due <= Time.time).OrderBy(i => i.due).ToArray())
			{
				if (!invokes.Contains(i))
				{
					continue;
				}
				if (i.rate > 0)
				{
					i.due += i.rate;
				}
				else
				{
					invokes.Remove(i);
				}
				if (i.owner.destroyed)
				{
					invokes.Remove(i);
					continue;
				}
				MethodInfo m = Method(i.owner.GetType(), i.method, 0);
				if (m != null)
				{
					Guard(() => m.Invoke(i.owner, null));
				}
			}
			foreach (Coroutine co in coroutines.ToArray())
			{
				co.done |= co.owner.destroyed || !co.owner.gameObject.activeInHierarchy;
				if (!co.done && co.startFrame != frame && Ready(co))
				{
					Advance(co);
				}
			}
			coroutines.RemoveAll(co => co.done);
			SendToStarted("LateUpdate");
			// Trigger messages come once a frame, after LateUpdate, here; Unity sends them from
			// its physics step, which runs before Update.
			Physics.Triggers(s_touching);
			foreach (KeyValuePair<Object, float> d in destroys.Where(d => d.Value <= Time.time).ToArray())
			{
				destroys.Remove(d);
				DestroyNow(d.Key);
			}
			s_inFrame = false;
			if (s_pendingScene != null)
			{
				string scene = s_pendingScene;
				s_pendingScene = null;
				LoadScene(scene);
			}
		}

		public static void Run(float seconds)
		{
			for (int i = 0; i < Math.Round(seconds / frameStep); i++)
			{
				Step();
			}
		}

		/// <summary>Sends a message to every running script, as Unity does for OnApplicationPause.</summary>
		public static void Broadcast(string message, params object[] args)
		{
			foreach (MonoBehaviour mb in Running())
			{
				Send(mb, message, args);
			}
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name;
	}

	public static class SceneManager
	{
		public static void LoadScene(string sceneName)
		{
			Engine.LoadScene(sceneName);
		}

		public static Scene GetActiveScene()
		{
			return new Scene { name = Engine.activeScene };
		}
	}
}
