using System.Collections;
using UnityEngine;

// LAN versus on the Beanstalk: each player's tally rises to the height he climbs (muffins still count), so the
// versus race holds; the server spawns the level's modules for both.
public class MultiPlayerVersusBeanstalk : MultiPlayerVersus
{
   public override void SpawnLevelModule()
   {
      // only the server calls this from Climb; clients spawn the index it sends, so both build the
      // same level
      NView.RPC("SpawnPlatformRPC", RPCMode.Others, gc.LevelModuleController.SpawnModule(-1));
   }

   [RPC]
   private void SpawnPlatformRPC(int moduleIndex)
   {
      gc.LevelModuleController.SpawnModule(moduleIndex);
   }

   // as a collected muffin: climbing past a fallen opponent ends the round
   [RPC]
   private void SetHeightRPC(int aPlayerID, int height)
   {
      PlayerController playerController = playerControllers[aPlayerID];
      if (playerController.IsLocal)
      {
         // only the local player's own count follows the height; the per-player tally is set for
         // both
         muffinsGathered = height;
      }
      muffinsPerPlayer[playerController] = height;
      // the round can end only on a new best height while someone is dead, so climbing past a
      // fallen player's best ends it
      if (maxCollectedMuffins < height)
      {
         maxCollectedMuffins = height;
         if (deadPlayers > 0)
         {
            DeactivatePlayerRPC(aPlayerID);
            ShowDeathScreen();
         }
      }
      UpdateInGameMuffinCount();
   }

   protected override void RestartLevel()
   {
      base.RestartLevel();
      gc.LevelModuleController.ResetToInitialState();
      StopCoroutine("Climb");
      StartCoroutine("Climb");
   }

   private IEnumerator Climb()
   {
      if (Network.isServer)
      {
         SpawnLevelModule();
      }
      while (true)
      {
         int height = BeanstalkClimb.Height(gc.playerController);
         if (height > muffinsPerPlayer[gc.playerController])
         {
            // each machine reports only its own player's height; sending to all runs the same RPC
            // here, so both tallies go through one path
            NView.RPC("SetHeightRPC", RPCMode.All, gc.playerController.PlayerID, height);
         }
         if (Network.isServer && BeanstalkClimb.ModuleDue(playerControllers))
         {
            SpawnLevelModule();
         }
         yield return null;
      }
   }
}
