/*
 * Temporary rage form. ShowMesh reads the rage length, then RageCR runs a camera effect (single
 * player only) and counts the progress bar down through the first two thirds. BlinkBlink then
 * blinks over the final third and hands the owner back to the previous character type. Shooting
 * starts a charge in which ChargeCR pins the owner's movement direction for up to 1.7 seconds.
 * ApplyPerkBullHit resolves contact with an enemy: damage while shooting, otherwise a rate-limited
 * pushback. HideMesh stops this component's coroutines and clears the charge flag.
 */
using UnityEngine;
using System.Collections;

public class Bull : PlayerType
{
	
	float bullRageLength = 0;
	float bullRageBlinkLength = 0;
	float bullChargeDirection = 0;
	private const float BULL_CHARGE_DAMAGE = 500f;
	
	public ParticleSystemActivator particleSparks;
	public AudioClip galopingSound;
	
	private PlayerType.CharacterType previousPlayerType;
	private float cameraCurrentZPosition;
	private bool safetyChargeEnabled = true;
	/// <summary>
	/// -1 lets the first pushback pass the timeout check at once.
	/// </summary>
	private float lastPushbackAt = -1;
	
	/// <summary>
	/// Minimum gap between two pushbacks in ApplyPerkBullHit.
	/// </summary>
	private const float BULL_PUSHBACK_TIMEOUT = 0.01f; // seconds
	
	public PlayerType.CharacterType PreviousPlayerCharacterType
	{
		get { return previousPlayerType; } 
		set{ previousPlayerType = value; }
	}
	
	public float BullRageLength
	{
		set{ bullRageLength = value; }	
	}
	
	public float BullRageBlinkLength
	{
		set{ bullRageBlinkLength = value; }
	}
	
	/// <summary>
	/// Blocks new charges in StartShooting for 0.05 seconds.
	/// </summary>
	public IEnumerator SafetyTimeout()
	{
		safetyChargeEnabled = false;
		yield return new WaitForSeconds(0.05f);
		safetyChargeEnabled = true;
	}
	
	public override void StartShooting()
	{
		// Time must have advanced since the last charge start, and no SafetyTimeout may be
		// running.
		if((Time.time - lastShootTime) > 0.0f && safetyChargeEnabled)
		{
			if(galopingSound)
			{
				AudioUtils.PlayLoopingSound(owner.CachedAudioSource, galopingSound);
			}
			
			AnimateShoot();
			shooting = true;
			lastShootTime = Time.time;
			
			owner.SetPlayerSpeedTrailEnabled(true);
			
			// The charge direction is fixed from facing at the start and held for the whole
			// charge.
			if(LookingLeft())
			{
				bullChargeDirection = -1;	
			}
			else
			{
				bullChargeDirection = 1;	
			}
			
			owner.BullCharging = true;
			
			// Stopping by name first keeps a single charge running. lastShootTime becomes its
			// start time.
			StopCoroutine("ChargeCR");
			StartCoroutine("ChargeCR", lastShootTime);
		}
		// Set even when the guard above refuses the charge, which makes ApplyPerkBullHit apply
		// charge damage on contact.
		IsShooting = true;
	}
	
	public override void StopShooting()
	{
		StopCoroutine("ChargeCR");
		// Restarts the owner's AccelerateBull with false, the same step ChargeCR takes when the
		// charge ends normally.
		owner.StopCoroutine("AccelerateBull");
		owner.StartCoroutine("AccelerateBull", false);
		
		if(galopingSound)
		{
			AudioUtils.StopLoopingSound(owner.CachedAudioSource, galopingSound);
		}
		
		base.StopShooting();
	}
   
	
	/// <summary>
	/// Pins the owner's movement direction each frame for 1.7 seconds, or until the owner stops
	/// being controllable. Afterwards it runs AccelerateBull(false) if the owner is still
	/// controllable, and otherwise clears BullCharging.
	/// </summary>
	private IEnumerator ChargeCR(float chargeStartTime)
	{ 
		while((Time.time - chargeStartTime) < 1.7f && owner.controllable)
		{
			owner.MovementDirection = bullChargeDirection;
			yield return null;
		}
		
		if(owner.controllable)
		{
			owner.StopCoroutine("AccelerateBull");
			owner.StartCoroutine("AccelerateBull", false);	
		}
		else
		{
			owner.BullCharging = false;
		}
	}
	
