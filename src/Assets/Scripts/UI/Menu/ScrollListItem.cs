using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One entry of a UIScrollList. It scales up on focus and, in cover-flow mode, also rotates and
/// slides along z.
/// </summary>
public class ScrollListItem : MonoBehaviour
{
    /**
    The highlight is an object that makes it obvious to the user which scroll list item is currently selected
    from the keyboard, when no mouse or touch input was received. This may not be desired in some situations
    like when the complete inmput schema is based on mouse positions, like Radar of the Law.
    */
    public Renderer highlight;
    public Renderer thumbImage;
    public Vector3 localRotationBackward;
    public Vector3 localRotationForward;
    public bool coverFlowBehavior;
    
    /// <summary>
    /// These defaults hold until FindOuterEdges runs.
    /// </summary>
    protected Vector2 topLeftEdge = Vector2.right;
    protected Vector2 bottomRightEdge = Vector2.up;
    
    private Collider buttonCollider;
    private bool selected = false;
    private bool unlocked = false;
    private bool isSelected = false;
    
    private int index;
    
    /// <summary>
    /// when enabled, buttons can be clicked, or keyboard/joystick actions can have an effect
    /// when disabled, the button will accept no more input
    /// </summary>
    bool isControlEnabled = true;
    
    /// <summary>
    /// Reference to the text mesh of this list item.
    /// </summary>
    public TextMesh textMesh;
	
	private Vector3 initialScale;
	private Vector3 initialRotation;
    private bool initialized = false;

    private Renderer[] renderers;
    private Renderer[] textRenderers;
    private Transform xForm;
	
    /// <summary>
	/// When one item in a unified menu is pressed, all the rest block
	/// control input for a brief period of time, so the user doesnt get tired
	/// </summary>
	public static int lastButtonPressedAt = 0;

    /// <summary>
    /// THe Scroll List that is the parent of this List Items (when you want to use both lists simultaneously).
    /// Can also be retrieved by using GetComponentInParent<UIScrollList>() as an extern function
    /// </summary>
    public UIScrollList ScrollListParent { get; set; }

    /// <summary>
    /// The highlight only ever shows while a joystick or Moga controller is connected. With mouse
    /// or touch input it stays hidden even when requested.
    /// </summary>
    public void SetHighlightEnabled(bool value)
    {
        if (highlight)
        {
            if (value)
            {
                if (JoyStickInputHelper.ControllerConnected || (MogaController.connected))
                {
                    highlight.enabled = true;
                }
                else
                {
                    highlight.enabled = false;
                }
            }
            else
            {
                highlight.enabled = false;
            }
        }
    }

    /// <summary>
    /// Initial scale value of the object.
    /// </summary>
    public Vector3 InitialScale
    {
        get { return initialScale; }
    }

    /// <summary>
    /// Object's text mesh.
    /// </summary>
    public TextMesh ItemTextMesh
    {
        get
        {
            if (textMesh == null)
            {
                textMesh = GetComponentInChildren<TextMesh>();
            }
            return textMesh;
        }
    }

    /// <summary>
    /// Top left most position of the Box Collider of the object.
    /// </summary>
    public Vector2 TopLeftEdge
    {
        get { return topLeftEdge; }
    }

    /// <summary>
    /// Bottom right most position of the Box Collider of the object.
    /// </summary>
    public Vector2 BottomRightEdge
    {
        get { return bottomRightEdge; }
    }

    /// <summary>
    /// Index of the object among its pears in the scroll list. Zero based.
    /// </summary>
    public int Index { get { return index; } set { index = value; } }

    void Awake()
    {
        // Hidden up front; SetHighlightEnabled alone decides when it appears.
        if (this.highlight)
        {
            this.highlight.enabled = false;
        }

        if (!this.initialized)
        {
            Initialize();
        }
    }

