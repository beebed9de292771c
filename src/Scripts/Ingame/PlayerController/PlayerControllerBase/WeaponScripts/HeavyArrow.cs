/*
 * Moves an arrow along x at the Knight's weapon speed each physics step. It damages enemy-layer
 * colliders it passes through, playing an optional hit sound, and deactivates on the first
 * environment contact. OnEnable sets it moving again for reuse.
 */
using UnityEngine;

public class HeavyArrow : BaseWeapon {
	bool moving;
	
	public AudioClip hitSound;

	void Awake () {
		xForm = transform;
	}

	public override void LoadWeaponProperties(){
		// Level 1 scales damage by 1.5 and level 2 by 2; at any other level DAMAGE keeps whatever
		// value it already had.
		switch(owner.characters[(int)PlayerType.CharacterType.Knight].CharacterLevel){
		case 1:		//sergeant babboon: 50% weapon damage increase
			DAMAGE = owner.characters[(int)PlayerType.CharacterType.Knight].WeaponDamage*1.5f;
			break;
		case 2:		//general babboon: 100% weapon damage increase
			DAMAGE = owner.characters[(int)PlayerType.CharacterType.Knight].WeaponDamage*2f;
			break;
		}
		
		SPEED = owner.characters[(int)PlayerType.CharacterType.Knight].WeaponSpeed;
	}
	
	public void UpdateWeaponLevel(int level){
		switch (level) {
		case 2:
			
			break;
		case 3:
			
			break;
		}
	}
	
	void FixedUpdate () {
		
		if(moving){
			xForm.position = xForm.position + direction*Vector3.right*SPEED*Time.deltaTime;
		}
	}
	
	void OnTriggerEnter(Collider col){
		switch(col.gameObject.layer){
		case 9: //enemy
			// The arrow keeps moving after hitting an enemy, so one arrow can damage several
			// enemies.
			col.gameObject.SendMessage("ApplyDamage", new WeaponTable.AttackInfo(DAMAGE, owner, direction, PlayerType.CharacterType.Monkey), SendMessageOptions.DontRequireReceiver);

			if (hitSound) {
				AudioUtils.PlayClipAtPoint(hitSound, xForm.position);
			}
			break;
		case 8: //env
			moving = false;
			gameObject.SetActive(false);
			break;
		}
	}
	
	public override void OnEnable () {
		base.OnEnable();
		moving = true;
	}
}
