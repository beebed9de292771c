/*
 * Holds the scene references for one level, such as enemy and gift pools, spawn point pools,
 * camera limit points, layouts, sounds and the LevelModuleController. In Awake it hands itself to
 * the current game handler through OnLevelSetupReady.
 */
#region UnityEngine
using UnityEngine;
#endregion

#region System
#endregion

////////////////////////////////////////////////////////////////////////////////
// class LevelSetUp
public class LevelSetUp : MonoBehaviour
{
  public Transform smallEnemiesPool;
  public Transform bigEnemiesPool;
  public Transform flyingEnemiesPool;
  public Transform XmasGiftPool;
  public Transform GoldXmasGiftPool;
  public Transform SilverXmasGiftPool;

  public Transform lavaBallsPool;
  public LavaBoss lavaBoss;
  public DoubleRainbow doubleRainbow;

  public Transform playerSpawnPointsPool;
  public Transform muffinSpawnPointsPool;
  public Transform enemySpawnPositionsPool;

  public Animation santaIsComingAnime;
  public ParticleEmitter spawnerParticleEmitter1;
  public ParticleEmitter spawnerParticleEmitter2;
  public GameObject ropeOverPit;

  public int maxEnemiesAtATime;
  public MusicManager musicManager;

  public Transform cameraLimitDown;
  public Transform cameraLimitUp;
  public Transform cameraLimitLeft;
  public Transform cameraZoomOutPoint;

  public GameObject easyLevelLayout;
  public GameObject hardLevelLayout;
  public GameObject ChimneyOFF;
  public GameObject ChimneyON;

  public LevelModuleController moduleController;

  public Transform playerTeleportPoint;

  public Animation doorAnimation;

  public AudioClip soundSantaComing;
  public AudioClip soundDoorSlam;

  /// <summary>
  /// Because this runs in Awake, the handler gets this setup before any Start method of the loaded
  /// scene runs; GamePlayController.Handler must already exist at that point.
  /// </summary>
  private void Awake ()
  {
    GamePlayController.Handler.OnLevelSetupReady (this);
  }
}