	public override void ShowMesh()
	{
		base.ShowMesh();
		
		bullRageLength = GamePlayController.Instance.GetPropertyValue(PlayerType.CharacterType.Bull, (int)WeaponProperty.RageLength);
		// The blink phase is one third of the rage. Example: a 9 s rage gives a 6 s steady
		// countdown and 3 s of blinking.
		bullRageBlinkLength = bullRageLength/3;
		
		StartCoroutine("RageCR");
		safetyChargeEnabled = true;
		// A fresh rage form can charge and push back immediately.
		lastPushbackAt = -1;
	}
	
	public override void HideMesh()
	{
		owner.SetPlayerSpeedTrailEnabled(false);
		
		// Halts only coroutines started on this component, such as RageCR, BlinkBlink and
		// ChargeCR. Coroutines started on the owner, such as AccelerateBull and HitBack, keep
		// running.
		StopAllCoroutines();
		owner.BullCharging = false;
		
		base.HideMesh();
	}
   
	/// <summary>
	/// Cuts the camera effect short: stops the cross-fade and the effect coroutine, restores the
	/// cameras and optionally zooms out to the screen extents.
	/// </summary>
	public void ForceStopBullJapaneseEffect(bool forceZoomOutCamera)
	{
		GamePlayController.Instance.currCamera.cameraFader.StopFading(GamePlayController.Instance.MainCamera);
		StopCoroutine("EnterRageModeJapaneseEffect");
	
		ExitJapaneseEffect(cameraCurrentZPosition);
		
		if(forceZoomOutCamera)
		{
			GamePlayController.Instance.currCamera.ZoomOutToScreenExtents();
		}	
	}
	
	private void ExitJapaneseEffect(float cameraZoomOutPosition)
	{
		particleSparks.gameObject.SetActive(false);
		
		GamePlayController.Instance.MainCamera.enabled = true;
		GamePlayController.Instance.cameraShowingOnlyPlayer.enabled = false;
		
		GamePlayController.Instance.playerController.ExitBullJapaneseEffect();
		
		// Zero means no zoom position was stored, because cameraCurrentZPosition stays 0 until
		// EnterRageModeJapaneseEffect records it. In that case the zoom back is skipped.
		if(cameraZoomOutPosition != 0)
		{
			GamePlayController.Instance.currCamera.ZoomToZPosition(cameraZoomOutPosition, 0.5f); 	
		}
	}
	
	private IEnumerator EnableChargeTimer(float delay)
	{
		yield return new WaitForSeconds(delay);
	}
	
	/// <summary>
	/// Changes game speed, cross-fades to the player-only camera and zooms to z = -8 after storing
	/// the current z. It holds 1.3 s, restores the cameras and zoom, then waits 0.5 s more before
	/// RageCR continues.
	/// </summary>
	private IEnumerator EnterRageModeJapaneseEffect()
	{
		GamePlayController.Handler.ChangeGameSpeed(2f, 0.1f, false);
		GamePlayController.Instance.currCamera.cameraFader.CrossFade(GamePlayController.Instance.MainCamera, GamePlayController.Instance.cameraShowingOnlyPlayer, 1f);
		particleSparks.gameObject.SetActive(true);
		particleSparks.Activate();
		
		owner.EnterBullJapaneseEffect();
		
		cameraCurrentZPosition = GamePlayController.Instance.currCamera.transform.position.z;
		GamePlayController.Instance.currCamera.ZoomToZPosition(-8, 1f);
		yield return new WaitForSeconds(0.3f);
		
		
		yield return new WaitForSeconds(1f);
		
		ExitJapaneseEffect(cameraCurrentZPosition);
		yield return new WaitForSeconds(0.5f);
	}
	
