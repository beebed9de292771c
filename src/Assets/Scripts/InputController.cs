/*
 * Turns touch, keyboard, gamepad and external controller input into the player's movement, jump,
 * shoot and camera zoom, and raises events for the pause, perk and three action buttons. InitUI
 * picks a layout, moves the on-screen buttons and their BoxColliders, and then turns each collider
 * into a screen-space Rect that touches are tested against. Each frame, Update lets
 * ConditionalCompile.UpdateGamePlayInput call one of the Read methods while the player is alive,
 * and those methods fill the shared pressing/holding flags. HandleInput then copies those flags
 * into the PlayerController, and Update mirrors them onto the highlight renderers.
 * PlayerControllerRef must be set before the flags reach a player.
 */
using System;
using UnityEngine;

public class InputController : MonoBehaviour
{
	/// <summary>
	/// Indexed by InitUILayout with 0, 1 or 2, so the array needs at least three entries when the
	/// pref or tablet path picks the higher indices.
	/// </summary>
	public MainGUILayout[] mainGUILayouts;
	
	public Transform buttonAttack;
	public Transform buttonJump;
	public Transform buttonLeft;
	public Transform buttonRight;
	public Transform buttonPause;
	public Transform buttonPerk;
	public Transform buttonDianming;
	public Transform buttonChangeRole;
	public Transform buttonStop;
	/// <summary>
	/// Optional overlays; each one is null-checked before use, so a layout may leave any of them
	/// unassigned.
	/// </summary>
	public MeshRenderer buttonAttackHighlight;
	public MeshRenderer buttonJumpHighlight;
	public MeshRenderer buttonRightHighlight;
	public MeshRenderer buttonLeftHighlight;
	public MeshRenderer buttonDianmingHighlight;
	public MeshRenderer buttonChangeRoleHighlight;
	public MeshRenderer buttonStopHighlight;
	public Transform rageMeter;
	public Transform topLeftUI;

	private PlayerController playerController = null;

    private int buttonIDJump = -1;
	
	/// <summary>
	/// Screen-space hit rects built by InitUIControlsBounds from the button colliders; they go
	/// stale if a button moves without that method being run again.
	/// </summary>
	private Rect boundsAttack;
	private Rect boundsJump;
	private Rect boundsLeft;
	private Rect boundsRight;
	private Rect boundsPause;
	private Rect boundsPerk;
	private Rect boundsDianming;
	private Rect boundsChangeRole;
	private Rect boundsStop;
	/// <summary>
	/// Pinch-zoom area: two-finger gestures only count when both touches fall inside this rect.
	/// </summary>
	private Rect boundsZoom;

    private Touch touch;
    private Touch touch1;
    private Touch touch2;
    private Vector2 touchPosition;
	
    /// <summary>
    /// Per-frame pinch result; ReadTouchInput resets it to 0 and HandleInput acts on it only when
    /// it is non-zero.
    /// </summary>
    private float zoomDistance = 0;	
    /// <summary>
    /// Scales the change in finger distance, in pixels, into a zoom amount; HandleInput clamps the
    /// result to -1..1.
    /// </summary>
    public float pinchZoomMoveFactor = 0.05f;
	
	private bool pressingLeftButton;
	private bool pressingRightButton;
	private bool holdingJumpButton;
	private bool pressingAttackButton;
	private bool previouslyHoldingJumpButton;
	private bool pressingDianmingButton;
	private bool pressingChangeRoleButton;
	private bool pressingStopButton;
	
	private bool pressingZoomInButton = false;
	private bool pressingZoomOutButton = false;

	private bool perkButtonActive;
	
	// Events
	public event EventHandler onPauseButtonPressed;
	public event EventHandler onPerkButtonPressed;
	public event EventHandler onDianmingButtonPressed;
	public event EventHandler onChangeRoleButtonPressed;
	public event EventHandler onStopChangeRoleButtonPressed;
	
	/// <summary>
	/// Single timestamp shared by all three action-button debounces in ReadKeysInput, so a press of
	/// any of them within 0.5 s after another one fired is dropped.
	/// </summary>
	float m_currentTime;
	float m_lastTime;
		
