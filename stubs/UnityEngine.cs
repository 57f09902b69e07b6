// Plain stand-in for the Unity engine: only what src/ and the start call, with plain maths in place
// of Unity's physics and rendering, and EngineLoop.Frame in place of the player's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class SerializeField : Attribute
	{
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);

		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => a + b * -1;
		public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
		public float magnitude => Mathf.Sqrt(Dot(this, this));
		public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
		public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
	}

	/// <summary>
	/// Keeps the Euler angles only.
	/// </summary>
	public struct Quaternion
	{
		public Vector3 eulerAngles;

		public static Quaternion Euler(Vector3 v) => new Quaternion { eulerAngles = v };
	}

	public struct Color
	{
		public float r, g, b, a;

		public static Color red => new Color { r = 1, a = 1 };
	}

	public record struct Rect(float x, float y, float width, float height);

	public enum FontStyle { Normal, Bold }

	public class GUIStyleState
	{
		public Color textColor;
	}

	public class GUIStyle
	{
		public int fontSize;
		public FontStyle fontStyle;
		public GUIStyleState normal = new GUIStyleState();
	}

	public static class Mathf
	{
		public static float Sqrt(float f) => MathF.Sqrt(f);
		public static float Abs(float f) => MathF.Abs(f);
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
	}

	/// <summary>
	/// Keeps the texts drawn in this frame.
	/// </summary>
	public static class GUI
	{
		public static List<string> labels = new List<string>();

		public static void Label(Rect position, string text, GUIStyle style = null) => labels.Add(text);
	}

	public static class Screen
	{
		public static int width = 960, height = 640;
	}

	public enum RuntimePlatform { LinuxPlayer, Android, IPhonePlayer }

	/// <summary>
	/// LoadLevel destroys every object of the scene and runs the builder registered in levels.
	/// </summary>
	public static class Application
	{
		public static RuntimePlatform platform;
		public static string loadedLevelName;
		public static Dictionary<string, Action> levels = new Dictionary<string, Action>();

		public static void LoadLevel(string name)
		{
			GameObject.all.ToList().ForEach(Object.Destroy);
			loadedLevelName = name;
			// The builder runs at once inside this call, while Unity finishes a scene load only in
			// the next frame.
			levels[name]();
		}
	}

	public enum TouchPhase { Began, Ended }

	public record struct Touch(TouchPhase phase, Vector3 position);

	/// <summary>
	/// The start sets the input for one frame.
	/// </summary>
	public static class Input
	{
		public static Touch[] touches = new Touch[0];
		public static Vector3 mousePosition;
		public static bool mouseDown;

		public static int touchCount => touches.Length;
		/// <summary>
		/// The button argument is ignored, so every button reads the one mouseDown flag, where
		/// Unity reports each button separately.
		/// </summary>
		public static bool GetMouseButtonDown(int button) => mouseDown;
	}

	public static class Time
	{
		public static float deltaTime, time;
	}

	/// <summary>
	/// Kept in memory for the run.
	/// </summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values = new Dictionary<string, object>();

		public static string GetString(string key) => values.GetValueOrDefault(key) as string ?? "";
		public static int GetInt(string key) => values.GetValueOrDefault(key) is int i ? i : 0;
		public static void SetString(string key, string value) => values[key] = value;
		public static void SetInt(string key, int value) => values[key] = value;
		public static void DeleteAll() => values.Clear();
	}

	public static class AudioListener
	{
		public static float volume = 1;
	}

	public class Object
	{
		bool destroyed;

		public virtual string name { get; set; }

		public static implicit operator bool(Object o) => o != null && !o.destroyed;

		/// <summary>
		/// Takes effect at once, with the object's components and children.
		/// </summary>
		public static void Destroy(Object o)
		{
			o.destroyed = true;
			if (o is GameObject g)
			{
				GameObject.all.Remove(g);
				g.components.ForEach(Destroy);
				g.transform.children.ToList().ForEach(Destroy);
			}
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject copy = Copy((GameObject)original, null);
			copy.name += "(Clone)";
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			// The clone is always made active here; Unity gives it the original's active state, so
			// an inactive prefab gives an inactive clone.
			copy.SetActive(true);
			return copy;
		}

		static GameObject Copy(GameObject original, Transform parent)
		{
			GameObject copy = new GameObject(original.name) { activeSelf = original.activeSelf };
			copy.components.Clear();
			foreach (Component c in original.components)
			{
				Component n = copy.AddComponent(c.GetType());
				for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						f.SetValue(n, f.GetValue(c));
					}
				}
			}
			copy.transform = copy.GetComponent<Transform>();
			copy.transform.parent = parent;
			foreach (GameObject child in original.transform.children)
			{
				Copy(child, copy.transform);
			}
			return copy;
		}

		public static T FindObjectOfType<T>() => GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).FirstOrDefault();
	}

	public class Texture : Object
	{
	}

	public class GameObject : Object
	{
		/// <summary>
		/// Every live object of the scene, prefabs included, in the order they were made.
		/// </summary>
		public static List<GameObject> all = new List<GameObject>();

		public List<Component> components = new List<Component>();
		public Transform transform;
		public bool activeSelf = true;

		public GameObject(string name)
		{
			this.name = name;
			all.Add(this);
			transform = AddComponent<Transform>();
		}

		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value) => activeSelf = value;
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public T GetComponent<T>() => GetComponents<T>().FirstOrDefault();
		public T[] GetComponents<T>() => components.OfType<T>().ToArray();
		public static GameObject Find(string name) => all.FirstOrDefault(g => g.activeInHierarchy && g.name == name);
	}

	public class Component : Object
	{
		public GameObject gameObject;

		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public T GetComponent<T>() => gameObject.GetComponent<T>();
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		public bool awoken, started;

		public void StartCoroutine(IEnumerator routine) => EngineLoop.Step(this, routine);
	}

	public record WaitForSeconds(float seconds);

	public class Transform : Component
	{
		public Transform parent;
		public Vector3 localPosition;
		public Quaternion rotation;
		public Vector3 localScale = new Vector3(1, 1, 1);

		public Vector3 position
		{
			// Parent rotation and scale are ignored, unlike Unity, which applies both to the local
			// position.
			get => parent == null ? localPosition : parent.position + localPosition;
			set => localPosition = parent == null ? value : value - parent.position;
		}

		public Vector3 eulerAngles
		{
			// Angles come back as stored, without Unity's wrapping into 0 to 360, so Rotate can
			// push y past 360.
			get => rotation.eulerAngles;
			set => rotation = Quaternion.Euler(value);
		}

		/// <summary>
		/// Only the y angle counts here; Unity's forward follows the full rotation.
		/// </summary>
		public Vector3 forward => new Vector3(MathF.Sin(eulerAngles.y * MathF.PI / 180), 0, MathF.Cos(eulerAngles.y * MathF.PI / 180));
		public GameObject[] children => GameObject.all.Where(g => g.transform.parent == this).ToArray();

		public Transform FindChild(string name) => children.FirstOrDefault(g => g.name == name)?.transform;
		public void Rotate(float x, float y, float z) => eulerAngles += new Vector3(x, y, z);
	}

	/// <summary>
	/// Orthographic, looking along its forward.
	/// </summary>
	public class Camera : Behaviour
	{
		public float orthographicSize = 5;

		/// <summary>
		/// Takes the first active camera of any tag, where Unity wants an enabled camera tagged
		/// MainCamera.
		/// </summary>
		public static Camera main => FindObjectOfType<Camera>();

		public Ray ScreenPointToRay(Vector3 point)
		{
			float unit = 2 * orthographicSize / Screen.height;
			Vector3 forward = transform.forward;
			Vector3 right = new Vector3(forward.z, 0, -forward.x) * ((point.x - Screen.width / 2f) * unit);
			return new Ray(transform.position + right + new Vector3(0, (point.y - Screen.height / 2f) * unit, 0), forward);
		}
	}

	/// <summary>
	/// The direction is kept as given, whereas Unity's Ray normalizes it; Raycast here needs a unit
	/// direction for its distances to be right.
	/// </summary>
	public record struct Ray(Vector3 origin, Vector3 direction);

	public struct RaycastHit
	{
		public Collider collider;
		public float distance;
	}

	/// <summary>
	/// A sphere of radius round its object.
	/// </summary>
	public class Collider : Component
	{
		public float radius = 1;
	}

	public static class Physics
	{
		/// <summary>
		/// The nearest active collider that the ray enters; one that holds the ray's origin is not hit.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = float.PositiveInfinity)
		{
			hit = default;
			foreach (Collider c in GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Collider>()))
			{
				Vector3 toCentre = c.transform.position - ray.origin;
				float along = Vector3.Dot(toCentre, ray.direction);
				float across = Vector3.Dot(toCentre, toCentre) - along * along;
				float distance = along - Mathf.Sqrt(c.radius * c.radius - across);
				if (toCentre.magnitude > c.radius && along > 0 && across <= c.radius * c.radius && distance <= maxDistance && (hit.collider == null || distance < hit.distance))
				{
					hit = new RaycastHit { collider = c, distance = distance };
				}
			}
			return hit.collider != null;
		}
	}

	/// <summary>
	/// The player's loop: each call runs one frame of the given length.
	/// </summary>
	public static class EngineLoop
	{
		static List<(MonoBehaviour owner, float due, IEnumerator routine)> routines = new List<(MonoBehaviour, float, IEnumerator)>();

		public static void Frame(float seconds)
		{
			Time.deltaTime = seconds;
			Time.time += seconds;
			GUI.labels.Clear();
			Run(b => !b.awoken, b => b.awoken = true, "Awake");
			Run(b => b.enabled && !b.started, b => b.started = true, "Start");
			// FixedUpdate runs once per frame with the frame's deltaTime, where Unity runs it on a
			// fixed timestep, zero or more times a frame.
			Run(b => b.enabled, null, "FixedUpdate");
			Run(b => b.enabled, null, "Update");
			foreach (var r in routines.ToList().Where(r => !r.owner || r.due <= Time.time))
			{
				routines.Remove(r);
				if (r.owner)
				{
					Step(r.owner, r.routine);
				}
			}
			Run(b => b.enabled, null, "LateUpdate");
			Run(b => b.enabled, null, "OnGUI");
			Input.touches = new Touch[0];
			Input.mouseDown = false;
		}

		static void Run(Func<MonoBehaviour, bool> due, Action<MonoBehaviour> mark, string method)
		{
			foreach (MonoBehaviour b in GameObject.all.SelectMany(g => g.GetComponents<MonoBehaviour>()).ToList())
			{
				if (b && b.gameObject.activeInHierarchy && due(b))
				{
					mark?.Invoke(b);
					b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(b, null);
				}
			}
		}

		public static void Step(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine.MoveNext())
			{
				routines.Add((owner, Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0), routine));
			}
		}
	}
}
