using UnityEngine;

/// <summary>
/// A pooled object that knows its place in its pool, so peers can name it by index.
/// </summary>
public class IndexedPoolItem : MonoBehaviour
{
	public int PoolIndex { get; set; }
}
