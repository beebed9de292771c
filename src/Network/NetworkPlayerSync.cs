/*
 * Replicates one player's state over a legacy Unity NetworkView. On the writing side
 * OnSerializeNetworkView copies position, movement vector, shoot and jump-start flags from the
 * PlayerController into the stream. On the reading side it fills the "received" fields and keeps
 * the last two positions. Update pushes the received values back into the controller each frame,
 * either snapping or smoothing the position. Awake registers the component with the gameplay
 * handler, and OnEnable turns smoothing off for half a second.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(NetworkView))]
public class NetworkPlayerSync : MonoBehaviour
{
	private const float PLAYER_MOVEMENT_SPEED_PER_SECOND = 5f;
	
	private Vector2 movementVectorToSend;
	private Vector2 positionToSend;
	
	private bool shootButtonToSend;
	private bool jumpStartButtonToSend;
	
	private Vector2 movementVectorReceived;
	private Vector2 positionReceived;
	
	private bool shootButtonReceived;
	private bool jumpStartButtonReceived;
	
	PlayerController pc;
	
	public bool lerp = true;
	private float positionDifferenceThreshold = .05f;
	
	private Vector2 oldPosition = Vector2.zero;
	private Vector2 newPosition = Vector2.zero;
	
	public bool SyncPosition{ get; set; }
	
	private void Awake()
	{      
		SyncPosition = true;
		pc = this.GetComponent<PlayerController>();
		// Until the first packet arrives, Update writes these zeros into the controller, so the
		// position is the origin.
		movementVectorToSend = positionToSend = movementVectorReceived = positionReceived = Vector2.zero;
      
		GamePlayController.Handler.OnNetworkSyncScriptAwake(this);
	}
   
	/// <summary>
	/// While lerp is false, Update snaps straight to the received position instead of smoothing
	/// toward it.
	/// </summary>
	private IEnumerator LerpStop()
	{
		lerp = false;
	
		yield return new WaitForSeconds(.5f);
		lerp = true;
	}
   
	private void OnEnable()
	{
		StartCoroutine(LerpStop());
	}
   
	/// <summary>
	/// BitStream.Serialize writes or reads by ref depending on the direction, so both branches must
	/// use the same field order: position x, y, movement x, y, shoot, jump.
	/// </summary>
	private void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info)
	{
		if (stream.isWriting)
		{
			positionToSend = pc.Position;
			movementVectorToSend = pc.movementVector;
			shootButtonToSend = pc.shootButton;
			jumpStartButtonToSend = pc.jumpStartButton;
        
			stream.Serialize(ref positionToSend.x);
			stream.Serialize(ref positionToSend.y);
			stream.Serialize(ref movementVectorToSend.x);
			stream.Serialize(ref movementVectorToSend.y);
			stream.Serialize(ref shootButtonToSend);
			stream.Serialize(ref jumpStartButtonToSend);
		}
		else
		{
			stream.Serialize(ref positionReceived.x);
			stream.Serialize(ref positionReceived.y);
			
			stream.Serialize(ref movementVectorReceived.x);
			stream.Serialize(ref movementVectorReceived.y);
			stream.Serialize(ref shootButtonReceived);
			stream.Serialize(ref jumpStartButtonReceived);
	
			// Keeps the previous and latest received positions so Update can compare their x
			// values.
			oldPosition = newPosition;
			newPosition = positionReceived;
		}
	}
	
	private void Update()
	{
		float DT = Time.deltaTime;
	 
		if (SyncPosition)
		{
			if (lerp)
			{
				float dif = (pc.Position - positionReceived).sqrMagnitude;
				// Squares one frame's travel at 5 units per second so it can be compared with the
				// squared distance. At 60 fps DT is about 0.0167, the step about 0.083 and the
				// threshold about 0.0069, so gaps under about 0.083 units snap.
				positionDifferenceThreshold = DT * PLAYER_MOVEMENT_SPEED_PER_SECOND * (DT * PLAYER_MOVEMENT_SPEED_PER_SECOND);
				
				// Also snaps when the last two packets carried the same x.
				if (dif < positionDifferenceThreshold || oldPosition.x == newPosition.x)
				{
					pc.Position = positionReceived;
				}
				else
				{
					// A factor of DT*5 closes about 8% of the remaining gap per frame at 60 fps.
					pc.Position = Vector2.Lerp(pc.Position, positionReceived, DT * PLAYER_MOVEMENT_SPEED_PER_SECOND);
				}
			}
			else
			{
				pc.Position = positionReceived;
			}
		}
			
		// Applied every frame, even when SyncPosition is false.
		pc.movementVector = movementVectorReceived;
		pc.ShootButton = shootButtonReceived;
		pc.jumpStartButton = jumpStartButtonReceived;
	}
}
