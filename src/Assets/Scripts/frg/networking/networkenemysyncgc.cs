using UnityEngine;
using System.Collections;

/// <summary>
/// Network enemy sync gc. The component which sits on the enemy gameObject on the Host side
/// which sends updates to the copy of this gameobject which is created on the client side
/// </summary>
public class NetworkEnemySyncGC : MonoBehaviour
{
	Vector2 positionToSend;
    EnemyModel enemyModel;
    public EnemyModel EnemyModel { get { return enemyModel; } }
    /// <summary>
    /// Determines whether to send regular updates
    /// </summary>
    bool sendUpdates;
    /// <summary>
    /// Sets whether to send regular updates
    /// </summary>
    public bool SendUpdates
    {
        set { sendUpdates = value; }
    }
    /// <summary>
    /// The name of the target gameobject which we will be sending updates to, so that the local receiver remote gameobject can find the updates
    /// </summary>
    string targetGameObjectName;

    IEnumerator LerpTimer()
	{
        yield return new WaitForSeconds(0.1f);
    }

    void OnEnable()
	{
        StopCoroutine("LerpTimer");
        StartCoroutine("LerpTimer");
    }

    /// <summary>
    /// Starts the update coroutine if sending updates is enabled
    /// </summary>
    void StartSendingUpdates()
    {
        // sendUpdates is read only at this call. Setting SendUpdates later does not start the
        // coroutine by itself.
        if (sendUpdates)
        {
            StartCoroutine(SendUpdatesCR());
        }
    }

	void Awake()
	{
    }
	
    void Start()
	{
        positionToSend = Vector2.zero;
        enemyModel = GetComponent<EnemyModel>();
        // enemyModel is fetched before registering, so the handler can already read EnemyModel.
        GamePlayController.Handler.OnNetworkSyncScriptAwake(this);
        // The receiving side must name its copy the same way, because lookups by GameObject.Find
        // match on the exact name.
        targetGameObjectName = enemyModel.gameObject.name + "(Remote)";
    }

    IEnumerator SendUpdatesCR()
    {
        while (true)
        {
            // The loop never exits. While sendUpdates is false it yields every frame, so turning
            // it back on resumes the 0.05 s cadence (20 per second) without a restart.
            if (sendUpdates)
            {
                yield return new WaitForSeconds(0.05f);
            }
            else
            {
                yield return null;
            }
        }
    }
    /// <summary>
    /// Gets the comma separated params which contain the data (position, direction, pool index) of the enemy
    /// </summary>
    /// <returns>The comma separated parameters.</returns>
    string GetCommaSeparatedParams()
    {
        positionToSend = enemyModel.Position;

        // Parameter order is pool index, enemy type, x, y, direction sign. The receiver must parse
        // them in this order.
        return StringUtils.GetCommaSeparatedParams(new object[] {enemyModel.PoolIndex, enemyModel.EnemyType(), positionToSend.x, positionToSend.y, enemyModel.MovementDirectionSign});
    }
}
