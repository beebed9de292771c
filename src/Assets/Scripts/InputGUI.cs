/*
 * Input for menus. Touches come back as TouchGUI values, and the left mouse button stands in as
 * one touch when there are no real touches. Arrow and Return keys drive button navigation, and a
 * raycast finds the collider under a screen point.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A touch, or the mouse standing in for one.
/// </summary>
public struct TouchGUI
{
	public Vector2 position;
	public TouchPhase phase;
	public int fingerId;
	public Vector2 deltaPosition;
}

public static class InputGUI
{
	public static List<TouchGUI> touches
	{
		get
		{
			List<TouchGUI> result = new List<TouchGUI>();
			foreach (Touch touch in Input.touches)
			{
				result.Add(new TouchGUI { position = touch.position, phase = touch.phase, fingerId = touch.fingerId, deltaPosition = touch.deltaPosition });
			}
			// The mouse is used only when there are no touches; the release frame is included so
			// that an Ended phase is reported.
			if (result.Count == 0 && (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0)))
			{
				// Pressed this frame gives Began, released this frame gives Ended, and held gives
				// Moved; fingerId and deltaPosition stay at zero.
				TouchPhase phase = Input.GetMouseButtonDown(0) ? TouchPhase.Began : Input.GetMouseButtonUp(0) ? TouchPhase.Ended : TouchPhase.Moved;
				result.Add(new TouchGUI { position = Input.mousePosition, phase = phase });
			}
			return result;
		}
	}

	/// <summary>
	/// The arrow or Return key pressed this frame, for moving between menu buttons; None if there is none.
	/// </summary>
	public static KeyCode ArrowPressed
	{
		get
		{
			// Keys are checked in this order, so with Up and Return both pressed, Up wins.
			foreach (KeyCode key in new[] { KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.Return })
			{
				if (Input.GetKeyDown(key))
					return key;
			}
			return KeyCode.None;
		}
	}

	public static Collider GetHitCollider(Vector2 aScreenPosition, Camera aCamera)
	{
		RaycastHit hit;
		// Returns the nearest collider along the camera ray through the point, or null.
		if (Physics.Raycast(aCamera.ScreenPointToRay(aScreenPosition), out hit))
			return hit.collider;
		return null;
	}
}

public static class InputManager
{
	public static Rect TranslateButtonPoz(Collider aCollider, Camera aCamera)
	{
		return MonoBehaviourExtensions.ColliderRectangleBoundaries(aCamera, aCollider);
	}
}
