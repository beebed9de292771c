/*
 * Runs the boss as a coroutine state machine. EnemyStateLoop starts the coroutine named after the
 * current BossState, waits for it to finish, yields a frame and repeats until dead is set. State
 * coroutines play an animation and then use WaitOnCurrentStateThenSwitch to move to the next
 * state, unless outside code has already changed currentEnemyState. The public inputs either
 * switch state at once when the boss is in an interruptible state, or store the request in queue
 * fields that Idle checks in priority order. Hits lower health, crossing the thirds of totalHealth
 * queues a screen shake, and lower health makes the boss spit more balls.
 */
using System;
using System.Collections;
using UnityEngine;

public class LavaBoss : MonoBehaviour
{
	/// <summary>
	/// Window in seconds for batching repeated ThrowABallOnBossHead calls into one hit sequence.
	/// WaitForConsecutiveBalls adds 0.05 s on top, giving 0.45 s.
	/// </summary>
	private const float CONSECUTIVE_BALLS_DELAY = 0.4f;

	/// <summary>
	/// EnemyStateLoop starts coroutines by string name, so each state only works while a coroutine
	/// method with that exact name exists.
	/// </summary>
	public enum BossState 
	{ 
		ComeOutOfLava, 
		Idle, 
		Laugh, 
		SpitBall, 
		LookUp, 
		GetHit, 
		LookAround, 
		ShakeScreen, 
		Die
	};
	public float ballDamage = 1;
	public float cameraShakeIntensity = 2;
	public Transform ballsToSpitPool;
	public ObjectPool<Transform> ballsToSpit;
	public Transform spitPoint;
	public Transform spitEndPointMiddle;
	public Transform spitEndPointLeft;
	public Transform spitEndPointRight;
	
	public ParticleSystemActivator headExplosion;
	
	public AudioClip angryVoice;
	public AudioClip iAmBackVoice;
	public AudioClip dieVoice;
	public AudioClip fearVoice;
	public AudioClip hitVoice;
	public AudioClip laughVoice;
	public AudioClip spitVoice;
	public AudioClip preSpitVoice;
	public AudioClip appearVoice;
	
	//Animation Name List
	string animComeOutOfLava = "ComeOutOfLava";
	string animIdle1 = "Idle1";
	string animIdle2 = "Idle2";
	string animIdle3 = "Idle3";
	string animIdle4 = "Idle4";
	string animIdle5 = "Idle5";
	string animIdle6 = "Idle6";
	string animLaugh = "Laugh";
	string animSpitBall = "SpitBall";
	string animLookUp = "LookUp";
	string animGetHit = "GetHit";
	string animLookAround = "LookAround";
	string animShakeScreen = "ShakeScreen";
	string animDie = "Die";
	
	BossState currentEnemyState;

	float health;
	/// <summary>
	/// With ballDamage 1, the thresholds at 2/3 and 1/3 fall at health 12 and 6.
	/// </summary>
	float totalHealth = 18;
	
	bool dead = false;

	Animation anim;
	bool shakeScreenQueued = false;
	/// <summary>
	/// How many balls the next LookUp drops. PrepareToGetHit sets it, and GetHit clears it once it
	/// has read it.
	/// </summary>
	int ballsToFallQueued = 0;
	bool spitBallsQueued = false;
	int pickedMuffins = 0;

	Transform xFrom;
	/// <summary>
	/// Throws counted while the debounce window is open. It is reset after being handed to
	/// PrepareToGetHit.
	/// </summary>
	int consecutiveBallsToFallQueued = 0;

	/// <summary>
	/// The pool must exist before any spit or fall uses it. ResetStats sets ComeOutOfLava before
	/// the loop starts, so the first pass plays the emergence.
	/// </summary>
	void Awake()
	{
		ballsToSpit = new ObjectPool<Transform>(ballsToSpitPool);
		anim = GetComponent<Animation>();
		xFrom = transform;
		ResetStats();
		StartCoroutine("EnemyStateLoop");
	}

