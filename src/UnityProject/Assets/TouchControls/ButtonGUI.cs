/*
 * Turns touches from InputGUI.touches into click events for a button whose hit area is a
 * screen-pixel rectangle. Update measures unscaled frame time and calls UpdateTouch, which
 * advances the scale animation and checks each touch against buttonPixelBoundaries. With
 * scaleAnimation on, a press inside shrinks the button by scaleFactor, and a release inside
 * restores its size and fires the click. Without scaleAnimation, a click fires on any touch that
 * begins inside. Clicks are raised one frame later through ButtonClicked.
 */
using System;
using System.Collections;

using UnityEngine;

public class GamePlayButton : MonoBehaviour {

	#region Delegates and Events
	public event EventHandler clicked;
	#endregion

	#region Public Members
	public AudioClip clickSound;

	public float scaleFactor = 0.8f;
	public float scaleSpeed = 10f;
	#endregion

	#region Private Members
	Rect buttonPixelBoundaries;
	public Camera cameraUsed;

	public bool scaleAnimation;
	float realDeltaTime;

	/// <summary>
	/// Lerp progress from 0 to 1; at 1 or above, the animation step in UpdateTouch stops.
	/// </summary>
	float scaleT = 1.0f;
	Vector3 beginScale = Vector3.zero;
	Vector3 targetTransformScale = Vector3.zero;

	float realTimeWithBillMaher;

	bool touchingButton = false;
	#endregion

	#region Public Methods

	#region Unity Methods
	#endregion

	public IEnumerator ButtonClicked ()
	{
		yield return null;
		OnClickInternal();
	}
		
	#endregion

	#region Private Methods

	void OnButtonPressedBegin()
	{
		scaleT = 0;
		beginScale = transform.localScale;
		// Example: with localScale (1,1,1) and scaleFactor 0.8, the button shrinks toward
		// (0.8,0.8,0.8).
		targetTransformScale = beginScale * scaleFactor;
	}

	void OnButtonPressStay()
	{
	}

	void OnButtonReleased()
	{
		scaleT = 0;
		targetTransformScale = beginScale;
		StartCoroutine (ButtonClicked ());
	}

	void OnButtonExitBounds()
	{
		scaleT = 0;
		targetTransformScale = beginScale;
	}

	bool ButtonTouchedValid(Vector2 position)
	{
		if (buttonPixelBoundaries.Contains(position))
			return true;

        return false;
	}

	public virtual void UpdateTouch()
	{
		// With scaleSpeed 10, scaleT goes from 0 to 1 in about 0.1 s of real time.
		if (scaleAnimation && scaleT < 1f)
		{
			transform.localScale = Vector3.Lerp(beginScale, targetTransformScale, scaleT);
			scaleT += realDeltaTime * scaleSpeed;
		}

		foreach (TouchGUI touch in InputGUI.touches)
		{
			bool validTouch = ButtonTouchedValid(touch.position);
			if (scaleAnimation)
			{
				switch(touch.phase)
				{
				case TouchPhase.Began:
					{
						if(validTouch)
						{
							touchingButton = true;
							OnButtonPressedBegin();
						}
					}
					break;
				case TouchPhase.Stationary:
				case TouchPhase.Moved:
					{
						if(!validTouch && touchingButton)
						{
							touchingButton = false;
							OnButtonExitBounds();
						}
						else if(validTouch)
						{
							OnButtonPressStay();
							touchingButton = true;
						}
					}
					break;
				case TouchPhase.Ended:
					{
						if(validTouch)
						{
							OnButtonReleased();
						}
					}
					break;
				case TouchPhase.Canceled:
					{
						if(touchingButton)
						{
							touchingButton = false;
							OnButtonExitBounds();
						}
					}
					break;
				}
			}
			else if (touch.phase == TouchPhase.Began)
			{
				if (validTouch)
					StartCoroutine(ButtonClicked());
			}
		}
	}

	void Update()
	{
		// Uses realtimeSinceStartup rather than Time.deltaTime, so the animation still runs when
		// Time.timeScale is 0.
		realDeltaTime = Time.realtimeSinceStartup - realTimeWithBillMaher;
		realTimeWithBillMaher = Time.realtimeSinceStartup;

		UpdateTouch();
	}

	protected virtual void OnClickInternal()
	{
		// With no subscriber, no sound plays either.
		if (clicked != null)
		{
			if (clickSound)
				AudioUtils.PlayClipAtPoint(clickSound, transform.position);

			clicked(this, EventArgs.Empty);
		}
	}

	void OnEnable()
	{
		realTimeWithBillMaher = Time.realtimeSinceStartup;
		// beginScale is captured only while it is still zero, so re-enabling the button keeps the
		// first recorded size.
		if (beginScale == Vector3.zero)
			beginScale = transform.localScale;
	}

	#endregion
}
