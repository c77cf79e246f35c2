using UnityEngine;
using Xunit;

// The engine stand-in's scene is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
	/// <summary>
	/// One frame in seconds: Play(FRAME) runs Round(1/60 * 60) = 1 frame.
	/// </summary>
	private const float FRAME = 1 / 60f;

	public GameTests()
	{
		Levels.Setup();
		// Health carries over between loads, so each test must start from a reset.
		PlayerInfo.Reset();
	}

	private static void Load(int level)
	{
		Application.LoadLevel(level);
		// That frame builds the queued level first, then runs its new scripts' Awake, Start and
		// Update.
		PlayerLoop.Frame();
	}

	private static void Play(float seconds, params KeyCode[] keys)
	{
		// Rounding keeps spans exact: 0.2 s is 12 frames and 1.3 s is 78.
		for (int i = 0; i < System.Math.Round(seconds * 60); i++)
		{
			PlayerLoop.Frame(keys);
		}
	}

	private static GameObject PlayerObject { get { return GameObject.FindGameObjectWithTag("Player"); } }
	private static Player.State State { get { return PlayerObject.GetComponent<Player>().PlayerState; } }

	private static bool Played(string sound)
	{
		return GameObject.Find(sound).GetComponent<AudioSource>().isPlaying;
	}

	private static GameObject Place(string prefab, Vector3 position)
	{
		// The clone keeps the prefab's name, so Count and Find see it. Its scripts first run in
		// the next frame.
		return Object.Instantiate(Resources.Load(prefab), position, Quaternion.identity) as GameObject;
	}

	// The hazard put under the player: he is angry at the end of the frame.
	private static void Anger()
	{
		GameObject.Find("hazard").transform.position = PlayerObject.transform.position;
		PlayerLoop.Frame();
	}

	private static void AssertNear(Vector3 expected, Vector3 actual)
	{
		// The message shows x and y only, but the distance includes z.
		Assert.True((expected - actual).magnitude < 0.1f, string.Format("({0}, {1}) is not near ({2}, {3})", actual.x, actual.y, expected.x, expected.y));
	}

	[Fact]
	public void CalmWalkFollowsThePathWithTheCameraAndStaysAtTheFirstPoint()
	{
		Load(0);
		Animator animator = PlayerObject.GetComponent<Animator>();
		// Holding A at the first point keeps him there, facing backwards.
		Play(0.5f, KeyCode.A);
		Assert.Equal("player_idle_backwards", animator.state);
		AssertNear(new Vector3(-6, Levels.PATH_Y, 0), PlayerObject.transform.position);
		// One second of RightArrow takes him one path point on, from x = -6 to -4.
		Play(1, KeyCode.RightArrow);
		Assert.Equal("player_idle_forward", animator.state);
		Assert.Equal(AnimationTransitions.IDLE_FORWARD_WALK_FORWARD, animator.GetInteger("Direction"));
		AssertNear(new Vector3(-4, Levels.PATH_Y, 0), PlayerObject.transform.position);
		Play(0.2f);
		Assert.Equal(AnimationTransitions.WALK_FORWARD_IDLE, animator.GetInteger("Direction"));
		AssertNear(new Vector3(-4, 0, -10), Camera.main.transform.position);
		// With following off, the camera stays at -4 while he walks on.
		PlayerObject.GetComponent<Player>().followCamera = false;
		Play(1, KeyCode.D);
		AssertNear(new Vector3(-4, 0, -10), Camera.main.transform.position);
		PlayerObject.GetComponent<Player>().followCamera = true;
		Play(1, KeyCode.A);
		Play(0.2f);
		AssertNear(new Vector3(-6, 0, -10), Camera.main.transform.position);
	}

	[Fact]
	public void WalkingPastTheLastPointLoadsTheNextLevel()
	{
		Load(0);
		Object.Destroy(GameObject.Find("hazard"));
		// Both are destroyed at the end of the next frame, which also drops the spawner's
		// coroutine.
		Object.Destroy(GameObject.Find("globals").GetComponent<NpcSpawnController>());
		// 10.5 s of D still leaves him on beach, and one second more loads cave.
		Play(10.5f, KeyCode.D);
		Assert.Equal("beach", Application.loadedLevelName);
		Play(1, KeyCode.D);
		Assert.Equal("cave", Application.loadedLevelName);
	}

	[Fact]
	public void HeartsShowTheHealthThatCarriesOverBetweenLevels()
	{
		Load(0);
		// Full health shows 3 hearts. After one point is lost, cave shows 2, and lastwalk (index
		// 4) shows none.
		Assert.Equal(3, Levels.Count("heart"));
		PlayerInfo.ConsumeHealth(1);
		Load(1);
		Assert.Equal(2, Levels.Count("heart"));
		Load(4);
		Assert.Equal(0, Levels.Count("heart"));
	}

	[Fact]
	public void TouchingAnNpcWhileCalmMakesHimAngryAndTheNpcsHearIt()
	{
		Load(0);
		// The toucher overlaps the player from its first frame; the listener stands far off at x =
		// 4.
		GameObject toucher = Place("walker", PlayerObject.transform.position);
		GameObject listener = Place("walker", new Vector3(4, Levels.PATH_Y, 0));
		PlayerLoop.Frame();
		Assert.Equal(Player.State.Angry, State);
		Assert.True(PlayerObject.GetComponent<Animator>().GetBool("transform"));
		// Six is the outline plus five blocks.
		Assert.Equal(6, Levels.Count("angermeter"));
		Assert.True(Played("enemykilled") && Played("playertransform"));
		Assert.DoesNotContain(toucher, PlayerLoop.objects);
		// Fighting starts, and the listener begins to move, between 1.1 s and 1.3 s after the
		// anger.
		Play(1.1f);
		Assert.False(Played("fighting"));
		Assert.Null(listener.GetComponent<Animator>().state);
		Play(0.2f);
		Assert.True(Played("fighting"));
		Assert.Equal("walker_backward", listener.GetComponent<Animator>().state);
	}

	[Fact]
	public void AttacksFlyFromAboveThePlayerOneAtATime()
	{
		Load(0);
		Anger();
		// 1.3 s lets the transformation finish before any attack.
		Play(1.3f);
		Vector3 above = PlayerObject.transform.position + Vector3.up * 0.5f;
		// Letter and arrow keys are mixed to check both kinds.
		KeyCode[] keys = { KeyCode.A, KeyCode.RightArrow, KeyCode.W, KeyCode.DownArrow };
		Vector3[] ways = { Vector3.left, Vector3.right, Vector3.up, Vector3.down };
		int[] attacks = { AnimationTransitions.ATTACK_LEFT, AnimationTransitions.ATTACK_RIGHT, AnimationTransitions.ATTACK_UP, AnimationTransitions.ATTACK_DOWN };
		for (int i = 0; i < keys.Length; i++)
		{
			Play(FRAME, keys[i]);
			GameObject attack = PlayerLoop.objects.FindLast(found => found.name == "attackfx");
			AssertNear(above, attack.transform.position);
			Assert.Equal(attacks[i], PlayerObject.GetComponent<Animator>().GetInteger("attack"));
			// A different key in the very next frame makes no new attack.
			Play(FRAME, keys[(i + 1) % keys.Length]);
			Assert.Same(attack, PlayerLoop.objects.FindLast(found => found.name == "attackfx"));
			Play(0.5f);
			// By this point the attack has flown 1.55 units in its direction.
			AssertNear(above + ways[i] * 1.55f, attack.transform.position);
		}
		Assert.True(Played("playerattack"));
		Play(1.6f);
		Assert.Equal(0, Levels.Count("attackfx"));
	}

	[Fact]
	public void WalkersComeAtTheAngryPlayerAndGoBackWhenHeIsCalm()
	{
		Load(0);
		Vector3 start = new Vector3(30, Levels.PATH_Y, 0);
		// x = 30 lies beyond the path's last point at 16.
		GameObject walker = Place("walker", start);
		Anger();
		Play(3);
		Assert.InRange(walker.transform.position.x, 27, 29);
		// 25.1 s after the anger he is calm again, and the walker has gone back to where it
		// started.
		Play(22.1f);
		Assert.Equal(Player.State.Calm, State);
		AssertNear(start, walker.transform.position);
	}

	[Fact]
	public void AnAttackThatReachesAWalkerDestroysBoth()
	{
		Load(0);
		// The walker stands at x = -2, ahead of the player on his right, where an attack sent with
		// D reaches it.
		Place("walker", new Vector3(-2, Levels.PATH_Y, 0));
		Anger();
		Play(1.3f);
		Play(0.9f, KeyCode.D);
		Assert.Equal(0, Levels.Count("walker"));
		Assert.Equal(0, Levels.Count("attackfx"));
		Assert.Equal(1, Levels.Count("bloodBurst"));
		Assert.True(Played("enemykilled"));
	}

	[Fact]
	public void WalkersReachingTheAngryPlayerTakeHisHeartsUntilHeDies()
	{
		// In cave a walker deals 2, so health goes 3 to 1, and the second walker's 2 stops it at
		// 0.
		Load(1);
		Anger();
		Place("walker", PlayerObject.transform.position);
		PlayerLoop.Frame();
		Assert.Equal(1, PlayerInfo.Health);
		Assert.Equal(1, Levels.Count("heart"));
		Assert.Equal(1, Levels.Count("bloodBurst"));
		Assert.True(Played("playerhurt"));
		Assert.False(Played("playerdead"));
		Place("walker", PlayerObject.transform.position);
		PlayerLoop.Frame();
		Assert.Equal(0, PlayerInfo.Health);
		Assert.True(Played("playerdead"));
		Assert.True(PlayerObject.GetComponent<Animator>().GetBool("dead"));
		Assert.True(GameObject.Find("youdied").GetComponent<SpriteRenderer>().enabled);
		// Death leaves him in cave until between 4.9 s and 5.1 s, when home loads.
		Play(4.9f);
		Assert.Equal("cave", Application.loadedLevelName);
		Play(0.2f);
		Assert.Equal("home", Application.loadedLevelName);
	}

	[Fact]
	public void AngerCoolsDownInTwentyFourSecondsAndNpcsAreIgnoredForOneMore()
	{
		Load(0);
		Anger();
		Play(4.9f);
		Assert.Equal(6, Levels.Count("angermeter"));
		Play(0.2f);
		Assert.Equal(5, Levels.Count("angermeter"));
		// 4.9 + 0.2 + 18.8 = 23.9 s still angry; by 24.1 s he is calm.
		Play(18.8f);
		Assert.Equal(Player.State.Angry, State);
		Assert.True(Played("fighting"));
		Play(0.2f);
		Assert.Equal(Player.State.Calm, State);
		Assert.False(Played("fighting"));
		// This walker stays on him and is never touched again, since a trigger fires only when an
		// overlap begins; so a new walker is placed below.
		GameObject ignored = Place("walker", PlayerObject.transform.position);
		Play(0.9f);
		Assert.Equal(Player.State.Calm, State);
		Assert.Contains(ignored, PlayerLoop.objects);
		Play(0.2f);
		int meter = Levels.Count("angermeter");
		Place("walker", PlayerObject.transform.position);
		PlayerLoop.Frame();
		Assert.Equal(Player.State.Angry, State);
		// The hazard touched while angry, before the transform ends, calms him and ends that anger's cool-down.
		GameObject hazard = GameObject.Find("hazard");
		// The hazard is moved off first so that Anger makes a fresh overlap.
		hazard.transform.position = new Vector3(100, 100, 0);
		Play(0.5f);
		Anger();
		Assert.Equal(Player.State.Calm, State);
		Play(1.1f);
		Assert.False(Played("fighting"));
		Assert.Equal(meter, Levels.Count("angermeter"));
		hazard.transform.position = new Vector3(100, 100, 0);
		// One frame apart ends the overlap, so the next Anger counts as a new touch.
		PlayerLoop.Frame();
		Anger();
		Play(4);
		Assert.Equal(meter + 6, Levels.Count("angermeter"));
		// Calm again with no walker left to hear it: NPCs anger him again after a second.
		PlayerLoop.objects.FindAll(found => found.tag == "npc").ForEach(npc => Object.Destroy(npc));
		// The spawner goes too, so no walker appears during the 21.1 s.
		Object.Destroy(GameObject.Find("globals").GetComponent<NpcSpawnController>());
		Play(21.1f);
		Assert.Equal(Player.State.Calm, State);
		Place("walker", PlayerObject.transform.position);
		PlayerLoop.Frame();
		Assert.Equal(Player.State.Angry, State);
	}

	[Fact]
	public void TheEndGameTriggerStopsHimAndSpaceThenGoesHome()
	{
		// On lastwalk the path ends at x = 4, at the end-game trigger.
		Load(4);
		Play(5, KeyCode.D);
		float stop = PlayerObject.transform.position.x;
		Play(FRAME, KeyCode.Space);
		Play(6, KeyCode.D);
		Assert.Equal(stop, PlayerObject.transform.position.x);
		// The third argument is the number of decimal places compared.
		Assert.Equal(1, GameObject.Find("firsttext").GetComponent<SpriteRenderer>().color.a, 1);
		Assert.False(GameObject.Find("secondtext").GetComponent<SpriteRenderer>().enabled);
		Play(6);
		Assert.True(GameObject.Find("spacetostart").GetComponent<SpriteRenderer>().enabled);
		Assert.Equal("lastwalk", Application.loadedLevelName);
		Play(FRAME, KeyCode.Space);
		Assert.Equal("home", Application.loadedLevelName);
	}

	[Fact]
	public void WalkersSpawnAheadOfThePlayerUpToThree()
	{
		Load(0);
		// x = 16 is index 11, and 11 + 3 is past the end, so nothing spawns.
		PlayerObject.transform.position = new Vector3(16, Levels.PATH_Y, 0);
		Play(3.1f);
		Assert.Equal(0, Levels.Count("walker"));
		PlayerObject.transform.position = new Vector3(-6, Levels.PATH_Y, 0);
		// From x = -6 the spawn point is index 0 + 3, at x = 0.
		Play(3);
		AssertNear(new Vector3(0, Levels.PATH_Y, 0), GameObject.Find("walker").transform.position);
		Play(6);
		Assert.Equal(3, Levels.Count("walker"));
		GameObject.Find("walker").transform.position = PlayerObject.transform.position;
		Play(6);
		Assert.Equal(3, Levels.Count("walker"));
	}

	[Fact]
	public void WJumpsAndSCrouchesWhileCalm()
	{
		Load(0);
		Play(FRAME, KeyCode.W);
		Assert.Equal("player_jump", PlayerObject.GetComponent<Animator>().state);
		Play(FRAME, KeyCode.S);
		Assert.Equal("player_crouch", PlayerObject.GetComponent<Animator>().state);
	}

	[Fact]
	public void PathEndsInZeroAndClosestPointIsOnTheAskedSide()
	{
		// The path is built by hand, so no level or frame is needed.
		PathManager path = new GameObject("path").AddComponent<PathManager>();
		path.points = new Vector3[] { new Vector3(1, 1, 0), new Vector3(3, 1, 0), new Vector3(5, 2, 0) };
		Assert.Equal(new Vector3(5, 2, 0), path.GetNextPosition(2));
		Assert.Equal(Vector3.zero, path.GetNextPosition(3));
		// At x 3.9 looking left, index 0 is 2.9 away and index 1 is 0.9, so 1 wins. At 3.1 looking
		// right, only (5, 2) qualifies. At 3 looking right, index 1 counts too, at distance 0.
		Assert.Equal(1, path.GetClosestPathIndex(new Vector3(3.9f, 1, 0), true));
		Assert.Equal(2, path.GetClosestPathIndex(new Vector3(3.1f, 1, 0), false));
		Assert.Equal(1, path.GetClosestPathIndex(new Vector3(3, 1, 0), false));
	}

	[Fact]
	public void WalkerDamageGrowsWithTheLevel()
	{
		int[] damage = new int[4];
		for (int level = 0; level < 4; level++)
		{
			Load(level);
			// A new walker in each level from beach to graveyard; damage is read without running a
			// frame.
			damage[level] = new GameObject("walker").AddComponent<WalkingBehavior>().GetDamage();
		}
		Assert.Equal(new int[] { 1, 2, 2, 3 }, damage);
	}

	[Fact]
	public void HealthStopsAtZeroAndResetGivesThreeAgain()
	{
		// ConsumeHealth returns what is left: 3 - 2 = 1, then 1 - 3 stops at 0.
		Assert.Equal(1, PlayerInfo.ConsumeHealth(2));
		Assert.Equal(0, PlayerInfo.ConsumeHealth(3));
		PlayerInfo.Reset();
		Assert.Equal(3, PlayerInfo.Health);
	}
}
