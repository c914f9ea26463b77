// Stand-in of the Unity engine (UnityEngine), not a rebuild: objects, components, transforms, a little 2D physics
// and the player loop, with only the members that the game's scripts and the example host use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public virtual string name { get; set; }
		internal bool destroyed;
		internal virtual bool alive => !destroyed;

		public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && o.alive;
		public static bool operator ==(Object a, Object b) => !a || !b ? !a && !b : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);

		/// <summary>
		/// Copied components are shallow: their fields still point at the original's objects and
		/// lists, where Unity remaps references inside the copied hierarchy; Awake runs at the next
		/// Frame, not during the call as in Unity.
		/// </summary>
		public static GameObject Instantiate(GameObject original) => Copy(original, null, original.name + "(Clone)");

		static GameObject Copy(GameObject original, Transform parent, string name)
		{
			var copy = new GameObject(name) { layer = original.layer, activeSelf = original.activeSelf };
			copy.components.Clear();
			foreach (var c in original.components)
			{
				var k = (Component)c.MemberwiseClone();
				k.gameObject = copy;
				copy.components.Add(k);
			}
			copy.transform.children = new List<Transform>();
			copy.transform.parentTransform = null;
			copy.transform.SetParent(parent, false);
			foreach (var child in original.transform.children)
				Copy(child.gameObject, copy.transform, child.name);
			return copy;
		}

		public static void Destroy(Object o)
		{
			// Destruction is immediate here, while Unity destroys at the end of the frame;
			// destroying a component only flags it instead of removing it.
			o.destroyed = true;
			if (o is GameObject g)
			{
				g.transform.SetParent(null);
				foreach (var t in g.transform.GetComponentsInChildren<Transform>(true))
				{
					t.gameObject.destroyed = true;
					PlayerLoop.objects.Remove(t.gameObject);
				}
			}
		}

		public static void DontDestroyOnLoad(Object o) => ((o as GameObject) ?? ((Component)o).gameObject).persistent = true;
	}

	public class GameObject : Object
	{
		public int layer;
		public bool activeSelf { get; internal set; } = true;
		internal bool persistent;
		internal List<Component> components = new List<Component>();
		public Transform transform => (Transform)components[0];
		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public GameObject(string name, params Type[] types)
		{
			this.name = name;
			AddComponent(types.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform));
			foreach (var t in types.Where(t => t != typeof(RectTransform)))
				AddComponent(t);
			PlayerLoop.objects.Add(this);
		}

		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		/// <summary>
		/// Only the flag changes: Unity would also call OnEnable or OnDisable, and Awake on first
		/// activation, during this call; here Awake waits for the next Frame.
		/// </summary>
		public void SetActive(bool value) => activeSelf = value;

		public void SendMessage(string methodName, object value = null)
		{
			// Unlike Unity, which sends no messages to inactive objects and by default logs an
			// error when nothing receives one, this calls matching methods on every component,
			// active or not, and is silent otherwise.
			foreach (var c in components.ToArray())
				PlayerLoop.Call(c, methodName, value == null ? new object[0] : new[] { value });
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		internal override bool alive => !destroyed && gameObject.alive;

		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var found = new List<T>();
			Collect(transform, found, includeInactive);
			return found.ToArray();
		}

		static void Collect<T>(Transform t, List<T> found, bool includeInactive)
		{
			if (!includeInactive && !t.gameObject.activeSelf)
				return;
			found.AddRange(t.gameObject.components.OfType<T>());
			foreach (var child in t.children)
				Collect(child, found, includeInactive);
		}

		public T GetComponentInParent<T>()
		{
			for (var t = transform; t != null; t = t.parent)
				if (t.gameObject.activeSelf && t.GetComponent<T>() != null)
					return t.GetComponent<T>();
			return default;
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public void StartCoroutine(IEnumerator routine) => PlayerLoop.StartCoroutine(this, routine);
	}

	public class WaitForSeconds
	{
		public float seconds;
		public WaitForSeconds(float seconds) => this.seconds = seconds;
	}

	public class Transform : Component
	{
		public Vector3 localPosition, eulerAngles, localScale = new Vector3(1, 1, 1);
		internal Transform parentTransform;
		internal List<Transform> children = new List<Transform>();

		public Transform parent { get => parentTransform; set => SetParent(value); }
		public Transform GetChild(int index) => children[index];
		public Transform FindChild(string name) => children.Find(c => c.name == name);
		/// <summary>
		/// Rotations add as plain angles here; Unity composes them as quaternions in the object's
		/// own space.
		/// </summary>
		public void Rotate(Vector3 eulers) => eulerAngles += eulers;

		public Vector3 position
		{
			// World position ignores the parents' rotation and scale, which Unity applies.
			get => parent == null ? localPosition : parent.position + localPosition;
			set => localPosition = parent == null ? value : value - parent.position;
		}

		public void SetParent(Transform p, bool worldPositionStays = true)
		{
			var world = position;
			parentTransform?.children.Remove(this);
			parentTransform = p;
			p?.children.Add(this);
			if (worldPositionStays)
				position = world;
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;
		/// <summary>
		/// Anchored position is just the local position here; in Unity it is measured from the
		/// anchors to the pivot.
		/// </summary>
		public Vector3 anchoredPosition3D { get => localPosition; set => localPosition = value; }
		public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
	}

	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
		public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero => new Vector3();
		public static Vector3 back => new Vector3(0, 0, -1);
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public override string ToString() => $"({x:0.00}, {y:0.00}, {z:0.00})";
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color white => new Color(1, 1, 1, 1);
		public override string ToString() => $"RGBA({r:0.00}, {g:0.00}, {b:0.00}, {a:0.00})";
	}

	public struct LayerMask
	{
		public int value;
		public static implicit operator int(LayerMask mask) => mask.value;
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		internal Vector2 force;
		bool kinematic;

		public bool isKinematic
		{
			get => kinematic;
			// Setting kinematic also zeroes velocity, and Step skips kinematic bodies; in Unity a
			// kinematic body keeps its velocity and moves by it.
			set { kinematic = value; if (value) velocity = new Vector2(); }
		}

		public float rotation { get => transform.eulerAngles.z; set => transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, value); }
		public void MoveRotation(float angle) => rotation = angle;
		public void AddForce(Vector2 f) => force = new Vector2(force.x + f.x, force.y + f.y);
	}

	// A circle of the given radius; a ring is only its rim (a level's circle, which the player runs inside).
	public class Collider2D : Behaviour
	{
		public float radius = 0.5f;
		public bool ring;

		internal bool Touches(Vector2 point, float r)
		{
			Vector2 c = transform.position;
			float d = (float)Math.Sqrt((point.x - c.x) * (point.x - c.x) + (point.y - c.y) * (point.y - c.y));
			return ring ? Math.Abs(d - radius) <= r : d <= radius + r;
		}
	}

	public static class Physics2D
	{
		public static Vector2 gravity = new Vector2(0, -9.81f);

		static IEnumerable<T> Live<T>() => PlayerLoop.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>());

		public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask) =>
			Live<Collider2D>().FirstOrDefault(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && c.Touches(point, radius));

		// Bodies fall and move by their velocity; an enabled ring keeps an enabled body collider inside its rim.
		internal static void Step(float dt)
		{
			foreach (var body in Live<Rigidbody2D>().Where(b => !b.isKinematic).ToArray())
			{
				body.velocity = new Vector2(body.velocity.x + (gravity.x + body.force.x) * dt, body.velocity.y + (gravity.y + body.force.y) * dt);
				body.force = new Vector2();
				body.transform.position += (Vector3)body.velocity * dt;
				var own = body.GetComponent<Collider2D>();
				if (own == null || !own.enabled)
					continue;
				// No collision or trigger messages come from this step, unlike Unity's physics;
				// the host's enter and exit commands send them instead.
				foreach (var ring in Live<Collider2D>().Where(c => c.ring && c.enabled))
				{
					Vector3 offset = body.transform.position - ring.transform.position;
					float d = (float)Math.Sqrt(offset.x * offset.x + offset.y * offset.y);
					if (d + own.radius > ring.radius)
					{
						body.transform.position = ring.transform.position + new Vector3(offset.x, offset.y, 0) * ((ring.radius - own.radius) / d) + new Vector3(0, 0, offset.z);
						body.velocity = new Vector2();
					}
				}
			}
		}
	}

	public class SpriteRenderer : Component
	{
		public Color color = Color.white;
		public string sortingLayerName = "Default";
		public int sortingOrder;
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public bool mute;
		public int plays;

		public void Play() => plays++;
	}

	public class Animator : Behaviour
	{
		public List<string> triggers = new List<string>();
		public Dictionary<string, bool> bools = new Dictionary<string, bool>();
		public void SetTrigger(string name) => triggers.Add(name);
		public void SetBool(string name, bool value) => bools[name] = value;
	}

	public enum KeyCode { Space, UpArrow, DownArrow, E, R, Escape }

	public enum TouchPhase { Began }

	public struct Touch
	{
		public int fingerId;
		public TouchPhase phase;
	}

	// Filled by the host for one frame.
	public static class Input
	{
		public static List<KeyCode> keys = new List<KeyCode>();
		public static Touch[] touches = new Touch[0];
		public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
		/// <summary>
		/// Any other button name gives false, where Unity throws for a name missing from the input
		/// settings.
		/// </summary>
		public static bool GetButtonDown(string buttonName) => buttonName == "Jump" && keys.Contains(KeyCode.Space);
	}

	public static class Time
	{
		public static float deltaTime, time, unscaledDeltaTime, realtimeSinceStartup, timeScale = 1;
	}

	public static class Application
	{
		public static int targetFrameRate = -1, loadedLevel;
		public static string loadedLevelName;
		public static bool quit;
		public static int levelCount => PlayerLoop.scenes.Count;
		public static void LoadLevel(int index) => PlayerLoop.pending = index;
		/// <summary>
		/// An unknown name gives index -1, which leaves nothing pending, so nothing loads; Unity
		/// reports an error instead.
		/// </summary>
		public static void LoadLevel(string name) => LoadLevel(PlayerLoop.scenes.FindIndex(s => s.name == name));
		public static void Quit() => quit = true;
	}

	public static class Screen
	{
		public static int width = 1280, height = 720;
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public enum TextAnchor { UpperLeft }

	public class GUIStyleState
	{
		public Color textColor;
	}

	public class GUIStyle
	{
		public TextAnchor alignment;
		public int fontSize;
		public GUIStyleState normal = new GUIStyleState();
	}

	public static class GUI
	{
		public static List<string> labels = new List<string>();
		public static void Label(Rect position, string text, GUIStyle style) => labels.Add(text);
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
	}

	// Kept in memory and in a file in the working folder, read back at the next start.
	public static class PlayerPrefs
	{
		public static string path = "PlayerPrefs.txt";
		static Dictionary<string, int> values;

		static Dictionary<string, int> Values => values ??= File.Exists(path)
			? File.ReadAllLines(path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
			: new Dictionary<string, int>();

		public static bool HasKey(string key) => Values.ContainsKey(key);
		public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out int v) ? v : defaultValue;
		public static void SetInt(string key, int value) => Values[key] = value;
		public static void DeleteAll() => Values.Clear();
		/// <summary>
		/// Values reach the file only through Save; Unity also writes them when the application
		/// quits.
		/// </summary>
		public static void Save() => File.WriteAllLines(path, Values.Select(p => p.Key + "=" + p.Value));
	}

	// The sign-in stand-in: signing in always succeeds; reports are kept and printed.
	public class LocalUser
	{
		public bool authenticated;

		public void Authenticate(Action<bool> callback)
		{
			authenticated = true;
			callback(true);
		}
	}

	public static class Social
	{
		public static LocalUser localUser = new LocalUser();
		public static List<string> reports = new List<string>();
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => Report(achievementID + " " + progress, callback);
		public static void ReportScore(long score, string board, Action<bool> callback) => Report(board + " " + score, callback);

		static void Report(string report, Action<bool> callback)
		{
			reports.Add(report);
			Debug.Log("Social: " + report);
			callback(localUser.authenticated);
		}
	}

	// The player loop: scenes are code that the host registers; one frame is a fixed step.
	public static class PlayerLoop
	{
		public static List<(string name, Action build)> scenes = new List<(string, Action)>();
		public static List<GameObject> objects = new List<GameObject>();
		public static float step = 0.02f;
		internal static int pending = -1;
		static List<(MonoBehaviour owner, IEnumerator routine, float at)> routines = new List<(MonoBehaviour, IEnumerator, float)>();

		public static void Boot()
		{
			foreach (var g in objects.ToArray())
				Object.Destroy(g);
			routines.Clear();
			DG.Tweening.DOTween.KillAll(false);
			Time.time = Time.realtimeSinceStartup = 0;
			Time.timeScale = 1;
			Application.quit = false;
			Load(0);
		}

		static void Load(int index)
		{
			foreach (var g in objects.ToArray())
				if (!Root(g.transform).persistent)
					Object.Destroy(g);
			Application.loadedLevel = index;
			Application.loadedLevelName = scenes[index].name;
			Console.WriteLine("-- scene " + index + " (" + scenes[index].name + ") loaded");
			scenes[index].build();
			foreach (var b in Behaviours().Where(b => !b.awoken))
			{
				b.awoken = true;
				Call(b, "Awake");
			}
		}

		static GameObject Root(Transform t) => t.parent == null ? t.gameObject : Root(t.parent);

		static MonoBehaviour[] Behaviours() =>
			objects.ToArray().Where(g => g.activeInHierarchy && g.alive).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToArray();

		public static void Frame()
		{
			Time.unscaledDeltaTime = step;
			Time.deltaTime = step * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.realtimeSinceStartup += step;
			foreach (var b in Behaviours().Where(b => !b.awoken))
			{
				b.awoken = true;
				Call(b, "Awake");
			}
			foreach (var b in Behaviours().Where(b => !b.started && b.enabled))
			{
				b.started = true;
				Call(b, "Start");
			}
			// FixedUpdate runs once per frame here, where Unity runs it as many times as fixed
			// steps fit in the frame, possibly none.
			if (Time.timeScale > 0)
			{
				Send("FixedUpdate");
				Physics2D.Step(Time.deltaTime);
			}
			Send("Update");
			foreach (var r in routines.ToArray())
			{
				routines.Remove(r);
				if (r.owner && Time.time >= r.at)
					Resume(r.owner, r.routine);
				else if (r.owner)
					routines.Add(r);
			}
			DG.Tweening.DOTween.Update(Time.deltaTime, step);
			GUI.labels.Clear();
			Send("OnGUI");
			Input.keys.Clear();
			Input.touches = new Touch[0];
			if (pending >= 0)
			{
				int index = pending;
				pending = -1;
				Load(index);
			}
		}

		static void Send(string message)
		{
			foreach (var b in Behaviours().Where(b => b.started && b.enabled))
				if (b.alive && b.gameObject.activeInHierarchy)
					Call(b, message);
		}

		internal static void Call(Component c, string method, params object[] args)
		{
			var m = c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			try
			{
				m?.Invoke(c, args);
			}
			catch (TargetInvocationException e)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}

		internal static void StartCoroutine(MonoBehaviour owner, IEnumerator routine) => Resume(owner, routine);

		static void Resume(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine.MoveNext())
				routines.Add((owner, routine, Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
		}
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		List<UnityAction> calls = new List<UnityAction>();
		public void AddListener(UnityAction call) => calls.Add(call);
		public void Invoke() => calls.ForEach(c => c());
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Image : Graphic
	{
	}

	public class Button : Behaviour
	{
		public bool interactable = true;
		public Events.UnityEvent onClick = new Events.UnityEvent();
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem
	{
		public static EventSystem current = new EventSystem();

		// The host's touches are never over the UI: buttons are clicked by their own command.
		public bool IsPointerOverGameObject(int pointerId) => false;
	}
}
