using System.Collections;
using UnityEngine;

// LAN co-op on the Beanstalk: the local player's score rises to the height he climbs (muffins still count);
// the server spawns the level's modules for both.
public class MultiPlayerCOOPLocalBeanstalk : MultiPlayerCOOPLocal
{
   public override void SpawnLevelModule()
   {
      // the server spawns a module with -1 and sends the index SpawnModule returns, so the other
      // side spawns that same module
      NView.RPC("SpawnPlatformRPC", RPCMode.Others, gc.LevelModuleController.SpawnModule(-1));
   }

   [RPC]
   private void SpawnPlatformRPC(int moduleIndex)
   {
      gc.LevelModuleController.SpawnModule(moduleIndex);
   }

   protected override void RestartLevel()
   {
      base.RestartLevel();
      gc.LevelModuleController.ResetToInitialState();
      // the loop is stopped by name before it starts again, so a restart never leaves two Climb
      // loops counting and spawning
      StopCoroutine("Climb");
      StartCoroutine("Climb");
   }

   private IEnumerator Climb()
   {
      // the server spawns the first module as the round starts; clients wait for its RPC
      if (Network.isServer)
      {
         SpawnLevelModule();
      }
      while (true)
      {
         int height = BeanstalkClimb.Height(gc.playerController);
         // the tally only rises: falling back never lowers it, and muffins that push it above the
         // height stand until he climbs past them
         if (height > muffinsPerPlayer[gc.playerController])
         {
            muffinsPerPlayer[gc.playerController] = muffinsGathered = height;
            UpdateInGameMuffinCount();
         }
         if (Network.isServer && BeanstalkClimb.ModuleDue(playerControllers))
         {
            SpawnLevelModule();
         }
         yield return null;
      }
   }
}
