/*
 * Runs the player's two-state loop. While calm, CalmBehavior walks the path, and touching an npc
 * or hazard switches to angry. That plays a 1.2 second transform, shows an anger meter and starts
 * a cooldown that switches back after about 24 seconds. While angry, AngryBehavior handles attacks
 * and each npc contact costs health, with heart icons kept in step. SwitchStateEvent is raised
 * when the transform animation ends and when calming starts. Coroutines handle death, level
 * completion and the closing sequence.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class Player : MonoBehaviour
{
	public enum State
	{
		Calm,
		Angry
	};

	private const float TRANSFORM_TIME_SEC = 1.2f;
	private const float COOLDOWN_STEP_TIME_SEC = 1.0f;
	private const int GAME_OVER_DISPLAY_TIME_SEC = 5;

	private readonly Vector2 HEART_POSITION = new Vector2(-8, 4.5f);
	private readonly Vector2 ANGER_METER_POSITION = new Vector2(-7.5f, 4.0f);

	private CalmBehavior calmBehavior;
	private AngryBehavior angryBehavior;
	private State currentState;
	private bool isDead;
	/// <summary>
	/// Heart icons pushed left to right, so popping removes the rightmost one.
	/// </summary>
	private Stack<GameObject> hearts = new Stack<GameObject>();
	private Stack<GameObject> angermeter = new Stack<GameObject>();
	private UnityEngine.Object heartPrefab;
	private UnityEngine.Object hitEffectPrefab;
	/// <summary>
	/// True while AnimationRoutine waits; UpdateBehavior skips AngryBehavior input during that
	/// time.
	/// </summary>
	private bool isAnimating;
	/// <summary>
	/// True for one second after calming, during which npc contacts are ignored.
	/// </summary>
	private bool isGettingCalm;
	private bool isTransforming;
	private int idleTransition;
	private bool isGameOver;

	public delegate void SwitchStateEventHandler(object sender, EventArgs args);
	public SwitchStateEventHandler SwitchStateEvent;
	public bool followCamera;

	// Use this for initialization
	void Start ()
	{
		heartPrefab = Resources.Load("heart");
		hitEffectPrefab = Resources.Load("bloodBurst");
		DisplayHealth();

		// Both behaviors look up scene objects in their constructors, so they are built in Start
		// once the scene is loaded.
		calmBehavior = new CalmBehavior();
		angryBehavior = new AngryBehavior();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (isGameOver && Input.GetKeyDown(KeyCode.Space))
		{
			Application.LoadLevel("home");
			return;
		}

		if (isDead)
		{
			return;
		}
		UpdateBehavior();
	}

	void OnTriggerEnter2D (Collider2D other)
	{
		if (other.CompareTag("npc"))
		{			
			if (isGettingCalm)
			{
				return;
			}

			if (currentState == State.Calm)
			{
				// A calm contact kills the npc and triggers the transformation, so that first
				// contact costs no health.
				SwitchState();
				other.gameObject.GetComponent<NpcBehavior>().OnDestroy();
				Destroy(other.gameObject);
				GameObject.Find("audio").GetComponent<AudioHandler>().Play ("enemykilled");
			}

			else if (currentState == State.Angry)
			{
				OnNpcHit(other.gameObject);
			}
		}

		// A hazard toggles the state either way, so touching one while angry calms the player at
		// once.
		if (other.CompareTag("hazard"))
		{
			SwitchState();
		}	

		if (other.name.Equals("endgametrigger"))
		{
			// isDead also stops Update from reaching the behaviors, so the player stays put during
			// the closing sequence.
			isDead = true;
			GetComponent<Animator>().SetInteger("Direction", 0);
			StartCoroutine("GameCompleteRoutine");
		}
	}

	public State PlayerState { get { return currentState; } }
	
	public void OnLevelComplete()
	{
		if (Application.loadedLevel < 4)
		{
			Application.LoadLevel(Application.loadedLevel + 1);
		}
	}

	public void BeginAnimation(float animationTime, int transition)
	{	
		idleTransition = transition;
		// The coroutine is started by name, so the float arrives boxed as object and is cast back.
		StartCoroutine("AnimationRoutine", animationTime);
	}

	IEnumerator AnimationRoutine(object value)
	{
		isAnimating = true;
		yield return new WaitForSeconds ((float)value);
		GetComponent<Animator>().SetInteger("attack", 0);	
		GetComponent<Animator>().SetInteger("idle", idleTransition);
		isAnimating = false;
		idleTransition = 0;
		// After the transform's lock, the fighting audio starts and listeners are told the state
		// changed; after an attack lock only the animator is reset.
		if (isTransforming)
		{
			isTransforming = !isTransforming;
			GameObject.Find("fighting").GetComponent<AudioSource>().Play();
			if (SwitchStateEvent != null)
			{
				SwitchStateEvent(this, EventArgs.Empty);
			}
		}
	}

	private IEnumerator CalmRoutine()
	{
		isGettingCalm = true;
		if (SwitchStateEvent != null)
		{
			SwitchStateEvent(this, EventArgs.Empty);
		}
		yield return new WaitForSeconds (1.0f);
		isGettingCalm = false;
	}

	private void DisplayHealth()
	{
		if (Application.loadedLevel == 4)
		{
			return;
		}
		Vector2 position = HEART_POSITION;
		// With 3 health the hearts sit at x = -8, -7.5 and -7.
		for (int i = 0; i < PlayerInfo.Health; i++)
		{
			GameObject heartObject = Instantiate(heartPrefab, position, Quaternion.identity) as GameObject;
			heartObject.name = heartPrefab.name;
			hearts.Push(heartObject);
			position.x += 0.5f;
		}
	}

	private void DisplayAngerMeter()
	{
		// The outline is pushed first and blocks 1 to 5 on top of it at the same position, so
		// popping removes block 5 first.
		Vector2 position = ANGER_METER_POSITION;
		UnityEngine.Object gaugePrefab = Resources.Load("angermeter_outline");
		GameObject angergauge = Instantiate(gaugePrefab, position, Quaternion.identity) as GameObject;
		angergauge.name = gaugePrefab.name;
		angermeter.Push(angergauge);
		for (int i = 1; i <= 5; i++)
		{
			gaugePrefab = Resources.Load("angermeter_block" + i);
			angergauge = Instantiate(gaugePrefab, position, Quaternion.identity) as GameObject;
			angergauge.name = gaugePrefab.name;
			angermeter.Push(angergauge);
		}
	}

	private void OnNpcHit(GameObject npc)
	{
		npc.GetComponent<NpcBehavior>().OnDestroy();
		Destroy(npc);
		if (isDead)
		{
			return;
		}
		// Destroy takes effect at the end of the frame, so the npc's component can still be read
		// here.
		int damage = npc.GetComponent<NpcBehavior>().GetDamage();
		int remainingHearts = PlayerInfo.ConsumeHealth(damage);
		GameObject.Find("audio").GetComponent<AudioHandler>().Play ("playerhurt");
		ShowHitEffect();
		// For example, 3 hearts and damage 2 leave 1, so two hearts are popped; at 0 the player
		// dies.
		while (hearts.Count > remainingHearts)
		{
			Destroy(hearts.Pop());
		}
		if (remainingHearts <= 0)
		{
			OnPlayerDead();
		}
	}

	private void OnPlayerDead()
	{
		if (isDead)
		{
			return;
		}
		isDead = true;
		GameObject.Find("audio").GetComponent<AudioHandler>().Play ("playerdead");
		GetComponent<Animator>().SetBool("dead", true);
		StartCoroutine("GameOverRoutine");
	}

	protected void ShowHitEffect()
	{
        Vector3 position = transform.position;
        position.y += 0.1f;
        GameObject effectObject = Instantiate(hitEffectPrefab, position, Quaternion.identity) as GameObject;
        effectObject.name = hitEffectPrefab.name;
        float destroyTime = effectObject.GetComponent<ParticleSystem>().duration;
        Destroy(effectObject, destroyTime);
        
	}

	private void UpdateBehavior()
	{
		switch (currentState)
		{
			case State.Calm:
				calmBehavior.Update(followCamera);
				break;
			
			case State.Angry:
				if (!isAnimating)
				{
					angryBehavior.Update ();
				}
				break;
		}
	}

	private void SwitchState()
	{
		if (currentState == State.Calm)
		{
			currentState = State.Angry;
			GetComponent<Animator>().SetBool("transform", true);
			BeginAnimation(TRANSFORM_TIME_SEC, AnimationTransitions.TRANSFORM);
			isTransforming = true;
			DisplayAngerMeter();
			GameObject.Find("audio").GetComponent<AudioHandler>().Play ("playertransform");
			StartCoroutine("CooldownRoutine");
		}
		else if (currentState == State.Angry)
		{
			currentState = State.Calm;
			isTransforming = false;
			// Stopping by name works because the cooldown was started by name; the meter is then
			// cleared whatever its progress.
			StopCoroutine("CooldownRoutine");
			while (angermeter.Count > 0)
			{
				Destroy(angermeter.Pop());
			}
			GetComponent<Animator>().SetBool("transform", false);
			GetComponent<Animator>().SetInteger("Direction", 0);
			GetComponent<Animator>().Play("player_idle_forward");
			GameObject.Find("fighting").GetComponent<AudioSource>().Stop();
			StartCoroutine("CalmRoutine");
		}
		Debug.Log ("Switched state to: " + currentState);
	}

	private IEnumerator CooldownRoutine()
	{
		// With START_ANGER 25 the loop waits 24 one-second steps, counting 24 down to 1, and pops
		// at 20, 15, 10 and 5; the pop after the loop removes one more before calming.
		int iteration = PlayerInfo.START_ANGER;
		while (--iteration > 0)
		{
			yield return new WaitForSeconds (COOLDOWN_STEP_TIME_SEC);
			if (iteration % 5 == 0)
			{
				Destroy(angermeter.Pop());
			}
		}
		Debug.Log("cooldown complete");
		Destroy(angermeter.Pop());
		angermeter.Clear();
		SwitchState();
	}

	private IEnumerator GameOverRoutine()
	{
		GameObject.Find("youdied").GetComponent<SpriteRenderer>().enabled = true;
		yield return new WaitForSeconds (GAME_OVER_DISPLAY_TIME_SEC);
		Application.LoadLevel("home");
	}

	private IEnumerator LevelCompleteRoutine()
	{
		Hud hud = GameObject.Find("globals").GetComponent<Hud>();
		hud.ToggleLevelCompleteMessage();
		yield return new WaitForSeconds (GAME_OVER_DISPLAY_TIME_SEC);
		hud.ToggleLevelCompleteMessage();
		int currentLevel = Application.loadedLevel; 
		// Level index 4 is treated as the last; from it the closing sequence runs instead of
		// loading index 5.
		if (currentLevel + 1 == 5)
		{
			StartCoroutine("GameCompleteRoutine");
		}		
		else
		{
			Application.LoadLevel(++currentLevel );
		}
	}

	IEnumerator GameCompleteRoutine()
	{
		SpriteRenderer sprite = GameObject.Find("firsttext").GetComponent<SpriteRenderer>();
		sprite.enabled = true;
		Color color = sprite.color;
		
		color.a = 0.0f;
		sprite.color = color;
		// Alpha rises by 0.03 every 0.06 seconds, so each fade takes 34 steps, about 2 seconds.
		while (color.a < 1.0f)
		{
			yield return new WaitForSeconds(0.06f);
			color.a += 0.03f;
			sprite.color = color;
		}
		
		yield return new WaitForSeconds (5);
		
		sprite = GameObject.Find("secondtext").GetComponent<SpriteRenderer>();
		sprite.enabled = true;
		color = sprite.color;
		color.a = 0.0f;
		sprite.color = color;
		while (color.a < 1.0f)
		{
			yield return new WaitForSeconds(0.06f);
			color.a += 0.03f;
			sprite.color = color;
		}	
		
		yield return new WaitForSeconds(2.0f);
		GameObject.Find("spacetostart").GetComponent<SpriteRenderer>().enabled = true;
		// Only after this does Update accept Space to return home.
		isGameOver = true;
	}
}
