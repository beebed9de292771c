/*
 * One-shot nuke power limited by NukeReuseCount, which starts at 1. Each shot loads ammo,
 * activates it, sends it Explode and spends one use. The count's setter resizes or hides the
 * rainbow trail, so the trail's length reflects the remaining uses.
 */
using UnityEngine;

public class MrRainbow : PlayerType
{
	public TrailRenderer rainbowTrailRenderer;
	
	private int nukeReuseCount = 1;
	
	public int NukeReuseCount 
	{
		get { return nukeReuseCount; }
		set 
		{ 
			nukeReuseCount = value;
			RefreshRainbowTrailLength();	
		}
	}
	
	public override void StartShooting()
	{
		// With no uses left, shooting does nothing.
		if(NukeReuseCount > 0)
		{
			base.StartShooting();
		}	
	}
	
	protected override void ShootAmmo()
	{
		if(NukeReuseCount > 0)
		{
			LoadAmmo();
			
			loadedAmmo.gameObject.SetActive(true);
			// DontRequireReceiver avoids an error if the ammo has no Explode handler.
			loadedAmmo.SendMessage("Explode", SendMessageOptions.DontRequireReceiver);
			
			// Decrementing through the property updates the trail; reaching 0 hides it.
			NukeReuseCount--;
		}
	}
	
	public override void Initialize(PlayerType.CharacterType aPlayerType, Transform aAmmoSpawnPosition, PlayerController aOwner)
	{
		base.Initialize(aPlayerType, aAmmoSpawnPosition, aOwner);
		
		currWeaponReloadTime = 2f;
		currWeaponAutomatic = false;
		currWeaponCameraShake = 3f;
		currWeaponRecoil = 0f;
	}
	
	public override void ShowMesh()
	{
		base.ShowMesh();
		
		// Shown without checking the count. Only the setter hides the trail at zero.
		rainbowTrailRenderer.gameObject.SetActive(true);
	}
	
	
	private void RefreshRainbowTrailLength()
	{
		// More uses give a longer trail time. Counts outside 0 to 3 leave the trail unchanged.
		switch(nukeReuseCount)
		{
			case 0:
				rainbowTrailRenderer.gameObject.SetActive(false);
				break;
			
			case 1:
				rainbowTrailRenderer.time = 0.2f;
				break;
				
			case 2:
				rainbowTrailRenderer.time = 0.3f;
				break;
				
			case 3:
				rainbowTrailRenderer.time = 0.4f;
				break;
		}
	}
	
	public override void HideMesh()
	{
		base.HideMesh();
		
		rainbowTrailRenderer.gameObject.SetActive(false);
	}
}
