/*
 * A screen-space button driven by touches and, when a controller is connected, by keys. Start
 * builds the arrow-key neighbour map and works out the button's pixel rectangle from its collider,
 * seen through the first camera that renders its layer. Update polls input every frame, but skips
 * it in a frame in which a button has already been clicked, as recorded in the static
 * lastButtonPressedAt. The static focusedButton and oldFocusedButton fields are shared by all
 * buttons, and the Selected setter keeps only one of them focused. A click raises clicked, with an
 * optional sound, only if there are subscribers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Button : MonoBehaviour  {

	/// <summary>
	/// Shared by every instance. oldFocusedButton is used to hand focus back when the focused
	/// button is disabled.
	/// </summary>
	public static Button focusedButton = null;
	public static Button oldFocusedButton = null;


	public bool setSelectedOnEnable = false;
	public float scaleFactor = 0.9f;
	public float scaleTime = 0.2f;

	public bool manualInit = false;
	public Renderer highlight = null;
	public List<Button> leftNeighbours;
	public List<Button> rightNeighbours;
	public List<Button> upNeighbours;
	public List<Button> downNeighbours;

	public List<KeyCode> pollForKeys;

	public event System.EventHandler clicked;

	public bool scaleAnimation = true;

	/// <summary>
	/// Frame number of the last click. Buttons whose Update runs later in that frame skip their
	/// input polling.
	/// </summary>
	public static int lastButtonPressedAt = 0;
	public AudioClip clickSound = null;

	/// <summary>
	/// When false, InsideBoundaries rejects every touch, but UpdateKeys does not check it.
	/// </summary>
	public bool m_enabled = true;

	/// <summary>
	/// A touch inside the rectangle of any active button in this list is ignored by this button.
	/// </summary>
	public List<Button> excludeButtons;
	private Rect buttonPixelBoundaries;
	public Rect ButtonPixelBoundaries
	{
		get
		{
			return buttonPixelBoundaries; 
		}
		set
		{
			buttonPixelBoundaries = value; 
		}
	}
	private TextMesh textMesh;
	/// <summary>
	/// Searched lazily. Every child is visited even after a match, so the last TextMesh found in
	/// the depth-first order wins. If none is found, the search runs again on each access.
	/// </summary>
	public virtual TextMesh buttonText
	{
		get{
			if (textMesh == null)
				GetTextMeshInChildren(transform);
			return textMesh;
		}
	}

	private void GetTextMeshInChildren(Transform t)
	{
		TextMesh result = t.GetComponent<TextMesh>();
		if (result != null)
		{
			textMesh = result;
		}
		else{
			for(int i=0;i<t.childCount;i++)
			{
				GetTextMeshInChildren(t.GetChild(i));
			}
		}
	}
	
	private Vector3 initialLocalScale;
	private bool scaling;

	private UnityEngine.Camera cameraUsed; 
	/// <summary>
	/// Adds a BoxCollider if the object has none. It picks the first camera in Camera.allCameras
	/// whose culling mask has this layer's bit set (layer 8 needs bit 256), and falls back to the
	/// main camera. On a repeat call where no camera matches, the camera found earlier is kept.
	/// </summary>
	public void ComputeRectangleBoundaries ()
	{
		if(GetComponent<Collider>() == null) 
		{
			gameObject.AddComponent<BoxCollider>();
		}
		Camera[] allCams = Camera.allCameras;
		foreach (Camera aCam in allCams)
		{
			if (((aCam.cullingMask & (1 << this.gameObject.layer))) != 0) 
			{
				cameraUsed = aCam;
				break;
			}
		}
		if (cameraUsed == null)
		{
			DebugMuffin.LogWarning("Rendering camera not found , falling back to main camera,"+gameObject.name);
			cameraUsed = UnityEngine.Camera.main;
		}
		buttonPixelBoundaries = MonoBehaviourExtensions.ColliderRectangleBoundaries(cameraUsed,GetComponent<Collider>());
	}
	
	/// <summary>
	/// Records the frame before invoking handlers, so later buttons skip input during the same
	/// frame.
	/// </summary>
	public void ButtonClicked ()
	{
		lastButtonPressedAt = Time.frameCount;
		OnClickInternal();
	}

	/// <summary>
	/// Checks run in this order: the button is enabled, the touch is not over an excluded button,
	/// pop-up blocking is off (ignored on the GUI_UnlockPopUp layer), and then the rectangle test.
	/// </summary>
	private bool InsideBoundaries(Vector2 aPosition)
	{
		if (!m_enabled)
			return false;

		for(int i=0;i<excludeButtons.Count;i++)
		{
			if (excludeButtons[i] != null && excludeButtons[i].gameObject.activeInHierarchy)
			{
				Rect excludeButtonBoundaries = excludeButtons[i].ButtonPixelBoundaries;
				if (excludeButtonBoundaries.Contains(aPosition))
				{
					return false;
				}
			}
		}
		if (GamePlayController.Exists() && this.gameObject.layer != LayerMask.NameToLayer("GUI_UnlockPopUp") && GamePlayController.Instance.popUpSystem.BlockButtons)
			return false;

		if (ButtonPixelBoundaries.Contains(aPosition))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Scale is reset first so that repeated taps don't compound the shrink. The click fires only
	/// after shrinking over 0.1 s and growing back over 0.08 s, about 0.18 s after the touch.
	/// </summary>
	IEnumerator ScaleUpDownAndExecute()
	{
		transform.localScale = initialLocalScale;
		scaling = true;
		gameObject.ScaleTo(transform.localScale*scaleFactor,0.1f,EaseType.easeOutSine, true);
		yield return StartCoroutine(MonoBehaviourExtensions.RealWaitForSeconds(0.1f));
		gameObject.ScaleTo(initialLocalScale,textMesh ? 0.08f : 0.08f,EaseType.easeInSine, true);
		yield return StartCoroutine(MonoBehaviourExtensions.RealWaitForSeconds(textMesh ? 0.08f : 0.08f));
		scaling = false;
		transform.localScale = initialLocalScale;
		ButtonClicked();
	}

	public virtual void UpdateTouch ()
	{
		foreach(var touch in InputGUI.touches)
		{
			if (scaleAnimation)
			{
				if (touch.phase == TouchPhase.Began && InsideBoundaries(touch.position))
				{
					StartCoroutine(ScaleUpDownAndExecute()); 
				}
			}
			else
			{
				if (touch.phase == TouchPhase.Began && InsideBoundaries(touch.position))
				{
					ButtonClicked();
				}
			}
		}
	}

	/// <summary>
	/// Only the first polled key that is down triggers a click. While selected, Return clicks and
	/// the other arrows move focus to the first active neighbour.
	/// </summary>
	public virtual void UpdateKeys()
	{
		foreach(KeyCode key in this.pollForKeys)
		{
			if (InputPoller.GetKeyDown(key))
			{
				ButtonClicked();
				break;
			}
		}

		if (selected)
		{
			KeyCode arrowPressed = InputGUI.ArrowPressed;
			if (arrowPressed != KeyCode.None)
			{
				if (arrowPressed == KeyCode.Return)
				{
					ButtonClicked();
				}
				else{
					Button neighbour = GetNeighbour(arrowPressed);
					if (neighbour != null)
					{
						StartCoroutine(SetNextSelectedAndDeselectCurrent(neighbour));
					}
				}
			}
		}
	}

	protected IEnumerator SetNextSelectedAndDeselectCurrent(Button next)
	{
		Selected = false;
		yield return null; //If not, active selection lags a frame behind visual selection.
		focusedButton = next;
		next.Selected = true;
	}
	
	/// <summary>
	/// The click sound plays only when at least one handler is subscribed.
	/// </summary>
	protected virtual void OnClickInternal()
	{
		if (clicked != null)
		{
			if (clickSound)
			{
				AudioUtils.PlayClipAtPoint(clickSound,transform.position);
			}
			clicked(this,System.EventArgs.Empty);
		}
	}

	public void SetButtonBoundaries(Rect rect)
	{
		buttonPixelBoundaries = rect;
	}

	protected Dictionary <KeyCode,List<Button>> neighbours;

	private Button GetFirstActiveButton(List<Button> aList)
	{
		for(int i=0;i<aList.Count;i++)
		{
			if(aList[i] != null && aList[i].gameObject.activeInHierarchy)
			{
				return aList[i];
			}
		}
		return null;
	}

	/// <summary>
	/// The key must be one of the four arrow keys in the map, or the dictionary indexer throws.
	/// Returns null if no listed neighbour is active.
	/// </summary>
	internal Button GetNeighbour(KeyCode pressedKey)
	{  
		List<Button> neighbourList = neighbours[pressedKey];
		return GetFirstActiveButton(neighbourList);
	}

	/// <summary>
	/// The highlight is shown only for a selected button while a controller is connected.
	/// </summary>
	public virtual void UpdateAppearanceBasedOnSelected()
	{
		bool showHighlight = selected;
		if (!JoyStickInputHelper.ControllerConnected && !MogaController.connected)
		{
			showHighlight = false;
		}
		if (highlight)
			highlight.enabled = showHighlight;
	}

	protected bool selected = false;
	/// <summary>
	/// Selecting makes this the focused button, deselects the previous one and remembers it in
	/// oldFocusedButton. Deselecting only refreshes the appearance and leaves focusedButton
	/// unchanged.
	/// </summary>
	public bool Selected
	{
		get
		{
			return selected;
		} 
		set
		{
			selected = value;
			if (selected)
			{
				UpdateAppearanceBasedOnSelected();
				if (focusedButton != this)
				{
					if (focusedButton != null && focusedButton != this)
					{
						oldFocusedButton = focusedButton;
						focusedButton.Selected = false;
					}
					focusedButton = this;
				}
			}
			else
			{
				UpdateAppearanceBasedOnSelected();
			}
		}
	}

	/// <summary>
	/// The neighbour map must exist before UpdateKeys runs. With manualInit set, the rectangle is
	/// not computed, so it has to be supplied through SetButtonBoundaries.
	/// </summary>
	protected virtual void Start () 
	{ 
		neighbours = new Dictionary<KeyCode, List<Button>>(){
			{KeyCode.DownArrow, downNeighbours},
			{KeyCode.UpArrow, upNeighbours},
			{KeyCode.RightArrow, rightNeighbours},
			{KeyCode.LeftArrow, leftNeighbours}
		};
		if (!manualInit)
			ComputeRectangleBoundaries();
		UpdateAppearanceBasedOnSelected();
		initialLocalScale = transform.localScale;
	}	
	
	void Update () 
	{ 
		if(lastButtonPressedAt != Time.frameCount)
		{
			UpdateTouch();
			if (JoyStickInputHelper.ControllerConnected ||MogaController.connected)
			{
				UpdateKeys();
			}
		}
	}

	void OnEnable () {
		// Reapplying the selection lets a button that was selected before being disabled take
		// focus again.
		Selected = setSelectedOnEnable || selected;
	}

	/// <summary>
	/// Focus goes back to the previous button before this one deselects itself. Because
	/// focusedButton already equals oldFocusedButton when its Selected is set, that setter leaves
	/// the focus fields alone.
	/// </summary>
	void OnDisable () {
		if(focusedButton == this && oldFocusedButton != null)
		{
			focusedButton = oldFocusedButton;
			oldFocusedButton.Selected = true;
		}
		Selected = false;
	}
}
