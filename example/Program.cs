/*
 * Runs the game without the engine: Levels.Setup gives PlayerLoop the level names, hands it Build
 * as the scene builder and registers each prefab's setup in Resources. When a pending level loads,
 * PlayerLoop clears the scene and calls Build, which makes that level's path, camera, globals,
 * sounds and player from code. Main queues level 0 and then reads input lines, running each line's
 * frames with its keys held and printing Status after it. Count and Status read the live object
 * list, and the tests use them as well.
 */
using UnityEngine;
using System;

// Unity's part: the build's levels, each level's scene and the prefabs (blank placeholders).
public static class Levels
{
	/// <summary>
	/// Ordinary levels get 12 points, so x runs from -6 to 16; lastwalk gets half, 6 points, ending
	/// at x = 4.
	/// </summary>
	public const int PATH_POINTS = 12;
	public const float PATH_Y = -2.0f;

	public static void Setup()
	{
		// A level's index here is what Application.LoadLevel(int) takes, so "beach" is 0,
		// "lastwalk" 4 and "home" 5.
		PlayerLoop.levels = new string[] { "beach", "cave", "powerplant", "graveyard", "lastwalk", "home" };
		// PlayerLoop calls this after it empties the scene, so Build always starts from no
		// objects.
		PlayerLoop.buildLevel = Build;
		foreach (string blank in new string[] { "heart", "angermeter_outline", "angermeter_block1", "angermeter_block2", "angermeter_block3", "angermeter_block4", "angermeter_block5" })
		{
			// Count matches names by prefix, so "angermeter" counts the outline and all five
			// blocks: six at once.
			Resources.prefabs[blank] = prefab => prefab.AddComponent<SpriteRenderer>();
		}
		// NpcBehavior.ShowDestoryEffect uses this duration as the destroy delay, so each burst
		// lasts one second.
		Resources.prefabs["bloodBurst"] = prefab => prefab.AddComponent<ParticleSystem>().duration = 1.0f;
		Resources.prefabs["attackfx"] = prefab =>
		{
			prefab.tag = "spell";
			prefab.AddComponent<Animator>();
			// Two colliders of radius 0.5 touch once their centres are 1.0 apart or closer.
			prefab.AddComponent<Collider2D>().radius = 0.5f;
			prefab.AddComponent<Attack>();
		};
		Resources.prefabs["walker"] = prefab =>
		{
			prefab.tag = "npc";
			prefab.AddComponent<Animator>();
			prefab.AddComponent<Collider2D>().radius = 0.5f;
			prefab.AddComponent<WalkingBehavior>();
		};
	}

