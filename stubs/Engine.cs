// Stand-in for the Unity engine's object model and player loop. The engine is not here, so this
// plays its part for the game's scripts: objects, components, their lifecycle messages,
// coroutines, prefabs read from Resources/prefabs.txt, and one frame at a time for the player.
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
		public string name;

		public static Object Instantiate(Object original)
		{
			// Only a GameObject can be copied here; any other Object throws an
			// InvalidCastException, where Unity's Instantiate clones any Object.
			return ((GameObject)original).copy();
		}

		/// <summary>Takes effect at the end of the frame; a texture holds nothing to free.</summary>
		public static void Destroy(Object obj)
		{
			// Destroying a component does nothing in this stub, while Unity removes that component
			// from its object.
			if (obj is GameObject) {
				Engine.toDestroy.Add((GameObject)obj);
			}
		}
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		public readonly Transform transform = new Transform();
		internal readonly List<Component> components = new List<Component>();
		internal string[] prefab;
		// A copy of a prefab: it gains children and engine parts when they are first looked up.
		internal bool blank;
		internal bool destroyed;
		bool active = true;

		public GameObject(string name) : this(name, true)
		{
		}

		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			transform.gameObject = this;
			if (inScene) {
				Engine.objects.Add(this);
			}
		}

		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy
		{
			get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (active == value) {
				return;
			}
			bool before = activeInHierarchy;
			active = value;
			if (before != activeInHierarchy) {
				activated(value);
			}
		}

		void activated(bool on)
		{
			foreach (MonoBehaviour script in scripts()) {
				if (on) {
					script.wake();
				} else if (script.enabled) {
					script.send("OnDisable");
				}
			}
			foreach (Transform child in transform.children.ToList()) {
				if (child.gameObject.active) {
					child.gameObject.activated(on);
				}
			}
		}

		internal List<MonoBehaviour> scripts()
		{
			return components.OfType<MonoBehaviour>().ToList();
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)attach((Component)Activator.CreateInstance(typeof(T)));
		}

		Component attach(Component component)
		{
			component.gameObject = this;
			components.Add(component);
			if (component is MonoBehaviour script && activeInHierarchy) {
				script.wake();
			}
			return component;
		}

		public T GetComponent<T>() where T : Component
		{
			T found = GetComponents<T>().FirstOrDefault();
			// On a blank copy, a missing engine part is created when it is looked up. Unity's
			// GetComponent creates nothing and gives null.
			if (found == null && blank && !typeof(MonoBehaviour).IsAssignableFrom(typeof(T))) {
				found = AddComponent<T>();
			}
			return found;
		}

		public T[] GetComponents<T>() where T : Component
		{
			return components.OfType<T>().ToArray();
		}

		public static GameObject Find(string name)
		{
			// Only the exact name is matched. Unity also reads a name with '/' as a path through
			// the hierarchy.
			return Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			return Engine.objects.FirstOrDefault(o => o.tag == tag && o.activeInHierarchy);
		}

		internal GameObject copy()
		{
			GameObject clone = new GameObject(name + "(Clone)") { blank = true };
			if (prefab.Length > 1) {
				Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(prefab[1])).First(t => t != null);
				Component script = (Component)Activator.CreateInstance(type);
				foreach (string setting in prefab.Skip(2)) {
					string[] pair = setting.Split('=');
					FieldInfo field = type.GetField(pair[0], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
					float[] c = field.FieldType == typeof(Color) ? pair[1].Split(',').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray() : null;
					field.SetValue(script, c != null ? new Color(c[0], c[1], c[2], c[3]) : new Sprite(pair[1]));
				}
				clone.attach(script);
			}
			return clone;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform { get { return gameObject.transform; } }

		public T GetComponent<T>() where T : Component
		{
			return gameObject.GetComponent<T>();
		}
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// Setting enabled is a plain field write, so no OnEnable or OnDisable is sent. Unity sends
		/// them when a script's enabled changes.
		/// </summary>
		public bool enabled = true;
	}

	public class Transform : Component
	{
		public Vector3 position;
		public Vector3 localScale = new Vector3(1, 1, 1);
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentTransform;

		public Transform parent { get { return parentTransform; } }

		public void SetParent(Transform newParent)
		{
			if (parentTransform != null) {
				parentTransform.children.Remove(this);
			}
			parentTransform = newParent;
			if (newParent != null) {
				newParent.children.Add(this);
			}
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index)
		{
			return children[index];
		}

		public Transform Find(string childName)
		{
			Transform child = children.FirstOrDefault(c => c.gameObject.name == childName);
			// A blank object gains any child that is asked for. Unity's Transform.Find gives null
			// for a missing child.
			if (child == null && gameObject.blank) {
				child = new GameObject(childName) { blank = true }.transform;
				child.SetParent(this);
			}
			return child;
		}
	}

	public class RectTransform : Component
	{
		public Vector2 offsetMin;
		public Vector2 offsetMax;
	}

	public class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal int frame;
		internal double until;
		internal bool endOfFrame;
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public class WaitForEndOfFrame
	{
	}

	public class MonoBehaviour : Behaviour
	{
		static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
		internal bool awoken;
		internal bool started;

		internal MethodInfo method(string message)
		{
			(Type, string) key = (GetType(), message);
			if (!messages.TryGetValue(key, out MethodInfo found)) {
				found = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				messages[key] = found;
			}
			return found;
		}

		/// <summary>Calls the script's method of that name, if it has one; as in Unity, an
		/// exception is printed and the frame goes on.</summary>
		internal object send(string message)
		{
			try {
				return method(message)?.Invoke(this, null);
			} catch (TargetInvocationException e) {
				Debug.Log(e.InnerException);
				return null;
			}
		}

		internal void wake()
		{
			if (!awoken) {
				awoken = true;
				send("Awake");
			}
			if (enabled) {
				send("OnEnable");
			}
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine coroutine = new Coroutine { owner = this, routine = routine };
			if (Engine.step(coroutine)) {
				Engine.coroutines.Add(coroutine);
			}
			return coroutine;
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine((IEnumerator)send(methodName));
		}
	}

	/// <summary>
	/// The player loop: the console player loads its scene into it and runs it frame by frame.
	/// </summary>
	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<GameObject> toDestroy = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static double time;
		internal static int frame;
		static GameObject hovered;

		public static bool quit { get; private set; }

		/// <summary>The scene's live objects, in the order they were made.</summary>
		public static IReadOnlyList<GameObject> scene { get { return objects; } }

		/// <summary>Empties the scene for a new one; saves go to dataPath (null: the default).</summary>
		public static void reset(string dataPath)
		{
			objects.Clear();
			toDestroy.Clear();
			coroutines.Clear();
			hovered = null;
			time = 0;
			frame = 0;
			quit = false;
			Application.dataPath = dataPath;
			Input.clear();
			Input.pointer = null;
		}

		public static void runFrame()
		{
			frame++;
			List<MonoBehaviour> scripts = objects.Where(o => o.activeInHierarchy).SelectMany(o => o.scripts()).ToList();
			foreach (MonoBehaviour script in scripts.Where(s => s.enabled && !s.started)) {
				script.started = true;
				// A Start written as an IEnumerator is called but never stepped. Unity runs such a
				// Start as a coroutine.
				script.send("Start");
			}
			hover();
			foreach (MonoBehaviour script in scripts) {
				if (script.enabled && script.gameObject.activeInHierarchy && !script.gameObject.destroyed) {
					script.send("Update");
				}
			}
			foreach (Coroutine c in coroutines.ToList()) {
				if (!c.endOfFrame && c.frame < frame && time >= c.until - 1e-6) {
					resume(c);
				}
			}
			foreach (Coroutine c in coroutines.ToList()) {
				if (c.endOfFrame) {
					resume(c);
				}
			}
			foreach (GameObject o in toDestroy.ToList()) {
				kill(o);
			}
			toDestroy.Clear();
			coroutines.RemoveAll(c => c.owner.gameObject.destroyed);
			Input.clear();
			time += Time.deltaTime;
		}

		/// <summary>Application.Quit: every script hears OnApplicationQuit once.</summary>
		public static void stop()
		{
			if (quit) {
				return;
			}
			quit = true;
			foreach (MonoBehaviour script in objects.SelectMany(o => o.scripts()).ToList()) {
				script.send("OnApplicationQuit");
			}
		}

		internal static bool step(Coroutine c)
		{
			try {
				if (!c.routine.MoveNext()) {
					return false;
				}
			} catch (Exception e) {
				Debug.Log(e);
				return false;
			}
			c.frame = frame;
			c.endOfFrame = c.routine.Current is WaitForEndOfFrame;
			c.until = c.routine.Current is WaitForSeconds wait ? time + wait.seconds : 0;
			return true;
		}

		static void resume(Coroutine c)
		{
			if (c.owner.gameObject.destroyed || !step(c)) {
				coroutines.Remove(c);
			}
		}

		static void kill(GameObject o)
		{
			if (o.destroyed) {
				return;
			}
			foreach (Transform child in o.transform.children.ToList()) {
				kill(child.gameObject);
			}
			foreach (MonoBehaviour script in o.scripts()) {
				if (o.activeInHierarchy && script.enabled) {
					script.send("OnDisable");
				}
				if (script.awoken) {
					script.send("OnDestroy");
				}
			}
			o.destroyed = true;
			o.transform.SetParent(null);
			objects.Remove(o);
		}

		// The pointer's cell: the object standing there that has OnMouseEnter hears it come and go.
		static void hover()
		{
			GameObject over = null;
			if (Input.pointer is Vector2 cell) {
				over = objects.FirstOrDefault(o => o.activeInHierarchy
					&& Mathf.Floor(o.transform.position.x) == cell.x && Mathf.Floor(o.transform.position.z) == cell.y
					&& o.scripts().Any(s => s.method("OnMouseEnter") != null));
			}
			if (over == hovered) {
				return;
			}
			if (hovered != null && !hovered.destroyed) {
				hovered.scripts().ForEach(s => s.send("OnMouseExit"));
			}
			hovered = over;
			if (over != null) {
				over.scripts().ForEach(s => s.send("OnMouseEnter"));
			}
		}
	}

	public static class Resources
	{
		static Dictionary<string, GameObject> prefabs;

		public static Object Load(string path)
		{
			return Load<GameObject>(path);
		}

		/// <summary>A prefab is a blank placeholder: one line of Resources/prefabs.txt,
		/// "path Script field=value ...".</summary>
		public static T Load<T>(string path) where T : Object
		{
			if (prefabs == null) {
				prefabs = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources", "prefabs.txt"))
					.Select(l => l.Split(' ', StringSplitOptions.RemoveEmptyEntries)).Where(p => p.Length > 0)
					.ToDictionary(p => p[0], p => new GameObject(Path.GetFileName(p[0]), false) { prefab = p });
			}
			prefabs.TryGetValue(path, out GameObject prefab);
			return prefab as T;
		}
	}

	public static class Application
	{
		internal static string dataPath;

		/// <summary>A folder under the user's home unless the player was given another.</summary>
		public static string persistentDataPath
		{
			get {
				string path = dataPath ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".puzzlegame");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		/// <summary>No browser or store here: the address is printed.</summary>
		public static void OpenURL(string url)
		{
			Console.WriteLine("OpenURL " + url);
		}

		public static void Quit()
		{
			Engine.stop();
		}
	}
}
