using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PumpKing : PlayerType 
{
	//========================================
	//  INSPECTOR PROPERTIES
	//========================================
	public Transform headTransform;
	public Transform inflatingHead;
	
	//======================================
	//  PRIVATE PROPERTIES
	//======================================
	private float weaponHealt;
	private bool headAvailable = true;
	
	private float headLaunchedAt = -1;
	/// <summary>
	/// Only replaced when a launch yields ammo, so it can still point at an earlier pumpkin.
	/// </summary>
	private Pumpkin lastPumpkinLaunched ;
	private Material initialHeadMaterial;
	
	//======================================
	//  EVENT FUNCTIONS
	//======================================	
	public float WeaponHealt { get { return weaponHealt; }}

	void Awake()
	{
		initialHeadMaterial = headTransform.GetComponent<Renderer>().material;
	}
		
	//=============================================
	//  PUBLIC FUNCTIONS
	//=============================================	
	#region AnimationsInit
	protected override void AnimationsInit() 
	{
		base.AnimationsInit();
	}
	#endregion
	
	#region ShowMesh
	public override void ShowMesh() 
	{
		base.ShowMesh();
		headAvailable = true;
		inflatingHead.gameObject.SetActive(false);
		headTransform.gameObject.SetActive(true);
	}
	#endregion
	
	#region HideMesh
	public override void HideMesh() 
	{
		base.HideMesh();
		// Stops any grow-in so it cannot reactivate the head while the mesh is hidden.
		StopCoroutine("InflateHead");
		inflatingHead.gameObject.SetActive(false);
		headTransform.gameObject.SetActive(false);
	}
	#endregion
	
	#region Shoot
	protected override void ShootAmmo()
	{
		base.ShootAmmo();
	}
	#endregion

	#region StartShooting
	IEnumerator ShootTimer()
	{
		if (headAvailable)
		{
			// A launch cancels any grow-in in progress, otherwise that coroutine would re-show the
			// head after it is hidden below.
			StopCoroutine("InflateHead");
			inflatingHead.gameObject.SetActive(false);
				
			lastShootTime = Time.fixedTime;
			
			if( shootSound )
				AudioUtils.PlaySoundClip(owner.CachedAudioSource, shootSound);

			if ( shootLoopSound )
			{
				StopCoroutine("PlayReloadSound");
				StartCoroutine("PlayReloadSound");
			}	

			Vector2 cameraShakeData = new Vector2(WeaponCameraShake, WeaponReloadTime);
			GamePlayController.Handler.OnPlayerShootHeavyWeapon(owner, cameraShakeData);
			AnimateShoot();

			yield return new WaitForSeconds( 0.06666667f ); //delay for animation
			ShootAmmo();

			headTransform.gameObject.SetActive(false);
			headLaunchedAt = Time.time;
			headAvailable = false;

			if (LoadedAmmo != null)
			{
				lastPumpkinLaunched = LoadedAmmo.gameObject.GetComponent<Pumpkin>();
			}

			owner.ApplyWeaponRecoil();
			shooting = true;
		}
		else if (Time.time - headLaunchedAt > WeaponTable.PUMPKIN_EXPLODE_DELAY - WeaponTable.PUMPKIN_EXPLODE_DIFF * CharacterLevel  && lastPumpkinLaunched != null)
		{
			// Reached only when the head is out and the time since launch exceeds
			// PUMPKIN_EXPLODE_DELAY minus PUMPKIN_EXPLODE_DIFF times the level, e.g. at level 2
			// the delay minus twice the diff. The head becomes available here, but its mesh stays
			// hidden until PutbackHead or ShowMesh runs.
			lastPumpkinLaunched.Explode();
			headAvailable = true;
			lastShootTime = Time.time;
		}
	}

	public override void StartShooting()
	{
		// Restarting by name cancels a ShootTimer still waiting out its animation delay, so one
		// press yields at most one launch or detonation.
		if (Time.time - lastShootTime > currWeaponReloadTime)
		{
			StopCoroutine("ShootTimer");
			StartCoroutine("ShootTimer");
		}
	}
	#endregion
	
	#region StopShooting
	public override void StopShooting() 
	{
		base.StopShooting();
	}
	#endregion
	
	#region ChangeCharacterMaterialProperties
	public override void ChangeCharacterMaterialProperties(Color newTintColor, Color newOutlineColor )
	{
		base.ChangeCharacterMaterialProperties(newTintColor, newOutlineColor);
		headTransform.GetComponent<Renderer>().material.color = newTintColor;
		headTransform.GetComponent<Renderer>().material.SetColor("_OutlineColor", newOutlineColor);
	}
	
	#endregion
	
	#region ResetCharacterMaterial
	public override void ResetCharacterMaterial() 
	{
		base.ResetCharacterMaterial();
		headTransform.GetComponent<Renderer>().material.color = Color.white ;
		headTransform.GetComponent<Renderer>().material.SetColor("_OutlineColor", Color.black );
	}
	#endregion
	
	//==============================================
	//  PRIVATE FUNCTIONS
	//==============================================	
	#region PutbackHead
	internal void PutbackHead() 
	{
		// Only grows the head back when the player mesh is visible; otherwise the next ShowMesh
		// shows it directly.
		if (playerMesh.gameObject.activeInHierarchy)
		{
			StopCoroutine("InflateHead");
			StartCoroutine("InflateHead", 0.2f);
		}
		headAvailable = true;
	}
	#endregion
	
	#region InflateHead
	IEnumerator InflateHead(float time)
	{
		// With time 0.2 the timer starts at 0.1, so the first frame jumps from the 0.1 scale to
		// 0.5, and scale approaches 1 as the timer runs out.
		float Timer = time - 0.1f;

		inflatingHead.transform.localScale = Vector3.one * 0.1f;
		inflatingHead.gameObject.SetActive(true);
		
		while (Timer > 0)
		{
			inflatingHead.transform.localScale = Vector3.one * (time - Timer) / time;
			Timer -= Time.deltaTime; 
			yield return null;
		}

		inflatingHead.gameObject.SetActive(false);
		headTransform.gameObject.SetActive(true);
	}
	#endregion
}
