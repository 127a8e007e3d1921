// Stand-in for the Unity engine, which cannot run here: the members of UnityEngine and UnityEngine.UI that the
// game's scripts call, doing their real work, and Engine, the entry through which a host fills the scene table
// and runs frames. It renders nothing and simulates no physics.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public static List<(string name, Action build)> scenes = new List<(string name, Action build)>();
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Routine> routines = new List<Routine>();
		internal static List<(GameObject g, float time)> doomed = new List<(GameObject g, float time)>();
		internal static int frame, next = -1;
		internal static bool loading;

		public static void Frame(float seconds)
		{
			frame++;
			Time.deltaTime = seconds * Time.timeScale;
			Time.time += Time.deltaTime;
			foreach (var m in Scripts().Where(m => !m.started))
			{
				m.started = true;
				m.Send("Start");
			}
			foreach (var m in Scripts().Where(m => m.started))
				m.Send("Update");
			foreach (var r in routines.ToArray())
				if (!r.dead && r.frame < frame && r.wake <= Time.time + 1e-4f)
					Step(r);
			EndFrame();
		}

		static IEnumerable<MonoBehaviour> Scripts() => objects.ToArray()
			.SelectMany(g => g.components.OfType<MonoBehaviour>().ToArray())
			.Where(m => m.enabled && m.gameObject.activeInHierarchy);

		// What Unity does at the end of a frame: destroys what is due, then loads the level asked for.
		public static void EndFrame()
		{
			foreach (var d in doomed.Where(d => d.time <= Time.time + 1e-4f).ToArray())
			{
				doomed.Remove(d);
				Remove(d.g);
			}
			if (next < 0)
				return;
			Application.loadedLevel = next;
			next = -1;
			objects.Clear();
			routines.Clear();
			doomed.Clear();
			loading = true;
			scenes[Application.loadedLevel].build();
			loading = false;
			foreach (var g in objects.ToArray())
				Wake(g);
		}

		static void Remove(GameObject g)
		{
			foreach (var c in g.transform.children.ToArray())
				Remove(c.gameObject);
			g.transform.parent?.children.Remove(g.transform);
			objects.Remove(g);
			Stop(r => r.owner.gameObject == g);
		}

		internal static void Wake(GameObject g)
		{
			if (loading || !objects.Contains(g) || !g.activeInHierarchy)
				return;
			foreach (var m in g.components.OfType<MonoBehaviour>().Where(m => !m.awoken).ToArray())
			{
				m.awoken = true;
				m.Send("Awake");
			}
			foreach (var c in g.transform.children.ToArray())
				Wake(c.gameObject);
		}

		internal static void Step(Routine r)
		{
			if (r.e.MoveNext() && !r.dead)
			{
				r.wake = Time.time + (r.e.Current is WaitForSeconds w ? w.seconds : 0);
				r.frame = frame;
				if (!routines.Contains(r))
					routines.Add(r);
			}
			else
				Stop(x => x == r);
		}

		internal static void Stop(Func<Routine, bool> which)
		{
			foreach (var r in routines.Where(which))
				r.dead = true;
			routines.RemoveAll(r => r.dead);
		}
	}

	class Routine
	{
		internal MonoBehaviour owner;
		internal IEnumerator e;
		internal float wake;
		internal int frame;
		internal bool dead, invoke;
	}

	public class WaitForSeconds
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public class Object
	{
		public string name;

		/// <summary>
		/// Unity clones a GameObject with all its children and can clone a lone component; this
		/// stub needs a GameObject, copies only its component list, shallowly, and copies no
		/// children.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			var o = (GameObject)original;
			var g = new GameObject(o.name + "(Clone)") { tag = o.tag };
			g.transform.position = position;
			g.transform.rotation = rotation;
			foreach (var c in o.components)
			{
				var k = (Component)c.MemberwiseClone();
				k.gameObject = g;
				g.components.Add(k);
			}
			Engine.Wake(g);
			return g;
		}

		/// <summary>
		/// Unity also destroys a lone component passed here; this stub casts to GameObject, so a
		/// component throws InvalidCastException.
		/// </summary>
		public static void Destroy(Object obj, float t = 0)
		{
			Engine.doomed.Add(((GameObject)obj, Time.time + t));
		}
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		public Transform transform;
		internal List<Component> components = new List<Component>();

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform { gameObject = this };
			Engine.objects.Add(this);
		}

		public GameObject gameObject => this;
		public bool activeSelf { get; private set; } = true;
		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		/// <summary>
		/// Unity calls OnEnable and OnDisable when activation changes; this stub sends only Awake,
		/// through Wake.
		/// </summary>
		public void SetActive(bool value)
		{
			activeSelf = value;
			if (value)
				Engine.Wake(this);
			else
				Engine.Stop(r => !r.invoke && !r.owner.gameObject.activeInHierarchy);
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

		public T AddComponent<T>() where T : Component, new()
		{
			var c = new T { gameObject = this };
			components.Add(c);
			Engine.Wake(this);
			return c;
		}

		/// <summary>
		/// Unity's Find also reads a name containing '/' as a path through the hierarchy; here the
		/// name must match exactly.
		/// </summary>
		public static GameObject Find(string name) => Engine.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		public static GameObject FindWithTag(string tag) => Engine.objects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
		public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);

		/// <summary>
		/// With Unity's default options a message no component receives logs an error; here it is
		/// dropped silently.
		/// </summary>
		public void SendMessage(string methodName, object value)
		{
			foreach (var m in components.OfType<MonoBehaviour>().ToArray())
				m.Send(methodName, value);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public string tag => gameObject.tag;
		public T GetComponent<T>() => gameObject.GetComponent<T>();
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public void StartCoroutine(IEnumerator routine) => Engine.Step(new Routine { owner = this, e = routine });
		public void StopAllCoroutines() => Engine.Stop(r => r.owner == this && !r.invoke);
		public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, 0);

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Engine.Step(new Routine { owner = this, e = Call(methodName, time, repeatRate), invoke = true });
		}

		IEnumerator Call(string methodName, float time, float repeatRate)
		{
			yield return new WaitForSeconds(time);
			do
			{
				Send(methodName);
				yield return new WaitForSeconds(repeatRate);
			} while (repeatRate > 0);
		}

		// Sends a message as Unity does: by name, to a method of any access; what it throws is logged.
		internal void Send(string methodName, object value = null)
		{
			var m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			try
			{
				m?.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
			}
			catch (TargetInvocationException e)
			{
				Debug.Log(e.InnerException);
			}
		}
	}

	public class Transform : Component
	{
		Transform _parent;
		Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		internal List<Transform> children = new List<Transform>();

		public Transform parent
		{
			get => _parent;
			set
			{
				var p = position;
				var r = rotation;
				_parent?.children.Remove(this);
				_parent = value;
				value?.children.Add(this);
				position = p;
				rotation = r;
			}
		}

		public Vector3 position
		{
			// Unity folds the parents' scale into these; this Transform has no scale, only
			// position and rotation.
			get => _parent == null ? localPosition : _parent.position + _parent.rotation * localPosition;
			set => localPosition = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * (value - _parent.position);
		}

		public Quaternion rotation
		{
			get => _parent == null ? localRotation : _parent.rotation * localRotation;
			set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
		}

		public Vector3 forward => rotation * Vector3.forward;
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];

		public void LookAt(Transform target)
		{
			if (target != null)
				LookAt(target.position, Vector3.up);
		}

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			rotation = Quaternion.LookRotation(worldPosition - position, worldUp);
		}
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 forward => new Vector3(0, 0, 1);
		public static Vector3 up => new Vector3(0, 1, 0);
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static float Distance(Vector3 a, Vector3 b) => MathF.Sqrt(Dot(a - b, a - b));
		internal static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
		internal static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		/// <summary>
		/// Unity gives the zero vector for a vector too short to normalize; here a zero vector
		/// yields NaN components.
		/// </summary>
		internal Vector3 normalized => this * (1 / MathF.Sqrt(Dot(this, this)));
		public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
	}

	public struct Quaternion
	{
		public float x, y, z, w;

		public Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity => new Quaternion(0, 0, 0, 1);

		// Unity's order: z, then x, then y, in degrees.
		public static Quaternion Euler(float x, float y, float z) => Axis(Vector3.up, y) * Axis(new Vector3(1, 0, 0), x) * Axis(Vector3.forward, z);

		static Quaternion Axis(Vector3 a, float degrees)
		{
			var s = MathF.Sin(degrees * MathF.PI / 360);
			return new Quaternion(a.x * s, a.y * s, a.z * s, MathF.Cos(degrees * MathF.PI / 360));
		}

		internal static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

		internal static Quaternion LookRotation(Vector3 forward, Vector3 up)
		{
			var f = forward.normalized;
			var r = Vector3.Cross(up, f).normalized;
			var u = Vector3.Cross(f, r);
			return new Quaternion(
				MathF.CopySign(MathF.Sqrt(MathF.Max(0, 1 + r.x - u.y - f.z)) / 2, u.z - f.y),
				MathF.CopySign(MathF.Sqrt(MathF.Max(0, 1 - r.x + u.y - f.z)) / 2, f.x - r.z),
				MathF.CopySign(MathF.Sqrt(MathF.Max(0, 1 - r.x - u.y + f.z)) / 2, r.y - u.x),
				MathF.Sqrt(MathF.Max(0, 1 + r.x + u.y + f.z)) / 2);
		}

		public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
			a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			var u = new Vector3(q.x, q.y, q.z);
			var t = Vector3.Cross(u, v) * 2;
			return v + t * q.w + Vector3.Cross(u, t);
		}

		public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##}, {w:0.##})";
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color operator +(Color p, Color q) => new Color(p.r + q.r, p.g + q.g, p.b + q.b, p.a + q.a);
		public static Color operator -(Color p, Color q) => new Color(p.r - q.r, p.g - q.g, p.b - q.b, p.a - q.a);
		public override string ToString() => $"RGBA({r:0.##}, {g:0.##}, {b:0.##}, {a:0.##})";
	}

	public static class Time
	{
		public static float deltaTime, timeScale = 1;
		internal static float time;
	}

	public static class PlayerPrefs
	{
		/// <summary>
		/// Unity stores prefs on disk across runs; here they live in memory only, hold ints only
		/// and last until DeleteAll.
		/// </summary>
		internal static SortedDictionary<string, int> ints = new SortedDictionary<string, int>();
		public static int GetInt(string key) => ints.TryGetValue(key, out var value) ? value : 0;
		public static void SetInt(string key, int value) => ints[key] = value;
		public static void DeleteAll() => ints.Clear();
	}

	public static class Application
	{
		public static int loadedLevel { get; internal set; } = -1;
		public static string loadedLevelName => loadedLevel < 0 ? "" : Engine.scenes[loadedLevel].name;
		public static void LoadLevel(int index) => Engine.next = index;
		public static void LoadLevel(string name) => LoadLevel(Engine.scenes.FindIndex(s => s.name == name));
	}

	public static class Debug
	{
		public static void Log(object message) => Console.Error.WriteLine(message);
	}

	public static class Random
	{
		static System.Random random = new System.Random();
		public static int Range(int min, int max) => random.Next(min, max);
	}

	public enum KeyCode { Escape }

	public static class Input
	{
		// There is no keyboard here.
		public static bool GetKeyUp(KeyCode key) => false;
	}

	public class AudioClip : Object
	{
		public AudioClip(string name)
		{
			this.name = name;
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip played;
		public void PlayOneShot(AudioClip clip) => played = clip;
		/// <summary>
		/// Unity's Stop halts playback; here it does nothing and played keeps the last clip.
		/// </summary>
		public void Stop() { }
	}

	public class Animator : Behaviour
	{
		public string state;
		public void Play(string stateName) => state = stateName;
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
	}

	public class Camera : Behaviour { }

	public class Collider : Component { }

	public class Collision
	{
		public GameObject gameObject;
		public ContactPoint[] contacts;
		public Transform transform => gameObject.transform;
	}

	public struct ContactPoint
	{
		public Vector3 point;
	}
}

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text = "";
	}

	public class Image : Behaviour
	{
		float fill = 1;
		public Color color = new Color(1, 1, 1, 1);

		public float fillAmount
		{
			get => fill;
			set => fill = Math.Clamp(value, 0, 1);
		}
	}
}