	// Use this for initialization
	void Awake ()
	{
		// Highlights start hidden; Update later shows each one only while its flag is set.
		if (buttonAttackHighlight != null) {
			buttonAttackHighlight.enabled = false;
		}
		if (buttonJumpHighlight != null) {
			buttonJumpHighlight.enabled = false;
		}
		if (buttonRightHighlight != null) {
			buttonRightHighlight.enabled = false;
		}
		if (buttonLeftHighlight != null) {
			buttonLeftHighlight.enabled = false;
		}
		if (buttonDianmingHighlight != null) {
			buttonDianmingHighlight.enabled = false;
		}
		if (buttonChangeRoleHighlight != null) {
			buttonChangeRoleHighlight.enabled = false;
		}
		if (buttonStopHighlight != null) {
			buttonStopHighlight.enabled = false;
		}

		// Stored in a static on InputPoller, so ReadMacKeysInput treats a strong joystick Y
		// deflection as jump only when this pref is on.
		InputPoller.jumpWithJoystickUp = PrefsWriter.GetValue<bool>("JoystickUpJumps", false);
	}
	
	/// <summary>
	/// Needs Camera.main and a Collider on every assigned button; it must run after any change to
	/// button position, scale or collider size.
	/// </summary>
	public void InitUIControlsBounds () {
		Camera cam = Camera.main;
		boundsAttack		= InputManager.TranslateButtonPoz(buttonAttack.GetComponent<Collider>(), cam);
		boundsJump			= InputManager.TranslateButtonPoz(buttonJump.GetComponent<Collider>(), cam);
		boundsLeft			= InputManager.TranslateButtonPoz(buttonLeft.GetComponent<Collider>(), cam);
		boundsRight			= InputManager.TranslateButtonPoz(buttonRight.GetComponent<Collider>(), cam);
		boundsPause			= InputManager.TranslateButtonPoz(buttonPause.GetComponent<Collider>(), cam);
		boundsDianming 		= InputManager.TranslateButtonPoz(buttonDianming.GetComponent<Collider>(), cam);
		boundsChangeRole 	= InputManager.TranslateButtonPoz(buttonChangeRole.GetComponent<Collider>(), cam);
		boundsStop	 		= InputManager.TranslateButtonPoz(buttonStop.GetComponent<Collider>(), cam);
		boundsPerk = InputManager.TranslateButtonPoz(buttonPerk.GetComponent<Collider>(), cam);

		// Smallest y+height among the four main control rects; the zoom area starts there so a
		// pinch cannot overlap those buttons.
		float zoomBoundsBottom = Mathf.Min (boundsLeft.y + boundsLeft.height, boundsRight.y + boundsRight.height, boundsAttack.y + boundsAttack.height, boundsJump.y + boundsJump.height);
		// Example: bottom 150 on a 768-high screen with pause at x 900 gives Rect(0, 150, 900,
		// 618), which runs from the left edge up to the pause button's x and up to the top of the
		// screen.
		boundsZoom = new Rect(0, zoomBoundsBottom, boundsPause.x, Screen.height - zoomBoundsBottom);
	}
	
