/*
 * Moves a camera rig to follow a target in 2D, keeping it inside level bounds and letting the
 * player zoom along the z axis. Each LateUpdate asks FollowTarget for a clamped goal and eases the
 * rig toward it, unless a pause-menu zoom-out or a timed zoom coroutine owns the position. Bounds
 * come from three limit points: the far zoom-out depths are derived from them and the field of
 * view, and the x/y limits shrink as the rig moves nearer than those depths. Shakes act on the
 * child camera's local transform, so they are kept apart from the rig's follow position.
 */
using System.Collections;
using MyUtils;
using UnityEngine;

public class Camera2D : MonoBehaviour
{
    const float ZOOM_TIME = 1f;

    public CameraFade cameraFader;
    /// <summary>
    /// Per-frame Lerp factor toward the goal position; Vector3.Lerp clamps it to 0..1, so 1 snaps
    /// to the goal and small values trail behind.
    /// </summary>
    public float springiness;
    public float yOffset;
    public float lookAhead;
    public float shakeSpeed;
    /// <summary>
    /// Dead zone: FollowTarget keeps the current position while the clamped goal is within this
    /// distance of the rig.
    /// </summary>
    public float followHang;

    private float StarterX;

    private Transform xForm;
    private Transform mainCameraTransform;

    private Vector2 targetPosition;
    private Camera mainCamera;

    private float originalSpringiness;

    private Vector3 cameraLimitLeftPoint;
    private Vector3 cameraLimitDownPoint;
    private Vector3 cameraLimitUpPoint;
    private float initialZoomInZPosition;

    private Quaternion initialCameraRotation;

    public Transform zoomOutPoint;

    private bool lerpZooming;
    /// <summary>
    /// Sentinel values: ±10000 means no vertical limit has been found yet, so the limit getters
    /// look elsewhere until one is set.
    /// </summary>
    private float minY = -10000f;
    private float maxY = 10000f;

    private float minX = -10000f;
    private float maxX = 10000f;

    /// <summary>
    /// -5000 marks that CalculateMaxZoomoutZPositions has not produced this depth yet; the side and
    /// vertical limit updates are skipped until it does.
    /// </summary>
    private float maxZoomOutZPositionForXLimits = -5000f;
    private float maxZoomOutZPositionForYLimits = -5000f;

    /// <summary>
    /// Zoom fraction between initialZoomInZPosition (0) and the nearer of the two far zoom-out
    /// depths (1); Start loads it per level.
    /// </summary>
    private float zoomInPercent = 1f;

    private Vector3 maxZoomOutPosition = Vector3.zero;

    private bool lerpZoomingOnCharacter;

    private bool inPauseMenu;

    private Transform leftLimitTransform;
    private Transform upLimitTransform;
    private Transform downLimitTransform;

    /// <summary>
    /// When true, the down, left and right limit getters neither read nor store the per-resolution
    /// saved limits.
    /// </summary>
    public bool useManualZooming = true;

    /// <summary>
    /// The setters record both the transform and its current position; RecalculateLimits later
    /// re-reads positions from the stored transforms, so all three must be assigned before it is
    /// called.
    /// </summary>
    public Transform CameraLimitLeftPoint
    {
        set
        {
            leftLimitTransform = value;
            cameraLimitLeftPoint = value.position;
        }
    }

    public Transform CameraLimitDownPoint
    {
        set
        {
            downLimitTransform = value;
            cameraLimitDownPoint = value.position;
        }
    }

    public Transform CameraLimitUpPoint
    {
        set
        {
            upLimitTransform = value;
            cameraLimitUpPoint = value.position;
        }
    }

    /// <summary>
    /// Caches transforms; the rig's starting z becomes the closest zoom-in depth, and springiness
    /// is saved so the MoveFastForNow coroutines can restore it.
    /// </summary>
    void Awake()
    {
        xForm = transform;
        originalSpringiness = springiness;
        mainCamera = GetComponentInChildren<Camera>();
        mainCameraTransform = mainCamera.transform;
        initialCameraRotation = mainCameraTransform.localRotation;
        initialZoomInZPosition = xForm.position.z;
    }