	public IEnumerator RageCR()
	{   
		if(soundAppear)
		{
			VoiceManager.PlayLadyTaunt(owner.CachedAudioSource, soundAppear);
		}
		
		if(GamePlayController.Handler is SinglePlayer)
		{
			// RageCR waits for the whole effect to finish before the countdown starts.
			yield return StartCoroutine("EnterRageModeJapaneseEffect");
		}
		
		float timer = bullRageLength-bullRageBlinkLength;
		while(timer > 0)
		{
			timer -= Time.deltaTime;
			
			// The bar runs from 1 down to blink/rage. With a rage of 9 and a blink of 3, the bar
			// shows 1 when the timer is 6 and 3/9 ≈ 0.33 when it reaches 0.
			UpdateRageProgressBar((timer + bullRageBlinkLength) / bullRageLength);
			
			yield return null;
		}
		
		StartCoroutine("BlinkBlink");
	}
	
	public IEnumerator BlinkBlink()
	{
		// RageMeterUpdate drains the bar in parallel. The round arguments of 1/2, 1/3 and 1/6 of
		// the blink length add up to the full blink length, for example 1.5 s, 1 s and 0.5 s for a
		// 3 s blink.
		StartCoroutine("RageMeterUpdate",bullRageBlinkLength);
		
		yield   return StartCoroutine("BlinkOneRound", bullRageBlinkLength/2);
		yield   return StartCoroutine("BlinkOneRound", bullRageBlinkLength/3);
		yield   return StartCoroutine("BlinkOneRound", bullRageBlinkLength/6);
		
		StopCoroutine("RageMeterUpdate");
		
		UpdateRageProgressBar(0);
		
		ResetCharacterMaterial();
		
		// Switches the owner back to the stored previous type, then starts the god-mode timer
		// through the handler.
		GamePlayController.Handler.OnPlayerChangeWeapon((int)previousPlayerType, owner.PlayerID);
		GamePlayController.Handler.OnGodModeTimer(owner);
	}
   
	private void UpdateRageProgressBar(float value)
	{
		GamePlayController.Handler.OnUpdateRageProgressBar(value, this);
	}
   
	public IEnumerator BlinkOneRoundSimple(float blinkLength)
	{
		for (short i = 0; i < 3; i++)
		{               
			ChangeCharacterMaterialProperties(new Color(1.0f, 0.60784316f, 0.0f), Color.red);
			GamePlayController.Instance.RageProgressBar.transform.parent.gameObject.SetActive(false);
			yield return new WaitForSeconds(blinkLength/6);
		
			ResetCharacterMaterial();
			GamePlayController.Instance.RageProgressBar.transform.parent.gameObject.SetActive(true);
			yield return new WaitForSeconds(blinkLength/6);
		}
	}
	
	private IEnumerator BlinkOneRound(float blinkLength)
	{
		yield     return StartCoroutine(GamePlayController.Handler.OnBlinkOneRound(this, blinkLength));
	}

	IEnumerator RageMeterUpdate(float length)
	{
		float timer = length;
		while(timer > 0)
		{
			timer -= Time.deltaTime;
			// Dividing by the full rage length continues the bar from blink/rage down to 0.
			UpdateRageProgressBar(timer / bullRageLength);
			
			yield return null;
		}
	}
	
	public void ApplyPerkBullHit(EnemyModel killerEnemy)
	{
		if(IsShooting)
		{
			// While shooting, contact deals 500 damage in the owner's direction.
			killerEnemy.ApplyDamage(new WeaponTable.AttackInfo(BULL_CHARGE_DAMAGE, owner, owner.Direction, CharacterType.Bull));		
		}
		else
		{
			float direction = 0f;
			
			if(owner.XForm.position.x < killerEnemy.XForm.position.x)
			{
				// -1 when the owner stands left of the enemy, otherwise 1. This is passed to the
				// owner's HitBack.
				direction = -1;
			}
			else
			{
				direction = 1;	
			}
			
			// At most one pushback every 0.01 seconds, and only while the owner is controllable.
			if(owner.controllable && (Time.time - lastPushbackAt) > BULL_PUSHBACK_TIMEOUT)
            {
           		// Only at character level 0 is the owner knocked back too. The enemy is pushed at
           		// every level with the Auto weapon's pushback strength.
           		if(CharacterLevel==0)
				{
					owner.StopCoroutine("HitBack");
					owner.StartCoroutine("HitBack", direction);
				}
				
				killerEnemy.ForcePushback(new Vector2(WeaponTable.PUSHBACK[(int)WeaponType.Auto],owner.Direction));
				
				lastPushbackAt = Time.time;
			}
		}
	}
}
