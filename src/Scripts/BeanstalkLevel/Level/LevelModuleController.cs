/*
 * Builds the vertical level out of reusable LevelModule sections. The first module is placed at
 * start, and each SpawnModule call lifts a compatible module above the current one. It then moves
 * the camera limits, colliders, fall-off trigger and spawn points to follow. In the
 * SinglePlayerBeanstalk mode, Update tracks the best height climbed and asks the handler for a new
 * module once the player passes spawnHeight. ResetToInitialState restores the first module and the
 * counters SpawnModule relies on. A coroutine drags the camera-parented background down as the
 * player climbs, and a flag guards the sudden-death icon pulse.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelModuleController : MonoBehaviour
{
  /// <summary>
  /// Assigned in Awake to this component; a later Awake of another instance would replace it.
  /// </summary>
  public static LevelModuleController Instance;

  public List<LevelModule> modules;
  public List<GameObject> propGroups;
  /// <summary>
  /// Band height for prop groups: PositionbackgroundProps uses group floor(spawnHeight / this
  /// value), capped at the last group.
  /// </summary>
  public float changePropsAtHeights;
  public TextMesh highScoreMesh;
  public Transform cameraUpperLimitTransfrom;
  public Transform cameraLowerLimitTransform;
  public Transform cameraLeftLimitTransform;
  public Transform cameraZoomOutPoint;
  public Transform sideColliderParent;
  public Transform fallOffTrigger;
  public Transform upperCollider;
  public Transform playerHoldBackCollider;

  /// <summary>
  /// One row per module, indexed by module index; entry j of a row tells whether module j may be
  /// stacked on that row's module. SpawnModule reads only the current module's row.
  /// </summary>
  public List<Compatible> compatibilities;

  public MuffinSpawnPoint[] muffinSpawnPoints;
  public Transform[] playerSpawnPoints;
  public Transform enemySpawnPoint;
  public Transform scrollingBackground;
  public Transform doubleRainbows;
  public float scrollingBackgroundMoveScale;
  public float scrollingBackgroundMinLocalYPos;

  public int firstModuleIndex;
  /// <summary>
  /// Vertical gap added between the top of one module and the base of the next.
  /// </summary>
  public float distanceBetweenPlatforms = 3;
  /// <summary>
  /// The fall-off trigger sits half this value plus 1.5 units below the base of the module it
  /// guards.
  /// </summary>
  public float falloffTriggerHeight;

  private int platformCount;
  public bool InitialSpawning
  {
    get { return initialSpawning; }
  }

  public LevelModule currentModule
  {
    get { return modules[currentModuleIndex]; }
  }

  public LevelModule prevModule
  {
    get { return modules[previousModuleIndex]; }
  }

  public int PlatformCount
  {
    get { return platformCount; }
  }

  public float SpawnHeight
  {
    get { return spawnHeight; }
  }

  private bool suddenDeathDanger;

  private int currentModuleIndex;
  private int previousModuleIndex;

  private float currentheight;
  /// <summary>
  /// World y the player must pass before Update may request a new module; SetupNewModule sets it to
  /// the middle of the newest module.
  /// </summary>
  private float spawnHeight;

  private Vector3 firstModulePosition;

  private List<MuffinScript> muffinsInScene;

  /// <summary>
  /// Holds -Vector3.one as a not-yet-recorded marker. UpdateHeightReached replaces it with the
  /// player's position on the first live frame, and climbed height is measured from it.
  /// </summary>
  private Vector3 playerInitialPosition;

  private Vector3 backgroundInitialLocalPos;

  #region Monobehaviour
  private void Awake ()
  {
    platformCount = 1;

    Instance = this;

    currentModuleIndex = firstModuleIndex;
    previousModuleIndex = firstModuleIndex;

    currentheight = modules [currentModuleIndex].transform.position.y + modules [currentModuleIndex].height;
    // Here it is only half the module height, with no module position added; SetupNewModule later
    // sets it in world terms.
    spawnHeight = modules [currentModuleIndex].height / 2;

    firstModulePosition = modules [currentModuleIndex].transform.position;

    LevelModule mod = modules [currentModuleIndex];
    // Parenting to the camera keeps the background in view; ScrollingBackgroundPositioner then
    // changes only its local y.
    scrollingBackground.transform.parent = GamePlayController.Instance.currCamera.transform;
    backgroundInitialLocalPos = scrollingBackground.transform.localPosition;
    scrollingBackground.transform.localPosition = Vector3.zero;

    playerInitialPosition = -Vector3.one;
  }

  private IEnumerator ScrollingBackgroundPositioner ()
  {
    while (gameObject.activeInHierarchy) {
      float height = GamePlayController.Instance.playerController.XForm.position.y - playerInitialPosition.y;
      // Example: with a scale of 0.5 and the player 10 units above the baseline, newY is -5. It is
      // applied only while it stays above scrollingBackgroundMinLocalYPos, so the background stops
      // at that floor and holds still while the player is dead.
      float newY = -scrollingBackgroundMoveScale * height;

      if (newY > scrollingBackgroundMinLocalYPos && GamePlayController.Instance.playerController.Alive) {
        Vector3 pos = scrollingBackground.transform.localPosition;
        pos.y = newY;
        scrollingBackground.transform.localPosition = pos;
      }

      yield return null;
    }
  }


  private void Start ()
  {
    StartCoroutine ("ScrollingBackgroundPositioner");
    InitFriendsScores ();
  }

  private void SetUpHighScoreMesh ()
  {
    if (highScoreMesh) {
      string scoreString = "HighScore";
      int highScore = GamePlayController.Instance.PrefKeeper.LevelHighScore;
      highScoreMesh.SetText ("-----" + scoreString + ": " + highScore + "m", true);
      // The label moves to world y equal to the saved high score, so it marks that height in the
      // level; a zero score leaves it where it is.
      if (highScore > 0)
        highScoreMesh.transform.position = new Vector3 (highScoreMesh.transform.position.x, highScore, highScoreMesh.transform.position.z);
    }
  }

  private TextMesh[] friendScoreTexts;

  private void InitFriendsScores ()
  {
  }

  /// <summary>
  /// Returns the first active pooled normal muffin's position, or Vector3.zero when none is active.
  /// </summary>
  private Vector3 GetActiveMuffinPos ()
  {
    foreach (MuffinScript muf in Instantiator.Instance.normalMuffins.Items) {
      if (muf.gameObject.activeInHierarchy) {
        return muf.transform.position;
      }
    }
    return Vector3.zero;
  }

  private void Update ()
  {
    if (GamePlayController.Handler is SinglePlayerBeanstalk) {
      UpdateHeightReached (GamePlayController.Instance.playerController);

      // A new module is requested only while the player is above spawnHeight yet still below the
      // active muffin. With no active muffin the reference y is 0, so the player would have to be
      // below 0.
      if (GamePlayController.Instance.playerController.XForm.position.y > spawnHeight) {
        if (GamePlayController.Instance.playerController.XForm.position.y < GetActiveMuffinPos ().y) {
          GamePlayController.Handler.SpawnLevelModule ();
        }
      }
    }
  }

  private void UpdateHeightReached (PlayerController pc)
  {
    if (pc.Alive) {
      // The first live frame after a reset fixes the baseline, so the height reached counts from
      // where the player started.
      if (playerInitialPosition == -Vector3.one)
        playerInitialPosition = pc.XForm.position;
      float height = pc.XForm.position.y - playerInitialPosition.y;
      // Only a new record updates HeightReached and refreshes the in-game muffin count.
      if (height > GamePlayController.Handler.HeightReached && playerInitialPosition != -Vector3.one) {
        GamePlayController.Handler.HeightReached = height;
        GamePlayController.Handler.UpdateInGameMuffinCount ();
      }
    }
  }
  #endregion

  public void ResetToInitialState ()
  {
    GamePlayController.Instance.suppedDeathIcon.gameObject.SetActive (false);

    // Together with platformCount restarting at 1, this makes the first SpawnModule call leave the
    // camera's lower limit alone and the first two leave player spawn points alone.
    initialSpawning = true;

    platformCount = 1;

    playerInitialPosition = -Vector3.one;

    StopSuddenDeathAlert ();

    GamePlayController.Handler.HeightReached = 0;
    GamePlayController.Handler.UpdateInGameMuffinCount ();

    // Every module is hidden first; only the first module is shown again here, and the rest
    // reappear as SpawnModule places them.
    foreach (LevelModule module in modules)
      module.gameObject.SetActive (false);

    LevelModule initial = modules [firstModuleIndex];
    initial.transform.position = firstModulePosition;
    // Set here because SetupNewModule skips the fall-off trigger when previous and current are the
    // same module, as in the call below.
    fallOffTrigger.transform.position = initial.transform.position - Vector3.up * (falloffTriggerHeight / 2 + 1.5f);
    upperCollider.transform.position = initial.transform.position + Vector3.up * initial.height * 2f;

    initial.gameObject.SetActive (true);

    currentheight = firstModulePosition.y;

    currentModuleIndex = firstModuleIndex;
    previousModuleIndex = firstModuleIndex;

    // Passing the first module in all three roles aligns colliders, camera points and spawnHeight
    // to it.
    SetupNewModule (initial, initial, initial);

    // Replaces the upper limit SetupNewModule just set (the module's top) with a point three
    // module heights above its base.
    cameraUpperLimitTransfrom.position = initial.transform.position + 3 * initial.height * Vector3.up;

    if (!(GamePlayController.Handler is SinglePlayer))
      GamePlayController.Instance.currCamera.transform.position = new Vector3 (GamePlayController.Instance.currCamera.transform.position.x,
      0,
      GamePlayController.Instance.currCamera.transform.position.z);

    GamePlayController.Instance.currCamera.RecalculateLimits ();

    SetUpHighScoreMesh ();

    foreach (GameObject group in propGroups)
      group.gameObject.SetActive (false);
  }

  private bool initialSpawning;

  public int SpawnModule (int nextModuleIndex = -1)
  {
    platformCount++;

    // The third module counted, which is the second spawned since reset, ends initial spawning.
    if (platformCount >= 3) {
      initialSpawning = false;
    }

    if (nextModuleIndex == -1) {
      List<int> compatible = new List<int> ();

      // Candidates are indices j whose entry in the current row is true, excluding the current and
      // previous modules, so the random path gives three distinct modules in a row. The row must
      // leave at least one candidate, because an empty list makes the indexing below throw.
      for (int j = 0; j < compatibilities [currentModuleIndex].compatible.Count; j++) {
        bool isComp = compatibilities [currentModuleIndex].compatible [j];
        if (isComp && j != currentModuleIndex && j != previousModuleIndex) {
          compatible.Add (j);
        }
      }


      nextModuleIndex = compatible [UnityEngine.Random.Range (0, compatible.Count)];
    }

    LevelModule next = modules [nextModuleIndex];

    LevelModule cur = modules [currentModuleIndex];
    LevelModule prev = modules [previousModuleIndex];

    // Example: a current base at y 10 with height 6 and a gap of 3 puts the next base at y 19; x
    // follows the current module and z is forced to 0.
    next.transform.position = new Vector3 (cur.transform.position.x,
                               cur.transform.position.y + cur.height + distanceBetweenPlatforms,
                               0);


    // Setup and prop placement run before the indices shift, since both read the old current and
    // previous modules. SetupNewModule also updates spawnHeight, which PositionbackgroundProps
    // then reads.
    SetupNewModule (next, cur, prev);

    PositionbackgroundProps (nextModuleIndex, previousModuleIndex);

    previousModuleIndex = currentModuleIndex;
    currentModuleIndex = nextModuleIndex;

    return nextModuleIndex;
  }

  private void PositionbackgroundProps (int nextModule, int previousModule)
  {
    // Example: a spawnHeight of 45 with bands of 20 gives group 2; any larger result is capped at
    // the last group.
    int propIndex = Mathf.FloorToInt (spawnHeight / changePropsAtHeights);

    propIndex = Mathf.Min (propIndex, propGroups.Count - 1);

    GameObject group = propGroups [propIndex];

    // A group is moved only after it has dropped below the previous module's base, to the middle
    // of the new module; it is hidden during the move and shown again.
    if (group.transform.position.y < modules [previousModule].transform.position.y) {
      group.gameObject.SetActive (false);
      Vector3 temp = group.transform.position;
      temp.y = modules [nextModule].transform.position.y + modules [nextModule].height / 2;

      group.transform.position = temp;
      group.gameObject.SetActive (true);
    }
  }

  private void SetupNewModule (LevelModule nextModule, LevelModule currentModule, LevelModule previousModule)
  {
    // For each of the new module's muffin points i, the handler is called for every controller
    // index j from i upward, so index j is passed once for each i up to j. Example: two module
    // points and three controller points call j=0 once, and j=1 and j=2 twice each.
    for (int i = 0; i < nextModule.muffinSpawnPoints.Length; i++) {
      for (int j = i; j < muffinSpawnPoints.Length; j++)
        GamePlayController.Handler.OnChangeMUffinSpawnPosition (j, Instance, nextModule, currentModule);
    }

    // Player spawn points change only from the third SpawnModule call after a reset. They come
    // from the current module, indexed up to the new module's point count, so the current module
    // needs at least that many points.
    if (platformCount > 3) {
      for (int i = 0; i < nextModule.playerSpawnPoints.Length; i++) {
        for (int j = i; j < GamePlayController.Instance.playerSpawnPositions.Items.Count; j++)
          GamePlayController.Handler.OnChangePlayerSpawnPosition (j, currentModule.playerSpawnPoints [i].transform.position);
      }
    }

    enemySpawnPoint.transform.position = nextModule.enemySpawnPoint.position;

    Vector3 temp = cameraUpperLimitTransfrom.position;
    temp.y = nextModule.transform.position.y + nextModule.height;
    cameraUpperLimitTransfrom.position = temp;

    // During initial spawning the lower camera limit stays put; afterwards it follows the previous
    // module's base.
    if (!initialSpawning) {
      Vector3 temp2 = cameraLowerLimitTransform.position;
      temp2.y = previousModule.transform.position.y;
      cameraLowerLimitTransform.position = temp2;
    }

    Vector3 cameraZoomOutPos = cameraZoomOutPoint.position;
    cameraZoomOutPos.y = currentModule.transform.position.y + currentModule.height / 2;
    cameraZoomOutPoint.position = cameraZoomOutPos;

    GamePlayController.Instance.currCamera.RecalculateLimits ();

    doubleRainbows.transform.position = new Vector3 (doubleRainbows.position.x, cameraZoomOutPoint.position.y, doubleRainbows.position.z);
    sideColliderParent.transform.position = new Vector3 (sideColliderParent.transform.position.x, currentModule.transform.position.y, sideColliderParent.transform.position.z);

    upperCollider.transform.position = nextModule.transform.position + Vector3.up * nextModule.height * 2f;

    // Skipped when previous and current coincide, as in the reset call, which positions the
    // trigger itself.
    if (previousModule != currentModule)
      fallOffTrigger.transform.position = previousModule.transform.position - Vector3.up * (falloffTriggerHeight / 2 + 1.5f);

    playerHoldBackCollider.transform.position = nextModule.transform.position + Vector3.up * nextModule.height;
    // Middle of the new module in world y, the point Update compares the player against.
    spawnHeight = nextModule.transform.position.y + nextModule.height / 2f;

    nextModule.gameObject.SetActive (true);
  }

  public void StartSuddenDeathAlert ()
  {
    // The flag keeps repeated calls from starting a second pulse coroutine.
    if (!suddenDeathDanger) {
      GamePlayController.Instance.suppedDeathIcon.gameObject.SetActive (true);
      StartCoroutine ("PunchScaleAlert");
      suddenDeathDanger = true;
    }
  }

  public void StopSuddenDeathAlert ()
  {
    // Hiding the icon also ends PunchScaleAlert, whose loop checks that the icon is active.
    if (suddenDeathDanger) {
      GamePlayController.Instance.suppedDeathIcon.gameObject.SetActive (false);
      suddenDeathDanger = false;
    }
  }

  private IEnumerator PunchScaleAlert ()
  {
    Transform iconTrans = GamePlayController.Instance.suppedDeathIcon;
    // Pulses the icon once per second until it is deactivated.
    while (iconTrans.gameObject.activeInHierarchy) {
      iTweenExtensions.PunchScale (iconTrans.gameObject, new Vector3 (0.2f, 0.2f, 0), 0.5f, 0);
      yield return new WaitForSeconds (1);
    }
  }
  #region Compatibility

  [System.Serializable]
  public class Compatible
  {
    public List<bool> compatible;

  }
  #endregion
}
