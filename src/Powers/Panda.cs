/*
 * A shot restarts SlamCR, which turns on the trail and the trigger's air check. It then forces
 * full fall speed each frame until the owner lands or dies. Either way it then fires the ground
 * slam at the owner's position with the weapon's range and damage. HideMesh also turns off the air
 * check and the trail.
 */
using UnityEngine;
using System.Collections;

public class Panda : PlayerType
{
	public TrailRenderer slamTrailRenderer;
	public PandaSlamTrigger slamTrigger;
	
	public override void Initialize(PlayerType.CharacterType aPlayerType, Transform aAmmoSpawnPosition, PlayerController aOwner)
	{
		base.Initialize(aPlayerType, aAmmoSpawnPosition, aOwner);
		
		slamTrigger.SetPlayerController(aOwner);
	}
	
	protected override void ShootAmmo()
	{
		StopCoroutine("SlamCR");
		StartCoroutine("SlamCR");
	}
	
	public override void HideMesh()
	{
		base.HideMesh();
		slamTrigger.ActivateAirCollisionCheck(false);
		slamTrailRenderer.gameObject.SetActive(false);
	}
	
	// dive onto what is below (hurting it on the way), then slam the ground around
	private IEnumerator SlamCR()
	{
		slamTrailRenderer.gameObject.SetActive(true);
		slamTrigger.ActivateAirCollisionCheck(true, WeaponDamage);
		
		while(!owner.TouchingGround && owner.Alive)
		{
			owner.VerticalVelocity = -owner.maxFallSpeed;
			yield return null;
		}
		
		slamTrigger.ActivateAirCollisionCheck(false);
		slamTrigger.Activate(owner.XForm.position, WeaponRange, WeaponDamage);
		slamTrailRenderer.gameObject.SetActive(false);
	}
}