    public void Initialize()
    {
        if (!this.initialized)
        {
            if (!buttonCollider)
            {
                buttonCollider = GetComponent<Collider>();
            }

            // Captures the current scale and rotation as the baseline that the focus tweens return
            // to.
            xForm = transform;
            initialScale = xForm.localScale;
            initialRotation = xForm.localEulerAngles;

            // Passing true includes inactive children, so parts that start hidden are still
            // toggled by Show and Hide.
            renderers = GetComponentsInChildren<Renderer>(true);

            if (textMesh)
            {
                // textRenderers is set only when textMesh is assigned, which is why SetTextEnabled
                // checks textMesh first.
                textRenderers = textMesh.GetComponentsInChildren<Renderer>(true);
            }
        }
    }

    void SetTextEnabled(bool value)
    {
        if (textMesh)
        {
            if (value)
            {
                foreach (Renderer r in textRenderers)
                {
                    r.enabled = true;
                }
            }
            else
            {
                foreach (Renderer r in textRenderers)
                {
                    r.enabled = false;
                }
            }
        }
    }

    public void Show()
    {
        foreach (Renderer r in renderers)
        {
            // The highlight is skipped so Show cannot override SetHighlightEnabled.
            if (r != highlight)     //jesus christ, this took me forever to discover like it was so simpleeeee
            {
				r.enabled = true;
			}
		} 
        
        // In cover flow, unselected items snap back to z 0 with their text hidden. The selected
        // item shows its text and slides.
        if (this.coverFlowBehavior)
        {
            if (!this.selected)
            {
                xForm.localPosition = new Vector3(xForm.localPosition.x, xForm.localPosition.y, 0f);
                SetTextEnabled(false);
            }
            else    //if it WAS selected
            {
                SetTextEnabled(true);
                StartCoroutine("MoveForwardCR");
            }
        }
    }

    public void Hide()
    {
        foreach (Renderer r in renderers)
        {
            r.enabled = false;
        }
    }

    public void FindOuterEdges()
    {
        if (!this.buttonCollider)
        {
            this.buttonCollider = GetComponent<Collider>();
        }

        // Edges are offsets from the item's own position in world units. For example, bounds min x
        // 3 with position x 5 gives a left edge of -2.
        this.topLeftEdge = new Vector2(
            buttonCollider.bounds.min.x - transform.position.x,
            buttonCollider.bounds.max.y - transform.position.y
            );
        this.bottomRightEdge = new Vector2(
            buttonCollider.bounds.max.x - transform.position.x,
            buttonCollider.bounds.min.y - transform.position.y
            );
    }

    public virtual void OnEnterFocusZone()
    {
        // Both named tweens are stopped so an unfinished scale-down cannot fight this scale-up.
        iTween.StopByName(this.gameObject, "scaleUp");
        iTween.StopByName(this.gameObject, "scaleDown");
        // Grows to 120% of the baseline scale over 0.5 seconds.
        this.gameObject.ScaleTo(this.initialScale * 1.2f, 0.5f, 0.0f, EaseType.easeOutExpo, "scaleUp");
        
        if (this.coverFlowBehavior)
        {
            MoveForward();
            RotateTo(this.initialRotation);
        }
        if (this.textMesh)
        {
            this.textMesh.gameObject.SetActive(true);
        }
    }

    //careful, this one scales down to its original scale, and not to a specified scale!
    void ScaleDownToOriginalScale()
    {
        iTween.StopByName(this.gameObject, "scaleUp");
        iTween.StopByName(this.gameObject, "scaleDown");
        this.gameObject.ScaleTo(this.initialScale, 0.5f, 0.0f, EaseType.easeOutExpo, "scaleDown");
    }

    void RotateTo(Vector3 targetRotation)
    {
        iTween.StopByName(this.gameObject, "rotateTo");
        this.gameObject.RotateTo(targetRotation, 0.5f, 0.0f, EaseType.easeOutExpo, "rotateTo");
    }

