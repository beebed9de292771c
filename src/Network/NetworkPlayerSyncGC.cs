using System.Collections;
using System.IO;
using JsonFx.Json;
using UnityEngine;

// NetworkPlayerSync for the Game Center modes: the remote player's state comes as the JSON array
// [x, y, mx, my, shoot, jump] that MultiPlayerGC's GetPlayerVariables writes.
public class NetworkPlayerSyncGC : MonoBehaviour
{
	private const float PLAYER_MOVEMENT_SPEED_PER_SECOND = 5f;

	private Vector2 movementVectorReceived;
	private Vector2 positionReceived;

	private bool shootButtonReceived;
	private bool jumpStartButtonReceived;

	PlayerController pc;
	public PlayerController PC { get { return pc; } }

	private bool lerp = true;

	private Vector2 oldPosition = Vector2.zero;
	private Vector2 newPosition = Vector2.zero;

	public bool SyncPosition{ get; set; }

	private void Awake()
	{
		SyncPosition = true;
		pc = this.GetComponent<PlayerController>();
	}

	// as NetworkEnemySyncGC: after its creator has said whether the player is the local one; the player stays where it
	// is until the other side's state comes in
	private void Start()
	{
		ResetPosition(pc.Position);
		GamePlayController.Handler.OnNetworkSyncScriptAwake(this);
	}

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

	public void ResetPosition(Vector2 position)
	{
		positionReceived = oldPosition = newPosition = position;
	}

	public void UpdatePlayerVariables(byte[] bytes)
	{
		object[] values = new JsonReader(new MemoryStream(bytes)).Deserialize<object[]>();
		positionReceived = new Vector2(float.Parse(values[0].ToString()), float.Parse(values[1].ToString()));
		movementVectorReceived = new Vector2(float.Parse(values[2].ToString()), float.Parse(values[3].ToString()));
		shootButtonReceived = bool.Parse(values[4].ToString());
		jumpStartButtonReceived = bool.Parse(values[5].ToString());
		oldPosition = newPosition;
		newPosition = positionReceived;
	}

	private void Update()
	{
		float DT = Time.deltaTime;

		if (SyncPosition)
		{
			if (lerp)
			{
				float dif = (pc.Position - positionReceived).sqrMagnitude;
				float positionDifferenceThreshold = DT * PLAYER_MOVEMENT_SPEED_PER_SECOND * (DT * PLAYER_MOVEMENT_SPEED_PER_SECOND);

				if (dif < positionDifferenceThreshold || oldPosition.x == newPosition.x)
				{
					pc.Position = positionReceived;
				}
				else
				{
					pc.Position = Vector2.Lerp(pc.Position, positionReceived, DT * PLAYER_MOVEMENT_SPEED_PER_SECOND);
				}
			}
			else
			{
				pc.Position = positionReceived;
			}
		}

		pc.movementVector = movementVectorReceived;
		pc.ShootButton = shootButtonReceived;
		pc.jumpStartButton = jumpStartButtonReceived;
	}
}
