/*
 * Each spawn point holds a hand-wired list of successor points and several rules for choosing the
 * next one: by game mode and difficulty, avoiding a given point, or by distance to a position.
 * Editor gizmos draw the links and a numbered icon so the graph can be checked in the scene.
 */
using UnityEngine;
using System.Collections.Generic;

public class MuffinSpawnPoint : MonoBehaviour {

	public MuffinSpawnPoint[] nextMuffinSpawnPoints;
	public float spawnPointRadius = 1.3f;

	/// <summary>
	/// Integer Random.Range excludes its max. With three successors, single player picks index 1 or
	/// 2 when difficulty exceeds 1, and index 0 or 1 otherwise. Other modes skip index 0 unless it
	/// is the only entry.
	/// </summary>
	public MuffinSpawnPoint GetNextSpawnPoint (int difficulty) {
		if (nextMuffinSpawnPoints.Length > 0) {
			if (GamePlayController.Handler is SinglePlayer) {
				if (nextMuffinSpawnPoints.Length == 1) {
					return nextMuffinSpawnPoints [0];
				} else {
					if (difficulty > 1) {
						return nextMuffinSpawnPoints [Random.Range (1, nextMuffinSpawnPoints.Length)];
					}
					return nextMuffinSpawnPoints [Random.Range (0, nextMuffinSpawnPoints.Length - 1)];
				}
			} else {
				if (nextMuffinSpawnPoints.Length == 1) {
					return nextMuffinSpawnPoints [0];
				} else {
					return nextMuffinSpawnPoints [Random.Range (1, nextMuffinSpawnPoints.Length)];
				}
			}
		} else {
			DebugMuffin.LogError ("next muffin spawn points not set on: " + this.name);
			return null;
		}
	}

	public MuffinSpawnPoint GetNextSpawnPointDifferentFromOtherMuffinPosition (MuffinSpawnPoint muffinSpawnPoint) {

		if (nextMuffinSpawnPoints.Length == 1) {
			return nextMuffinSpawnPoints [0];
		} else {
			// Works on a copy so the serialized array stays intact. If the given point is not a
			// successor, every successor stays eligible.
			var listOfNextMuffinSpawnPoints = new List<MuffinSpawnPoint> (nextMuffinSpawnPoints);
			listOfNextMuffinSpawnPoints.Remove (muffinSpawnPoint);
			return listOfNextMuffinSpawnPoints [Random.Range (0, listOfNextMuffinSpawnPoints.Count)];
		}

	}

	public MuffinSpawnPoint GetNextSpawnPointFarthestFromPoint (Vector3 otherPlayerPosition) {
		if (nextMuffinSpawnPoints.Length == 1) {
			return nextMuffinSpawnPoints [0];
		}
		var distance = 0f;
		var retrunIndex = 0;
		for (int i = 0; i < nextMuffinSpawnPoints.Length; i++) {
			// Squared distance keeps the same ordering without a square root. On ties the earlier
			// index wins.
			if ((nextMuffinSpawnPoints [i].transform.position - otherPlayerPosition).sqrMagnitude > distance) {
				distance = (nextMuffinSpawnPoints [i].transform.position - otherPlayerPosition).sqrMagnitude;
				retrunIndex = i;
			}
		}
		return nextMuffinSpawnPoints [retrunIndex];
	}

	public MuffinSpawnPoint GetNextSpawnPointClosestToPoint (Vector3 pointPosition) {

		if (nextMuffinSpawnPoints.Length == 1) {
			return nextMuffinSpawnPoints [0];
		}

		// Successors at squared distance 100000 or more never replace the first choice, so index 0
		// is returned if all are that far.
		var distance = 100000f;
		var retrunIndex = 0;
		for (int i = 0; i < nextMuffinSpawnPoints.Length; i++) {
			if ((nextMuffinSpawnPoints [i].transform.position - pointPosition).sqrMagnitude < distance) {
				distance = (nextMuffinSpawnPoints [i].transform.position - pointPosition).sqrMagnitude;
				retrunIndex = i;
			}
		}
		return nextMuffinSpawnPoints [retrunIndex];
	}

	#region Editor Debug Lines

	private void OnDrawGizmosSelected () {
		Gizmos.color = Color.cyan;

		if (nextMuffinSpawnPoints != null && nextMuffinSpawnPoints.Length > 0) {
			for (int i = 0; i < nextMuffinSpawnPoints.Length; i++) {
				if (nextMuffinSpawnPoints [i]) {
					Gizmos.DrawWireSphere (nextMuffinSpawnPoints [i].transform.position, 1f);
					Gizmos.DrawLine (this.transform.position, nextMuffinSpawnPoints [i].transform.position);
				}
			}
		}
	}

	private void OnDrawGizmos () {

		Gizmos.color = Color.red;

		if (nextMuffinSpawnPoints != null && nextMuffinSpawnPoints.Length > 2) {
			Gizmos.color = Color.yellow;
		}

		// A name such as "Spawn_3" draws the icon "Numbers_3", using only the text between the
		// first and second underscore.
		if (name.Contains ("_")) {
			var numberPart = base.name.Split (new char[] { '_' })[1];
			Gizmos.DrawIcon (transform.position, "Numbers_" + numberPart);
		}
		Gizmos.DrawWireSphere (transform.position, spawnPointRadius);
	}

	#endregion
}
