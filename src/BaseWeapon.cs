using UnityEngine;
using System.Collections;

/// <summary>
/// Pooled weapon whose stats come from the owner's character table.
/// </summary>
public abstract class BaseWeapon : IndexedPoolItem
{
	[HideInInspector] 
	public float DAMAGE;
	
	[HideInInspector] 
	public float SPEED;
	
	[HideInInspector] 
	public float RANGE;
		
	protected float direction;
	
	protected Transform xForm;
	protected PlayerController owner;
	public abstract void LoadWeaponProperties();

	//Properties
	public float Direction {
		set {
			direction = value;
		}
	}
	
	public PlayerController OwnerID {
		get {
			return owner;
		} set {
			owner = value;
		}
	}

	//Public Methods

	//set our owner, and load up some stats from his character table
	public void SetOwner( PlayerController pc ) 
	{
		owner = pc;
		//load up the stats
		LoadWeaponProperties();
	}

	/// <summary>
	/// Unity's null check: this is skipped until SetOwner runs and after the owner is destroyed, so
	/// the current stat values stay.
	/// </summary>
	public virtual void OnEnable() 
	{
		//if we're doing stuff after initialization
		if ( owner ) {
			//load up the stats (in case the CharacterTables have been updated)
			LoadWeaponProperties();
		}
	}

	protected BaseWeapon() {}
}

public abstract class BaseWeaponEmitter : BaseWeapon
{

	public abstract void StartEmitting();

	protected bool singleEmitted = false;
	protected float lastEmitTime = -1.0f;
	
	//Public Methods
	
	public override void LoadWeaponProperties() 
	{
		// Caches xForm. The child particle methods below depend on it, so this must run before
		// they are called.
		xForm			= transform;
	}
	
	public void SetMaterial( Material newMaterial )
	{
		//set our fire prefabs material to our weapons material
		if ( GetComponent<ParticleEmitter>() ) 
			GetComponent<ParticleEmitter>().GetComponent<Renderer>().material = newMaterial;
	}

	public void SetParticleSize( float size )
	{
		if ( GetComponent<ParticleEmitter>() )
		{
			GetComponent<ParticleEmitter>().minSize = size;
			GetComponent<ParticleEmitter>().maxSize = size;
		}
	}

	//virtual so we can override for our dragon emitter
	public virtual void StopEmitting()
	{
		// Only stops runs started with StartCoroutine("EmitChild").
		StopCoroutine( "EmitChild" );
		if ( GetComponent<ParticleEmitter>() )
			GetComponent<ParticleEmitter>().emit = false;
		
		ParticleEmitter[] pEmitters = xForm.GetComponentsInChildren<ParticleEmitter>(true);
		foreach ( ParticleEmitter pEmitter in pEmitters )
			pEmitter.emit = false;
			
		singleEmitted = false;
	}
	
	public IEnumerator EmitChild()
	{
		ParticleEmitter[] particles = xForm.GetComponentsInChildren<ParticleEmitter>(true);
		// Waits one emission interval first, e.g. minEmission 4 gives 0.25 s. A minEmission of 0
		// makes the wait infinite.
		yield return new WaitForSeconds( 1.0f / GetComponent<ParticleEmitter>().minEmission );
		foreach ( ParticleEmitter pe in particles ) {
			pe.emit = true;
			// Staggers the emitters, this object included. With 4 emitters the last one starts
			// 0.15 s after the first.
			yield return new WaitForSeconds(0.05f);
		}
	}

	protected void EmitChildOnce()
	{
		ParticleEmitter[] particles = xForm.GetComponentsInChildren<ParticleEmitter>(true);
		foreach ( ParticleEmitter pe in particles ) {
			pe.Emit();
		}
	}

	public void ClearChildParticles()
	{
		ParticleEmitter[] particles = xForm.GetComponentsInChildren<ParticleEmitter>(true);
		foreach ( ParticleEmitter pe in particles ) {
			// GetComponentsInChildren includes this object. ClearParticles clears that one
			// separately.
			if ( pe.transform != xForm )
				pe.ClearParticles();
		}
	}

	public void ClearParticles()
	{
		if ( GetComponent<ParticleEmitter>() ) 
			GetComponent<ParticleEmitter>().ClearParticles();
		
		ClearChildParticles();
	}
}
