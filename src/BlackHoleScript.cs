/*
 * A projectile that implodes on its first trigger contact: it spawns a BlackHole effect, slows
 * enemies within RANGE, shrinks itself, then pulls enemies in range into its centre and reports
 * them killed. BlackHole only swaps the material on the spawned effect's renderers. Implode and
 * SwallowEnemy share tempEmemiesListToSwallow. SwallowEnemy removes each enemy it has already
 * reported, and Implode, after waiting SHRINK_TIME, reports what is still listed, so an enemy
 * reported by SwallowEnemy is not reported again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BlackHole : MonoBehaviour
{
	public Renderer roundBlackHole;
	public Renderer blackHoleWhirl;

	public void SetMaterial( Material newMaterial )
	{
		roundBlackHole.sharedMaterial = newMaterial;

		if ( blackHoleWhirl )
			blackHoleWhirl.sharedMaterial = newMaterial;
	}
}


public class BlackHoleScript : BaseWeapon
{
	const float  GROW_TIME = (1.0f / 3.0f);
	const float  SHRINK_TIME = 0.2f;
	const float EFFECT_SCALE_MULTIPLIER = 0.26954177f;

	private readonly LayerMask layerMaskEnemies = (1 << 9);

	int Stats_Kill_In_One = 0;

	public AudioClip explodeSound;

	float actualSpeed;

	float verticalSpeed;

	bool moving;

	//We are making a temp list above in awake, only assign value and not call new at start.
	List<Collider> tempEmemiesListToSwallow;


	public override void LoadWeaponProperties()
	{
		SPEED = 40.0f;
		// SPEED is fixed; RANGE comes from the owner's Cyclops character entry.
		RANGE = owner.characters[(int)PlayerType.CharacterType.Cyclops].WeaponRange;
	}

	void Awake()
	{
		xForm = transform;

		tempEmemiesListToSwallow = new List<Collider>();
	}

	public override void OnEnable()
	{
		base.OnEnable();

		moving = true;

		actualSpeed 	= 0.0f;
		// Rotation is cleared here, and the next line restores scale, because Implode shrinks it
		// toward zero: x and y return to unit size while keeping any mirroring, so (-0.02, 0.02,
		// 1) becomes (-1, 1, 1).
		xForm.rotation 	= Quaternion.identity;

		//look ma,  I'm hackin'!
		xForm.localScale = new Vector3( Mathf.Sign( xForm.localScale.x ), Mathf.Sign( xForm.localScale.y ), xForm.localScale.z );
	}
	
	void FixedUpdate()
	{
		if ( moving ) {
			// Position moves before actualSpeed is raised, so the first step after enabling covers
			// no distance.
			xForm.position = xForm.position + actualSpeed * direction * Time.deltaTime * Vector3.right;
			// Eases toward SPEED: with a 0.02 s step the factor is 0.3, so speed goes 0, 12, 20.4,
			// 26.3 and approaches 40.
			actualSpeed = Mathf.Lerp( actualSpeed, SPEED, 15.0f * Time.deltaTime );
		}
	}

	void OnTriggerEnter( Collider col )
	{
		// The moving flag lets the implosion start only once per activation.
		if ( moving ) {
			moving = false;

			StartCoroutine( "Implode" );

			AudioUtils.PlayClipAtPoint( explodeSound, xForm.position );
		}
	}

	IEnumerator Implode()
	{
		Stats_Kill_In_One = 0;

		Instantiator.Instance.SpawnBlackHole(xForm.position, RANGE * EFFECT_SCALE_MULTIPLIER, GetComponent<Renderer>().sharedMaterial);

		// This first sweep only sends MoveSlower; its result is kept so those enemies are still
		// swallowed if they leave range.
		Collider[] colls = Physics.OverlapSphere( xForm.position, RANGE, layerMaskEnemies );
		foreach ( Collider col in colls )
			col.SendMessage("MoveSlower", owner, SendMessageOptions.DontRequireReceiver);

		float timer = SHRINK_TIME;
		while ( timer > 0.0f ) {
			// Scale goes from one toward zero as timer runs down: at 0.1 s left it is 0.5.
			xForm.localScale = Vector3.Lerp( Vector3.zero, Vector3.one, timer / SHRINK_TIME );
			timer -= Time.deltaTime;
			yield return null;
		}

		yield return new WaitForSeconds(0.5f / 3.75f);

		// A second sweep, taken after the shrink and a wait of about 0.133 s, is merged with the
		// first without duplicates.
		List<Collider> collidersList = new List<Collider>(Physics.OverlapSphere(xForm.position, RANGE, layerMaskEnemies));
		foreach (Collider col in colls) 
		{
			if (!collidersList.Contains(col))
			{
				collidersList.Add(col);  
			}
		}
		
		tempEmemiesListToSwallow.Clear();
		tempEmemiesListToSwallow.AddRange(collidersList);
		foreach ( Collider col in collidersList ) {
			StartCoroutine( "SwallowEnemy", col.transform );
			Stats_Kill_In_One++;
		}

		yield return new WaitForSeconds(SHRINK_TIME);

		//This only runs after the enemies are actually swallowed.
		foreach (Collider col in tempEmemiesListToSwallow)
		{
			// Enemies that SwallowEnemy already reported were removed from this list; the IsDead
			// check also skips any killed some other way, and lava balls are never reported here.
			EnemyModel em = col.GetComponent<EnemyModel>();
			//Black hole should not kill lava ball.
			if (!em.IsDead && !(em is EnemyLavaBall))
			{
				//Since they are being swalloed by black holw, they will not call CallEnemyKilled.
				Stats_Kill_In_One ++;
				GamePlayController.Handler.OnEnemyKilled(true, owner, em);
				GamePlayController.Handler.OnEnemyDeactivated(em);
			}
		}
		
		if (owner == GamePlayController.Instance.playerController)  //only have the stats for black hole of playercontroller.
		{
			AchievementManager.AchBlackHoleKillsInOneCheck(Stats_Kill_In_One);
		
			Stats_Kill_In_One = 0;
		}

		gameObject.SetActive(false);
	}

	IEnumerator SwallowEnemy( Transform target )
	{
		EnemyModel em = target.GetComponent<EnemyModel>();
		
		//Black hole should not kill lava ball.
		if (!(em is EnemyLavaBall))
		{
			// The random sign picks a clockwise or counter-clockwise spin of 120 degrees per
			// second.
			float rotDirection = Random.Range(-1.0f, 1.0f);
			rotDirection = Mathf.Sign(rotDirection);
			
			float timer = SHRINK_TIME;
			Vector3 initialSuckPostition = target.position;
			Vector3 initialSuckScale = target.localScale;
			while ( timer > 0.0f ) {
				target.Rotate( Vector3.forward, rotDirection * 120.0f * Time.deltaTime );
				// timer / SHRINK_TIME falls from 1 to 0, so the enemy slides from where it started
				// to the hole's centre and shrinks to nothing.
				target.position = Vector3.Lerp( xForm.position, initialSuckPostition, timer / SHRINK_TIME);
				target.localScale = Vector3.Lerp( Vector3.zero, initialSuckScale, timer / SHRINK_TIME);

				if ( Vector3.Distance(target.position, xForm.position) < 0.1f || target.localScale.y < 0.1f ) {
					// Once the enemy is close or small enough it is reported killed and removed
					// from the shared list, so Implode's final pass does not report it again.
					if ( !em.IsDead ) {
						tempEmemiesListToSwallow.Remove(em.GetComponent<Collider>());
						GamePlayController.Handler.OnEnemyKilled(true, owner, em);
						GamePlayController.Handler.OnEnemyDeactivated(em);
					}
				}
				
				timer -= Time.deltaTime;
				yield return null;
			}
		}
	}
}