    Transform targetTransform;

    float initialZoomingTimer;

    /// <summary>
    /// Falls back lazily to the player's transform when nothing is assigned and the player is
    /// active; assigning null restores that fallback on the next read.
    /// </summary>
    public Transform TargetTransform
    {
        get
        {
            if (targetTransform == null && GamePlayController.Instance.playerController.gameObject.activeInHierarchy)
            {
                targetTransform = GamePlayController.Instance.playerController.transform;
            }

            return targetTransform;
        }

        set
        {
            targetTransform = value;
        }
    }

    /// <summary>
    /// Picks a per-level, per-platform default zoom fraction, which a saved "ZoomValue_" plus level
    /// value overrides.
    /// </summary>
    void Start()
    {
        float defaultZoomValue = 1f;

        if (ConditionalCompile.IsTablet)
        {
            if (GamePlayController.Instance.LEVEL_ACTUALLY_LOADED == 9
                    || GamePlayController.Instance.LEVEL_ACTUALLY_LOADED == 6)
            {
                defaultZoomValue = 0.7f;
            }
            else
            {
                defaultZoomValue = 1f;
            }
        }
        else
        {
            if (GamePlayController.Instance.LEVEL_ACTUALLY_LOADED == 9
                    || GamePlayController.Instance.LEVEL_ACTUALLY_LOADED == 6)
            {
                defaultZoomValue = 0.15f;
            }
            else if (GamePlayController.Instance.LEVEL_ACTUALLY_LOADED == 4)
            {
                defaultZoomValue = 0.35f;
            }
            else
            {
                defaultZoomValue = 0.5f;
            }
        }

        zoomInPercent = PrefsWriter.GetValueCSPM(string.Concat("ZoomValue_",
            GamePlayController.Instance.LEVEL_ACTUALLY_LOADED), defaultZoomValue);
    }

    /// <summary>
    /// Top limit for the rig's y: the cached maxY, else a value saved for this screen size and
    /// level, else, when the up point already sits below the top of the viewport, the current rig
    /// y, which is cached and saved. 10000 means no limit yet, so the next call tries again.
    /// </summary>
    float CameraLimitUp()
    {
        if (maxY != 10000f)
        {
            return maxY;
        }

        float max = EPP.GetFloat("PP_CameraLimitUp_" + Screen.width + "_" + Screen.height + "_"
            + GamePlayController.Instance.LEVEL_ACTUALLY_LOADED, 1000f);

        if (max != 1000f)
        {
            maxY = max;

            return max;
        }

        if (cameraLimitUpPoint != Vector3.zero)
        {
            if (mainCamera.WorldToViewportPoint(cameraLimitUpPoint).y < 1f)
            {
                maxY = xForm.position.y;
                EPP.SetFloat("PP_CameraLimitUp_" + Screen.width + "_" + Screen.height + "_"
                    + GamePlayController.Instance.LEVEL_ACTUALLY_LOADED, maxY);

                return maxY;
            }
        }

		return 10000f;
    }

    /// <summary>
    /// Same lookup as CameraLimitUp for the bottom edge, except that under manual zooming the saved
    /// value is ignored and nothing is recorded; a visible down point then returns minY as it
    /// stands. -20000 lets the clamp pass any y.
    /// </summary>
    float CameraLimitDown()
    {
        if (minY != -10000f)
        {
            return minY;
        }

        float min = EPP.GetFloat("PP_CameraLimitDown_" + Screen.width + "_" + Screen.height + "_"
            + GamePlayController.Instance.LEVEL_ACTUALLY_LOADED, -1000f);

        if (min != -1000f && !useManualZooming)
        {
            minY = min;

            return min;
        }

        if (cameraLimitDownPoint != Vector3.zero)
        {
            if (mainCamera.WorldToViewportPoint(cameraLimitDownPoint).y > 0f)
            {
                if (!useManualZooming)
                {
                    minY = xForm.position.y;
                    EPP.SetFloat("PP_CameraLimitDown_" + Screen.width + "_" + Screen.height + "_"
                        + GamePlayController.Instance.LEVEL_ACTUALLY_LOADED, minY);
                }

                return minY;
            }
        }

        return -20000f; // don't apply limits
    }

