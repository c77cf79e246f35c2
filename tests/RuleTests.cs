using UnityEngine;
using Xunit;

// The engine stand-in's scene is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RuleTests
{
	public RuleTests()
	{
		Levels.Setup();
		PlayerInfo.Reset();
	}

	private static void Load(int level)
	{
		Application.LoadLevel(level);
		PlayerLoop.Frame();
	}

	[Fact]
	public void PathEndsInZeroAndClosestPointIsOnTheAskedSide()
	{
		PathManager path = new GameObject("path").AddComponent<PathManager>();
		path.points = new Vector3[] { new Vector3(1, 1, 0), new Vector3(3, 1, 0), new Vector3(5, 2, 0) };
		Assert.Equal(new Vector3(5, 2, 0), path.GetNextPosition(2));
		Assert.Equal(Vector3.zero, path.GetNextPosition(3));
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
			damage[level] = new GameObject("walker").AddComponent<WalkingBehavior>().GetDamage();
		}
		Assert.Equal(new int[] { 1, 2, 2, 3 }, damage);
	}

	[Fact]
	public void HealthStopsAtZeroAndResetGivesThreeAgain()
	{
		Assert.Equal(1, PlayerInfo.ConsumeHealth(2));
		Assert.Equal(0, PlayerInfo.ConsumeHealth(3));
		PlayerInfo.Reset();
		Assert.Equal(3, PlayerInfo.Health);
	}
}
