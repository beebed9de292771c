using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The children of a pool transform, handed out in turn.
/// </summary>
public class ObjectPool<T> where T : Component
{
	private List<T> items = new List<T>();
	private int nextIndex = 0;

	public ObjectPool(Transform aPool)
	{
		for (int i = 0; i < aPool.childCount; i++)
		{
			items.Add(aPool.GetChild(i).GetComponent<T>());
		}
	}

	/// <summary>
	/// A pool of projectiles: each one gets its owner (whose stats it loads when fired) and its index (to be named to peers).
	/// </summary>
	public ObjectPool(Transform aPool, PlayerController aOwner) : this(aPool)
	{
		for (int i = 0; i < items.Count; i++)
		{
			BaseWeapon weapon = items[i].GetComponent<BaseWeapon>();
			if (weapon)
			{
				weapon.PoolIndex = i;
				weapon.OwnerID = aOwner;
			}
		}
	}

	public List<T> Items
	{
		get { return items; }
	}

	public T this[int index]
	{
		get { return items[index]; }
	}

	public T GetNextObject()
	{
		T item = items[nextIndex];
		nextIndex = (nextIndex + 1) % items.Count;
		return item;
	}
}
