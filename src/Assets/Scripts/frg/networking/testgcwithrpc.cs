using UnityEngine;

/// <summary>
/// Test RPC: A singleton component, used to pass generic messages from one gameobject on one device to another gameobject on another device
/// </summary>
[RequireComponent(typeof(NetworkView))]
public class TestGCWithRPC : MonoBehaviour
{
    private static TestGCWithRPC singleInstance;
    /// <summary>
    /// Gets the single instance.
    /// </summary>
    /// <value>The instance.</value>
	public static TestGCWithRPC Instance{
		// Lookup for access before any Awake has run. FindObjectOfType returns null when no
		// instance is in the scene, and then so does this getter.
		get{
			if (singleInstance == null) {
                DebugMuffin.LogWarning ("this call should be made only from editor mode");
				singleInstance = (TestGCWithRPC)FindObjectOfType(typeof(TestGCWithRPC));
			}
			return singleInstance;
		}
	}

	void Awake(){
		// A later duplicate destroys its whole GameObject, not just this component, so nothing
		// else attached to it survives.
		if (singleInstance != null) {
            DebugMuffin.Log("Found existing TestGCWithRPC.  Commiting suicide to avoid multiple instances.");
			Destroy(this.gameObject);
			return;
		}

        singleInstance = this; // Else, this is our one true instance!
		// Kept across scene loads so the same NetworkView keeps handling these RPCs.
		DontDestroyOnLoad(this.gameObject); // Don't destroy me on level load!
    }
    /// <summary>
    /// RPC which will be sent from server to client
    /// </summary>
	[RPC]
	public void GCSendStringRPC(string targetGameObjectName, string methodToCall, string parameters)
	{
		// GameObject.Find matches by name among active objects. If none matches, the message is
		// dropped without error, and DontRequireReceiver also suppresses the error for a missing
		// method.
		GameObject obj = GameObject.Find (targetGameObjectName);
		
		if (obj)
		{
			// Do the RPC to this existing gameobject
			obj.SendMessage(methodToCall, parameters, SendMessageOptions.DontRequireReceiver);
		}
	}
    /// <summary>
    /// RPC which will be sent from server to client
    /// </summary>
	[RPC]
	public void GCSendByteRPC(string targetGameObjectName, string methodToCall, byte[] parameters) 
	{
		GameObject obj = GameObject.Find (targetGameObjectName);
		
		if (obj)
		{
			// Do the RPC to this existing gameobject
			obj.SendMessage(methodToCall, parameters, SendMessageOptions.DontRequireReceiver);
		}
	}
    /// <summary>
    /// Sends a string name/value pair to all peers
    /// (Note: This function is a broadcast/multicast to all actual peers)
    /// 
    /// Optionally called from gameObjects/Scripts running on the local machine to send message to game objects on the REMOTE machine
    /// </summary>
    public void SendMessageToAllPeersWithString(string targetGameObjectName, string methodToCall, string parameters, bool reliability)
	{
		// On the server the call goes to every other peer. A client sends only to the server, so
		// messages between clients do not arrive directly.
		GetComponent<NetworkView> ().RPC ("GCSendStringRPC", Network.isServer ? RPCMode.Others : RPCMode.Server, targetGameObjectName, methodToCall, parameters);
	}
    /// <summary>
    /// Sends a byte array name/value pair to all peers
    /// (Note: This function is a broadcast/multicast to all actual peers)
    /// 
    /// Optionally called from gameObjects/Scripts running on the local machine to send message to game objects on the REMOTE machine
    /// </summary>
    public void SendMessageToAllPeersWithBytes(string targetGameObjectName, string methodToCall, byte[] parameters, bool reliability)
	{
		GetComponent<NetworkView> ().RPC ("GCSendByteRPC", Network.isServer ? RPCMode.Others : RPCMode.Server, targetGameObjectName, methodToCall, parameters);
	}
    /// <summary>
    /// Sends a string name/value pair to gameobject/script attached to the gamePlayController script on peer
    /// </summary>
    public void SendMessageToAllPeersWithString(string methodToCall, string parameters, bool reliability = true)
    {
        // Delivery depends on a GameObject named exactly "GamePlayController" existing on the
        // receiving peer.
        GetComponent<NetworkView>().RPC("GCSendStringRPC", Network.isServer ? RPCMode.Others : RPCMode.Server, "GamePlayController", methodToCall, parameters);
    }
    /// <summary>
    /// Sends a byte array name/value pairs to gameobject/script attached to the gamePlayController script on peer
    /// </summary>
    public void SendMessageToAllPeersWithBytes(string methodToCall, byte[] parameters, bool reliability = true)
    {
        // The byte array travels as a single RPC argument and reaches the target method as one
        // byte[] parameter.
        GetComponent<NetworkView>().RPC("GCSendByteRPC", Network.isServer ? RPCMode.Others : RPCMode.Server, "GamePlayController", methodToCall, parameters);
    }
}
