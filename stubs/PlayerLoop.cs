// Stand-in for Unity's player loop, for the example and the tests: Frame() is one frame of 1/60 s.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		internal const BindingFlags METHODS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		private const float EPSILON = 0.0001f;

		// The build's scenes by index, and what builds the scene of a name.
		public static string[] levels;
		public static Action<string> buildLevel;
		public static readonly List<GameObject> objects = new List<GameObject>();
		internal static int levelToLoad = -1;
		private static int frame;
		private static List<(MonoBehaviour owner, IEnumerator routine, float wake)> coroutines = new List<(MonoBehaviour, IEnumerator, float)>();
		private static Dictionary<Object, float> dueToDestroy = new Dictionary<Object, float>();
		private static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

		public static void Frame(params KeyCode[] keys)
		{
			LoadPendingLevel();
			Time.time = ++frame * Time.smoothDeltaTime;
			Input.previous = Input.held;
			Input.held = new HashSet<KeyCode>(keys);

			List<MonoBehaviour> scripts = Components<MonoBehaviour>();
			List<MonoBehaviour> fresh = scripts.FindAll(script => !script.started);
			fresh.ForEach(script => script.started = true);
			// Here Awake runs in the first frame after the script is added, just before Start;
			// Unity calls Awake as soon as the component is created.
			fresh.ForEach(script => Send(script, "Awake"));
			fresh.ForEach(script => Send(script, "Start"));
			scripts.ForEach(script => Send(script, "Update"));

			foreach (var coroutine in coroutines.FindAll(coroutine => coroutine.wake <= Time.time + EPSILON))
			{
				coroutines.Remove(coroutine);
				Run(coroutine.owner, coroutine.routine);
			}

			SendTriggers();

			foreach (KeyValuePair<Object, float> due in new List<KeyValuePair<Object, float>>(dueToDestroy))
			{
				if (due.Value <= Time.time + EPSILON)
				{
					dueToDestroy.Remove(due.Key);
					DestroyNow(due.Key);
				}
			}
			LoadPendingLevel();
		}

		internal static void Run(MonoBehaviour owner, IEnumerator routine)
		{
			try
			{
				if (routine.MoveNext())
				{
					WaitForSeconds wait = routine.Current as WaitForSeconds;
					// Any other yield sets the wake time to now. A routine started in this frame's
					// Start or Update therefore resumes in this same frame, whereas Unity resumes
					// a yield of null in the next frame and waits for a yielded nested coroutine
					// to finish.
					coroutines.Add((owner, routine, Time.time + (wait == null ? 0 : wait.seconds)));
				}
			}
			catch (Exception e)
			{
				Console.WriteLine(e);
			}
		}

		// A coroutine's enumerator is the compiler's class "<MethodName>d__N".
		internal static void Stop(MonoBehaviour owner, string methodName)
		{
			coroutines.RemoveAll(coroutine => coroutine.owner == owner && coroutine.routine.GetType().Name.StartsWith("<" + methodName + ">"));
		}

		internal static void Destroy(Object target, float delay)
		{
			float due = Time.time + delay;
			dueToDestroy[target] = dueToDestroy.TryGetValue(target, out float earlier) ? Math.Min(earlier, due) : due;
		}

		private static void DestroyNow(Object target)
		{
			GameObject gameObject = target as GameObject;
			Component component = target as Component;
			if (gameObject != null && objects.Remove(gameObject))
			{
				gameObject.components.ForEach(script => Send(script, "OnDestroy"));
			}
			else if (component != null && component.gameObject.components.Remove(component))
			{
				Send(component, "OnDestroy");
			}
			coroutines.RemoveAll(coroutine => coroutine.owner == target || coroutine.owner.gameObject == target);
		}

		// A trigger message goes to both sides of every pair of colliders that begins to overlap.
		private static void SendTriggers()
		{
			List<Collider2D> colliders = Components<Collider2D>();
			HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
			for (int i = 0; i < colliders.Count; i++)
			{
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider2D a = colliders[i], b = colliders[j];
					if ((a.transform.position - b.transform.position).magnitude > a.radius + b.radius)
					{
						continue;
					}
					now.Add((a, b));
					if (!touching.Contains((a, b)))
					{
						// Only the entering message is sent; Unity also sends OnTriggerStay2D and
						// OnTriggerExit2D.
						a.gameObject.components.ForEach(script => Send(script, "OnTriggerEnter2D", b));
						b.gameObject.components.ForEach(script => Send(script, "OnTriggerEnter2D", a));
					}
				}
			}
			touching = now;
		}

		private static void LoadPendingLevel()
		{
			if (levelToLoad < 0)
			{
				return;
			}
			objects.Clear();
			coroutines.Clear();
			dueToDestroy.Clear();
			touching.Clear();
			Application.loadedLevel = levelToLoad;
			levelToLoad = -1;
			buildLevel(Application.loadedLevelName);
		}

		private static List<T> Components<T>() where T : Component
		{
			List<T> found = new List<T>();
			objects.ForEach(gameObject => found.AddRange(gameObject.components.FindAll(component => component is T).ConvertAll(component => (T)component)));
			return found;
		}

		// Sends a message as Unity does: to a script that has the method; an exception is printed, and the frame goes on.
		private static void Send(Component script, string message, params object[] arguments)
		{
			MethodInfo method = script.GetType().GetMethod(message, METHODS);
			try
			{
				method?.Invoke(script, arguments.Length == 0 ? null : arguments);
			}
			catch (TargetInvocationException e)
			{
				Console.WriteLine(e.InnerException);
			}
		}
	}
}
