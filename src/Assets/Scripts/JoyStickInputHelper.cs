/*
 * Maps gameplay and menu input to cInput's named actions, each bound to a keyboard key first and a
 * gamepad input second. InitializeControls installs the generic gamepad preset when Jump has no
 * binding. UpdateGamePlayInput refreshes the five static flags, which the rest of the game reads
 * until the next call. Each preset method rebinds every action in one pass.
 */
using UnityEngine;

/// <summary>
/// Gameplay and menu input through cInput's named actions: the keyboard keys first, a gamepad preset second
/// (CustomizeControlsMenu rebinds them). The flags hold what UpdateGamePlayInput read this frame.
/// </summary>
public static class JoyStickInputHelper
{
	public static bool leftMove;
	public static bool rightMove;
	public static bool shootPressed;
	public static bool jumpPressed;
	public static bool perkPressed;

	public static bool ControllerConnected
	{
		get { return JoystickNamed(string.Empty); }
	}

	public static bool IsSHIELD
	{
		get { return JoystickNamed("NVIDIA"); }
	}

	public static bool OuyaController
	{
		get { return JoystickNamed("OUYA"); }
	}

	public static bool SamsungController
	{
		get { return JoystickNamed("Samsung"); }
	}

	private static bool JoystickNamed(string part)
	{
		foreach (string joystick in Input.GetJoystickNames())
		{
			// Empty names are skipped, and Contains is an ordinal, case-sensitive match, so a name
			// holding "nvidia" would not count for "NVIDIA".
			if (joystick.Length > 0 && joystick.Contains(part))
				return true;
		}
		return false;
	}

	public static void InitializeControls()
	{
		if (cInput.GetText("Jump") == "None")
			SetupGenericController();
	}

	public static void UpdateGamePlayInput()
	{
		leftMove = cInput.GetKey("Left");
		rightMove = cInput.GetKey("Right");
		shootPressed = cInput.GetKey("Shoot");
		jumpPressed = cInput.GetKey("Jump") || (InputPoller.jumpWithJoystickUp && cInput.GetKey("UpNAV"));
		// GetKeyDown makes perkPressed true only on the frame the press begins, while the other
		// flags stay true for as long as the input is held.
		perkPressed = cInput.GetKeyDown("Perk");
	}

	public static bool GamePlayPausePressed()
	{
		// These keys are read straight from Unity's Input, so the pause keys stay the same
		// whatever cInput binds.
		return Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.JoystickButton7);
	}

	public static void SetupXboxController()
	{
		SetupController("JoystickButton0", "JoystickButton2", "JoystickButton3");
	}

	public static void SetupLogitechController()
	{
		SetupController("JoystickButton1", "JoystickButton0", "JoystickButton3");
	}

	public static void SetupGenericController()
	{
		SetupController("JoystickButton2", "JoystickButton3", "JoystickButton0");
	}

	private static void SetupController(string jump, string shoot, string perk)
	{
		cInput.SetKey("Left", "LeftArrow", "Horizontal-");
		cInput.SetKey("Right", "RightArrow", "Horizontal+");
		cInput.SetKey("Jump", "UpArrow", jump);
		cInput.SetKey("Shoot", "Space", shoot);
		cInput.SetKey("Perk", "E", perk);
		cInput.SetKey("LeftNAV", "LeftArrow", "Horizontal-");
		cInput.SetKey("RightNAV", "RightArrow", "Horizontal+");
		cInput.SetKey("UpNAV", "UpArrow", "Vertical+");
		cInput.SetKey("DownNAV", "DownArrow", "Vertical-");
		// Menu confirm shares the jump button, so changing presets moves both together; e.g. Xbox
		// puts both on JoystickButton0.
		cInput.SetKey("SelectNAV", "Return", jump);
	}
}
