using UnityEngine;

// The LAN versus: MultiPlayerGC's rules, with what the LAN co-op calls on it carried by Unity's networking.
[RequireComponent(typeof(NetworkView))]
public class MultiPlayerVersus : MultiPlayerGC
{
   protected NetworkPlayerSyncGC remoteNetworkPlayerSync
   {
      get { return networkPlayerSyncGCForRemotePlayer; }
   }

   // on LAN the server is the one that hosts
   protected override void Awake()
   {
      base.Awake();
      isOnlineMultiplayerServer = Network.isServer;
   }

   // ends the LAN session
   public static new void Disconnect()
   {
      Network.Disconnect();
   }

   protected NetworkPlayer OtherNetworkPlayer
   {
      get { return Network.connections.Length > 0 ? Network.connections[0] : Network.player; }
   }

   // sent to all by each player pressing restart: the round restarts once both are ready
   [RPC]
   protected void ThisPlayerIsReadyToRestartRPC(int aPlayerID)
   {
      PlayerController playerController = playerControllers[aPlayerID];
      if (!playersThatAreReady.Contains(playerController))
      {
         playersThatAreReady.Add(playerController);
      }
      if (playersThatAreReady.Count == playerControllers.Count)
      {
         playersThatAreReady.Clear();
         RestartLevel();
      }
   }
}
