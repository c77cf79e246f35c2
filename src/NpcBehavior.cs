/*
 * Base for NPC scripts. Awake finds the player, and Start then records the spawn point as the one
 * waypoint and subscribes to the player's state change. Update runs the calm behaviour only while
 * he is calm. LeavePath frees a spawn slot, and ShowDestoryEffect bursts blood just above the NPC.
 */
using UnityEngine;
using System;

public abstract class NpcBehavior : MonoBehaviour
{
	public const string LEVEL_BEACH = "beach";
	public const string LEVEL_CAVE = "cave";
	public const string LEVEL_POWERPLANT = "powerplant";
	public const string LEVEL_GRAVEYARD = "graveyard";

	protected Player player;
	protected Vector3[] waypoints;
	private bool hasLeftPath;

	public virtual void Awake()
	{
		player = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
	}

	public virtual void Start()
	{
		waypoints = new Vector3[] { transform.position };
		// Start relies on Awake having set player earlier in the same frame.
		player.SwitchStateEvent += OnPlayerStateChange;
	}

	public virtual void Update()
	{
		if (player.PlayerState == Player.State.Calm)
		{
			UpdateCalmBehavior();
		}
	}

	public virtual void UpdateCalmBehavior()
	{
	}

	public virtual void UpdateAngryBehavior()
	{
	}

	// The scripts call it before Destroy, and the engine calls it again.
	public virtual void OnDestroy()
	{
		// Removing a handler that is no longer subscribed does nothing, so the second call is
		// harmless.
		player.SwitchStateEvent -= OnPlayerStateChange;
	}

	public abstract int GetDamage();

	public abstract void OnPlayerStateChange(object sender, EventArgs args);

	protected void LeavePath(NpcSpawnController.NpcType type)
	{
		// The flag makes each NPC free its slot once, even if it leaves in several ways.
		if (hasLeftPath)
		{
			return;
		}
		hasLeftPath = true;
		GameObject.Find("globals").GetComponent<NpcSpawnController>().LeavePath(type);
	}

	protected void ShowDestoryEffect()
	{
		Vector3 position = transform.position;
		position.y += 0.1f;
		UnityEngine.Object effectPrefab = Resources.Load("bloodBurst");
		GameObject effectObject = Instantiate(effectPrefab, position, Quaternion.identity) as GameObject;
		effectObject.name = effectPrefab.name;
		Destroy(effectObject, effectObject.GetComponent<ParticleSystem>().duration);
	}
}
