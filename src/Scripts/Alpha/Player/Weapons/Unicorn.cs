/*
 * A character whose shots are routed through GamePlayController, with a Shoot method that places
 * pooled projectiles at a given position.
 */
using UnityEngine;

public class Unicorn : PlayerType 
{
	//======================================
	//  EVENT FUNCTIONS
	//======================================		
	protected override void ShootAmmo()
	{
		GamePlayController.Handler.OnUnicornShootAmmo(this, ammoSpawnPosition.position);
	}

	public override void UpdateWeaponStats()
	{
		// Reload time is 10 divided by property 0, e.g. a value of 5 gives 2 seconds.
		currWeaponReloadTime = 10f/GamePlayController.Instance.GetPropertyValue(CharacterType.Unicorn, 0,characterLevel);
		currWeaponRange = GamePlayController.Instance.GetPropertyValue(CharacterType.Unicorn, 1,characterLevel);
	}

	//======================================
	//  PUBLIC FUNCTIONS
	//======================================	
	#region Shoot
	public void Shoot(Vector3 position)
	{
		loadedAmmo = null; 
		if(weaponProjectilesPool)
		{
			loadedAmmo = weaponProjectiles.GetNextObject();
		}
		
		if (loadedAmmo != null)
		{
			// Toggling off then on re-enables the projectile at its new position even if the pool
			// returned an active one.
			loadedAmmo.gameObject.SetActive(false);
			loadedAmmo.transform.position = position;
			loadedAmmo.gameObject.SetActive(true);
		}
	}
	#endregion
}
