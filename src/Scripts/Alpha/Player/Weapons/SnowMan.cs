/*
 * Fires a normal shot and, from level 1 up, follows it with a wall-building phase that spawns a
 * pooled ice wall if the player holds still. BuildWallCR waits out the shoot animation, runs the
 * build animation, particles and looping sound for buildLength seconds, and aborts on movement or
 * StopShooting; otherwise it places the wall and fades the animation out. Initialize must run
 * before any spawn call because it creates the three pools, which also supply ice cubes placed on
 * enemies to freeze them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SnowMan : PlayerType 
{	
	//========================================
	//  INSPECTOR PROPERTIES
	//========================================
	public AudioClip buildWallSound;

	public ParticleEmitter buildWallEmitter;
	public Transform smallIceCubesPool, largeIceCubesPool, iceWallsPool;

	ObjectPool<IceCube> smallIceCubes, largeIceCubes;
	ObjectPool<IceWall> iceWalls;

	private const float SHOOT_ANIM_LENGTH = 0.5f;
	/// <summary>
	/// Cleared when a shot starts and set by StopShooting or movement; a wall is spawned only while
	/// it is still false.
	/// </summary>
	private bool buildingInterrupted = false;

	private const float WALL_SPAWN_XOFFSET = 1.5f;
	private string animBuildWall = "BuildWall";
	private float buildLength = 1f; 
	
	
	//======================================
	//  PUBLIC FUNCTIONS
	//======================================	
	#region AnimationsInit
	public override void Initialize(CharacterType aPlayerType, Transform aAmmoSpawnPosition, PlayerController aOwner)
	{
		base.Initialize(aPlayerType, aAmmoSpawnPosition, aOwner);
		smallIceCubes = new ObjectPool<IceCube>(smallIceCubesPool);
		largeIceCubes = new ObjectPool<IceCube>(largeIceCubesPool);
		iceWalls = new ObjectPool<IceWall>(iceWallsPool);
	}

	/// <summary>
	/// Changes the animation name used by the build coroutine, the fade and StopShooting alike.
	/// </summary>
	public string AnimBuildWall
	{
		set { animBuildWall = value; }
	}
	#endregion
	
	#region StartShooting
	public override void StartShooting()
	{
		// Ignored while a shot is in progress or within WeaponReloadTime of the last one, measured
		// on fixedTime.
		if(Time.fixedTime - lastShootTime > WeaponReloadTime && !shooting)
		{
			// Rewinds the shoot animation so every accepted press plays it from the start.
			anim[AnimShoot].time = 0;
			owner.ApplyWeaponRecoil();
			base.StartShooting();
			buildingInterrupted = false;

			// Level 0 only shoots; walls need at least level 1.
			if(CharacterLevel > 0)
			{
				StopCoroutine("BuildWallCR");
				StartCoroutine("BuildWallCR");
			}
		}
	}
	#endregion
	#region StopShooting
	public override void StopShooting() 
	{
		// Undoes everything BuildWallCR may have started, since stopping the coroutine skips its
		// own cleanup.
		StopCoroutine("BuildWallCR");
		anim.Stop(animBuildWall);
		StartWallEmitter(false);
		AudioUtils.StopLoopingSound(owner.CachedAudioSource, buildWallSound);
		buildingInterrupted = true;
		base.StopShooting();
	}	
	
	#endregion
	
	#region Pools
	public void SpawnSmallIceCube(EnemyModel enemy, float frostLength, PlayerController pc)
	{
		IceCube ice = smallIceCubes.GetNextObject();
		ice.transform.position = enemy.XForm.position;
		ice.gameObject.SetActive(true);
		ice.FreezeEnemy(enemy, frostLength, owner);
	}

	public void SpawnLargeIceCube (EnemyModel enemy, float frostLength, PlayerController pc)
	{
		IceCube ice = largeIceCubes.GetNextObject();
		ice.transform.position = enemy.XForm.position;
		ice.gameObject.SetActive(true);
		ice.FreezeEnemy(enemy, frostLength, owner);
	}
	#endregion
	
	#region SnowMan methods
	public void SpawnIceWall(Vector3 position, int lvl)
	{
		IceWall wall = iceWalls.GetNextObject();
		// Nothing is spawned if the pool returns no wall.
		if (wall)
		{
			wall.gameObject.SetActive(true);
			wall.transform.position = position;
			wall.GrowOutOfPlatform(position,lvl);
		}
	}
	#endregion
	
	//==================================================
	// SHOW/HIDE MESH METHODS
	//==================================================
	#region ShowMesh
	public override void ShowMesh() 
	{
		base.ShowMesh();
		buildWallEmitter.gameObject.SetActive(true);
	}
	#endregion
	
	#region HideMesh
	public override void HideMesh() 
	{
		base.HideMesh();
		buildWallEmitter.gameObject.SetActive(false);
	}
	#endregion
	
	//======================================
	//  PRIVATE FUNCTIONS
	//======================================	
	#region BuildWallCR
	private IEnumerator BuildWallCR()
	{
		yield return new WaitForSeconds(SHOOT_ANIM_LENGTH);
		
		if( buildWallSound )
			AudioUtils.PlayLoopingSound(owner.CachedAudioSource, buildWallSound);
		
		Vector3 playerPos = owner.XForm.position;
		anim[animBuildWall].time = 0;
		StartWallEmitter(true);
		if(anim[animBuildWall])
		{
			anim.CrossFade(animBuildWall, .1f);
		}
		
		float timer = buildLength;
		while (timer > 0)
		{
			// The squared-distance limit of 0.1 means moving more than about 0.32 units cancels
			// the build.
			if(Mathf.Abs(Vector3.SqrMagnitude(playerPos - owner.XForm.position)) > .1f)
			{
				anim.Stop(animBuildWall);
				StartWallEmitter(false);
				AudioUtils.StopLoopingSound(owner.CachedAudioSource, buildWallSound);
				buildingInterrupted = true;
				yield break;
			}
			yield return null;
			timer -= Time.deltaTime;
		}

		if (!buildingInterrupted)
		{
			// Mask 256 tests only layer 8. Facing comes from the sign of the x scale: with
			// positive scale the ray goes along -x and the wall lands 1.5 units to the left; if
			// something is hit within that distance, the wall is placed at the player instead.
			if (!Physics.Raycast(owner.XForm.position, new Vector3(-Mathf.Sign(owner.CurrentPlayerType.transform.localScale.x), 0,0), WALL_SPAWN_XOFFSET,256))
			{
				SpawnIceWall(owner.XForm.position - (Mathf.Sign(owner.CurrentPlayerType.transform.localScale.x))*WALL_SPAWN_XOFFSET*Vector3.right,characterLevel);
			}
			else
			{
				SpawnIceWall(owner.XForm.position,characterLevel);
			}
			StopCoroutine("FadeOutAnim");
			// Yielding on the fade keeps sound and particles running until the build animation has
			// faded out.
			yield return StartCoroutine("FadeOutAnim");
			AudioUtils.StopLoopingSound(owner.CachedAudioSource, buildWallSound);
			StartWallEmitter(false);
		}
	} 
	#endregion
	
	#region StartWallEmitter
	private void StartWallEmitter(bool start)
	{
		// Includes the emitter itself as well as its children.
		ParticleEmitter[] emitters = buildWallEmitter.GetComponentsInChildren<ParticleEmitter>();
		foreach(ParticleEmitter emitter in emitters)
		{
			emitter.emit = start;
		}
	}
	#endregion
	
	#region FadeOutAnim
	private IEnumerator FadeOutAnim()
	{
		float timer = .2f;
		while(timer > 0)
		{
			// Weight falls linearly from 1 to 0 over 0.2 seconds, e.g. 0.5 after 0.1 seconds.
			anim[animBuildWall].weight = Mathf.Lerp(0, 1, timer/ .2f);
			timer -= Time.deltaTime;
			yield return null;
		}
		anim.Stop(animBuildWall);
	}
	#endregion

	//=============================================
	//  PUBLIC FUNCTIONS
	//=============================================	
	#region ClearIceWalls
	internal void ClearIceWalls()
	{
		foreach (IceWall wall in iceWalls.Items)
		{
			// Only walls currently active in the scene are broken; inactive pooled ones are left
			// alone.
			if (wall.gameObject.activeInHierarchy)
			{
				wall.BreakApart();
			}
		}
	}
	#endregion
}
