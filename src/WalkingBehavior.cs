/*
 * An npc that stands idle while the player is calm. While the player is angry, it walks along the
 * PathManager points toward the player's side. OnPlayerStateChange picks the direction and
 * starting index when the state switches, and Move then advances one point at a time that way.
 * Switching to calm tweens it back to waypoints[0]. Contact with a spell-tagged object destroys
 * both.
 */
using UnityEngine;

public class WalkingBehavior : NpcBehavior
{
	private const float MIN_DISTANCE_TO_TARGET = 0.1f;

	/// <summary>
	/// Idle leaves pathIndex unchanged in SetNextDestination, so an npc with no direction stays on
	/// its point.
	/// </summary>
	private CalmBehavior.Direction horizontalDirection = CalmBehavior.Direction.Idle;
	private float speed = 1.0f;
	private PathManager pathManager;
	/// <summary>
	/// Zero means no target yet; Move does nothing until the angry switch assigns one.
	/// </summary>
	private Vector3 target = Vector3.zero;
	private int pathIndex;
	private Animator animator;

	public override void Awake ()
	{
		base.Awake ();
		animator = GetComponent<Animator>();
		pathManager = GameObject.Find("globals").GetComponent<PathManager>();
	}

	// Use this for initialization
	public override void Start ()
	{	
		base.Start();
	}
	
	// Update is called once per frame
	public override void Update ()
	{
		base.Update();
		if (player.PlayerState == Player.State.Angry)
		{
			UpdateAngryBehavior();
		}
	}

	void OnTriggerEnter2D(Collider2D other) {
		if (other.CompareTag ("spell"))
		{	
			OnDestroy();
			Destroy(gameObject);
			Destroy (other.gameObject);
			GameObject.Find("audio").GetComponent<AudioHandler>().Play ("enemykilled");
			ShowDestoryEffect();
		}
	}	

	public override void UpdateCalmBehavior() 
	{
		base.UpdateCalmBehavior();
	}

	public override void UpdateAngryBehavior() 
	{
		base.UpdateAngryBehavior();
		Move();
	}

	public override int GetDamage ()
	{
		// Beach and any unlisted level deal 1, cave and powerplant 2, graveyard 3.
		int damage = 1;
		if (Application.loadedLevelName.Equals(LEVEL_BEACH))
		{
			damage = 1;
		}
		else if (Application.loadedLevelName.Equals(LEVEL_CAVE))
		{
			damage = 2;
		}
		else if (Application.loadedLevelName.Equals(LEVEL_POWERPLANT))
		{
			damage = 2;
		}
		else if (Application.loadedLevelName.Equals(LEVEL_GRAVEYARD))
		{
			damage = 3;
		}
		return damage;
	}

	public override void OnDestroy()
	{
		base.OnDestroy ();
		LeavePath(NpcSpawnController.NpcType.Walking);
	}

	private void Move()
	{
		if (target.Equals(Vector3.zero))
		{
			return;
		}

		VerifyDestinationReached();

		Vector3 position = transform.position;
		Vector3 direction = target - position;
		direction.Normalize();
		Vector3 velocity = direction * speed * Time.smoothDeltaTime;
		position += velocity;
		transform.position = position;
	}

	private void SetNextDestination()
	{
		if (horizontalDirection == CalmBehavior.Direction.Left)
		{
			pathIndex--;
		}
		else if (horizontalDirection == CalmBehavior.Direction.Right)
		{
			pathIndex++;
		}

		// Walking left past index 0 clamps back to 0, so the npc keeps targeting the first point.
		pathIndex = Mathf.Max(0, pathIndex);
		target = pathManager.GetNextPosition(pathIndex);
	}

	private void VerifyDestinationReached()
	{
		float magnitude = (target - transform.position).magnitude;
		if (Mathf.Abs(magnitude) <= MIN_DISTANCE_TO_TARGET)
		{
			SetNextDestination();
		}
	}

	public override void OnPlayerStateChange (object sender, System.EventArgs args)
	{
		if (player.PlayerState == Player.State.Calm)
		{
			animator.Play("walker_idle");
			horizontalDirection = CalmBehavior.Direction.Idle;
            iTween.MoveTo(gameObject, waypoints[0], 1.0f);
		}
		else if (player.PlayerState == Player.State.Angry)
		{
			// If the x positions are equal, neither branch runs and the previous direction is
			// kept.
			if (player.gameObject.transform.position.x < gameObject.transform.position.x)
			{
				horizontalDirection = CalmBehavior.Direction.Left;
				animator.Play("walker_backward");
			}
			else if (player.gameObject.transform.position.x > gameObject.transform.position.x)
			{
				horizontalDirection = CalmBehavior.Direction.Right;
				animator.Play("walker_forward");
			}

			// The index search is told whether the npc is heading left; the npc then heads for the
			// point at that index.
			pathIndex = pathManager.GetClosestPathIndex(transform.position, horizontalDirection == CalmBehavior.Direction.Left);
			target = pathManager.GetNextPosition(pathIndex);
		}
	}
}
