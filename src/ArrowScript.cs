/*
 * Moves a pooled arrow along the x axis each physics step. On its first trigger contact while
 * moving, it either leaves a sticky copy on a layer-9 collider and sends that collider
 * ApplyDamage, or simply deactivates. arrowType decides whether speed and damage come from the
 * owner's Knight or Archer character entry. BaseWeapon reloads these values on enable and in
 * SetOwner.
 */
using UnityEngine;

public class ArrowScript : BaseWeapon
{
	public enum ArrowType
	{
		KnightArrow = 0,
		ArcherArrow,
	}
	public ArrowType arrowType;

	public AudioClip hitSound;	

	protected bool moving;
	protected WeaponTable.AttackInfo attackInfo;

	protected virtual void Awake()
	{
		xForm   = transform;

		if ( arrowType == ArrowType.KnightArrow )
			attackInfo = new WeaponTable.AttackInfo( DAMAGE, owner, direction, PlayerType.CharacterType.Knight );
		else
			attackInfo = new WeaponTable.AttackInfo( DAMAGE, owner, direction, PlayerType.CharacterType.Archer );
	}

	public override void OnEnable()
	{
		base.OnEnable();

		xForm.rotation 	= Quaternion.identity;
		// Re-arms a recycled arrow; OnTriggerEnter clears this flag, so each activation hits at
		// most once.
		moving 			= true;
	}

	//FixedUpdate goes here
	protected void FixedUpdate()
	{
		if ( moving ) {
			// direction scales the step and its sign picks left or right: SPEED 25 with a 0.02 s
			// fixed step moves 0.5 units per step.
			xForm.position = transform.position + direction * (Vector3.right * SPEED * Time.fixedDeltaTime);
		}
	}

	protected virtual void OnTriggerEnter( Collider col )
	{
		//Left the double check for moving in case someone calls ontriggerenter directly for some debug stuff
		if ( col.gameObject.layer == 9 && moving && gameObject.activeInHierarchy )
		{
			moving = false;
			
			Instantiator.Instance.SpawnStickyArrow(col.transform, xForm, xForm.GetChild(0).GetComponent<Renderer>().material);
			
			// Refreshed here because Awake captured owner, direction and DAMAGE before SetOwner,
			// OnEnable or the Direction setter could change them.
			attackInfo.weaponOwner = owner;
			attackInfo.direction = direction;
			attackInfo.damage = DAMAGE;
			col.gameObject.SendMessage( "ApplyDamage", attackInfo, SendMessageOptions.DontRequireReceiver );
			
			gameObject.SetActive(false);
		}
		else if ( moving && gameObject.activeInHierarchy )
		{
			moving = false;
			gameObject.SetActive(false);
		}
		
		if ( hitSound )
			AudioUtils.PlayClipAtPoint( hitSound, xForm.position );
	}

	public override void  LoadWeaponProperties()
	{
		if ( arrowType == ArrowType.KnightArrow && owner != null ) {
			SPEED = owner.characters[(int)PlayerType.CharacterType.Knight].WeaponSpeed;
			DAMAGE = owner.characters[(int)PlayerType.CharacterType.Knight].WeaponDamage;
		}
		else if ( owner != null ) {
			SPEED = owner.characters[(int)PlayerType.CharacterType.Archer].WeaponSpeed;
			DAMAGE = owner.characters[(int)PlayerType.CharacterType.Archer].WeaponDamage;
		}
		else {
			SPEED = 25.0f;
			DAMAGE = 35.0f;
		}
	}
}