    /// <summary>
    /// Half-width of allowed x travel from the depth gap: far depth -19.5, rig z -10 and tan of
    /// half the horizontal FOV about 1.03 give minX about -9.8 and maxX 9.8. At or past the far
    /// depth the clamp yields 0, pinning x at 0.
    /// </summary>
    void UpdateSideLimits()
    {
        if (maxZoomOutZPositionForXLimits != -5000f)
        {
            minX = Mathf.Clamp(maxZoomOutZPositionForXLimits - xForm.position.z, -100000f, 0f) * Mathf.Tan(HorizontalFOV() / 2f);
            maxX = -minX;
        }
    }

    /// <summary>
    /// Centres the y range between the up and down points, with a half-height of the depth gap
    /// times tan of half the vertical FOV; this local yOffset is separate from the field. Points at
    /// 10 and -10, far depth -17.3, rig z -10 and a 60 degree FOV give 7.3 times 0.577, so y stays
    /// within about ±4.2.
    /// </summary>
    void UpdateVerticalLimits()
    {
        if (maxZoomOutZPositionForYLimits != -5000f)
        {
            float yOffset = -(maxZoomOutZPositionForYLimits - xForm.position.z) * Mathf.Tan(mainCamera.fieldOfView / 2f * Mathf.Deg2Rad);

            minY = ((cameraLimitUpPoint.y + cameraLimitDownPoint.y) / 2f) - yOffset;
            maxY = ((cameraLimitUpPoint.y + cameraLimitDownPoint.y) / 2f) + yOffset;
        }
    }

    /// <summary>
    /// Converts the vertical FOV to a horizontal one, in radians, through the aspect ratio: 60
    /// degrees at 16:9 gives 2·atan(0.577·1.778), about 1.6 radians or 91.5 degrees.
    /// </summary>
    float HorizontalFOV()
    {
        // The value of fieldOfView corresponds to the somewhat
        // counter-intuitive Inspector field "Field of View" (based on Unity free version 4.3.2f1)
        // Vertical field-of-view is computed in degrees, for some reason.
        float vFOV = mainCamera.fieldOfView * Mathf.Deg2Rad;
        // Horizontal FOV depends on this vertical FOV and the camera aspect ratio:
        float hFOV = 2f * Mathf.Atan(Mathf.Tan(vFOV * 0.5f) * mainCamera.aspect);
        return hFOV;
    }

    /// <summary>
    /// Left x limit, looked up like CameraLimitDown; limits stay symmetric about x = 0, so setting
    /// minX also sets maxX to its negation.
    /// </summary>
    float CameraLimitLeft()
    {
        if (minX != -10000f)
        {
            return minX;
        }

        float min = EPP.GetFloat("PP_CameraLimitLeft_" + Screen.width + "_" + Screen.height + "_"
            + GamePlayController.Instance.LEVEL_ACTUALLY_LOADED, -1000f);

        if (min != -1000f && !useManualZooming)
        {
            minX = min;
            maxX = -minX;

            return min;
        }

        if (cameraLimitLeftPoint != Vector3.zero)
        {
            if (mainCamera.WorldToViewportPoint(cameraLimitLeftPoint).x > 0f)
            {
                if (!useManualZooming)
                {
                    minX = xForm.position.x;
                    maxX = -minX;

                    EPP.SetFloat("PP_CameraLimitLeft_" + Screen.width + "_" + Screen.height + "_"
                        + GamePlayController.Instance.LEVEL_ACTUALLY_LOADED, minX);
                }

                return minX;
            }
        }

        return -20000f; // don't apply limits
    }

