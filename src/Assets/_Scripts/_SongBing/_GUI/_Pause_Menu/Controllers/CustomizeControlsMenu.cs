/*
 * Lets the player rebind game actions and menu-navigation keys through cInput, and switch between
 * a key list panel and a controller presets panel. Awake maps each key button to an action and
 * binding slot, subscribes the click handlers, fills the labels and configures the UICamera
 * navigation. Clicking a key button asks cInput to scan for a new key and disables the other
 * buttons. A coroutine then waits for the scan to end, refreshes the labels and navigation, and
 * re-enables the buttons. Choosing a preset applies a joystick layout, returns to the key list and
 * refreshes it the same way.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CustomizeControlsMenu : MonoBehaviour
{
	/// <summary>
	/// Pairs a cInput action name with its binding slot: 1 is the primary binding and 2 the
	/// secondary.
	/// </summary>
	private struct ButtonStruct
	{
		public string action;
		public int index;

		public ButtonStruct(string aAction, int aIndex)
		{
			action = aAction;
			index = aIndex;
		}
	}

	public GameButton buttonBack;
	public GameButton customizeKeyJump;
	public GameButton customizeKeyJumpSecondary;
	public GameButton customizeKeyAttack;
	public GameButton customizeKeyAttackSecondary;
	public GameButton customizeKeyLeft;
	public GameButton customizeKeyLeftSecondary;
	public GameButton customizeKeyRight;
	public GameButton customizeKeyRightSecondary;
	public GameButton customizeKeyUpNAV;
	public GameButton customizeKeyDownNAV;
	public GameButton customizeKeyLeftNAV;
	public GameButton customizeKeyRightNAV;
	public GameButton customizeKeyPerk;
	public GameButton customizeKeySelectNAV;
	public GameButton buttonPresets;
	public GameButton buttonBackPresets;
	public GameButton buttonPreset1;
	public GameButton buttonPreset2;
	public GameButton buttonPreset3;
	public GameObject parentCustomizeControls;
	public GameObject parentPresetControls;
	/// <summary>
	/// Built once in Awake and read by every label refresh, by input capture and by button
	/// enabling. Its keys are the fourteen key-binding buttons.
	/// </summary>
	private Dictionary<GameButton, ButtonStruct> buttonToInputKey;
	private ButtonStruct currentButtonStruct;
	/// <summary>
	/// Holds the button currently capturing a key, or null when none is. A click on this button is
	/// ignored while it is set.
	/// </summary>
	private GameButton inputButton;

	private void Awake()
	{
		// Dictionary.Add throws if two fields reference the same button or a field is null, so
		// each inspector reference must be distinct and assigned.
		Dictionary<GameButton, ButtonStruct> dictionary = new Dictionary<GameButton, ButtonStruct>();
		dictionary.Add(customizeKeyJump, new ButtonStruct("Jump", 1));
		dictionary.Add(customizeKeyJumpSecondary, new ButtonStruct("Jump", 2));
		dictionary.Add(customizeKeyAttack, new ButtonStruct("Shoot", 1));
		dictionary.Add(customizeKeyAttackSecondary, new ButtonStruct("Shoot", 2));
		dictionary.Add(customizeKeyLeft, new ButtonStruct("Left", 1));
		dictionary.Add(customizeKeyLeftSecondary, new ButtonStruct("Left", 2));
		dictionary.Add(customizeKeyRight, new ButtonStruct("Right", 1));
		dictionary.Add(customizeKeyRightSecondary, new ButtonStruct("Right", 2));
		dictionary.Add(customizeKeyRightNAV, new ButtonStruct("RightNAV", 1));
		dictionary.Add(customizeKeyLeftNAV, new ButtonStruct("LeftNAV", 1));
		dictionary.Add(customizeKeyUpNAV, new ButtonStruct("UpNAV", 1));
		dictionary.Add(customizeKeyDownNAV, new ButtonStruct("DownNAV", 1));
		dictionary.Add(customizeKeyPerk, new ButtonStruct("Perk", 1));
		dictionary.Add(customizeKeySelectNAV, new ButtonStruct("SelectNAV", 1));
		buttonToInputKey = dictionary;
		AddEventHandlers();
		PopulateAllInputValues();
		SetupNGUINavigation();
	}

	/// <summary>
	/// Reads the current cInput bindings into the UICamera on this GameObject. SelectNAV's two
	/// bindings become the submit keys. A binding text containing "+" or "-" is treated as a
	/// joystick axis.
	/// </summary>
	private void SetupNGUINavigation()
	{
		UICamera component = GetComponent<UICamera>();
		// Enum.Parse throws unless the binding text is a KeyCode name, so SelectNAV must be bound
		// to a key rather than an axis.
		component.submitKey0 = (KeyCode)Enum.Parse(typeof(KeyCode), cInput.GetText("SelectNAV"));
		component.submitKey1 = (KeyCode)Enum.Parse(typeof(KeyCode), cInput.GetText("SelectNAV", 2));
		bool flag = false;
		bool flag2 = false;
		string text = cInput.GetText("LeftNAV");
		// Only LeftNAV and UpNAV are checked. Their axis also serves the right and down
		// directions, and every "+" and "-" is stripped, so "Axis3-" becomes "Axis3".
		if (text.Contains("+") || text.Contains("-"))
		{
			text = text.Replace("+", string.Empty);
			text = text.Replace("-", string.Empty);
			component.horizontalAxisName = text;
			flag = true;
		}
		// The secondary binding is checked after the primary, so when both are axes the
		// secondary's axis name wins.
		string text2 = cInput.GetText("LeftNAV", 2);
		if (text2.Contains("+") || text2.Contains("-"))
		{
			text2 = text2.Replace("+", string.Empty);
			text2 = text2.Replace("-", string.Empty);
			component.horizontalAxisName = text2;
			flag = true;
		}
		string text3 = cInput.GetText("UpNAV");
		if (text3.Contains("+") || text3.Contains("-"))
		{
			text3 = text3.Replace("+", string.Empty);
			text3 = text3.Replace("-", string.Empty);
			component.verticalAxisName = text3;
			flag2 = true;
		}
		string text4 = cInput.GetText("UpNAV", 2);
		if (text4.Contains("+") || text4.Contains("-"))
		{
			text4 = text4.Replace("+", string.Empty);
			text4 = text4.Replace("-", string.Empty);
			component.verticalAxisName = text4;
			flag2 = true;
		}
		// With no axis bound, the axis names are set to "Horizontal" and "Vertical".
		if (!flag2)
		{
			component.verticalAxisName = "Vertical";
		}
		if (!flag)
		{
			component.horizontalAxisName = "Horizontal";
		}
	}

	/// <summary>
	/// Sets each button's label to the text of its bound key for its action and slot.
	/// </summary>
	private void PopulateAllInputValues()
	{
		foreach (KeyValuePair<GameButton, ButtonStruct> item in buttonToInputKey)
		{
			item.Key.label.text = cInput.GetText(item.Value.action, item.Value.index);
		}
	}

	private void OnDestroy()
	{
		RemoveEventHandlers();
	}

	private void AddEventHandlers()
	{
		customizeKeyJump.OnButtonClick += OnCustomizeButton_Clicked;
		customizeKeyJumpSecondary.OnButtonClick += OnCustomizeButton_Clicked;
		customizeKeyAttack.OnButtonClick += OnCustomizeButton_Clicked;
		customizeKeyAttackSecondary.OnButtonClick += OnCustomizeButton_Clicked;
		customizeKeyLeft.OnButtonClick += OnCustomizeButton_Clicked;
		customizeKeyLeftSecondary.OnButtonClick += OnCustomizeButton_Clicked;
		customizeKeyRight.OnButtonClick += OnCustomizeButton_Clicked;
		customizeKeyRightSecondary.OnButtonClick += OnCustomizeButton_Clicked;
		customizeKeyUpNAV.OnButtonClick += OnCustomizeButton_Clicked;
		customizeKeyDownNAV.OnButtonClick += OnCustomizeButton_Clicked;
		customizeKeyLeftNAV.OnButtonClick += OnCustomizeButton_Clicked;
		customizeKeyRightNAV.OnButtonClick += OnCustomizeButton_Clicked;
		customizeKeyPerk.OnButtonClick += OnCustomizeButton_Clicked;
		customizeKeySelectNAV.OnButtonClick += OnCustomizeButton_Clicked;
		buttonPresets.OnButtonClick += OnPresetsClicked;
		buttonBackPresets.OnButtonClick += OnBackPresetsClicked;
		buttonPreset1.OnButtonClick += OnXboxPresetSelected;
		buttonPreset2.OnButtonClick += OnLogitechPresetSelected;
		buttonPreset3.OnButtonClick += OnGenericPresetSelected;
	}

	private void OnPresetsClicked(GameButton sender)
	{
		parentCustomizeControls.SetActive(false);
		parentPresetControls.SetActive(true);
	}

	private void RemoveEventHandlers()
	{
		customizeKeyJump.OnButtonClick -= OnCustomizeButton_Clicked;
		customizeKeyJumpSecondary.OnButtonClick -= OnCustomizeButton_Clicked;
		customizeKeyAttack.OnButtonClick -= OnCustomizeButton_Clicked;
		customizeKeyAttackSecondary.OnButtonClick -= OnCustomizeButton_Clicked;
		customizeKeyLeft.OnButtonClick -= OnCustomizeButton_Clicked;
		customizeKeyLeftSecondary.OnButtonClick -= OnCustomizeButton_Clicked;
		customizeKeyRight.OnButtonClick -= OnCustomizeButton_Clicked;
		customizeKeyRightSecondary.OnButtonClick -= OnCustomizeButton_Clicked;
		customizeKeyUpNAV.OnButtonClick -= OnCustomizeButton_Clicked;
		customizeKeyDownNAV.OnButtonClick -= OnCustomizeButton_Clicked;
		customizeKeyLeftNAV.OnButtonClick -= OnCustomizeButton_Clicked;
		customizeKeyRightNAV.OnButtonClick -= OnCustomizeButton_Clicked;
		customizeKeyPerk.OnButtonClick -= OnCustomizeButton_Clicked;
		customizeKeySelectNAV.OnButtonClick -= OnCustomizeButton_Clicked;
	}

	private void OnCustomizeButton_Clicked(GameButton sender)
	{
		// A repeated click on the button already capturing input does nothing. Otherwise its label
		// becomes "..." until the new binding is shown.
		if (!(inputButton == sender))
		{
			sender.label.text = "...";
			inputButton = sender;
			ReadNewInput(sender);
		}
	}

	/// <summary>
	/// Starts capture for the clicked button and marks the controller layout as set in the prefs.
	/// </summary>
	private void ReadNewInput(GameButton sender)
	{
		currentButtonStruct = buttonToInputKey[sender];
		// Looks up the button's action and slot and asks cInput to scan for a new key.
		// WaitForPlayerInput polls cInput.scanning to see when this ends.
		cInput.ChangeKey(buttonToInputKey[sender].action, buttonToInputKey[sender].index, false);
		DeactivateAllButThis(sender);
		// Both calls use the string name, so StopCoroutine stops any earlier waiter and only one
		// runs at a time.
		StopCoroutine("WaitForPlayerInput");
		StartCoroutine("WaitForPlayerInput");
		PrefsWriter.SetValue(Prefs.CONTROLLER_SET, true);
	}

	private void DeactivateAllButThis(GameButton sender)
	{
		foreach (KeyValuePair<GameButton, ButtonStruct> item in buttonToInputKey)
		{
			if (!(item.Key == sender))
			{
				item.Key.UIButton.isEnabled = false;
			}
			else
			{
				// The capturing button stays enabled but loses key navigation, so keys pressed
				// during capture do not move the selection off it.
				item.Key.GetComponent<UIKeyNavigation>().enabled = false;
			}
		}
	}

	private void ReactivateAll()
	{
		foreach (KeyValuePair<GameButton, ButtonStruct> item in buttonToInputKey)
		{
			item.Key.UIButton.isEnabled = true;
			item.Key.GetComponent<UIKeyNavigation>().enabled = true;
		}
	}

	/// <summary>
	/// Waits until cInput stops scanning, then waits one more frame before reading the new bindings
	/// and reselecting the button.
	/// </summary>
	private IEnumerator WaitForPlayerInput()
	{
		while (cInput.scanning)
		{
			yield return null;
		}
		yield return null;
		PopulateAllInputValues();
		SetupNGUINavigation();
		UICamera.selectedObject = inputButton.gameObject;
		// inputButton stays set for ten more frames, so a click on that button arriving in this
		// time is ignored before the buttons are re-enabled.
		for (int i = 0; i < 10; i++)
		{
			yield return null;
		}
		inputButton = null;
		ReactivateAll();
	}

	/// <summary>
	/// Each preset handler applies its layout, then reuses OnBackPresetsClicked with a null sender
	/// to return to the key list.
	/// </summary>
	private void OnLogitechPresetSelected(GameButton sender)
	{
		SetupForLogitechController();
		OnBackPresetsClicked(null);
	}

	private void OnGenericPresetSelected(GameButton sender)
	{
		SetupForGenericController();
		OnBackPresetsClicked(null);
	}

	private void OnXboxPresetSelected(GameButton sender)
	{
		SetupForXboxController();
		OnBackPresetsClicked(null);
	}

	/// <summary>
	/// Refreshes the labels and navigation so they show any bindings a preset has just changed.
	/// </summary>
	private void OnBackPresetsClicked(GameButton sender)
	{
		parentPresetControls.SetActive(false);
		parentCustomizeControls.SetActive(true);
		PopulateAllInputValues();
		SetupNGUINavigation();
	}

	/// <summary>
	/// Each preset marks the controller as set before JoyStickInputHelper applies its layout.
	/// </summary>
	private void SetupForLogitechController()
	{
		PrefsWriter.SetValue(Prefs.CONTROLLER_SET, true);
		JoyStickInputHelper.SetupLogitechController();
	}

	private void SetupForGenericController()
	{
		PrefsWriter.SetValue(Prefs.CONTROLLER_SET, true);
		JoyStickInputHelper.SetupGenericController();
	}

	private void SetupForXboxController()
	{
		PrefsWriter.SetValue(Prefs.CONTROLLER_SET, true);
		JoyStickInputHelper.SetupXboxController();
	}
}
