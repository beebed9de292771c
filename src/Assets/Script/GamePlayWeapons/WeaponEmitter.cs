/*
 * A particle-based weapon whose damage comes from the owner's entry for the character matching
 * emitterType, and which damages layer-9 objects its particles touch. Shotgun fires a single
 * burst; every other type emits continuously.
 */
using UnityEngine;

public class WeaponEmitter : BaseWeaponEmitter
{
		public EmitterType emitterType;
			
	#region Enums
		public enum EmitterType
		{
				// a hack to make this work for mage necromancer also
				Shotgun,
				FlameThrower,
				ZombiePuke,
				MageElectricity
				
		}
	#endregion
	
		public override void LoadWeaponProperties()
		{
		xForm = transform;
				// FlameThrower has no case, so its DAMAGE keeps whatever value it already had.
				switch (emitterType)
				{
						case EmitterType.ZombiePuke: 
								DAMAGE = owner.characters[(int)PlayerType.CharacterType.Zombie].WeaponDamage;							
								break;
						case EmitterType.MageElectricity: 
								DAMAGE = owner.characters[(int)PlayerType.CharacterType.Mage].WeaponDamage;
								break;
						case EmitterType.Shotgun: 
								DAMAGE = owner.characters[(int)PlayerType.CharacterType.Gnome].WeaponDamage;								
								break;
				}
	}
		
	#region Unity Methods
	
		void OnParticleCollision(GameObject objectHit)
	{
        if (objectHit.layer == 9)
        {
			// Direction is 1 when the target is right of the emitter and -1 otherwise, including
			// equal x.
			if(transform.position.x < objectHit.transform.position.x)
			{
				direction = 1;
			}
			else
			{
				direction = -1;
			}
            objectHit.gameObject.SendMessage("ApplyDamage", new WeaponTable.AttackInfo (DAMAGE, owner, direction, PlayerType.CharacterType.Unknown), SendMessageOptions.DontRequireReceiver);
        } 
	}
	#endregion


	public override void StartEmitting()
	{
		switch(emitterType)
		{			
		case EmitterType.Shotgun:
		if(GetComponent<ParticleEmitter>())
		{
			GetComponent<ParticleEmitter>().Emit();

		}
			EmitChildOnce();
			break;
		// Other types switch on continuous emission and run the EmitChild coroutine instead of a
		// single burst.
		default:
			if(GetComponent<ParticleEmitter>())
			{
				GetComponent<ParticleEmitter>().emit = true;
			}
			StartCoroutine("EmitChild");
			break;
		}
	}
}