    /// <summary>
    /// Mirrors CameraLimitLeft: it reads the same saved left value and negates it, and tests the
    /// left point reflected across x = 0 against the viewport's right edge; a recorded right limit
    /// is stored as its negated left value.
    /// </summary>
    float CameraLimitRight()
    {
        if (maxX != 10000f)
        {
            return maxX;
        }

        float min = EPP.GetFloat("PP_CameraLimitLeft_" + Screen.width + "_" + Screen.height + "_"
            + GamePlayController.Instance.LEVEL_ACTUALLY_LOADED, -1000f);

        if (min != -1000f && !useManualZooming)
        {
            minX = min;
            maxX = -minX;

            return maxX;
        }

        if (cameraLimitLeftPoint != Vector3.zero)
        {
            if (mainCamera.WorldToViewportPoint(new Vector3(-cameraLimitLeftPoint.x, cameraLimitLeftPoint.y,
                cameraLimitLeftPoint.z)).x < 1f)
            {
                if (!useManualZooming)
                {
                    maxX = xForm.position.x;
                    minX = -maxX;

                    EPP.SetFloat("PP_CameraLimitLeft_" + Screen.width + "_" + Screen.height + "_"
                        + GamePlayController.Instance.LEVEL_ACTUALLY_LOADED, minX);
                }

                return maxX;
            }
        }

        return 20000f; // don't apply limits
    }

    /// <summary>
    /// Re-reads the three limit transforms, which may have moved, then recomputes the far depths
    /// before the side and vertical limits that depend on them.
    /// </summary>
    public void RecalculateLimits()
    {
        cameraLimitDownPoint = downLimitTransform.position;
        cameraLimitUpPoint = upLimitTransform.position;
        cameraLimitLeftPoint = leftLimitTransform.position;

        CalculateMaxZoomoutZPositions();
        UpdateVerticalLimits();
        UpdateSideLimits();
    }

    /// <summary>
    /// Goal for this frame: the target plus yOffset, or the origin when there is no active target,
    /// clamped into the current limits at the rig's depth. Inside followHang the rig's own position
    /// comes back, so small target moves do not pull the camera.
    /// </summary>
    Vector3 FollowTarget()
    {
        // only follow the player
        Vector2 posNoZ = (Vector2)xForm.position;

        if (TargetTransform != null && TargetTransform.gameObject.activeInHierarchy)
        {

            targetPosition = TargetTransform.position;
            targetPosition.y += yOffset;

        }
        else
        {
            targetPosition = Vector2.zero;
        }

        targetPosition.x = Mathf.Clamp(targetPosition.x, CameraLimitLeft(), CameraLimitRight());
        targetPosition.y = Mathf.Clamp(targetPosition.y, CameraLimitDown(), CameraLimitUp());

        float distance = Vector2.Distance(targetPosition, posNoZ);

        if (distance > followHang)
        {
            return new Vector3(targetPosition.x, targetPosition.y, xForm.position.z);
        }
        else
        {
            return xForm.position;
        }
    }

    /// <summary>
    /// Eases the child camera toward a random local offset of up to amount on x and y, then back to
    /// zero, each leg ending within 0.01 units.
    /// </summary>
    IEnumerator ShakeCamera(float amount)
    {
        float xdir = Random.Range(-1f, 1f);
        float ydir = Random.Range(-1f, 1f);
        Vector3 targetpoz = new Vector3(xdir, ydir, 0) * amount;

        while (Vector3.Distance(mainCameraTransform.localPosition, targetpoz) > 0.01f)
        {
            mainCameraTransform.localPosition = Vector3.Lerp(
                mainCameraTransform.localPosition, targetpoz, shakeSpeed * Time.deltaTime);
            yield return null;
        }

        targetpoz = Vector3.zero;

        while (Vector3.Distance(mainCameraTransform.localPosition, targetpoz) > 0.01f)
        {
            mainCameraTransform.localPosition = Vector3.Lerp(
                mainCameraTransform.localPosition, targetpoz, shakeSpeed * Time.deltaTime);
            yield return null;
        }
    }

    /// <summary>
    /// Stops the iTween shake under both name spellings and restores the camera's starting local
    /// rotation and zero offset.
    /// </summary>
    void ResetCameraFromShaking()
    {
        iTween.StopByName(mainCameraTransform.gameObject, "cameraShake");
        mainCameraTransform.localRotation = initialCameraRotation;
        mainCameraTransform.localPosition = Vector3.zero;
        iTween.StopByName(mainCameraTransform.gameObject, "CameraShake");
    }

