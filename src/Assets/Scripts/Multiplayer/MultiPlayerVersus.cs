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
      // read once at Awake; a later change in the connection does not update it
      isOnlineMultiplayerServer = Network.isServer;
   }

   // ends the LAN session
   public static new void Disconnect()
   {
      Network.Disconnect();
   }

   // the pause menu's quit and the force disconnect end the LAN session too (MultiPlayerGC's Disconnect is Game Center's)
   // the quit ends it first, so that the main menu is the level it loads; its own disconnect is no lost peer
   private bool quitting;

   public override void OnbuttonQuitYesPressed(object sender, System.EventArgs ea)
   {
      quitting = true;
      Disconnect();
      base.OnbuttonQuitYesPressed(sender, ea);
   }

   public override void OnButtonForceDisconnectPressed(object sender, System.EventArgs ea)
   {
      base.OnButtonForceDisconnectPressed(sender, ea);
      Disconnect();
   }

   // Unity tells the server that the other player left, the client that the server is gone: a lost peer, as online
   private void OnPlayerDisconnected(NetworkPlayer player)
   {
      OnPlayerDisconnectedGC(string.Empty);
   }

   private void OnDisconnectedFromServer(NetworkDisconnection info)
   {
      if (!quitting)
      {
         OnPlayerDisconnectedGC(string.Empty);
      }
   }

   protected NetworkPlayer OtherNetworkPlayer
   {
      // with no connection this falls back to the local player; on the client the one connection
      // is the server, on the server it is the client
      get { return Network.connections.Length > 0 ? Network.connections[0] : Network.player; }
   }

   // sent to all by each player pressing restart: the round restarts once both are ready
   [RPC]
   protected void ThisPlayerIsReadyToRestartRPC(int aPlayerID)
   {
      PlayerController playerController = playerControllers[aPlayerID];
      // a repeated ready message from the same player counts once
      if (!playersThatAreReady.Contains(playerController))
      {
         playersThatAreReady.Add(playerController);
      }
      // the list is cleared before the restart, so the next round starts with nobody ready
      if (playersThatAreReady.Count == playerControllers.Count)
      {
         playersThatAreReady.Clear();
         RestartLevel();
      }
   }
}
