// Stand-in for the Unity engine (UnityEngine, .Events, .UI, .EventSystems): not the engine, only the members that
// the game, the replacements and the example call, behaving as Unity does. Engine.Tick is the host's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		public virtual string name { get; set; }
		internal virtual bool Alive => !destroyed;
		public static implicit operator bool(Object o) => o is not null && o.Alive;
		public static bool operator ==(Object a, Object b) => a ? ReferenceEquals(a, b) : !b;
		public static bool operator !=(Object a, Object b) => !(a == b);
		/// <summary>
		/// Gives the bare name; Unity's ToString adds the type in parentheses.
		/// </summary>
		public override string ToString() => name;

		// Only GameObjects are destroyed here, at once, with their children.
		public static void Destroy(Object o) => (o as GameObject)?.Kill();

		public static T[] FindObjectsOfType<T>() => Engine.all.Where(g => g.activeInHierarchy).SelectMany(g => g.comps.OfType<T>()).ToArray();

		// Clones the object with its children and components; fields that point inside the original point to the clone's counterparts.
		public static GameObject Instantiate(GameObject original)
		{
			var map = new Dictionary<Object, Object>();
			var copy = Copy(original, null, map);
			foreach (var (from, to) in map.Where(p => p.Key is Component).ToList())
				foreach (var f in Engine.Serialized(from.GetType()))
					f.SetValue(to, Dup(f.GetValue(from), map));
			Engine.Refresh(copy);
			return copy;
		}

		static GameObject Copy(GameObject g, Transform parent, Dictionary<Object, Object> map)
		{
			// The clone keeps the original's name; Unity's Instantiate appends (Clone).
			var n = new GameObject(g.name) { active = g.activeSelf };
			map[g] = n;
			map[g.transform] = n.transform;
			if (parent != null)
				n.transform.Attach(parent);
			foreach (var c in g.comps.Skip(1))
				map[c] = n.Attach((Component)Activator.CreateInstance(c.GetType()));
			foreach (var child in g.transform.children)
				Copy(child.gameObject, n.transform, map);
			return n;
		}

		static object Dup(object v, Dictionary<Object, Object> map)
		{
			switch (v)
			{
				case Object o: return map.TryGetValue(o, out var m) ? m : o;
				case UnityEvent: return new UnityEvent();
				case Array a when a.Rank == 1:
					var b = (Array)a.Clone();
					for (int i = 0; i < a.Length; i++) b.SetValue(Dup(a.GetValue(i), map), i);
					return b;
				case IList l when v.GetType().IsGenericType:
					var n = (IList)Activator.CreateInstance(v.GetType());
					foreach (var x in l) n.Add(Dup(x, map));
					return n;
				default: return v;
			}
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>();
		internal bool active = true;

		public GameObject(string name)
		{
			this.name = name;
			Engine.all.Add(this);
			// Every object gets a RectTransform as its transform; in Unity a new GameObject gets a
			// plain Transform.
			AddComponent<RectTransform>();
		}

		public Transform transform => (Transform)comps[0];
		public bool activeSelf => active;
		public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			active = value;
			Engine.Refresh(this);
		}

		public T AddComponent<T>() where T : Component
		{
			var c = Attach((T)Activator.CreateInstance(typeof(T)));
			Engine.Fill(c);
			Engine.Wake(c, activeInHierarchy);
			return c;
		}

		internal T Attach<T>(T c) where T : Component
		{
			c.gameObject = this;
			comps.Add(c);
			return c;
		}

		public T GetComponent<T>() => comps.OfType<T>().FirstOrDefault();

		internal void Kill()
		{
			foreach (Transform t in transform) t.gameObject.Kill();
			foreach (var c in comps)
			{
				Engine.Wake(c, false);
				if (c.awake) Engine.Send(c, "OnDestroy");
			}
			destroyed = true;
			transform.parent?.children.Remove(transform);
			Engine.all.Remove(this);
		}
	}

	public class Component : Object
	{
		internal bool awake, on, started;
		public GameObject gameObject { get; internal set; }
		internal override bool Alive => !destroyed && gameObject;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public Transform transform => gameObject.transform;
		public T GetComponent<T>() => gameObject.GetComponent<T>();

		// Depth first, this object and its active children.
		public T[] GetComponentsInChildren<T>() =>
			gameObject.comps.OfType<T>().Concat(transform.children.Where(t => t.gameObject.activeSelf).SelectMany(t => t.GetComponentsInChildren<T>())).ToArray();
	}

	public class MonoBehaviour : Component
	{
		public static void print(object message) => Debug.Log(message);
	}

	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition, eulerAngles, localScale = Vector3.one;
		public Transform parent { get; private set; }

		/// <summary>
		/// Local position, rotation and scale stay as they are; Unity's SetParent by default
		/// changes them to keep the world pose.
		/// </summary>
		public void SetParent(Transform p)
		{
			parent?.children.Remove(this);
			parent = null;
			if (p != null) Attach(p);
			Engine.Refresh(gameObject);
		}

		internal void Attach(Transform p)
		{
			parent = p;
			p.children.Add(this);
		}

		// Children, inactive ones too.
		public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
	}

	public class RectTransform : Transform
	{
		public Vector2 anchoredPosition, sizeDelta;
	}

	// The host: lifecycle messages found by name, private ones too, and the frame loop.
	public static class Engine
	{
		internal static readonly List<GameObject> all = new List<GameObject>();

		// Unloads the scene: every object is destroyed.
		public static void Reset()
		{
			foreach (var g in all.Where(g => g.transform.parent == null).ToArray()) g.Kill();
			Time.time = 0;
		}

		// One frame: Start for what is new, then Update, with the keys pressed in that frame.
		public static void Tick(float deltaTime, params KeyCode[] keys)
		{
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			Input.down = keys;
			foreach (var c in Live())
				if (c.on && !c.started) { c.started = true; Send(c, "Start"); }
			foreach (var c in Live())
				if (c.on && c.started) Send(c, "Update");
			Input.down = new KeyCode[0];
		}

		static Component[] Live() => all.ToArray().SelectMany(g => g.comps.ToArray()).Where(c => c.on).ToArray();

		internal static void Refresh(GameObject g)
		{
			foreach (var c in g.comps.ToArray()) Wake(c, g.activeInHierarchy);
			foreach (var t in g.transform.children.ToArray()) Refresh(t.gameObject);
		}

		internal static void Wake(Component c, bool active)
		{
			if (active && !c.on)
			{
				c.on = true;
				if (!c.awake) { c.awake = true; Send(c, "Awake"); }
				Send(c, "OnEnable");
			}
			else if (!active && c.on)
			{
				c.on = false;
				Send(c, "OnDisable");
			}
		}

		internal static void Send(Component c, string message)
		{
			for (var t = c.GetType(); t != null; t = t.BaseType)
			{
				var m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (m != null) { m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, null, null); return; }
			}
		}

		internal static IEnumerable<FieldInfo> Serialized(Type t) =>
			t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
			 .Where(f => !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField))));

		// As Unity's loader, leaves no serialized string, list, array or [Serializable] class field null.
		internal static void Fill(object o)
		{
			foreach (var f in Serialized(o.GetType()).Where(f => f.GetValue(o) == null))
			{
				var t = f.FieldType;
				object v = t == typeof(string) ? "" :
					t.IsArray ? (t.GetArrayRank() == 1 ? Array.CreateInstance(t.GetElementType(), 0) : null) :
					t.IsClass && !typeof(Object).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null &&
					(t.IsDefined(typeof(SerializableAttribute), false) || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
						? Activator.CreateInstance(t) : null;
				if (v == null) continue;
				f.SetValue(o, v);
				if (!(v is IList)) Fill(v);
			}
		}
	}

	// Kept in a file, so that a second start sees what the first saved.
	public static class PlayerPrefs
	{
		static string file = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
		static Dictionary<string, string> prefs;

		public static string path { get => file; set { file = value; prefs = null; } }

		static Dictionary<string, string> P => prefs ??= File.Exists(file)
			? File.ReadAllLines(file).Select(l => l.Split('\t', 2)).Where(a => a.Length == 2).ToDictionary(a => a[0], a => a[1])
			: new Dictionary<string, string>();

		static void Save() => File.WriteAllLines(file, P.Select(p => p.Key + "\t" + p.Value));

		/// <summary>
		/// Each set rewrites the whole file at once; Unity holds changes in memory until
		/// PlayerPrefs.Save or quit.
		/// </summary>
		public static void SetString(string key, string value) { P[key] = value; Save(); }
		public static string GetString(string key, string defaultValue = "") => P.TryGetValue(key, out var v) ? v : defaultValue;
		public static void SetInt(string key, int value) => SetString(key, value.ToString(CultureInfo.InvariantCulture));
		public static int GetInt(string key, int defaultValue = 0) => P.TryGetValue(key, out var v) && int.TryParse(v, out var i) ? i : defaultValue;
		public static bool HasKey(string key) => P.ContainsKey(key);
		public static void DeleteAll() { P.Clear(); Save(); }
	}

	public enum SystemLanguage { English, Russian }
	public enum KeyCode { None, Escape }

	public static class Application
	{
		public static event Action quitting;
		/// <summary>
		/// Only Russian is told apart, and every other culture reads as English; Unity reports the
		/// device language from a much longer list.
		/// </summary>
		public static SystemLanguage systemLanguage =>
			CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "ru" ? SystemLanguage.Russian : SystemLanguage.English;
		/// <summary>
		/// Only prints the address; Unity opens it.
		/// </summary>
		public static void OpenURL(string url) => Debug.Log("open " + url);
		public static void Quit() => quitting?.Invoke();
	}

	public static class Screen
	{
		public static int sleepTimeout;
		/// <summary>
		/// A fixed 160; Unity reports the device's real value, or 0 when it is unknown.
		/// </summary>
		public static float dpi = 160;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
	}

	public static class Input
	{
		internal static KeyCode[] down = new KeyCode[0];
		public static bool GetKeyDown(KeyCode key) => down.Contains(key);
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
	}

	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 one => new Vector3(1, 1, 1);
		public static Vector3 up => new Vector3(0, 1);
		public static Vector3 left => new Vector3(-1, 0);
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator *(Vector3 a, float k) => new Vector3(a.x * k, a.y * k, a.z * k);
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color white => new Color(1, 1, 1);
	}

	public class Sprite : Object { }

	public class CanvasGroup : Component
	{
		public float alpha = 1;
	}

	public static class AudioListener
	{
		public static float volume = 1;
	}

	// No speaker: Play prints the name of the object that sounds, unless muted; a note lasts two seconds.
	public class AudioSource : Component
	{
		public float volume = 1;
		public bool mute;
		float until = -1;
		public bool isPlaying => Time.time < until;

		public void Play()
		{
			until = Time.time + 2;
			if (!mute && volume > 0 && AudioListener.volume > 0)
				Console.WriteLine("♪ " + name);
		}

		public void Stop() => until = -1;
	}

	public class SerializeField : Attribute { }
	public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	public class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
	/// <summary>
	/// Only a marker here; Unity adds the named component when a component carrying this attribute
	/// is added.
	/// </summary>
	public class RequireComponent : Attribute { public RequireComponent(Type type) { } }
	public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		readonly List<UnityAction> listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) => listeners.Add(call);
		public void RemoveListener(UnityAction call) => listeners.Remove(call);
		public void Invoke() { foreach (var l in listeners.ToArray()) l(); }
	}
}

namespace UnityEngine.UI
{
	public class Text : MonoBehaviour
	{
		public string text;
	}

	public class Image : MonoBehaviour
	{
		public Sprite sprite;
		public Color color = Color.white;
		Sprite over;
		public Sprite overrideSprite { get => over ? over : sprite; set => over = value; }
	}

	public class Button : MonoBehaviour
	{
		public UnityEvent onClick = new UnityEvent();
		public bool interactable = true;
		public Image image => GetComponent<Image>();
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour
	{
		public int pixelDragThreshold = 10;
	}

	public class PointerEventData
	{
		/// <summary>
		/// The event system argument is dropped, and the event holds no position or button; Unity's
		/// keeps the event system and the pointer details.
		/// </summary>
		public PointerEventData(EventSystem eventSystem) { }
	}

	public interface IPointerDownHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}
}