    /// <summary>
    /// x is the strength, halved and applied on every rotation axis; y is the duration, clamped to
    /// 0.1..1.5 then shortened by 0.01, so (4, 3) shakes by 2 for 1.49 seconds.
    /// </summary>
    public void StartShaker(Vector2 data)
    {
        data.y = Mathf.Clamp(data.y, 0.1f, 1.5f);

        iTween.ShakeRotation(mainCameraTransform.gameObject, Vector3.one * data.x / 2f, data.y - 0.01f, "CameraShake",
            true, "OnCameraShakeFinish", gameObject);
    }

    public void StartShaker(float amount, float time)
    {
        iTween.ShakeRotation(mainCameraTransform.gameObject, Vector3.one * amount, time, "CameraShake",
            true, "OnCameraShakeFinish", gameObject);
    }

    public void StartShaker(float amount, float time, float delay)
    {
        iTween.ShakeRotation(mainCameraTransform.gameObject, Vector3.one * amount, time, delay, "CameraShake",
            true, "OnCameraShakeFinish", gameObject);
    }

    /// <summary>
    /// Vertical-only position shake: strength divided by 3, duration clamped to 0.1..0.4 and
    /// reduced by 0.1, so it lasts 0 to 0.3 seconds.
    /// </summary>
    public void StartVerticalShaker(Vector2 shakeData)
    {
        shakeData.y = Mathf.Clamp(shakeData.y, 0.1f, 0.4f);

        iTween.ShakePosition(mainCameraTransform.gameObject, new Vector3(0, 1, 0) * shakeData.x / 3f, shakeData.y - 0.1f, "CameraShake",
            true, "OnCameraShakeFinish", gameObject);
    }