    void MoveBack()
    {
        // Coroutines cannot run on an inactive object, so in that case z is set directly.
        if (this.gameObject.activeInHierarchy)
        {
            // Both coroutines are stopped first so that two of them never write z at the same
            // time.
            this.StopCoroutine("MoveForwardCR");
            this.StopCoroutine("MoveBackCR");
            this.StartCoroutine("MoveBackCR");
        }
        else
        {
            xForm.localPosition = new Vector3(xForm.localPosition.x, xForm.localPosition.y, 0f);
        }
    }

    void MoveForward()
    {
        if (this.gameObject.activeInHierarchy)
        {
            this.StopCoroutine("MoveForwardCR");
            this.StopCoroutine("MoveBackCR");
            this.StartCoroutine("MoveForwardCR");
        }
        else
        {
            xForm.localPosition = new Vector3(xForm.localPosition.x, xForm.localPosition.y, -2f);
        }
    }

    public void OnExitFocusZoneLeft()
    {
        ScaleDownToOriginalScale();

        if (this.coverFlowBehavior)
        {
            MoveBack();
            RotateTo(this.localRotationBackward);
        }
        if (this.textMesh)
        {
            this.textMesh.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// t = timer/0.2 falls from 1 to 0, so z moves from 0 toward -1.5. For example, timer 0.1 gives
    /// t 0.5 and z -0.75. The loop ends on the first frame timer reaches 0, so the last z written
    /// is near -1.5 but not exactly -1.5.
    /// </summary>
    IEnumerator MoveForwardCR()
    {
        float timer = 0.2f;
		while (timer > 0) {
            xForm.localPosition = Vector3.Lerp(
                new Vector3(xForm.localPosition.x, xForm.localPosition.y, -1.5f), 
                new Vector3(xForm.localPosition.x, xForm.localPosition.y, 0f), 
				timer/(0.2f)
                );
            timer -= Time.deltaTime;
            yield return null;
        }
	}

    /// <summary>
    /// The mirror of MoveForwardCR: z moves from -1.5 toward 0.
    /// </summary>
    IEnumerator MoveBackCR()
    {
        float timer = 0.2f;
        while (timer > 0)
        {
            xForm.localPosition = Vector3.Lerp(
                new Vector3(xForm.localPosition.x, xForm.localPosition.y, 0f),
                new Vector3(xForm.localPosition.x, xForm.localPosition.y, -1.5f),
                timer / (0.2f)
                );
            timer -= Time.deltaTime;
            yield return null;
        }
    }

    public void OnExitFocusZoneRight()
    {
        ScaleDownToOriginalScale();

        if (this.coverFlowBehavior)
        {
            MoveBack();
            RotateTo(this.localRotationForward);
        }
        if (this.textMesh)
        {
            this.textMesh.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Check if the hit object was this object and returns the answer to the list control.
    /// </summary>
    /// <param name="hitCollider">Object hit via the keyboard, mouse or joystick.</param>
	public bool CheckIfClicked(Collider hitCollider)
    {
        // A reference comparison with the cached collider. If that collider is null, only a null
        // hit matches.
        if (hitCollider == buttonCollider)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// When enabled, buttons can be clicked, or keyboard/joystick actions can have an effect.
    /// When disabled, the button will accept no more input.
    /// </summary>
    public bool ControlIsEnabled
    {
        get
        {
            return isControlEnabled;
        }
        set
        {
            isControlEnabled = value;
        }
    }

    public bool Selected
    {
        get { return this.selected; }
        set
        {
            this.selected = value;
        }
    }
    
    /// <summary>
    /// percent is a factor of the baseline: 1 restores it and 0.5 halves it.
    /// </summary>
    public void ChangeScaleTo(float percent)
    {
        xForm.localScale = this.initialScale * percent;
    }

    public void ChangeScaleTo(Vector3 aNewScale)
    {
        xForm.localScale = aNewScale;
    }

    public void MoveOnZ(float to)
    {
        xForm.localPosition = new Vector3(xForm.localPosition.x, xForm.localPosition.y, to);
    }
}