	/// <summary>
	/// Overwrites each button's local position and scale and its collider centre and size from one
	/// layout entry; the casts need every button collider to be a BoxCollider.
	/// </summary>
	void InitUILayout(int layoutNumber) {
		buttonLeft.localPosition = mainGUILayouts[layoutNumber].ArrowLeftLocalPosition;
		buttonLeft.localScale = mainGUILayouts[layoutNumber].ArrowLeftLocalScale;
		((BoxCollider)buttonLeft.GetComponent<Collider>()).center = mainGUILayouts[layoutNumber].ArrowLeftColliderCenter;
		((BoxCollider)buttonLeft.GetComponent<Collider>()).size = mainGUILayouts[layoutNumber].ArrowLeftColliderSize;
		
		buttonRight.localPosition = mainGUILayouts[layoutNumber].ArrowRightLocalPosition;
		buttonRight.localScale = mainGUILayouts[layoutNumber].ArrowRightLocalScale;
		((BoxCollider)buttonRight.GetComponent<Collider>()).center = mainGUILayouts[layoutNumber].ArrowRightColliderCenter;
		((BoxCollider)buttonRight.GetComponent<Collider>()).size = mainGUILayouts[layoutNumber].ArrowRightColliderSize;

		buttonAttack.localPosition = mainGUILayouts[layoutNumber].AttackButtonLocalPosition;
		buttonAttack.localScale = mainGUILayouts[layoutNumber].AttackButtonLocalScale;
		((BoxCollider)buttonAttack.GetComponent<Collider>()).center = mainGUILayouts[layoutNumber].AttackButtonColliderCenter;
		((BoxCollider)buttonAttack.GetComponent<Collider>()).size = mainGUILayouts[layoutNumber].AttackButtonColliderSize;
		
		buttonJump.localPosition = mainGUILayouts[layoutNumber].JumpButtonLocalPosition;
		buttonJump.localScale = mainGUILayouts[layoutNumber].JumpButtonLocalScale;
		((BoxCollider)buttonJump.GetComponent<Collider>()).center = mainGUILayouts[layoutNumber].JumpButtonColliderCenter;
		((BoxCollider)buttonJump.GetComponent<Collider>()).size = mainGUILayouts[layoutNumber].JumpButtonColliderSize;

		buttonPerk.localPosition = mainGUILayouts[layoutNumber].PerkButtonLocalPosition;
		buttonPerk.localScale = mainGUILayouts[layoutNumber].PerkButtonLocalScale;
		((BoxCollider)buttonPerk.GetComponent<Collider>()).center = mainGUILayouts[layoutNumber].PerkButtonColliderCenter;
		((BoxCollider)buttonPerk.GetComponent<Collider>()).size = mainGUILayouts[layoutNumber].PerkButtonColliderSize;

		buttonPause.transform.localPosition = mainGUILayouts[layoutNumber].PauseButtonLocalPosition;
		buttonPause.transform.localScale = mainGUILayouts[layoutNumber].PauseButtonLocalScale;
		((BoxCollider)buttonPause.GetComponent<Collider>()).center = mainGUILayouts[layoutNumber].PauseButtonColliderCenter;
		((BoxCollider)buttonPause.GetComponent<Collider>()).size = mainGUILayouts[layoutNumber].PauseButtonColliderSize;

		buttonDianming.transform.localPosition = mainGUILayouts[layoutNumber].DianmingButtonLocalPosition;
		buttonDianming.transform.localScale = mainGUILayouts[layoutNumber].DianmingButtonLocalScale;
		((BoxCollider)buttonDianming.GetComponent<Collider>()).center = mainGUILayouts[layoutNumber].DianmingButtonColliderCenter;
		((BoxCollider)buttonDianming.GetComponent<Collider>()).size = mainGUILayouts[layoutNumber].DianmingButtonColliderSize;

		buttonChangeRole.transform.localPosition = mainGUILayouts[layoutNumber].ChangeRoleButtonLocalPosition;
		buttonChangeRole.transform.localScale = mainGUILayouts[layoutNumber].ChangeRoleButtonLocalScale;
		((BoxCollider)buttonChangeRole.GetComponent<Collider>()).center = mainGUILayouts[layoutNumber].ChangeRoleButtonColliderCenter;
		((BoxCollider)buttonChangeRole.GetComponent<Collider>()).size = mainGUILayouts[layoutNumber].ChangeRoleButtonColliderSize;

		buttonStop.transform.localPosition = mainGUILayouts[layoutNumber].StopButtonLocalPosition;
		buttonStop.transform.localScale = mainGUILayouts[layoutNumber].StopButtonLocalScale;
		((BoxCollider)buttonStop.GetComponent<Collider>()).center = mainGUILayouts[layoutNumber].StopButtonColliderCenter;
		((BoxCollider)buttonStop.GetComponent<Collider>()).size = mainGUILayouts[layoutNumber].StopButtonColliderSize;		
		
		// Only the scale of the top-left group changes with the layout; its position stays as it
		// was.
		topLeftUI.localScale = mainGUILayouts[layoutNumber].TopLeftUILocalScale;
		
		rageMeter.localPosition = mainGUILayouts[layoutNumber].RageMeterLocalPosition;
		rageMeter.localScale = mainGUILayouts[layoutNumber].RageMeterLocalScale;
		
		// Must come last, because the hit rects are derived from the collider sizes and positions
		// set above.
		InitUIControlsBounds();
	}
	