	// A path of points 2 apart, from x = -6; "home" is a title screen that no script here holds.
	public static void Build(string level)
	{
		if (level == "home")
		{
			return;
		}
		// On lastwalk the length is 12 / 2 = 6 points.
		Vector3[] path = new Vector3[level == "lastwalk" ? PATH_POINTS / 2 : PATH_POINTS];
		for (int i = 0; i < path.Length; i++)
		{
			// For example, i = 3 gives x = 2 * 3 - 6 = 0.
			path[i] = new Vector3(2 * i - 6, PATH_Y, 0);
		}
		// NpcBehavior.LeavePath and the tests find this object by the name "globals", so the name
		// must stay.
		GameObject globals = new GameObject("globals");
		globals.AddComponent<PathManager>().points = path;
		globals.AddComponent<Hud>();
		GameObject camera = new GameObject("Main Camera");
		// Camera.main finds the camera by this tag.
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		// The camera starts over the first point, at z = -10.
		camera.transform.position = new Vector3(path[0].x, 0, -10);

		if (level == "lastwalk")
		{
			// On lastwalk the last point is path[5], at x = 4.
			Place("endgametrigger", path[path.Length - 1]).AddComponent<Collider2D>().radius = 0.5f;
			foreach (string text in new string[] { "firsttext", "secondtext", "spacetostart" })
			{
				new GameObject(text).AddComponent<SpriteRenderer>().enabled = false;
			}
		}
		else
		{
			// The spawner reads PathManager from this same object, and that component was added
			// above.
			globals.AddComponent<NpcSpawnController>();
			new GameObject("audio").AddComponent<AudioHandler>();
			// AudioHandler.Play finds each sound by object name, so these names are the sound
			// names.
			foreach (string sound in new string[] { "fighting", "enemykilled", "playertransform", "playerattack", "playerhurt", "playerdead" })
			{
				new GameObject(sound).AddComponent<AudioSource>();
			}
			new GameObject("youdied").AddComponent<SpriteRenderer>().enabled = false;
			// path[9] is at x = 12. This branch never runs on lastwalk, so index 9 is always
			// within the 12 points.
			GameObject hazard = Place("hazard", path[PATH_POINTS - 3]);
			hazard.tag = "hazard";
			hazard.AddComponent<Collider2D>().radius = 0.3f;
		}

		// The player is built in the same call as the rest of the scene. When new scripts' Awake
		// runs in the next frame, FindGameObjectWithTag("Player") already finds him.
		GameObject player = Place("player", path[0]);
		player.tag = "Player";
		player.AddComponent<Animator>();
		player.AddComponent<Collider2D>().radius = 0.5f;
		player.AddComponent<Player>().followCamera = true;
	}

	private static GameObject Place(string name, Vector3 position)
	{
		GameObject placed = new GameObject(name);
		placed.transform.position = position;
		return placed;
	}

	public static int Count(string name)
	{
		// Prefix match: "walker" would also count any object whose name begins with "walker".
		return PlayerLoop.objects.FindAll(found => found.name.StartsWith(name)).Count;
	}

	public static string Status()
	{
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		// The home level is built with no player, so only the level and time are shown.
		if (player == null)
		{
			return string.Format("[{0} t={1:0.00}]", Application.loadedLevelName, Time.time);
		}
		Vector3 position = player.transform.position;
		Animator animator = player.GetComponent<Animator>();
		return string.Format("[{0} t={1:0.00}] player ({2:0.00}, {3:0.00}) {4} health {5} hearts {6} meter {7} animation {8}/{9} camera {10:0.00} walkers {11} effects {12}",
			Application.loadedLevelName, Time.time, position.x, position.y, player.GetComponent<Player>().PlayerState, PlayerInfo.Health,
			Count("heart"), Count("angermeter"), animator.state, animator.GetInteger("Direction"), Camera.main.transform.position.x,
			Count("walker"), Count("attackfx") + Count("bloodBurst"));
	}
}

// Reads lines of KEYS FRAMES ("D 120", "D+W 10", "- 60" for no key, "Space"), runs those frames and prints a status line.
public static class Program
{
	public static void Main()
	{
		Levels.Setup();
		// This only queues the level. Before the first frame loadedLevel is still 0, so
		// loadedLevelName reads "beach" and the loop below starts.
		Application.LoadLevel(0);
		string line;
		// The loop ends when home is loaded or input runs out.
		while (Application.loadedLevelName != "home" && (line = Console.ReadLine()) != null)
		{
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
			{
				continue;
			}
			// "-" holds no key. Names are joined by '+' and parsed without regard to case, so
			// "d+w" works. An unknown name throws and ends the run.
			KeyCode[] keys = words[0] == "-" ? new KeyCode[0] : Array.ConvertAll(words[0].Split('+'), key => Enum.Parse<KeyCode>(key, true));
			// With no count a line runs one frame. "D 120" holds D for 120 frames, two seconds.
			int frames = words.Length > 1 ? int.Parse(words[1]) : 1;
			// The loop stops in the middle of a line as soon as home has loaded.
			for (int i = 0; i < frames && Application.loadedLevelName != "home"; i++)
			{
				PlayerLoop.Frame(keys);
			}
			Console.WriteLine(Levels.Status());
		}
	}
}
