/*
 * Every three seconds, puts a walker three path points ahead of the player while fewer than three
 * are on the path. The coroutine started in Start does the spawning, and NPCs free slots through
 * LeavePath.
 */
using UnityEngine;
using System.Collections;

public class NpcSpawnController : MonoBehaviour
{
	public enum NpcType
	{
		Walking
	};

	private const float SPAWN_TIME_SEC = 3.0f;
	private const int MAX_WALKERS = 3;
	private const int POINTS_AHEAD = 3;

	private int walkersOnPath;

	void Start()
	{
		StartCoroutine("SpawnRoutine");
	}

	public void LeavePath(NpcType type)
	{
		walkersOnPath--;
	}

	private IEnumerator SpawnRoutine()
	{
		PathManager pathManager = GetComponent<PathManager>();
		Transform playerTransform = GameObject.FindGameObjectWithTag("Player").transform;
		Object walkerPrefab = Resources.Load("walker");
		while (true)
		{
			yield return new WaitForSeconds(SPAWN_TIME_SEC);
			// With x = -6 the nearest point to the right is index 0, so 0 + 3 = 3 and the walker
			// goes to x = 0. GetClosestPathIndex gives 0 when no point lies to the right of the
			// player.
			int index = pathManager.GetClosestPathIndex(playerTransform.position, false) + POINTS_AHEAD;
			Vector3 position = pathManager.GetNextPosition(index);
			// Vector3.zero marks an index past the end. From index 9 onwards, 9 + 3 = 12 with 12
			// points, so nothing spawns.
			if (walkersOnPath < MAX_WALKERS && !position.Equals(Vector3.zero))
			{
				GameObject walker = Instantiate(walkerPrefab, position, Quaternion.identity) as GameObject;
				walker.name = walkerPrefab.name;
				walkersOnPath++;
			}
		}
	}
}