	/// <summary>
	/// Layout choice: the "rebel at device" pref forces 2, otherwise a tablet gets 1 and every
	/// other device gets 0.
	/// </summary>
	public void InitUI() {
		
		if (PrefsWriter.GetValue<bool>("rebel at device", false)) {
			InitUILayout(2);
		} else if (ConditionalCompile.IsTablet) {
            Debug.Log("InitUILayout GUI_LAYOUT_IPAD ");
			InitUILayout(1);
		} else {
            Debug.Log("InitUILayout GUI_LAYOUT_IPHONE ");
			InitUILayout(0);
		}
	}
	
	/// <summary>
	/// Write-only; Update does nothing with the flags until this is set.
	/// </summary>
	public PlayerController PlayerControllerRef		{ set { playerController = value; } }

    /// <summary>
    /// Joystick and keyboard path; it returns true when any mapped action or zoom key is active
    /// this frame, so the caller can tell whether this source produced input.
    /// </summary>
    public bool ReadKeysInput()
	{
		bool pressingAnyKey = false;

		JoyStickInputHelper.UpdateGamePlayInput();
		pressingLeftButton = JoyStickInputHelper.leftMove;
		pressingRightButton = JoyStickInputHelper.rightMove;
		pressingAttackButton = JoyStickInputHelper.shootPressed;
		holdingJumpButton = JoyStickInputHelper.jumpPressed;
		bool perkMappingCode = JoyStickInputHelper.perkPressed;
		bool pauseMappingCode = JoyStickInputHelper.GamePlayPausePressed();

		// GetKeyUp makes these true only on the frame a key is released, so each key press fires
		// at most once.
		pressingDianmingButton = Input.GetKeyUp(KeyCode.J);
		pressingChangeRoleButton = Input.GetKeyUp(KeyCode.K);
		pressingStopButton = Input.GetKeyUp(KeyCode.L);
		
		if (pressingStopButton || pressingChangeRoleButton || pressingDianmingButton || pressingLeftButton || pressingRightButton || pressingAttackButton || holdingJumpButton || perkMappingCode || pauseMappingCode)
		{
			pressingAnyKey = true;
		}
		
		// Zoom keys are skipped when any of these build or controller flags is set, so zoom flags
		// keep their last value on those targets.
		if (!GConst.AmazonStreamingBox && !GConst.GameStickBuild && !GConst.OuyaBuild && !JoyStickInputHelper.IsSHIELD && !GConst.SamsungBuild && !JoyStickInputHelper.OuyaController)
		{
			if (Input.GetKey (KeyCode.V) || Input.GetKey(KeyCode.LeftShift))
			{
				pressingZoomInButton = true;
				pressingAnyKey = true;
			}
			else
			{
				pressingZoomInButton = false;
			}
			
			if (Input.GetKey (KeyCode.C) || Input.GetKey(KeyCode.RightShift))
			{
				pressingZoomOutButton = true;
				pressingAnyKey = true;
			}
			else
			{
				pressingZoomOutButton = false;
			}
		}

		// Pause		
		if (pauseMappingCode == true && onPauseButtonPressed != null) {
			onPauseButtonPressed(null, null);
		}

		if (pressingDianmingButton) {
			float time = Time.time;
			// 0.5 s debounce: with m_currentTime at 10.0, a release at 10.3 is ignored and one at
			// 10.6 fires and moves the stamp to 10.6.
			if(time - m_currentTime > 0.5f) {
				onDianmingButtonPressed(null, null);
				m_currentTime = time;
			}
		}
		if (pressingChangeRoleButton) {
			float time = Time.time;
			if(time - m_currentTime > 0.5f) {
				onChangeRoleButtonPressed(null, null);
				m_currentTime = time;
			}
		}
		if (pressingStopButton) {
			float time = Time.time;
			if(time - m_currentTime > 0.5f) {
				onStopChangeRoleButtonPressed(null, null);
				m_currentTime = time;
			}
		}

		if (perkMappingCode == true && onPerkButtonPressed != null) {
			onPerkButtonPressed(null, null);
		}
		
		return pressingAnyKey;
    }

