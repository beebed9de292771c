/*
 * Claw melee power. Each shot runs the base ShootAmmo and then activates the claw trigger and
 * trail that match characterLevel. Initialize makes the weapon non-automatic, with camera shake 1
 * and no recoil, and gives the owner to all three claw triggers. HideMesh deactivates every trail
 * and trigger.
 */
using UnityEngine;

public class Grizzly : PlayerType
{
	public ParticleEmitter trailL1, trailL2Left, trailL2Right, trailL3;
	public GrizzlyClawTrigger triggerL, triggerR, triggerSpin;
	
	protected override void ShootAmmo()
	{
		base.ShootAmmo();
		SpawnGrizzlyTrigger();
	}
	
	
	public override void Initialize(PlayerType.CharacterType aPlayerType, Transform aAmmoSpawnPosition, PlayerController aOwner)
	{
		base.Initialize(aPlayerType, aAmmoSpawnPosition, aOwner);
		
		currWeaponAutomatic=false;
		currWeaponCameraShake = 1;
		currWeaponRecoil = 0;
	
		triggerL.SetOwner(aOwner);
		triggerR.SetOwner(aOwner);
		triggerSpin.SetOwner(aOwner);
	}
	
	public override void HideMesh()
	{
		base.HideMesh();		
		trailL1.gameObject.SetActive(false);
		trailL2Left.gameObject.SetActive(false);
		trailL2Right.gameObject.SetActive(false);
		trailL3.gameObject.SetActive(false);
	
		triggerL.gameObject.SetActive(false);
		triggerR.gameObject.SetActive(false);
		triggerSpin.gameObject.SetActive(false);
	}

	private void SpawnGrizzlyTrigger()
	{
		// Levels 0, 1 and 2 map to cases 1, 2 and 3: the left claw, then both claws, then the
		// spin. Any other level spawns nothing.
		switch (characterLevel + 1)
		{
			case 1:
				triggerL.Activate();
				// The trails are reactivated here because HideMesh turns them off.
				trailL1.gameObject.SetActive(true);
				trailL1.Emit();
				break;
			case 2:
				triggerL.Activate();
				triggerR.Activate();
				trailL2Left.gameObject.SetActive(true);
				trailL2Right.gameObject.SetActive(true);
				trailL2Left.Emit();
				trailL2Right.Emit();
				break;
			case 3:
				triggerSpin.Activate();
				trailL3.gameObject.SetActive(true);
				trailL3.Emit();
				break;
		}
	}
}
