/*
 * Declares the action set used for controller polling and the static jumpWithJoystickUp switch
 * that InputController loads from preferences. As shown, every query returns false and
 * UpdateMogaState does nothing, so UpdateMogaInput sees no buttons pressed.
 */
using UnityEngine;

public class InputPoller
{
    public enum ActionButtons
    {
        Left,
        Right,
        Jump,
        Attack,
        Perk,
        Pause,
        Item0,
        Item1,
        Item2
    }

    public static bool jumpWithJoystickUp = false;

	private static MogaButtonState oldMogaState;
	private bool oldMogaButton = false;
	private bool oldMogaJoystickUp = false;
	private bool oldMogaSelect = false;
	private bool oldMogaPerk = false;
	
	public static bool GetKeyDown(KeyCode kc)
	{
		return false;
	}

    public static bool GetiCadeButtonDown(ActionButtons actionButton)
    {
        return false;
    }

	public static bool GetMogaButtonDown(ActionButtons actionButton)
	{
		return false;
	}
    
	public static bool GetiCadeButton(ActionButtons actionButton)
    {
        return false;
    }

	public static bool GetMogaButton(ActionButtons actionButton)
	{
		return false;
	}

	public static void UpdateMogaState()
	{
	}
}