	/// <summary>
	/// Desktop path: unlike ReadKeysInput, the three action flags here follow GetKey, so they stay
	/// true for as long as the key is held, and nothing raises their events.
	/// </summary>
	public void ReadMacKeysInput()
	{
		float axisX = Input.GetAxisRaw("AxisX");
		float axisY = Input.GetAxisRaw("AxisY");
		
		// Axis values beyond ±0.9 count as a direction, so small stick drift does not move the
		// player.
		pressingLeftButton = Input.GetButton("Left") || axisX < -0.9f;
		pressingRightButton = Input.GetButton("Right") || axisX > 0.9f;
		pressingAttackButton = Input.GetButton("Attack");
		pressingZoomInButton = Input.GetKey (KeyCode.V) || Input.GetKey(KeyCode.LeftShift);
		pressingZoomOutButton = Input.GetKey (KeyCode.C) || Input.GetKey(KeyCode.RightShift);
		// Negative Y past -0.9 counts as jump only when the JoystickUpJumps pref loaded in Awake
		// is true.
		holdingJumpButton = Input.GetButton("Jump") || ((axisY < -0.9f && InputPoller.jumpWithJoystickUp));
		pressingDianmingButton = Input.GetKey (KeyCode.J);
		pressingChangeRoleButton = Input.GetKey (KeyCode.K);
		pressingStopButton = Input.GetKey (KeyCode.L);
		
		// Pause and perk use the down-edge calls, so holding the key raises the event only once.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (onPauseButtonPressed != null)
				onPauseButtonPressed(null, null);
		}

