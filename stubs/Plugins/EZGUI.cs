// Stand-in for the parts of EZGUI (a Unity UI plugin) that the project's own UIScrollList implements and calls:
// the control interface, the pointer event data, the input and value-changed delegates, and Rect3D.
using UnityEngine;

public interface IUIObject
{
	bool controlIsEnabled { get; set; }
	bool GotFocus();
	void OnInput(POINTER_INFO ptr);
	void SetInputDelegate(EZInputDelegate del);
	void AddInputDelegate(EZInputDelegate del);
	void RemoveInputDelegate(EZInputDelegate del);
	void SetValueChangedDelegate(EZValueChangedDelegate del);
	void AddValueChangedDelegate(EZValueChangedDelegate del);
	void RemoveValueChangedDelegate(EZValueChangedDelegate del);
}

public delegate void EZInputDelegate(ref POINTER_INFO ptr);

public delegate void EZValueChangedDelegate(IUIObject obj);

public struct POINTER_INFO
{
	public enum INPUT_EVENT { NO_CHANGE, DRAG, RELEASE, TAP, RELEASE_OFF }

	public INPUT_EVENT evt;
	public bool isTap;
	public bool activeInput;
	public Vector3 origPos;
	public Vector3 devicePos;
	public Vector3 inputDelta;
	public Ray ray;
	public Ray prevRay;
}

public struct Rect3D
{
	public Vector3 topLeft, topRight, bottomLeft;

	public void FromPoints(Vector3 tl, Vector3 tr, Vector3 bl)
	{
		topLeft = tl;
		topRight = tr;
		bottomLeft = bl;
	}

	public void MultFast(Matrix4x4 matrix)
	{
		topLeft = matrix.MultiplyPoint3x4(topLeft);
		topRight = matrix.MultiplyPoint3x4(topRight);
		bottomLeft = matrix.MultiplyPoint3x4(bottomLeft);
	}
}