    /// <summary>
    /// Returns the child camera to identity rotation and zero local offset.
    /// </summary>
    void OnCameraShakeFinish()
    {
        mainCameraTransform.localRotation = Quaternion.identity;
        mainCameraTransform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// LateUpdate runs after every Update, so the target has already moved this frame. Following is
    /// skipped while paused or while ZoomToZPositionCR owns the rig.
    /// </summary>
    void LateUpdate()
    {
        if (!inPauseMenu && !lerpZoomingOnCharacter)
        {
            Vector3 newPos = FollowTarget();
            // lerpZooming is still set here only when the pause menu was left without zooming back
            // while ZoomOutToLandscapeCR runs; the rig then eases from zoomOutPoint toward the
            // follow goal at the far zoom-out depth.
            if (lerpZooming)
            {
                Vector3 newPosWithCamLimits = Mathfx.EaseOutExpo(zoomOutPoint.position, new Vector3(newPos.x, newPos.y,
                    maxZoomOutPosition.z),
                    1 - (initialZoomingTimer / ZOOM_TIME));

                // While the eased z is still beyond the far depth, x and y are clamped and the
                // limits refreshed; once nearer, the eased position is used unclamped.
                if (newPosWithCamLimits.z < maxZoomOutPosition.z)
                {
                    xForm.position = new Vector3(Mathf.Clamp(newPosWithCamLimits.x, CameraLimitLeft(), CameraLimitRight()),
                        Mathf.Clamp(newPosWithCamLimits.y, CameraLimitDown(), CameraLimitUp()), newPosWithCamLimits.z);

                    UpdateSideLimits();
                    UpdateVerticalLimits();
                }
                else
                {
                    xForm.position = newPosWithCamLimits;
                }
            }
            else
            {
                // then add springiness
                xForm.position = Vector3.Lerp(xForm.position, newPos, springiness);
            }
        }
	}

    /// <summary>
    /// Before the far depths exist, zooming out is allowed while the left point and its mirror both
    /// lie outside the viewport; afterwards, only while the rig is nearer than both far depths.
    /// </summary>
    bool CanZoomOutSomeMore()
    {
        if (maxZoomOutZPositionForXLimits != -5000f)
        {
            if (xForm.position.z > maxZoomOutZPositionForXLimits)          // can zoom out more
            {
                if (xForm.position.z > maxZoomOutZPositionForYLimits)
                {
                    return true;
                }
            }

            return false;
        }

        if (mainCamera.WorldToViewportPoint(cameraLimitLeftPoint).x < 0f)
        {
            if (mainCamera.WorldToViewportPoint(new Vector3(-cameraLimitLeftPoint.x, cameraLimitLeftPoint.y,
                cameraLimitLeftPoint.z)).x > 1f)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Negative increments move the rig back along z (zooming out), positive ones forward; returns
    /// whether the rig moved. Each step clamps x and y to the limits, then stores the new fraction:
    /// starting z -10, far depth -30 and rig z -20 give 0.5.
    /// </summary>
    public bool ZoomManually(float zoomIncrement)
    {
        if (!lerpZooming && !inPauseMenu)
        {
            if (zoomIncrement < 0f)
            {
                if (CanZoomOutSomeMore())
                {
                    xForm.position = new Vector3(Mathf.Clamp(xForm.position.x, CameraLimitLeft(), CameraLimitRight()),
                        Mathf.Clamp(xForm.position.y, CameraLimitDown(), CameraLimitUp()),
                        xForm.position.z + zoomIncrement);

                    if (useManualZooming)
                    {
                        UpdateSideLimits();
                        UpdateVerticalLimits();
                    }

                    // Mathf.Max picks the nearer of the two far depths, the same one ZoomZPosition
                    // lerps toward.
                    ZoomInPercent = (xForm.position.z - initialZoomInZPosition) /
                            (Mathf.Max(maxZoomOutZPositionForYLimits, maxZoomOutZPositionForXLimits) - initialZoomInZPosition);

                    return true;
                }
                else
		{
                    return false;
				}
            }
            else
            {
                // Zooming in is allowed only while the rig is behind its starting depth.
                if (xForm.position.z < initialZoomInZPosition)
                {
                    xForm.position = new Vector3(Mathf.Clamp(xForm.position.x, CameraLimitLeft(), CameraLimitRight()),
                        Mathf.Clamp(xForm.position.y, CameraLimitDown(), CameraLimitUp()),
                        xForm.position.z + zoomIncrement);

                    if (useManualZooming)
                    {
                        UpdateSideLimits();
                        UpdateVerticalLimits();
                    }

                    // Same fraction as above, dividing by whichever far depth is nearer.
                    if (maxZoomOutZPositionForYLimits > maxZoomOutZPositionForXLimits)
                    {
                        ZoomInPercent = (xForm.position.z - initialZoomInZPosition) /
                                (maxZoomOutZPositionForYLimits - initialZoomInZPosition);
                    }
                    else
                    {
                        ZoomInPercent = (xForm.position.z - initialZoomInZPosition) /
                                (maxZoomOutZPositionForXLimits - initialZoomInZPosition);
                    }

                    return true;
                }
                else
		    	{
                    return false;
		    	}
            }
        }
        else
		{
            return false;
		}
    }

    public float MaxZoomInZPosition
    {
        get
        {
            return initialZoomInZPosition;
        }
    }

    /// <summary>
    /// Depth for the stored zoom fraction, between the starting depth and the nearer far depth;
    /// fraction 0.5 with -10 and -17.3 gives about -13.7.
    /// </summary>
    float ZoomZPosition
    {
        get
        {
            if (maxZoomOutZPositionForYLimits > maxZoomOutZPositionForXLimits)
            {
                return Mathf.Lerp(initialZoomInZPosition, maxZoomOutZPositionForYLimits, zoomInPercent);
            }
            else
            {
                return Mathf.Lerp(initialZoomInZPosition, maxZoomOutZPositionForXLimits, zoomInPercent);
            }
        }
    }

    public float ZoomInPercent
    {
        get
        {
            return zoomInPercent;
        }

        set
        {
            zoomInPercent = value;
        }
    }

    /// <summary>
    /// Snaps the rig to x 0 at the depth for the stored fraction, refreshes the limits, then runs
    /// the zoom coroutine to that same depth, which also holds off LateUpdate's follow for
    /// ZOOM_TIME.
    /// </summary>
    public void ZoomOutToScreenExtents()
    {
        CalculateMaxZoomoutZPositions();

        xForm.position = maxZoomOutPosition;

        UpdateSideLimits();
        UpdateVerticalLimits();

        ZoomToZPosition(maxZoomOutPosition.z, ZOOM_TIME);
	}

    /// <summary>
    /// Each far depth is where the bounds exactly fill the view: half-extent divided by tan of half
    /// the FOV, negated. A left point at x -20 with a 91.5 degree horizontal FOV gives about -19.5;
    /// up and down at ±10 with a 60 degree vertical FOV give about -17.3. Each is computed only
    /// when its points are non-zero.
    /// </summary>
    void CalculateMaxZoomoutZPositions()
    {
        if (cameraLimitLeftPoint != Vector3.zero)
        {
            maxZoomOutZPositionForXLimits = -1f * Mathf.Abs(cameraLimitLeftPoint.x) / Mathf.Tan(HorizontalFOV() / 2f);
        }

        if (cameraLimitDownPoint != Vector3.zero && cameraLimitUpPoint != Vector3.zero)
        {
            maxZoomOutZPositionForYLimits = -1f * Mathf.Abs((cameraLimitDownPoint.y - cameraLimitUpPoint.y) / 2f)
                / Mathf.Tan(mainCamera.fieldOfView * Mathf.Deg2Rad / 2f);
        }

        // maxZoomOutPosition takes x 0, the clamped current y and the depth for the stored
        // fraction.
        maxZoomOutPosition = new Vector3(0f, Mathf.Clamp(xForm.position.y, CameraLimitDown(),
            CameraLimitUp()), ZoomZPosition);
    }

    /// <summary>
    /// Pause-menu zoom toward zoomOutPoint over ZOOM_TIME. The -10000 start lets the first loop run
    /// at least once; it clamps x and y while the eased z stays beyond maxZoomOutPosition.z. The
    /// second loop re-bases from where the first stopped and eases the rest unclamped. Clearing
    /// lerpZooming ends either loop.
    /// </summary>
    IEnumerator ZoomOutToLandscapeCR()
    {
        initialZoomingTimer = ZOOM_TIME;

        Vector3 initialPositionBeforeZooming = xForm.position;
        lerpZooming = true;

        Vector3 newPos = Vector3.one * -10000f;
        while ((initialZoomingTimer > 0f) && lerpZooming && (newPos.z < maxZoomOutPosition.z))
        {
            newPos = Mathfx.EaseOutExpo(initialPositionBeforeZooming, zoomOutPoint.position,
                    1 - (initialZoomingTimer / ZOOM_TIME));

            xForm.position = new Vector3(Mathf.Clamp(newPos.x, CameraLimitLeft(), CameraLimitRight()),
            Mathf.Clamp(newPos.y, CameraLimitDown(), CameraLimitUp()), newPos.z);

            UpdateSideLimits();
            UpdateVerticalLimits();

            initialZoomingTimer -= Time.deltaTime;
            yield return null;
        }

        initialPositionBeforeZooming = xForm.position;
        while ((initialZoomingTimer > 0f) && lerpZooming)
        {
            xForm.position = Mathfx.EaseOutExpo(initialPositionBeforeZooming, zoomOutPoint.position,
                    1 - (initialZoomingTimer / ZOOM_TIME));

            initialZoomingTimer -= Time.deltaTime;
            yield return null;
        }

        lerpZooming = false;
    }

    public void ZoomToZPosition(float zPosition, float zoomOutTime)
    {
        StartCoroutine(ZoomToZPositionCR(zPosition, zoomOutTime));
    }

    /// <summary>
    /// True while newPosZ has not yet passed targetZPosition in the direction of travel.
    /// </summary>
    bool NewPosIsInCameraMovementLimits(float newPosZ, float targetZPosition, bool zoomingIn)
    {
        if (zoomingIn)
	{
            return (newPosZ > targetZPosition);
	}
        else
	{
            return (newPosZ < targetZPosition);
	}
    }

    /// <summary>
    /// Eases z from the current depth to zPosition over zoomOutTime while following the target on x
    /// and y with springiness; lerpZoomingOnCharacter keeps LateUpdate from moving the rig
    /// meanwhile, and clearing it stops the loop early.
    /// </summary>
    IEnumerator ZoomToZPositionCR(float zPosition, float zoomOutTime)
    {
        initialZoomingTimer = zoomOutTime;

        Vector3 initialPositionBeforeZooming = xForm.position;
        lerpZoomingOnCharacter = true;

        bool zoomingIn = (xForm.position.z > zPosition);
        float newPosZ;
        if (zoomingIn)
        {
            newPosZ = 10000f;
        }
        else
        {
            newPosZ = -10000f;
        }

        while (initialZoomingTimer > 0f && lerpZoomingOnCharacter)
        {
            //leave a mini springiness
            Vector3 newPos = FollowTarget();
            newPosZ = Mathfx.EaseOutExpo(initialPositionBeforeZooming.z, zPosition, 1f - initialZoomingTimer / zoomOutTime);
            newPos = new Vector3(Mathf.Clamp(newPos.x, CameraLimitLeft(), CameraLimitRight()),
                Mathf.Clamp(newPos.y, CameraLimitDown(), CameraLimitUp()), newPosZ);

            // Only x and y take the springiness; z is set straight to the eased value.
            Vector3 lerpedPostitionWithSpringiness = Vector3.Lerp(xForm.position, newPos,
                                                         springiness);
            xForm.position = new Vector3(lerpedPostitionWithSpringiness.x,
                lerpedPostitionWithSpringiness.y, newPosZ);

            UpdateSideLimits();
            UpdateVerticalLimits();

            initialZoomingTimer -= Time.deltaTime;
            yield return null;
        }

        lerpZoomingOnCharacter = false;
    }

    /// <summary>
    /// Pausing stops LateUpdate's follow; stopping the coroutine by name before starting it resets
    /// its timer rather than running two at once.
    /// </summary>
    public void EnterPauseMenu(bool zoomOutToLandscape)
    {
        inPauseMenu = true;

        if (zoomOutToLandscape)
        {
            StopCoroutine("ZoomOutToLandscapeCR");
            StartCoroutine("ZoomOutToLandscapeCR");
        }
    }

    /// <summary>
    /// Cancels the landscape zoom and eases back to the depth for the stored zoom fraction.
    /// </summary>
    public void ExitPauseMenu(bool zoomInToMaxZ)
    {
        inPauseMenu = false;

        if (zoomInToMaxZ)
        {
            lerpZooming = false;
            StopCoroutine("ZoomOutToLandscapeCR");

            maxZoomOutPosition = new Vector3(0f, Mathf.Clamp(xForm.position.y, CameraLimitDown(),
                CameraLimitUp()), ZoomZPosition);

            ZoomToZPosition(maxZoomOutPosition.z, ZOOM_TIME);
        }
    }

    /// <summary>
    /// Raises springiness 1.9 times for frameCount frames, then restores it; starting from
    /// originalSpringiness keeps overlapping runs from compounding.
    /// </summary>
    IEnumerator MoveFastForNow(int frameCount)
    {
        int currentFrameCount = 0;
        springiness = originalSpringiness;
        springiness *= 1.9f;

        while (currentFrameCount < frameCount)
        {
            currentFrameCount++;
            yield return null;
        }

        springiness = originalSpringiness;
    }

    /// <summary>
    /// Same as MoveFastForNow with a factor of 5.
    /// </summary>
    IEnumerator MoveFastForNow2(int frameCount)
    {
        int currentFrameCount = 0;
        springiness = originalSpringiness;
        springiness *= 5;

        while (currentFrameCount < frameCount)
        {
            currentFrameCount++;
            yield return null;
        }

        springiness = originalSpringiness;
    }
}
