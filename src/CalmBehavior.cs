/*
 * Walks the player along the points a PathManager hands out while the player is calm. Holding left
 * or right moves toward the current target point, and reversing or arriving steps the path index
 * down or up. Animator Direction values depend on whether the player was idle and which way it
 * faces. The camera can be tweened along by each frame's horizontal move. When the next index
 * yields Vector3.zero, Player.OnLevelComplete is called and movement stops.
 */
using UnityEngine;
using System.Collections;

public class CalmBehavior
{
	public enum Direction
	{
		Idle,
		Left,
		Right
	};

	private const float MIN_DISTANCE_TO_TARGET = 0.1f;
	private const float CAMERA_TWEEN_TIME_SEC = 0.1f;

	private GameObject playerObject;
	private Animator animator;
	private string currentAnimationState;

	private float speed = 2.0f;
	private Direction horizontalDirection = Direction.Right;
	private PathManager pathManager;
	private bool followCamera;
	private int pathIndex;
	private Vector3 target = Vector3.zero;
	private Hashtable cameraTweenArgs = new Hashtable();
	private bool isIdle = true;

	/// <summary>
	/// The player is snapped to path point 0 here, so the walk starts there whatever its scene
	/// position.
	/// </summary>
	public CalmBehavior()
	{
		pathManager = GameObject.Find("globals").GetComponent<PathManager>();
		playerObject = GameObject.FindGameObjectWithTag("Player");
		target = pathManager.GetNextPosition(pathIndex);
		playerObject.transform.position = target;
		animator = playerObject.GetComponent<Animator>();
		animator.SetInteger("Direction", AnimationTransitions.WALK_FORWARD_IDLE);
		cameraTweenArgs.Add("position", Vector3.zero);
		cameraTweenArgs.Add("time", CAMERA_TWEEN_TIME_SEC);
		cameraTweenArgs.Add("easetype", iTween.EaseType.easeInExpo);
	}

	public void Update(bool followCamera)
	{
		this.followCamera = followCamera;
		// update inputs
		ReadInputs();
	}

	private void ReadInputs()
	{
		if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow))
		{
			// Reversing swaps the facing and at once retargets the neighbouring point, so the
			// player turns back instead of finishing the current leg.
			if (horizontalDirection == Direction.Right)
			{
				SwitchDirection();
				SetNextDestination();
			}
			Move();
		}
		else if (Input.GetKeyUp(KeyCode.A) || Input.GetKeyUp(KeyCode.LeftArrow))
		{
			isIdle = true;
			animator.SetInteger ("Direction", AnimationTransitions.WALK_BACKWARD_IDLE);
		}

		if (Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow))
		{
			if (horizontalDirection == Direction.Left)
			{
				SwitchDirection();
				SetNextDestination();
			}
			Move();
		}
		else if (Input.GetKeyUp(KeyCode.D) || Input.GetKeyUp(KeyCode.RightArrow))
		{
			isIdle = true;
			animator.SetInteger("Direction", AnimationTransitions.WALK_FORWARD_IDLE);
		}

		if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow))
		{	
			Jump();
		}

		if (Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow))
		{	
			Crouch();
		}

		playerObject.transform.rotation = Quaternion.identity;
	}

	private void Move()
	{
		// A zero target marks the end of the path; nothing moves after it.
		if (target.Equals(Vector3.zero))
		{
			return;
		}

		// Checking arrival first means this frame's step already heads to the next point once
		// within 0.1 units.
		VerifyDestinationReached();

		Vector3 position = playerObject.transform.position;
		Vector3 direction = target - position;
		direction.Normalize();
		Vector3 velocity = direction * speed * Time.smoothDeltaTime;
		position += velocity;
		playerObject.transform.position = position;

		// The walk animation is triggered only on the first moving frame after idling; isIdle then
		// stays false until the key is released.
		if (isIdle)
		{
			if (horizontalDirection == Direction.Left)
			{
				animator.SetInteger("Direction", AnimationTransitions.IDLE_BACKWARD_WALK_BACKWARD);
			}
			else if (horizontalDirection == Direction.Right)
			{
				animator.SetInteger("Direction", AnimationTransitions.IDLE_FORWARD_WALK_FORWARD);
			}
		}
		isIdle = false;

		FollowCamera(velocity.x);
	}

	private void SwitchDirection()
	{
		if (horizontalDirection == Direction.Right)
		{
			horizontalDirection = Direction.Left;
			animator.Play("player_idle_backwards");
			if (isIdle)
			{
				animator.SetInteger("Direction", AnimationTransitions.IDLE_FORWARD_IDLE_BACKWARD);
			}
			else
			{
				animator.SetInteger("Direction", AnimationTransitions.WALK_FORWARD_IDLE_BACKWARD);
			}
		}
		else if (horizontalDirection == Direction.Left)
		{
			horizontalDirection = Direction.Right;
			animator.Play("player_idle_forward");
			if (isIdle)
			{
				animator.SetInteger("Direction", AnimationTransitions.IDLE_BACKWARD_IDLE_FORWARD);
			}
			else
			{
				animator.SetInteger("Direction", AnimationTransitions.WALK_BACKWARD_IDLE_FORWARD);
			}
		}
	}

	private void Jump()
	{
		animator.Play("player_jump");
	}

	private void Crouch()
	{
		animator.Play("player_crouch");
	}

	private void SetNextDestination()
	{
		if (horizontalDirection == Direction.Left)
		{
			pathIndex--;
		}
		else if (horizontalDirection == Direction.Right)
		{
			pathIndex++;
		}

		// Walking left from index 0 gives -1, clamped back to 0, so the target stays at the first
		// point.
		pathIndex = Mathf.Max(0, pathIndex);
		target = pathManager.GetNextPosition(pathIndex);
		if (target.Equals(Vector3.zero))
		{
			playerObject.GetComponent<Player>().OnLevelComplete();
		}
	}

	/// <summary>
	/// Arrival is any distance up to 0.1 units; at speed 2 and 60 frames per second a step is about
	/// 0.033 units, inside that radius.
	/// </summary>
	private void VerifyDestinationReached()
	{
		float magnitude = (target - playerObject.transform.position).magnitude;
		if (Mathf.Abs(magnitude) <= MIN_DISTANCE_TO_TARGET)
		{
			SetNextDestination();
		}
	}

	private void FollowCamera(float displacement)
	{
		if (!followCamera)
		{
			return;
		}
		// Each moving frame restarts a 0.1 second tween that shifts the camera x by that frame's
		// displacement.
		Vector3 position = Camera.main.transform.position;
		position.x += displacement;
		cameraTweenArgs["position"] = position;
		iTween.MoveTo(Camera.main.gameObject, cameraTweenArgs);
	}	
}