		if (Input.GetButtonDown("Slowdown Perk")) {
			if (onPerkButtonPressed != null)
				onPerkButtonPressed(null, null);
		}
	}

    /// <summary>
    /// Leaves every flag unchanged and returns false when no controller is connected; otherwise it
    /// refreshes the poller state first so the button reads below reflect this frame.
    /// </summary>
    public bool UpdateMogaInput()
    {
		if (MogaController.connected)
		{
			InputPoller.UpdateMogaState();
			pressingAttackButton = InputPoller.GetMogaButton(InputPoller.ActionButtons.Attack);
			holdingJumpButton = InputPoller.GetMogaButton(InputPoller.ActionButtons.Jump);
			pressingLeftButton = InputPoller.GetMogaButton(InputPoller.ActionButtons.Left);
			pressingRightButton = InputPoller.GetMogaButton(InputPoller.ActionButtons.Right);

			pressingDianmingButton = InputPoller.GetMogaButton(InputPoller.ActionButtons.Item0);
			pressingChangeRoleButton = InputPoller.GetMogaButton(InputPoller.ActionButtons.Item1);
			pressingStopButton = InputPoller.GetMogaButton(InputPoller.ActionButtons.Item2);

			// Perk and pause use the down-edge query, so each press raises its event once.
			if (InputPoller.GetMogaButtonDown(InputPoller.ActionButtons.Perk))
			{
                if (onPerkButtonPressed != null)
                {
					onPerkButtonPressed(null, null);
                }
            }

			if (InputPoller.GetMogaButtonDown(InputPoller.ActionButtons.Pause))
			{
                if (onPauseButtonPressed != null)
                {
					onPauseButtonPressed(null, null);
                }
            }
			
			// The zoom flags are neither set nor counted here.
			return pressingAttackButton || holdingJumpButton || pressingLeftButton || pressingRightButton || pressingDianmingButton || pressingChangeRoleButton || pressingStopButton;
		}
		
		return false;
    }

	/// <summary>
	/// All flags are cleared first and rebuilt from the touches still on screen, so a button reads
	/// as held only while a finger stays inside its rect.
	/// </summary>
	public void ReadTouchInput()
	{	
		int windowsCount = Input.touchCount;
		bool uiClicked = false;
		
		pressingLeftButton = false;
		pressingRightButton = false;
		pressingAttackButton = false;
		pressingZoomInButton = false;
		pressingZoomOutButton = false;
		holdingJumpButton = false;
		pressingDianmingButton = false;
		pressingChangeRoleButton = false;
		pressingStopButton = false;
		zoomDistance = 0.0f;
		
		for (int i = 0; i < windowsCount; i++)
		{
			touch = Input.GetTouch(i);
			touchPosition = touch.position;
			
			// Left and right are exclusive for one touch, and a touch that lands on either arrow
			// is not tested against any other button.
			if (! pressingLeftButton && boundsLeft.Contains(touchPosition) && buttonLeft.gameObject.activeInHierarchy)
			{
				pressingLeftButton = true;
				uiClicked = true;
			}
			else if (! pressingRightButton && boundsRight.Contains(touchPosition) && buttonRight.gameObject.activeInHierarchy)
			{
				pressingRightButton = true;
				uiClicked = true;
			}
			else
			{
				// Attack and jump are tested on their own, so one touch inside both rects sets
				// both flags.
				if (!pressingAttackButton && boundsAttack.Contains(touchPosition) && buttonAttack.gameObject.activeInHierarchy)
				{
					pressingAttackButton = true;
					uiClicked = true;
				}
				
				if (!holdingJumpButton && boundsJump.Contains(touchPosition) && buttonJump.gameObject.activeInHierarchy)
				{
                    holdingJumpButton = true;
					uiClicked = true;
				}
				
                // Pause, perk and the three action buttons fire only on the touch's Began phase,
                // which gives one event per tap however long the finger stays down.
                if (touch.phase == TouchPhase.Began)
                {
					if (boundsPause.Contains(touchPosition) && buttonPause.gameObject.activeInHierarchy)
					{
                        if (onPauseButtonPressed != null)
                        {
                            onPauseButtonPressed(null, null);
						}
						uiClicked = true;
					}
					else if (perkButtonActive && boundsPerk.Contains(touchPosition) && buttonPerk.gameObject.activeInHierarchy)
					{
                        if (onPerkButtonPressed != null)
                        {
                            onPerkButtonPressed(null, null);
						}
						uiClicked = true;
					}
					else if (!pressingDianmingButton && boundsDianming.Contains(touchPosition) && buttonDianming.gameObject.activeInHierarchy)
					{
						if (onDianmingButtonPressed != null)
						{
							onDianmingButtonPressed(null, null);
						}
						uiClicked = true;
					}
					
					else if (!pressingChangeRoleButton && boundsChangeRole.Contains(touchPosition) && buttonChangeRole.gameObject.activeInHierarchy)
					{
						if (onChangeRoleButtonPressed != null)
						{
							onChangeRoleButtonPressed(null, null);
						}
						uiClicked = true;
					}
					
					else if (!pressingStopButton && boundsStop.Contains(touchPosition) && buttonStop.gameObject.activeInHierarchy)
					{
						if (onStopChangeRoleButtonPressed != null)
						{
							onStopChangeRoleButtonPressed(null, null);
						}
						uiClicked = true;
					}
				}
			}
		}		
		
        // A pinch is read only with exactly two touches and when neither touch hit a button this
        // frame, so pressing a control while a second finger moves never zooms.
        if (windowsCount == 2 && !uiClicked)
		{
            // Store both touches.
			touch1 = Input.GetTouch(0);
			touch2 = Input.GetTouch(1);

			// Both fingers must be inside boundsZoom and both in the Moved phase; a stationary
			// finger cancels the gesture.
			if (boundsZoom.Contains(touch1.position) && boundsZoom.Contains(touch2.position) &&
				touch1.phase == TouchPhase.Moved && touch2.phase == TouchPhase.Moved)
			{
				Vector2 touchZeroPrevPos = touch1.position;
				Vector2 touchOnePrevPos = touch2.position;
				// Subtracting deltaPosition recovers each finger's position in the previous frame.
				Vector2 touchZeroPrevPosPrevFrame = touch1.position - touch1.deltaPosition;
				Vector2 touchOnePrevPosPrevFrame = touch2.position - touch2.deltaPosition;
				
				// Find the magnitude of the vector (the distance) between the touches in each frame.
				float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
				// By the code, prevTouchDeltaMag holds the current finger distance and
				// touchDeltaMag holds last frame's distance.
				float touchDeltaMag = (touchZeroPrevPosPrevFrame - touchOnePrevPosPrevFrame).magnitude;
				
				// Find the difference in the distances between each frame.
				zoomDistance = pinchZoomMoveFactor * (touchDeltaMag - prevTouchDeltaMag);
			}
		}
	}

	/// <summary>
	/// Needs PlayerControllerRef to be set; Update only calls this when the controller exists and
	/// is alive.
	/// </summary>
	public void HandleInput()
	{
		if (holdingJumpButton)
		{
			// jumpStartButton is set only on the frame the hold begins and is cleared here only on
			// release, so a held jump does not start again each frame.
			if (! previouslyHoldingJumpButton)
			{
				previouslyHoldingJumpButton = true;
            	playerController.jumpStartButton = true;
			}
	        playerController.movementVector.y = 1.0f;
		}
		else
		{
			playerController.jumpStartButton = false;
			previouslyHoldingJumpButton = false;
	        playerController.movementVector.y = 0.0f;
		}
		playerController.ShootButton = pressingAttackButton;
		
		// Pinch zoom is negated and clamped to -1..1 before it reaches the camera.
		if (zoomDistance != 0.0f)
		{
			// Remote Zoom camera control
			GamePlayController.Instance.currCamera.ZoomManually(Mathf.Clamp(-zoomDistance, -1.0f, 1.0f));
		}
		
		// Holding both zoom keys cancels them out, so neither fixed step of 0.3 is applied.
		if (pressingZoomInButton && pressingZoomOutButton == false)
		{
			GamePlayController.Instance.currCamera.ZoomManually(0.3f);
		}

		if (pressingZoomOutButton && pressingZoomInButton == false)
		{
			GamePlayController.Instance.currCamera.ZoomManually(-0.3f);
		}
		
		// While the player is charging, horizontal input is ignored and movementVector.x keeps its
		// last value.
		if (! playerController.BullCharging)
		{
			// Left sets -1 and right sets +1 afterwards, so holding both gives +1; holding neither
			// gives 0.
			if (pressingLeftButton)
			{
				playerController.movementVector.x = -1.0f;
			}
			else if (!pressingRightButton)
			{
				playerController.movementVector.x = 0.0f;
			}
			
			if (pressingRightButton)
			{
				playerController.movementVector.x = 1.0f;
			}
			else if (!pressingLeftButton)
			{
				playerController.movementVector.x = 0.0f;
			}
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Without a live player the controller state is still polled, so its button-down edges
		// stay current for when input resumes.
		if (playerController == null)
		{
			InputPoller.UpdateMogaState();
		}
		else if (playerController.Alive == true) {
			ConditionalCompile.UpdateGamePlayInput(this);
			HandleInput();
		}
        else
        {
			InputPoller.UpdateMogaState();
            // Clearing this makes the first jump hold after the player becomes alive again count
            // as a fresh jump start.
            previouslyHoldingJumpButton = false;
        }

		// Highlights mirror the flags from whichever input source last wrote them, so they also
		// light up for keyboard and pad presses.
		if (buttonAttackHighlight != null) {
			buttonAttackHighlight.enabled = pressingAttackButton;
		}
		if (buttonJumpHighlight != null) {
			buttonJumpHighlight.enabled = holdingJumpButton;
		}
		if (buttonRightHighlight != null) {
			buttonRightHighlight.enabled = pressingRightButton;
		}
		if (buttonLeftHighlight != null) {
			buttonLeftHighlight.enabled = pressingLeftButton;
		}

		if (buttonDianmingHighlight != null) {
			m_lastTime = Time.time;
		}
	}

	/// <summary>
	/// Changes visibility and the perkButtonActive flag together, because the touch path checks
	/// both before firing the perk event.
	/// </summary>
	public void SetPerkButtonActive (bool aValue)
	{
		buttonPerk.gameObject.SetActive(aValue);
		perkButtonActive = aValue;
	}
}
