// Stand-in for the Unity engine (Unity 4/5 API), which cannot run here: only the members that the game's
// scripts, the example and the tests call, each in its plainest working form. PlayerLoop.cs runs the frames.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static Vector2 zero { get { return new Vector2(0, 0); } }

		public static implicit operator Vector3(Vector2 v)
		{
			return new Vector3(v.x, v.y, 0);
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

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 left { get { return new Vector3(-1, 0, 0); } }
		public static Vector3 right { get { return new Vector3(1, 0, 0); } }
		public static Vector3 up { get { return new Vector3(0, 1, 0); } }
		public static Vector3 down { get { return new Vector3(0, -1, 0); } }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }

		public void Normalize()
		{
			float length = magnitude;
			if (length > 0)
			{
				this = this * (1 / length);
			}
		}

		public static Vector3 operator +(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator -(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public static Vector3 operator *(Vector3 a, float d)
		{
			return new Vector3(a.x * d, a.y * d, a.z * d);
		}
	}

	public struct Quaternion
	{
		/// <summary>
		/// An empty value, unlike Unity's identity quaternion (0, 0, 0, 1).
		/// </summary>
		public static Quaternion identity { get { return new Quaternion(); } }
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
	}

	public static class Mathf
	{
		public static int Max(int a, int b)
		{
			return Math.Max(a, b);
		}

		public static float Abs(float f)
		{
			return Math.Abs(f);
		}
	}

	public static class Time
	{
		/// <summary>
		/// A constant 1/60 s, the step that each PlayerLoop.Frame adds to time; in Unity it is a
		/// smoothed measure of real frame times.
		/// </summary>
		public const float smoothDeltaTime = 1 / 60f;
		public static float time;
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}
	}

	public enum KeyCode
	{
		A, D, W, S, Space, LeftArrow, RightArrow, UpArrow, DownArrow
	}

	public static class Input
	{
		internal static HashSet<KeyCode> held = new HashSet<KeyCode>(), previous = new HashSet<KeyCode>();

		public static bool GetKey(KeyCode key)
		{
			return held.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return held.Contains(key) && !previous.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return !held.Contains(key) && previous.Contains(key);
		}
	}

	public class Object
	{
		public virtual string name { get; set; }

		// A prefab is built anew by the setup that Resources holds under its name.
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			// The clone keeps the prefab's name, where Unity appends "(Clone)". The setup
			// registered in Resources under that name then adds the clone's components.
			GameObject clone = new GameObject(original.name);
			clone.transform.position = position;
			Resources.prefabs[original.name](clone);
			return clone;
		}

		public static void Destroy(Object obj, float t = 0)
		{
			PlayerLoop.Destroy(obj, t);
		}
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		public readonly Transform transform = new Transform();
		internal readonly List<Component> components = new List<Component>();

		public GameObject(string name)
		{
			this.name = name;
			PlayerLoop.objects.Add(this);
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		public T GetComponent<T>() where T : class
		{
			return components.Find(component => component is T) as T;
		}

		public static GameObject Find(string name)
		{
			return PlayerLoop.objects.Find(gameObject => gameObject.name == name);
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			return PlayerLoop.objects.Find(gameObject => gameObject.tag == tag);
		}
	}

	public class Transform
	{
		public Vector3 position;
		public Quaternion rotation;
	}

	public class Component : Object
	{
		public GameObject gameObject;

		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public T GetComponent<T>() where T : class
		{
			return gameObject.GetComponent<T>();
		}

		public bool CompareTag(string tag)
		{
			return gameObject.tag == tag;
		}
	}

	public class MonoBehaviour : Component
	{
		internal bool started;

		// Runs the named method of this script as a coroutine, at once to its first yield.
		public void StartCoroutine(string methodName, object value = null)
		{
			System.Reflection.MethodInfo method = GetType().GetMethod(methodName, PlayerLoop.METHODS);
			object[] arguments = method.GetParameters().Length == 0 ? null : new object[] { value };
			PlayerLoop.Run(this, (System.Collections.IEnumerator)method.Invoke(this, arguments));
		}

		// Stops the coroutines of the named method that this script started.
		public void StopCoroutine(string methodName)
		{
			PlayerLoop.Stop(this, methodName);
		}
	}

	public class Animator : Component
	{
		public string state;
		private Dictionary<string, object> parameters = new Dictionary<string, object>();

		public void SetInteger(string name, int value)
		{
			parameters[name] = value;
		}

		public void SetBool(string name, bool value)
		{
			parameters[name] = value;
		}

		public int GetInteger(string name)
		{
			return parameters.TryGetValue(name, out object value) ? (int)value : 0;
		}

		public bool GetBool(string name)
		{
			return parameters.TryGetValue(name, out object value) && (bool)value;
		}

		public void Play(string stateName)
		{
			// This only records the state name. Parameters set on this Animator drive no
			// transitions, unlike Unity's state machine.
			state = stateName;
		}
	}

	public class AudioSource : Component
	{
		public bool isPlaying;

		public void Play()
		{
			// isPlaying stays true until Stop, where in Unity it turns false once the clip ends.
			// Here no sound is heard; a line is printed instead.
			isPlaying = true;
			Console.WriteLine("sound: " + name);
		}

		public void Stop()
		{
			isPlaying = false;
		}
	}

	public class SpriteRenderer : Component
	{
		public bool enabled = true;
		public Color color = new Color(1, 1, 1, 1);
	}

	public class ParticleSystem : Component
	{
		public float duration;
	}

	public class Camera : Component
	{
		public static Camera main { get { return GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>(); } }
	}

	// A circle: two colliders touch when their centres are no further apart than their radii together.
	public class Collider2D : Component
	{
		/// <summary>
		/// Unity's Collider2D base class has no radius; CircleCollider2D has one.
		/// </summary>
		public float radius;
	}

	public class WaitForSeconds
	{
		public readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public static class Resources
	{
		public static readonly Dictionary<string, Action<GameObject>> prefabs = new Dictionary<string, Action<GameObject>>();

		public static Object Load(string path)
		{
			return prefabs.ContainsKey(path) ? new Object { name = path } : null;
		}
	}

	public static class Application
	{
		public static int loadedLevel { get; internal set; }
		public static string loadedLevelName { get { return PlayerLoop.levels[loadedLevel]; } }

		public static void LoadLevel(int index)
		{
			PlayerLoop.levelToLoad = index;
		}

		public static void LoadLevel(string name)
		{
			LoadLevel(Array.IndexOf(PlayerLoop.levels, name));
		}
	}
}
