/*
 * Keeps one EnemyFormationPool per integer difficulty and passes formation, timeout and average
 * queries on to the pool for that difficulty. AddPool refuses a duplicate key, but GetPool creates
 * an empty pool on demand. Every other getter logs an error on a missing key and returns a
 * fallback value instead of throwing.
 */
using System.Collections.Generic;
public class FormationManager
{
	/// <summary>
	/// Keyed by difficulty. Each key maps to exactly one pool, because AddPool never replaces an
	/// entry.
	/// </summary>
	Dictionary<int,EnemyFormationPool> formationDictionary ;

	public FormationManager ()
	{
		formationDictionary = new Dictionary<int, EnemyFormationPool>();
	}

	/// <summary>
	/// If the difficulty is already registered, the error is logged and the pool passed in is
	/// dropped, so the first pool added for a key stays in use.
	/// </summary>
	public void AddPool(EnemyFormationPool pool, int difficulty)
	{
		if (formationDictionary.ContainsKey(difficulty))
		{
			DebugMuffin.LogError("Formation Dictionary already contains key: "+difficulty);
		}
		else{
			formationDictionary.Add(difficulty,pool);
		}
	}
	
	public EnemyFormation GetNextFormation(int difficulty)
	{
		if (formationDictionary.ContainsKey(difficulty))
		{
			return formationDictionary[difficulty].GetNextRandomFormation();
		}
		else{
			DebugMuffin.LogError("Formation Dictionary does not contaions key: "+difficulty);
			return null;
		}
	}
	
	/// <summary>
	/// A missing difficulty returns -1, so callers get a negative timeout rather than an exception.
	/// </summary>
	public float GetSpawnTimeout(int difficulty)
	{
		if (formationDictionary.ContainsKey(difficulty))
		{
			return formationDictionary[difficulty].FormationSpawnTimeout;
		}
		else{
			DebugMuffin.LogError("Formation Dictionary does not contaions key: "+difficulty);
			return -1;
		}
	}

	/// <summary>
	/// Unlike the other accessors, a missing key is not an error here. An empty pool is created and
	/// stored, so later calls for the same difficulty return that same instance.
	/// </summary>
	public EnemyFormationPool GetPool(int diff){
		if (!formationDictionary.ContainsKey(diff))
		{
			DebugMuffin.LogWarning("Formation Dictionary does not contaions key: "+diff+"It's OK, creating a new entry");
			formationDictionary.Add(diff,new EnemyFormationPool());
		}
		return formationDictionary[diff];
	}

	/// <summary>
	/// A missing difficulty returns 1, not 0, as the average.
	/// </summary>
	public float GetAverageEnemiesPerDifficultyFormations(int difficulty)
	{
		if (formationDictionary.ContainsKey(difficulty))
		{
			return formationDictionary[difficulty].GetAverageEnemiesNumberPerFormation();
		}
		else{
			DebugMuffin.LogError("Formation Dictionary does not contaions key: "+difficulty);
			return 1;
		}
	}

	public float GetAverageTimeoutsPerDifficultyFormations(int difficultyInt)
	{
		if (formationDictionary.ContainsKey(difficultyInt))
		{
			return formationDictionary[difficultyInt].GetAverageTimeoutsPerFormation();
		}
		else{
			DebugMuffin.LogError("Formation Dictionary does not contaions key: "+difficultyInt);
			return 1;
		}
	}
}
