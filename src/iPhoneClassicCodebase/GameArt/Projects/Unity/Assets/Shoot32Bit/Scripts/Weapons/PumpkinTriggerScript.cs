/*
 * Trigger on the pumpkin's rotating part, linked to its Pumpkin through Init. Each enemy-layer
 * collider it touches takes the stored damage, and the same amount is taken from the pumpkin's
 * Health; these hits are counted for an achievement check reported on disable. A player on layer
 * 10 other than the owner is always reported as hit, but the owner only after the pumpkin has
 * struck a side collider.
 */
using UnityEngine;

public class PumpkinTriggerScript : MonoBehaviour {
	
	private const float SAFETY_TIMEOUT = 0.2f;
	
	private Pumpkin parent;
	
	private float damage;
	private PlayerController owner;
	
	private bool dangerous4LocalPlayer;
	
	private int STATS_KILL_COUNT = 0;
	
	public bool Dangerous4LocalPlayer {
		set { dangerous4LocalPlayer = value; }
	}
	
	public void Init(WeaponTable.AttackInfo attackInfo, Pumpkin parent) {
		this.parent = parent;
		this.damage = attackInfo.damage;
		this.owner = attackInfo.weaponOwner;
	}
	
	void OnDisable()
	{
		if(owner && owner == GamePlayController.Instance.playerController) {
			AchievementManager.AchPumpkinKillsInOneCheck(STATS_KILL_COUNT);
			STATS_KILL_COUNT = 0;
		}
	}
	
	void OnTriggerEnter(Collider col) {
		if(col.gameObject.layer == 9) {
			STATS_KILL_COUNT ++;
			EnemyModel enemy = col.gameObject.GetComponent<EnemyModel>();
			// Going through Health lets the Pumpkin explode once the total falls below zero: with
			// health 300 and damage 100, the fourth enemy triggers it.
			parent.Health -= damage;
			enemy.ApplyDamage(new WeaponTable.AttackInfo(damage, owner, parent.MovementDirectionSign, PlayerType.CharacterType.PumpKing));
		}
		else if(col.gameObject.layer == 10) {
			PlayerController pController = col.GetComponent<PlayerController>();
			if(pController) {
				if(pController == owner && dangerous4LocalPlayer) {
					GamePlayController.Handler.OnPumkinHitPlayer(pController, parent);
				}
				else if(pController != owner) {
					GamePlayController.Handler.OnPumkinHitPlayer(pController, parent);
				}
			}
		}
	}
}