	/// <summary>
	/// The trailing yield null gives each pass at least one frame. This matters when a state such
	/// as Idle switches at once and its coroutine returns without waiting. The loop ends after Die
	/// returns, because Die sets dead.
	/// </summary>
	IEnumerator EnemyStateLoop()
	{
		while(!dead)
		{
			switch(currentEnemyState)
			{
				case BossState.ComeOutOfLava: 
				{
					yield return StartCoroutine("ComeOutOfLava");
					// The health bar appears only after the emergence coroutine has finished.
					GamePlayController.Instance.ShowBossHealthBar();
				}break;
				case BossState.Idle:
					yield return StartCoroutine("Idle");
					break;
				case BossState.Laugh:
					yield return StartCoroutine("Laugh");
					break;
				case BossState.SpitBall:
					yield return StartCoroutine("SpitBall");
					break;
				case BossState.LookUp:
					yield return StartCoroutine("LookUp");
					break;
				case BossState.GetHit:
					yield return StartCoroutine("GetHit");
					break;
				case BossState.LookAround:
					yield return StartCoroutine("LookAround");
					break;
				case BossState.ShakeScreen:
					yield return StartCoroutine("ShakeScreen");
					break;
				case BossState.Die:
					yield return StartCoroutine("Die");
					break;
			}
			yield return null;
		}
	} 

	/// <summary>
	/// Only writes the field. A running state coroutine notices the change by polling in
	/// WaitOnCurrentState*, and the loop starts the new state once the current coroutine returns.
	/// </summary>
	public void SwitchState(BossState newState)
	{
		currentEnemyState = newState;
	}

	/// <summary>
	/// Does nothing once dead, so a dead boss cannot be revived by this call.
	/// </summary>
	public void ResetStats()
	{
		if (!dead)
		{
			health = totalHealth;
			pickedMuffins = 0;
			ballsToFallQueued = 0;
			shakeScreenQueued = false;
			spitBallsQueued = false;
			GamePlayController.Instance.BossHealthBar.transform.parent.gameObject.SetActive(false);
			SwitchState(BossState.ComeOutOfLava);
		}
	}

	/// <summary>
	/// The counter is reset right after reaching the threshold of 1, so every pick starts spitting.
	/// </summary>
	public void OneMuffinWasPicked()
	{
		pickedMuffins++;
		if (pickedMuffins >= 1)
		{
			StartSpittingBalls();
			pickedMuffins = 0;
		}
	}

	/// <summary>
	/// Idle, Laugh, LookAround and ShakeScreen switch at once. Any other state only sets
	/// spitBallsQueued, which Idle consumes later.
	/// </summary>
	private void StartSpittingBalls()
	{
		switch(currentEnemyState)
		{ 
		case BossState.Idle:
		case BossState.Laugh:
		case BossState.LookAround:  
			case BossState.ShakeScreen:
			SwitchState(BossState.SpitBall);
			break;
		default:
			spitBallsQueued = true;
			break;
		}
	}

	/// <summary>
	/// Stopping and restarting the coroutine resets its timer on every throw. For example, three
	/// throws 0.2 s apart produce one PrepareToGetHit(3), 0.45 s after the last throw.
	/// </summary>
	public void ThrowABallOnBossHead()
	{
		consecutiveBallsToFallQueued++;
		StopCoroutine("WaitForConsecutiveBalls");
		StartCoroutine("WaitForConsecutiveBalls");
	}

	IEnumerator WaitForConsecutiveBalls()
	{
		yield return new WaitForSeconds(CONSECUTIVE_BALLS_DELAY+0.05f);
		PrepareToGetHit(consecutiveBallsToFallQueued);
		consecutiveBallsToFallQueued = 0;
	}

	/// <summary>
	/// The count is stored even when the state is not interruptible, and it replaces any earlier
	/// value instead of adding to it. Idle then redirects to LookUp when the count is above 0.
	/// </summary>
	private void PrepareToGetHit(int ballsToFall)
	{
		ballsToFallQueued = ballsToFall;
		switch(currentEnemyState)
		{
			case BossState.Idle:
			case BossState.Laugh:
			case BossState.LookAround:
			case BossState.ShakeScreen:
				SwitchState(BossState.LookUp);
				break;
		}
	}

	public void StartLaughing()
	{
		switch(currentEnemyState)
		{
			case BossState.LookAround:
			case BossState.ShakeScreen:
			case BossState.Idle:
				SwitchState(BossState.Laugh);
				break;
		}
	}

