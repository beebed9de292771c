/*
 * Turns on every behaviour listed in effects when EnableEffects is called.
 */
using UnityEngine;

public class EnablePostEffects : MonoBehaviour
{
    public MonoBehaviour[] effects;

    void Awake () {
	
	}

    void EnableEffects()
    {
        foreach (MonoBehaviour effect in effects)
        {
            effect.enabled = true;
        }
    }
}
