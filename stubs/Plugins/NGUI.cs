// Stand-in for the NGUI components (a Unity UI plugin) that the menus use: plain components holding what is set on
// them; the UICamera sends OnClick to the collider that its camera sees under a click (a press and release of the
// mouse button or a touch on the same collider), a UIButton is enabled as its collider is.
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class UICamera : MonoBehaviour
{
	public static GameObject selectedObject;
	public KeyCode submitKey0;
	public KeyCode submitKey1;
	public string horizontalAxisName;
	public string verticalAxisName;
	GameObject pressed;

	/// <summary>
	/// Only OnClick is sent here, while NGUI's UICamera also sends OnPress, OnHover and OnDrag.
	/// </summary>
	void Update()
	{
		if (Input.GetMouseButtonDown(0))
			pressed = Hit(Input.mousePosition);
		if (Input.GetMouseButtonUp(0))
			Release(Input.mousePosition);
		foreach (Touch touch in Input.touches)
			if (touch.phase == TouchPhase.Began)
				pressed = Hit(touch.position);
			else if (touch.phase == TouchPhase.Ended)
				Release(touch.position);
	}

	void Release(Vector3 position)
	{
		GameObject target = Hit(position);
		if (target && target == pressed)
			target.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		pressed = null;
	}

	GameObject Hit(Vector3 position)
	{
		Camera cam = GetComponent<Camera>();
		RaycastHit hit;
		return Physics.Raycast(cam.ScreenPointToRay(position), out hit, Mathf.Infinity, cam.cullingMask) ? hit.collider.gameObject : null;
	}
}

public class UIKeyNavigation : MonoBehaviour
{
}

public class UIButton : MonoBehaviour
{
	public bool isEnabled
	{
		get { Collider c = GetComponent<Collider>(); return c ? c.enabled : enabled; }
		set { Collider c = GetComponent<Collider>(); if (c) c.enabled = value; else enabled = value; }
	}
}

public class UILabel : MonoBehaviour
{
	public string text;
}