	/// <summary>
	/// Takes a pooled ball, places it at spitEndPointMiddle and clears its particles so no trail
	/// carries over from earlier use. It then eases the ball onto the head explosion point and
	/// hides it after timeForBallToFall.
	/// </summary>
	IEnumerator BallFallDown(float timeForBallToFall, float fallDelay)
	{
		Transform ballToSpit = ballsToSpit.GetNextObject();
		ballToSpit.position = spitEndPointMiddle.position;
		ballToSpit.gameObject.SetActive(true);
		var fallingBallPEmitter = ballToSpit.GetComponentInChildren<ParticleEmitter>();
		fallingBallPEmitter.ClearParticles();
		
		ballToSpit.gameObject.MoveTo(headExplosion.transform.position,timeForBallToFall,0,EaseType.easeInExpo);
		yield return new WaitForSeconds(timeForBallToFall);
		ballToSpit.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Damage applies only while still in GetHit. Worked example: health going from 13 to 12
	/// crosses the 2/3 mark of 18 and queues a shake, and so does going from 7 to 6. At 0 or below
	/// the handler is notified, but this coroutine does not change state itself.
	/// </summary>
	IEnumerator GetHitByOneBall()
	{
		if (currentEnemyState == BossState.GetHit)
		{
			anim.CrossFade(animGetHit, 0.1f);
			// Waits 1/6 s so the explosion lines up with the hit animation. The wait ends early if
			// the state changes.
			yield return StartCoroutine(WaitOnCurrentState(1f/6f));
			headExplosion.Activate();
			AudioUtils.PlayClipAtPoint(hitVoice,xFrom.position);
			float previousHealth = health;
			health -= ballDamage;
			GamePlayController.Instance.currCamera.StartShaker(cameraShakeIntensity,0.5f);
			GamePlayController.Instance.UpdateBossHealthBar(health/totalHealth);
			if ((previousHealth > (totalHealth*2.0f/3.0f) && health <= (totalHealth*2.0f/3.0f) ) ||
			    (previousHealth > (totalHealth/3.0f) && health <= (totalHealth/3.0f)) ) 
			{
				shakeScreenQueued = true;
			}
			
			if(health <= 0)
			{
				GamePlayController.Handler.OnDiabloHasDied();
			}
		}
	}

	/// <summary>
	/// The count is copied and cleared first, so throws arriving during the hit build a fresh
	/// batch. Counts of 1 to 3 deal that many hits in sequence. Afterwards the boss goes to
	/// LookAround, unless outside code changed state in the meantime.
	/// </summary>
	IEnumerator GetHit()
	{
		int numberOfBallsFalling = ballsToFallQueued;
		ballsToFallQueued = 0;
		switch (numberOfBallsFalling)
		{
			case 1:
				yield return StartCoroutine(GetHitByOneBall());
				break;
			case 2:
				yield return StartCoroutine(GetHitByOneBall());
				yield return StartCoroutine(GetHitByOneBall());
				break;
			case 3:
				yield return StartCoroutine(GetHitByOneBall());
				yield return StartCoroutine(GetHitByOneBall());
				yield return StartCoroutine(GetHitByOneBall());
				break;
		}
		
		if (currentEnemyState == BossState.GetHit)
		{
			SwitchState(BossState.LookAround);
		}
	}

	/// <summary>
	/// Uses strict comparisons against 18: health 12 still spits 1 ball, 11 spits 2, and below 6
	/// spits 3.
	/// </summary>
	IEnumerator SpitBall()
	{
		int ballsToSpit = 1;

		if (health < totalHealth/3)
		{
			ballsToSpit = 3;
		}
		else if (health < totalHealth*2/3)
		{
			ballsToSpit = 2;
		}

		anim.CrossFade(animSpitBall,0.1f);

		switch(ballsToSpit)
		{
		case 1:
			StartCoroutine(SpitBallUp(spitEndPointMiddle,1,0.2f));
			break;
		case 2:
			StartCoroutine(SpitBallUp(spitEndPointLeft,1,0.2f));
			StartCoroutine(SpitBallUp(spitEndPointRight,1,0.6f));
			break;
		case 3:
			StartCoroutine(SpitBallUp(spitEndPointLeft,1,0.2f));
			StartCoroutine(SpitBallUp(spitEndPointMiddle,1,0.6f));
			StartCoroutine(SpitBallUp(spitEndPointRight,1,1));
			break;
		}
		
		// The SpitBallUp coroutines run alongside this wait. Each one checks on its own whether
		// the boss is still in SpitBall.
		yield return StartCoroutine(WaitOnCurrentStateThenSwitch(anim[animSpitBall].length,BossState.Idle));
	}

	/// <summary>
	/// Reads ballsToFallQueued without clearing it, because GetHit clears it. The default branch
	/// covers counts of 3 or more.
	/// </summary>
	IEnumerator LookUp()
	{
		switch(ballsToFallQueued)
		{
			case 1:
				StartCoroutine(BallFallDown(2f/3f,0));
				break;
			case 2:
				StartCoroutine(BallFallDown(2f/3f,0));
				StartCoroutine(BallFallDown(2f/3f,1f/3f));
				break;
			default:
				StartCoroutine(BallFallDown(2f/3f,0));
				StartCoroutine(BallFallDown(2f/3f,1f/3f));
				StartCoroutine(BallFallDown(2f/3f,2f/3f));
				break;
		}

		anim.CrossFade(animLookUp);
		yield return StartCoroutine(WaitOnCurrentStateThenSwitch(anim[animLookUp].length,BossState.GetHit));
	}

	/// <summary>
	/// The pre-spit sound always plays. After spitBallDelay the ball is launched only if the boss
	/// is still spitting, but SpawnLavaBall runs after the second delay whatever the state.
	/// </summary>
	IEnumerator SpitBallUp(Transform spitEndPoint,float spitBallDelay, float instantiateFallingBallDelay)
	{
		AudioUtils.PlayClipAtPoint(preSpitVoice,xFrom.position);
		yield return new WaitForSeconds(spitBallDelay);
		
		if (currentEnemyState == BossState.SpitBall)
		{
			AudioUtils.PlayClipAtPoint(spitVoice,transform.position);
			Transform ballToSpit = ballsToSpit.GetNextObject();
			ballToSpit.position = spitPoint.position;
			ballToSpit.gameObject.SetActive(true);
			var fallingBallPEmitter = ballToSpit.GetComponentInChildren<ParticleEmitter>();
			fallingBallPEmitter.ClearParticles();
			ballToSpit.gameObject.MoveTo(spitEndPoint.position,1,0,EaseType.easeOutExpo);
			StartCoroutine(DeactivateObject(ballToSpit,1));
			GamePlayController.Instance.currCamera.StartShaker(cameraShakeIntensity/2,0.5f);
		}

		yield return new WaitForSeconds(instantiateFallingBallDelay);
		Instantiator.Instance.SpawnLavaBall();
	}
	
	IEnumerator DeactivateObject(Transform objectToDeactivate, float deactivateTime)
	{
		yield return new WaitForSeconds(deactivateTime);
		objectToDeactivate.gameObject.SetActive(false);
	}

	/// <summary>
	/// Counts down with Time.deltaTime, one frame at a time. If another caller changes the state
	/// during the wait, it exits without switching, so the outside change wins.
	/// </summary>
	IEnumerator WaitOnCurrentStateThenSwitch(float timeToWait,BossState nextState)
	{
		float timer = timeToWait;
		
		BossState initialState = currentEnemyState;

		bool stateInterrupted = false;

		while (timer > 0)
		{
			if (currentEnemyState != initialState)
			{
				stateInterrupted = true;
				break;
			}
			timer -= Time.deltaTime;
			yield return null;
		}

		if(!stateInterrupted)
		{
			SwitchState(nextState);
		}
	}
	
	/// <summary>
	/// Same interruptible wait, but it never switches state. GetHitByOneBall uses it to time the
	/// impact.
	/// </summary>
	IEnumerator WaitOnCurrentState(float timeToWait)
	{
		float timer = timeToWait;
		
		BossState initialState = currentEnemyState;
		
		while (timer > 0)
		{
			if (currentEnemyState != initialState)
			{
				break;
			}
			timer -= Time.deltaTime;
			yield return null;
		}
	}

	IEnumerator ComeOutOfLava()
	{
		anim[animComeOutOfLava].time = 0;
		anim.Play(animComeOutOfLava);
		GamePlayController.Instance.currCamera.StartShaker(cameraShakeIntensity/2,3.8f/1.2f);
		AudioUtils.PlayClipAtPoint(iAmBackVoice,xFrom.position);
		yield return StartCoroutine(WaitOnCurrentStateThenSwitch(anim[animComeOutOfLava].length,BossState.Idle));
	}

	IEnumerator LookAround()
	{
		anim[animLookAround].time = 0;
		anim.CrossFade(animLookAround);
		yield return StartCoroutine(WaitOnCurrentStateThenSwitch(anim[animLookAround].length,BossState.Idle));
	}
	IEnumerator ShakeScreen()
	{
		anim[animShakeScreen].time = 0;
		anim.CrossFade(animShakeScreen);
		GamePlayController.Instance.currCamera.StartShaker(cameraShakeIntensity*2,2,1.1f/1.5f);
		AudioUtils.PlayClipAtPoint(angryVoice,xFrom.position);
		yield return StartCoroutine(WaitOnCurrentStateThenSwitch(anim[animShakeScreen].length,BossState.Idle));
	}

	/// <summary>
	/// The dead guard makes this run only once. Setting dead early lets EnemyStateLoop exit after
	/// this coroutine returns. Analytics, the saved flag and the kill callback run only after the
	/// death animation has finished.
	/// </summary>
	IEnumerator Die()
	{
		if (!dead)
		{
			AchievementManager.AchLavabossDead();
			dead = true;
			GamePlayController.Instance.BossHealthBar.transform.parent.gameObject.SetActive(false);
			AudioUtils.PlayClipAtPoint(dieVoice,xFrom.position);
			anim[animDie].time = 0;
			anim.CrossFade(animDie);
			GamePlayController.Instance.currCamera.StartShaker(cameraShakeIntensity,2.8f/1.2f,1.1f/1.5f);
			GamePlayController.Handler.KillAllEnemies();
			yield return new WaitForSeconds(anim[animDie].length);
			Analytics.logEvent("LEVEL","BOSS","KILLED");
			PrefsWriter.SetValue("R.I.P.",true);
			GamePlayController.Instance.PrefKeeper.DiabloDead = true;
			GamePlayController.Handler.OnLavaBossKilled();
		}
	}

	IEnumerator Laugh()
	{
		anim.CrossFade(animLaugh);
		AudioUtils.PlayClipAtPoint(laughVoice,xFrom.position);
		yield return StartCoroutine(WaitOnCurrentStateThenSwitch(anim[animLaugh].length,BossState.Idle));
	}

	/// <summary>
	/// Queues are checked in priority order: falling balls, then spitting, then the screen shake. A
	/// redirect returns at once, and the loop starts the new state on the next pass.
	/// </summary>
	IEnumerator Idle()
	{
		bool idleInterrupted = false;

		if (ballsToFallQueued > 0)
		{
			idleInterrupted = true;
			SwitchState(BossState.LookUp);
		}
		else
		{
			if (spitBallsQueued)
			{
				idleInterrupted = true;
				spitBallsQueued = false;
				SwitchState(BossState.SpitBall);
			}
			else
			{
				if (shakeScreenQueued)
				{
					idleInterrupted = true;
					shakeScreenQueued = false;
					SwitchState(BossState.ShakeScreen);
				}
			}
		}
		if (!idleInterrupted)
		{
			// On ints, Random.Range(1,4) returns 1, 2 or 3. After the chosen clip, the state is
			// set back to Idle, so the queues are checked again.
			switch(UnityEngine.Random.Range(1,4))
			{
				case 1:
				anim.CrossFade(animIdle1);
				yield return StartCoroutine(WaitOnCurrentStateThenSwitch(anim[animIdle1].length,BossState.Idle)); 
				break;
			case 2:
				anim.CrossFade(animIdle2);
				yield return StartCoroutine(WaitOnCurrentStateThenSwitch(anim[animIdle2].length,BossState.Idle)); 
				break;
			case 3:
				anim.CrossFade(animIdle3);
				yield return StartCoroutine(WaitOnCurrentStateThenSwitch(anim[animIdle3].length,BossState.Idle)); 
				break;
			case 4:
				anim.CrossFade(animIdle4);
				yield return StartCoroutine(WaitOnCurrentStateThenSwitch(anim[animIdle4].length,BossState.Idle)); 
				break;
			case 5:
				anim.CrossFade(animIdle5);
				yield return StartCoroutine(WaitOnCurrentStateThenSwitch(anim[animIdle5].length,BossState.Idle)); 
				break;
			default:
				anim.CrossFade(animIdle6);
				yield return StartCoroutine(WaitOnCurrentStateThenSwitch(anim[animIdle6].length,BossState.Idle)); 
				break;
			}
		}
	}
}
