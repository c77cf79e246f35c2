/*
 * Turns directional key presses in the angry state into attacks. Each press sets the player's
 * animator to an attack and asks Player to lock input for 0.12 seconds. It also spawns a moving
 * effect and plays a sound. Player calls Update only in the angry state and only while no such
 * lock is active, so the lock set through BeginAnimation is what spaces attacks apart. The
 * constructor looks up the Player-tagged object and its Animator once, so that object must already
 * exist.
 */
using UnityEngine;

public class AngryBehavior
{
	/// <summary>
	/// Each lock lasts 0.12 seconds; BeginAnimation uses it to hold off further input and then
	/// restore an idle transition.
	/// </summary>
	private const float ATTACK_LEFT_TIME_SEC = 0.12f;
	private const float ATTACK_RIGHT_TIME_SEC = 0.12f;
	private const float ATTACK_UP_TIME_SEC = 0.12f;
	private const float ATTACK_DOWN_TIME_SEC = 0.12f;

	private GameObject playerObject;
	private Animator animator;
	private Object attackPrefab;

	public AngryBehavior()
	{
		attackPrefab = Resources.Load("attackfx");
		playerObject = GameObject.FindGameObjectWithTag ("Player");
		animator = playerObject.GetComponent<Animator>();
	}

	public void Update()
	{
		ReadInputs();
	}

	private void ReadInputs()
	{
		// The four checks are independent, so pressing two directions in the same frame fires two
		// attacks and starts two locks.
		if (Input.GetKeyDown(KeyCode.A) || Input.GetKeyDown(KeyCode.LeftArrow))
		{
			DefendLeft();
		}

		if (Input.GetKeyDown(KeyCode.D) || Input.GetKeyDown(KeyCode.RightArrow))
		{
			DefendRight();
		}

		if (Input.GetKeyDown(KeyCode.W) || Input.GetKeyDown(KeyCode.UpArrow))
		{
			DefendUp();
		}

		if (Input.GetKeyDown(KeyCode.S) || Input.GetKeyDown(KeyCode.DownArrow))
		{
			DefendDown();
		}
	}

	private void DefendRight()
	{
		// Clearing idle lets the animator leave idle; Player's AnimationRoutine later resets
		// attack to 0 and sets idle to this same transition value.
		animator.SetInteger("idle", 0);
		animator.SetInteger("attack", AnimationTransitions.ATTACK_RIGHT);
		playerObject.GetComponent<Player>().BeginAnimation(ATTACK_RIGHT_TIME_SEC, AnimationTransitions.ATTACK_RIGHT);
		CreateEffect("fx_attackright", Vector3.right);
		GameObject.Find("audio").GetComponent<AudioHandler>().Play ("playerattack");
	}
	
	private void DefendLeft()
	{		
		animator.SetInteger("idle", 0);
		animator.SetInteger("attack", AnimationTransitions.ATTACK_LEFT);
		playerObject.GetComponent<Player>().BeginAnimation(ATTACK_LEFT_TIME_SEC, AnimationTransitions.ATTACK_LEFT);
		CreateEffect("fx_attackleft", Vector3.left);
		GameObject.Find("audio").GetComponent<AudioHandler>().Play ("playerattack");
	}

	private void DefendUp()
	{
		animator.SetInteger("idle", 0);
		animator.SetInteger("attack", AnimationTransitions.ATTACK_UP);
		playerObject.GetComponent<Player>().BeginAnimation(ATTACK_UP_TIME_SEC, AnimationTransitions.ATTACK_UP);
		CreateEffect("fx_attackup", Vector3.up);
		GameObject.Find("audio").GetComponent<AudioHandler>().Play ("playerattack");
	}

	private void DefendDown()
	{
		animator.SetInteger("idle", 0);
		animator.SetInteger("attack", AnimationTransitions.ATTACK_DOWN);
		playerObject.GetComponent<Player>().BeginAnimation(ATTACK_DOWN_TIME_SEC, AnimationTransitions.ATTACK_DOWN);
		CreateEffect("fx_attackdown", Vector3.down);
		GameObject.Find("audio").GetComponent<AudioHandler>().Play ("playerattack");
	}

	private void CreateEffect(string effectName, Vector3 direction)
	{
		// The effect starts half a unit above the player's pivot; Attack.Init then moves it along
		// direction and destroys it 1.6 seconds later.
		Vector3 position = playerObject.transform.position;
		position.y += 0.5f;
		GameObject attackObject = Object.Instantiate(attackPrefab, position, Quaternion.identity) as GameObject;
		attackObject.name = attackPrefab.name;
		attackObject.GetComponent<Attack>().Init(direction);
		attackObject.GetComponent<Animator>().Play(effectName);
	}
}
