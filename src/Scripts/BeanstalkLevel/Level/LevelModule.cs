/*
 * One stackable level section: its height, spawn points and camera left limit.
 */
using UnityEngine;

public class LevelModule : MonoBehaviour
{
	public MuffinSpawnPoint[] muffinSpawnPoints;
	public Transform[] playerSpawnPoints;
	public Transform enemySpawnPoint;
	public Transform CameraLeftLimit;
	public float height;
}
