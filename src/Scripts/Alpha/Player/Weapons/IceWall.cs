using UnityEngine;
using System.Collections;

// The wall of ice the Yeti builds from level 2 on: grows out of the platform, stands longer at higher levels, then breaks.
public class IceWall : MonoBehaviour 
{
	private const float GROW_TIME = 0.3f;
	private const float STAND_TIME_PER_LEVEL = 5f;

	private Vector3 fullScale;

	void Awake()
	{
		fullScale = transform.localScale;
	}

	public void GrowOutOfPlatform(Vector3 position, int lvl)
	{
		transform.position = position;
		StopCoroutine("GrowCR");
		StartCoroutine("GrowCR", lvl);
	}

	private IEnumerator GrowCR(int lvl)
	{
		float timer = 0;
		while (timer < GROW_TIME)
		{
			transform.localScale = new Vector3(fullScale.x, fullScale.y * timer / GROW_TIME, fullScale.z);
			timer += Time.deltaTime;
			yield return null;
		}
		transform.localScale = fullScale;
		yield return new WaitForSeconds(STAND_TIME_PER_LEVEL * lvl);
		BreakApart();
	}

	public void BreakApart()
	{
		StopCoroutine("GrowCR");
		gameObject.SetActive(false);
	}
}
