/*
 * Fires a spinning throwing star that, on striking an enemy, leaves a stuck copy on it, deals
 * damage and then retires itself. Reused objects are reset in OnEnable rather than recreated.
 */
using UnityEngine;
using System.Collections;

public class Shuriken : ArrowScript
{
		GameObject shurikenTrail;
		MeshRenderer shurikenMeshRenderer;
		public ObjectRotator objectRotator;
		public AudioClip hitMissSound;
	
		protected override void Awake()
		{
				shurikenMeshRenderer = gameObject.GetComponentInChildren<MeshRenderer>();
		
		xForm = transform;
				// Damage captured here is the value at Awake time; the hit path overwrites damage,
				// owner and direction before sending.
				attackInfo = new WeaponTable.AttackInfo (DAMAGE, owner, direction,PlayerType.CharacterType.NinjaKitty);
		}
	
		public override void LoadWeaponProperties()
		{
				SPEED = owner.characters[(int)PlayerType.CharacterType.NinjaKitty].WeaponSpeed;			
				DAMAGE = owner.characters[(int)PlayerType.CharacterType.NinjaKitty].WeaponDamage;
	}
	
		public void SetSpeed(float newSpeed)
	{
			SPEED = newSpeed;
	}
	
		public override void OnEnable()
		{
		base.OnEnable ();
				gameObject.GetComponent<Collider>().enabled = true;
				objectRotator.enabled = true;
				shurikenMeshRenderer.enabled = true;
				// Cancels a pending hide-and-deactivate from the previous use, so a reused
				// shuriken is not switched off mid-flight.
				StopCoroutine("DeactivateTrailRenderer");
		}
	
		IEnumerator DeactivateTrailRenderer()
		{
				shurikenMeshRenderer.enabled = false;
				yield return new WaitForSeconds(1f);
				gameObject.SetActive(false);
		}
	
		protected override void OnTriggerEnter(Collider col)
		{
				// Layer 9 counts as an enemy hit; the moving flag lets only the first trigger
				// contact count.
				if (col.gameObject.layer == 9 && moving)
		{
				moving = false;
			objectRotator.enabled = false;
			
			if(gameObject.activeInHierarchy)
			{
					// Hides the mesh at once and deactivates the object after one second; the
					// coroutine can only start while the object is active.
					StartCoroutine("DeactivateTrailRenderer");
			}

			Instantiator.Instance.SpawnStickyShuriken(col.transform,xForm,shurikenMeshRenderer.material);
						Instantiator.Instance.SpawnParticleEffect(new Vector3(xForm.position.x,xForm.position.y,0f),Instantiator.ParticleSpawnType.EnemyImpactSmall,1f);
			
						attackInfo.weaponOwner = owner;
						attackInfo.direction = direction;
						attackInfo.damage = DAMAGE;
						col.gameObject.SendMessage("ApplyDamage",attackInfo, SendMessageOptions.DontRequireReceiver);
						
				// The collider is switched off so the stopped shuriken cannot trigger again before
				// it deactivates.
				gameObject.GetComponent<Collider>().enabled = false;
				
			if(hitSound)
			{
					AudioUtils.PlayClipAtPoint(hitSound,xForm.position);
			}
		}
				// If we hit anything else, deactivate the shuriken instead of destroying it.
		else if (moving)
		{
				if ((col.gameObject.layer == 8) && hitMissSound)
			{
					// Play the miss sound if we actually hit a wall.
					AudioUtils.PlayClipAtPoint(hitMissSound,xForm.position);
			}

				gameObject.SetActive(false);
		}	
	}
}
