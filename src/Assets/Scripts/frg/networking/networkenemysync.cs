/*
 * Mirrors an enemy's position and facing through a NetworkView. The owner writes the model's
 * position and direction sign in OnSerializeNetworkView, and other peers read them into fields
 * that Update applies each frame. Position easing starts only after LerpTimer has waited 0.1
 * seconds since the component was enabled.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(NetworkView))]
public class NetworkEnemySync : MonoBehaviour
{
	Vector2 positionToSend;
	int directionToSend = 0;
	Vector2 positionReceived;
    /// <summary>
    /// Update applies this value whenever it differs from the model's sign, so the enemy turns to
    /// -1 before any data arrives.
    /// </summary>
    int directionReceived = -1;

    EnemyModel enemyModel;
    bool lerp = false;
    
	bool flying;
	
	#region Unity methods
	
	IEnumerator LerpTimer()
	{
		lerp = false;
        
        yield return new WaitForSeconds(0.1f);
        
        lerp = true;
    }

	void OnEnable()
	{
        StopCoroutine("LerpTimer");
        StartCoroutine("LerpTimer");
    }
	
	void Awake()
	{
		enemyModel = GetComponent<EnemyModel>();
		positionToSend = positionReceived = Vector2.zero;
		GamePlayController.Handler.OnNetworkSyncScriptAwake(this);
        
        flying = enemyModel is EnemyFlying;
    }

	void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info)
	{
		if (stream.isWriting)
		{
			positionToSend = enemyModel.Position;
            directionToSend = enemyModel.MovementDirectionSign;
			
			// Writes and reads must use the same order, x, y, then direction, or the fields
			// receive the wrong values.
			stream.Serialize(ref positionToSend.x);
			stream.Serialize(ref positionToSend.y);
            stream.Serialize(ref directionToSend);
        }
        else
        {
			stream.Serialize(ref positionReceived.x);
			stream.Serialize(ref positionReceived.y);
            stream.Serialize(ref directionReceived);
		}
    }

	void Update()
	{
        if (lerp)
        {
            // Closes a Time.deltaTime * 5 share of the gap each frame; at 60 fps that is about 8%,
            // so the enemy trails the received position smoothly.
            enemyModel.Position = Vector2.Lerp(enemyModel.Position, positionReceived, Time.deltaTime * 5f);
        }

        if (directionReceived != enemyModel.MovementDirectionSign)
        {
            enemyModel.ChangeDirectionLocal(directionReceived);
            enemyModel.MovementDirectionSign = directionReceived;
            enemyModel.UpdateLocalScale();
        }
    }
	#endregion
}
