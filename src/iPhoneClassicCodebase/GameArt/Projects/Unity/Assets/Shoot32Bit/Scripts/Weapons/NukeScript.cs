/*
 * A nuke blast. Explode restarts a coroutine that triggers the optional double-rainbow animation,
 * sends a shake message to the main camera's parent, and damages every enemy-layer collider within
 * WeaponTable.FINAL_RADIUS_NUKE. The same AttackInfo object is reused for every victim. When the
 * local player owns the nuke, the hit count goes to an achievement check, and the object is
 * deactivated in the same frame.
 */
using UnityEngine;
using System.Collections;

public class NukeScript : BaseWeapon {
	
	private readonly LayerMask layerMaskEnemies = 1 << 9;
	
	public GUITexture whiteScreen;

	private float size = 0;

	private int Stats_Kill_In_One = 0;
	
	private float camShake;
	private Transform cam;

	private WeaponTable.AttackInfo attackInfo;
	
	public override void LoadWeaponProperties() {
		DAMAGE = 200;
		RANGE = WeaponTable.FINAL_RADIUS_NUKE;
		// attackInfo is built once here; ExplodeCR overwrites its direction and owner for each
		// victim, so every ApplyDamage call receives this same object.
		attackInfo = new WeaponTable.AttackInfo(DAMAGE, owner, direction, PlayerType.CharacterType.RainbowMan);
	}
	
	void Awake()
	{
		xForm = gameObject.transform;
		// Awake needs Camera.main to exist and have a parent transform, since the shake message is
		// sent to that parent.
		cam = Camera.main.transform.parent;
		
		camShake = 3;
	}
	
	
	public override void OnEnable() {
		base.OnEnable();
		// Each activation starts with x and y scale at zero.
		xForm.localScale = new Vector3(0f,0f,1f);
	}
	
	public void Explode() {
		// Stopping first makes a second Explode call restart the blast instead of running two
		// coroutines at once.
		StopCoroutine("ExplodeCR");
		StartCoroutine("ExplodeCR");
	}

	IEnumerator ExplodeCR()
	{
		if(GamePlayController.Instance.DoubleRainbowEffect)
			GamePlayController.Instance.DoubleRainbowEffect.Animate();

		cam.SendMessage("StartShaker", new Vector2(camShake, WeaponTable.NUKE_CAMERA_SHAKE_TIME), SendMessageOptions.DontRequireReceiver);
		Collider[] cols = Physics.OverlapSphere(xForm.position, RANGE, layerMaskEnemies);
		// achievement stuff
		Stats_Kill_In_One = 0;
		foreach(Collider col in cols) {
			if(col.transform.position.x < xForm.position.x) {
				direction = -1;
			}
			else {
				direction = 1;
			}
			attackInfo.direction = direction;
			attackInfo.weaponOwner = owner;
			Stats_Kill_In_One ++;
			col.gameObject.SendMessage("ApplyDamage", attackInfo, SendMessageOptions.DontRequireReceiver);
		}
		if(owner == GamePlayController.Instance.playerController) {
			AchievementManager.AchNukeKillInOne(Stats_Kill_In_One);
			Stats_Kill_In_One = 0;
		}
		gameObject.SetActive(false);

		yield return null;
	}
}
