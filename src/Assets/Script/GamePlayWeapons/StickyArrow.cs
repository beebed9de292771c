/*
 * Places a stuck arrow on an enemy that was hit: SpawnArrow copies the arriving arrow's scale,
 * gives it a tilted, randomly turned rotation, and parents it to one of the enemy's side anchors
 * chosen from the arrow's side and the enemy's MovementDirectionSign. Dead enemies get nothing.
 */
using UnityEngine;

public class StickyArrow : MonoBehaviour
{
	#region MemberVariables
		Transform xForm;
		Transform spawnPozTransform;
		EnemyModel targetEnemyModel;
	#endregion
	
		void Awake()
	{
		if(!xForm)
			xForm = transform;
	}
	
		public void SpawnArrow(Transform enemyTargetHit, Transform fullArrowBeforeImpact, Material material2set)
	{			
		// Repeated from Awake because Unity skips Awake on inactive objects, and this may be
		// called while the object is still inactive.
		if(!xForm)
			xForm = transform;
		
		targetEnemyModel = enemyTargetHit.GetComponent<EnemyModel>();
		
		if(targetEnemyModel.IsDead == false)
		{
				xForm.parent = null;

				// Get the scale of the original arrow to set the scale of the sticky arrow correctly
				xForm.localScale = fullArrowBeforeImpact.localScale;
				xForm.rotation = Quaternion.Euler(270,0,0);
				xForm.Rotate (Vector3.up,Random.Range(-15f,15f));
				
				GetComponent<Renderer>().material = material2set;
				
				
				//Which spawnPozThing to put these arrows into?
				if(fullArrowBeforeImpact.position.x < enemyTargetHit.position.x)
				{			
					if (targetEnemyModel.MovementDirectionSign == -1)
					{
							spawnPozTransform = targetEnemyModel.LeftSpawnPoz;
						if(spawnPozTransform != null)
						{
								xForm.parent = spawnPozTransform;
								xForm.position = spawnPozTransform.position;
						}
					}
					else//if == 1
					{
							spawnPozTransform = targetEnemyModel.RightSpawnPoz;
						if(spawnPozTransform != null)
						{
								xForm.parent = spawnPozTransform;
								xForm.position = spawnPozTransform.position;
						}
					}					
				}
				else//if the arrow is coming from the right
				{
					if (targetEnemyModel.MovementDirectionSign == -1)
					{
							spawnPozTransform = targetEnemyModel.RightSpawnPoz;
						if(spawnPozTransform != null)
						{
								xForm.parent = spawnPozTransform;
								xForm.position = spawnPozTransform.position;
						}
					}
					else//if == 1
					{
							spawnPozTransform = targetEnemyModel.LeftSpawnPoz;
						if(spawnPozTransform != null)
						{
								xForm.parent = spawnPozTransform;
								xForm.position = spawnPozTransform.position;
						}
					}
				}

				
				// Without an anchor, the arrow stays unparented and its active state unchanged,
				// and the impact effect is drawn at the original arrow's position instead.
				if (spawnPozTransform != null)
				{
						Instantiator.Instance.SpawnParticleEffect(new Vector3(xForm.position.x, xForm.position.y, 0f), Instantiator.ParticleSpawnType.EnemyImpactSmall, 1.0f);
						gameObject.SetActive(true);
				}
				else
				{
						Instantiator.Instance.SpawnParticleEffect(new Vector3(fullArrowBeforeImpact.position.x, fullArrowBeforeImpact.position.y, 0f), Instantiator.ParticleSpawnType.EnemyImpactSmall, 1.0f);

				}
		}
	}
}
