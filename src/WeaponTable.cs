/*
 * Holds fixed weapon data: the record passed with a hit, pushback per character, Yeti frost
 * lengths, and camera shake, explosion and particle constants.
 */
using UnityEngine;

public enum WeaponProperty
{
	RageLength
}

public enum WeaponType
{
	Auto = (int)PlayerType.CharacterType.Bull // the Bull's own push when it is touched without charging
}

public static class WeaponTable
{
	/// <summary>
	/// Bundles what a hit carries: the damage, the attacking player, a direction and the attacker's
	/// character type.
	/// </summary>
	public struct AttackInfo
	{
		public AttackInfo( float damage, PlayerController weaponOwner, float direction, PlayerType.CharacterType weaponType )
		{
			this.damage = damage;
			this.weaponOwner = weaponOwner;
			this.direction = direction;
			this.weaponType = weaponType;
		}
		public float damage;
		public PlayerController weaponOwner;
		public float direction;
		public PlayerType.CharacterType weaponType;
	}

	// indexed by PlayerType.CharacterType; the Panda's 50 as its slam pushes in PandaSlamTrigger
	public static readonly float[] PUSHBACK = {
		10, 30, 5, 10, 0, 10, 5, 15, 40, 5, 30, 30, 10, 50, 50, 30, 50, 20, 0, 0, 10
	};
	/// <summary>
	/// Frost lengths in seconds, one per entry, growing from 3 to 5.
	/// </summary>
	public static readonly float[] FROST_LENGTH_YETI = { 3f, 4f, 5f };
	/// <summary>
	/// Scales an egg throw forward and slightly upward, with nothing in depth.
	/// </summary>
	public static readonly Vector3 EGG_THROW_FORCE = new Vector3( 1f, 0.8f, 0f );

	public const float BIG_WEAPON_CAMERA_SHAKE_TIME = 0.3f;
	public const float NUKE_CAMERA_SHAKE_TIME = 1f;
	public const float FINAL_RADIUS_NUKE = 30f;

	public const float PUMPKIN_EXPLOSION_RADIUS = 3f;
	public const float PUMPKIN_LAND_CAMERA_SHAKE = 2f;
	public const float PUMPKIN_EXPLODE_DELAY = 0.6f;
	public const float PUMPKIN_EXPLODE_DIFF = 0.2f;

	public const float EMISSION_ZOMBIE_PUKE_INITIAL = 30f;
	public const float LOCAL_VELOCITY_ZOMBIE_PUKE_INITAL = 10f;
	public const float LOCAL_VELOCITY_CANDY_INITIAL = 8f;
	public const float EMISSION_CANDY_INITIAL = 5f;
}
