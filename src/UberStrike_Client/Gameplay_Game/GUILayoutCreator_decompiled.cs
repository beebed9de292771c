/*
 * Lays out five on-screen touch controls (left and right arrows, attack, jump, perk) from one of
 * the `guilayouts` presets, which `Awake` picks by device type. `Init` applies the preset scales
 * and shrinks every box collider, then either restores positions and scales saved in `PrefsWriter`
 * or falls back to the preset positions. The plus and minus buttons resize the arrow, attack and
 * jump controls in steps of one tenth of their preset scale. After editing,
 * `CalculateColidersAndSaveButtonsPositions` uses the preset colliders if nothing moved, or
 * rebuilds them so overlapping buttons split the shared area. It then writes every button's state
 * and sets the flag that makes the next `Init` load it. `Awake` must run before `Init` or any
 * handler, because all of them index `guilayouts` with the index it sets.
 */
using System;
using UnityEngine;

public class GUILayoutCreator : MonoBehaviour
{
	/// <summary>
	/// One of the five controls handled here; every method reaches them through these fields, and
	/// `LoadButtonFromPref` matches its argument against them by reference to pick the preset
	/// values.
	/// </summary>
	public DraggButton arrowLeft;

	public DraggButton arrowRight;

	public DraggButton attack;

	public DraggButton jump;

	public DraggButton slowDownperk;

	public DraggButton illegalZone;

	/// <summary>
	/// Scratch transform that `CheckCollision` moves to the midpoint of two overlapping buttons, so
	/// that one world point can be converted into each button's local space.
	/// </summary>
	public Transform centerPoint;

	/// <summary>
	/// Presets indexed by `DEVICE_LAYOUT_INDEX`; a tablet needs an entry at index 1, so the array
	/// must hold at least two presets there.
	/// </summary>
	public MainGUILayout[] guilayouts;

	public Button buttonPlusSize;

	public Button buttonMinusSize;

	private InputController inputController;

	/// <summary>
	/// Set once in `Awake` to 1 on tablets and 0 otherwise; it selects the preset everywhere and
	/// the default collider size in `CalculateColliders`.
	/// </summary>
	private int DEVICE_LAYOUT_INDEX;

	private void Awake()
	{
		if (ConditionalCompile.IsTablet)
		{
			DEVICE_LAYOUT_INDEX = 1;
		}
		else
		{
			DEVICE_LAYOUT_INDEX = 0;
		}
		buttonPlusSize.clicked += OnButtonPlusSizeClicked;
		buttonMinusSize.clicked += OnButtonMinusSizeClicked;
	}

	/// <summary>
	/// Only the left arrow's scale ratio to its preset is tested, and all four controls then grow
	/// by 10% of their own preset. They stay in step only while all four sit at the same ratio,
	/// which `InitButtons` and `LoadDefaultButtonPosFromPref` establish.
	/// </summary>
	private void OnButtonPlusSizeClicked(object sender, EventArgs args)
	{
		// Growth stops once the ratio reaches about 2. For example, a preset x of 1.0 grows 1.1,
		// 1.2, … up to about 2.0, and no further step is taken.
		if (arrowLeft.transform.localScale.x / guilayouts[DEVICE_LAYOUT_INDEX].ArrowLeftLocalScale.x < 2f)
		{
			arrowLeft.transform.localScale += guilayouts[DEVICE_LAYOUT_INDEX].ArrowLeftLocalScale * 0.1f;
			arrowRight.transform.localScale += guilayouts[DEVICE_LAYOUT_INDEX].ArrowRightLocalScale * 0.1f;
			attack.transform.localScale += guilayouts[DEVICE_LAYOUT_INDEX].AttackButtonLocalScale * 0.1f;
			jump.transform.localScale += guilayouts[DEVICE_LAYOUT_INDEX].JumpButtonLocalScale * 0.1f;
		}
	}

	/// <summary>
	/// Mirror of the plus handler: each step subtracts 10% of the preset. For example, a ratio of
	/// 1.0 goes to 0.9, 0.8 and then roughly 0.7, where the `&gt; 0.7f` test stops further
	/// shrinking.
	/// </summary>
	private void OnButtonMinusSizeClicked(object sender, EventArgs args)
	{
		if (arrowLeft.transform.localScale.x / guilayouts[DEVICE_LAYOUT_INDEX].ArrowLeftLocalScale.x > 0.7f)
		{
			arrowLeft.transform.localScale -= guilayouts[DEVICE_LAYOUT_INDEX].ArrowLeftLocalScale * 0.1f;
			arrowRight.transform.localScale -= guilayouts[DEVICE_LAYOUT_INDEX].ArrowRightLocalScale * 0.1f;
			attack.transform.localScale -= guilayouts[DEVICE_LAYOUT_INDEX].AttackButtonLocalScale * 0.1f;
			jump.transform.localScale -= guilayouts[DEVICE_LAYOUT_INDEX].JumpButtonLocalScale * 0.1f;
		}
	}

	/// <summary>
	/// Public entry that lays the controls out for the device chosen in `Awake`.
	/// </summary>
	public void Init()
	{
		InitButtons(DEVICE_LAYOUT_INDEX);
	}

	/// <summary>
	/// The order of steps matters: scales first, then every collider is recentred to zero and
	/// reduced to `GConst.GUI_MIN_COL_SIZE`, then positions. The casts throw `InvalidCastException`
	/// if a control's collider is not a `BoxCollider`.
	/// </summary>
	private void InitButtons(int layoutIndex)
	{
		arrowLeft.transform.localScale = guilayouts[layoutIndex].ArrowLeftLocalScale;
		arrowRight.transform.localScale = guilayouts[layoutIndex].ArrowRightLocalScale;
		attack.transform.localScale = guilayouts[layoutIndex].AttackButtonLocalScale;
		jump.transform.localScale = guilayouts[layoutIndex].JumpButtonLocalScale;
		slowDownperk.transform.localScale = guilayouts[layoutIndex].PerkButtonLocalScale;
		((BoxCollider)arrowLeft.GetComponent<Collider>()).center = Vector3.zero;
		((BoxCollider)arrowRight.GetComponent<Collider>()).center = Vector3.zero;
		((BoxCollider)attack.GetComponent<Collider>()).center = Vector3.zero;
		((BoxCollider)jump.GetComponent<Collider>()).center = Vector3.zero;
		((BoxCollider)slowDownperk.GetComponent<Collider>()).center = Vector3.zero;
		((BoxCollider)arrowLeft.GetComponent<Collider>()).size = GConst.GUI_MIN_COL_SIZE;
		((BoxCollider)arrowRight.GetComponent<Collider>()).size = GConst.GUI_MIN_COL_SIZE;
		((BoxCollider)attack.GetComponent<Collider>()).size = GConst.GUI_MIN_COL_SIZE;
		((BoxCollider)jump.GetComponent<Collider>()).size = GConst.GUI_MIN_COL_SIZE;
		((BoxCollider)slowDownperk.GetComponent<Collider>()).size = GConst.GUI_MIN_COL_SIZE;
		// This flag is written only by `CalculateColidersAndSaveButtonsPositions`. When it is set,
		// the stored position and scale replace the preset scale applied just above, and each axis
		// with no stored key falls back to the preset value.
		if (PrefsWriter.GetValue<bool>("rebel at device", false))
		{
			LoadButtonFromPref(attack);
			LoadButtonFromPref(jump);
			LoadButtonFromPref(arrowLeft);
			LoadButtonFromPref(arrowRight);
			LoadButtonFromPref(slowDownperk);
			// Returning here keeps the restored positions from being overwritten by the preset
			// positions below.
			return;
		}
		// First run, or nothing saved yet: preset positions, with the preset scales already set
		// above.
		arrowLeft.transform.localPosition = guilayouts[layoutIndex].ArrowLeftLocalPosition;
		arrowRight.transform.localPosition = guilayouts[layoutIndex].ArrowRightLocalPosition;
		attack.transform.localPosition = guilayouts[layoutIndex].AttackButtonLocalPosition;
		jump.transform.localPosition = guilayouts[layoutIndex].JumpButtonLocalPosition;
		slowDownperk.transform.localPosition = guilayouts[layoutIndex].PerkButtonLocalPosition;
	}

	/// <summary>
	/// Reads no preferences despite its name: it puts every control back at its preset position and
	/// also records that position as `GoodPosition`. It resets the scale of four controls, leaves
	/// the perk's scale as it is, and leaves the colliders untouched.
	/// </summary>
	public void LoadDefaultButtonPosFromPref()
	{
		arrowLeft.transform.localPosition = guilayouts[DEVICE_LAYOUT_INDEX].ArrowLeftLocalPosition;
		arrowLeft.transform.localScale = guilayouts[DEVICE_LAYOUT_INDEX].ArrowLeftLocalScale;
		arrowLeft.GoodPosition = guilayouts[DEVICE_LAYOUT_INDEX].ArrowLeftLocalPosition;
		arrowRight.transform.localPosition = guilayouts[DEVICE_LAYOUT_INDEX].ArrowRightLocalPosition;
		arrowRight.transform.localScale = guilayouts[DEVICE_LAYOUT_INDEX].ArrowRightLocalScale;
		arrowRight.GoodPosition = guilayouts[DEVICE_LAYOUT_INDEX].ArrowRightLocalPosition;
		attack.transform.localPosition = guilayouts[DEVICE_LAYOUT_INDEX].AttackButtonLocalPosition;
		attack.transform.localScale = guilayouts[DEVICE_LAYOUT_INDEX].AttackButtonLocalScale;
		attack.GoodPosition = guilayouts[DEVICE_LAYOUT_INDEX].AttackButtonLocalPosition;
		jump.transform.localPosition = guilayouts[DEVICE_LAYOUT_INDEX].JumpButtonLocalPosition;
		jump.transform.localScale = guilayouts[DEVICE_LAYOUT_INDEX].JumpButtonLocalScale;
		jump.GoodPosition = guilayouts[DEVICE_LAYOUT_INDEX].JumpButtonLocalPosition;
		slowDownperk.transform.localPosition = guilayouts[DEVICE_LAYOUT_INDEX].PerkButtonLocalPosition;
		slowDownperk.GoodPosition = guilayouts[DEVICE_LAYOUT_INDEX].PerkButtonLocalPosition;
	}

	/// <summary>
	/// Key format is "guiLocalPos"/"guiLocalScale" + object name + axis, the same one
	/// `SaveButtonToPref` writes via `Transform.name`, which Unity takes from the GameObject. A
	/// button matching none of the five fields keeps 0 on every axis.
	/// </summary>
	private void LoadButtonFromPref(DraggButton draggButton)
	{
		float x = 0f;
		float y = 0f;
		float z = 0f;
		// Selects which preset supplies the fallback for each axis read from preferences.
		if (draggButton == attack)
		{
			x = PrefsWriter.GetValue("guiLocalPos" + draggButton.gameObject.name + "X", guilayouts[DEVICE_LAYOUT_INDEX].AttackButtonLocalPosition.x);
			y = PrefsWriter.GetValue("guiLocalPos" + draggButton.gameObject.name + "Y", guilayouts[DEVICE_LAYOUT_INDEX].AttackButtonLocalPosition.y);
			z = PrefsWriter.GetValue("guiLocalPos" + draggButton.gameObject.name + "Z", guilayouts[DEVICE_LAYOUT_INDEX].AttackButtonLocalPosition.z);
		}
		else if (draggButton == jump)
		{
			x = PrefsWriter.GetValue("guiLocalPos" + draggButton.gameObject.name + "X", guilayouts[DEVICE_LAYOUT_INDEX].JumpButtonLocalPosition.x);
			y = PrefsWriter.GetValue("guiLocalPos" + draggButton.gameObject.name + "Y", guilayouts[DEVICE_LAYOUT_INDEX].JumpButtonLocalPosition.y);
			z = PrefsWriter.GetValue("guiLocalPos" + draggButton.gameObject.name + "Z", guilayouts[DEVICE_LAYOUT_INDEX].JumpButtonLocalPosition.z);
		}
		else if (draggButton == arrowLeft)
		{
			x = PrefsWriter.GetValue("guiLocalPos" + draggButton.gameObject.name + "X", guilayouts[DEVICE_LAYOUT_INDEX].ArrowLeftLocalPosition.x);
			y = PrefsWriter.GetValue("guiLocalPos" + draggButton.gameObject.name + "Y", guilayouts[DEVICE_LAYOUT_INDEX].ArrowLeftLocalPosition.y);
			z = PrefsWriter.GetValue("guiLocalPos" + draggButton.gameObject.name + "Z", guilayouts[DEVICE_LAYOUT_INDEX].ArrowLeftLocalPosition.z);
		}
		else if (draggButton == arrowRight)
		{
			x = PrefsWriter.GetValue("guiLocalPos" + draggButton.gameObject.name + "X", guilayouts[DEVICE_LAYOUT_INDEX].ArrowRightLocalPosition.x);
			y = PrefsWriter.GetValue("guiLocalPos" + draggButton.gameObject.name + "Y", guilayouts[DEVICE_LAYOUT_INDEX].ArrowRightLocalPosition.y);
			z = PrefsWriter.GetValue("guiLocalPos" + draggButton.gameObject.name + "Z", guilayouts[DEVICE_LAYOUT_INDEX].ArrowRightLocalPosition.z);
		}
		else if (draggButton == slowDownperk)
		{
			x = PrefsWriter.GetValue("guiLocalPos" + draggButton.gameObject.name + "X", guilayouts[DEVICE_LAYOUT_INDEX].PerkButtonLocalPosition.x);
			y = PrefsWriter.GetValue("guiLocalPos" + draggButton.gameObject.name + "Y", guilayouts[DEVICE_LAYOUT_INDEX].PerkButtonLocalPosition.y);
			z = PrefsWriter.GetValue("guiLocalPos" + draggButton.gameObject.name + "Z", guilayouts[DEVICE_LAYOUT_INDEX].PerkButtonLocalPosition.z);
		}
		// Position is applied before the scale lookup, because x, y and z are reused for the scale
		// values.
		draggButton.transform.localPosition = new Vector3(x, y, z);
		// Same per-button selection as above, now for the stored scale with the preset scale as
		// the fallback.
		if (draggButton == attack)
		{
			x = PrefsWriter.GetValue("guiLocalScale" + draggButton.gameObject.name + "X", guilayouts[DEVICE_LAYOUT_INDEX].AttackButtonLocalScale.x);
			y = PrefsWriter.GetValue("guiLocalScale" + draggButton.gameObject.name + "Y", guilayouts[DEVICE_LAYOUT_INDEX].AttackButtonLocalScale.y);
			z = PrefsWriter.GetValue("guiLocalScale" + draggButton.gameObject.name + "Z", guilayouts[DEVICE_LAYOUT_INDEX].AttackButtonLocalScale.z);
		}
		else if (draggButton == jump)
		{
			x = PrefsWriter.GetValue("guiLocalScale" + draggButton.gameObject.name + "X", guilayouts[DEVICE_LAYOUT_INDEX].JumpButtonLocalScale.x);
			y = PrefsWriter.GetValue("guiLocalScale" + draggButton.gameObject.name + "Y", guilayouts[DEVICE_LAYOUT_INDEX].JumpButtonLocalScale.y);
			z = PrefsWriter.GetValue("guiLocalScale" + draggButton.gameObject.name + "Z", guilayouts[DEVICE_LAYOUT_INDEX].JumpButtonLocalScale.z);
		}
		else if (draggButton == arrowLeft)
		{
			x = PrefsWriter.GetValue("guiLocalScale" + draggButton.gameObject.name + "X", guilayouts[DEVICE_LAYOUT_INDEX].ArrowLeftLocalScale.x);
			y = PrefsWriter.GetValue("guiLocalScale" + draggButton.gameObject.name + "Y", guilayouts[DEVICE_LAYOUT_INDEX].ArrowLeftLocalScale.y);
			z = PrefsWriter.GetValue("guiLocalScale" + draggButton.gameObject.name + "Z", guilayouts[DEVICE_LAYOUT_INDEX].ArrowLeftLocalScale.z);
		}
		else if (draggButton == arrowRight)
		{
			x = PrefsWriter.GetValue("guiLocalScale" + draggButton.gameObject.name + "X", guilayouts[DEVICE_LAYOUT_INDEX].ArrowRightLocalScale.x);
			y = PrefsWriter.GetValue("guiLocalScale" + draggButton.gameObject.name + "Y", guilayouts[DEVICE_LAYOUT_INDEX].ArrowRightLocalScale.y);
			z = PrefsWriter.GetValue("guiLocalScale" + draggButton.gameObject.name + "Z", guilayouts[DEVICE_LAYOUT_INDEX].ArrowRightLocalScale.z);
		}
		else if (draggButton == slowDownperk)
		{
			x = PrefsWriter.GetValue("guiLocalScale" + draggButton.gameObject.name + "X", guilayouts[DEVICE_LAYOUT_INDEX].PerkButtonLocalScale.x);
			y = PrefsWriter.GetValue("guiLocalScale" + draggButton.gameObject.name + "Y", guilayouts[DEVICE_LAYOUT_INDEX].PerkButtonLocalScale.x);
			z = PrefsWriter.GetValue("guiLocalScale" + draggButton.gameObject.name + "Z", guilayouts[DEVICE_LAYOUT_INDEX].PerkButtonLocalScale.x);
		}
		draggButton.transform.localScale = new Vector3(x, y, z);
	}

	/// <summary>
	/// Meant to run after the player has finished dragging or resizing. Colliders are settled first
	/// so the saved collider center and size reflect the new layout.
	/// </summary>
	public void CalculateColidersAndSaveButtonsPositions()
	{
		// If the layout still matches the preset, the tuned preset colliders are used instead of
		// computing new ones.
		if (!ButtonsInDefaultPosition())
		{
			CalculateColliders();
		}
		else
		{
			ReadDefaultColliders();
		}
		// Each save is keyed by transform name, so two controls with the same name would overwrite
		// each other's entries.
		SaveButtonToPref(attack.transform);
		SaveButtonToPref(jump.transform);
		SaveButtonToPref(arrowLeft.transform);
		SaveButtonToPref(arrowRight.transform);
		SaveButtonToPref(slowDownperk.transform);
		// Marks saved data as present, so the next `InitButtons` restores it instead of using the
		// preset positions.
		PrefsWriter.SetValue("rebel at device", true);
	}

	/// <summary>
	/// Copies the preset collider size and center onto all five buttons, undoing the minimal
	/// colliders set in `InitButtons`.
	/// </summary>
	private void ReadDefaultColliders()
	{
		((BoxCollider)arrowLeft.GetComponent<Collider>()).size = guilayouts[DEVICE_LAYOUT_INDEX].ArrowLeftColliderSize;
		((BoxCollider)arrowRight.GetComponent<Collider>()).size = guilayouts[DEVICE_LAYOUT_INDEX].ArrowRightColliderSize;
		((BoxCollider)attack.GetComponent<Collider>()).size = guilayouts[DEVICE_LAYOUT_INDEX].AttackButtonColliderSize;
		((BoxCollider)jump.GetComponent<Collider>()).size = guilayouts[DEVICE_LAYOUT_INDEX].JumpButtonColliderSize;
		((BoxCollider)slowDownperk.GetComponent<Collider>()).size = guilayouts[DEVICE_LAYOUT_INDEX].PerkButtonColliderSize;
		((BoxCollider)arrowLeft.GetComponent<Collider>()).center = guilayouts[DEVICE_LAYOUT_INDEX].ArrowLeftColliderCenter;
		((BoxCollider)arrowRight.GetComponent<Collider>()).center = guilayouts[DEVICE_LAYOUT_INDEX].ArrowRightColliderCenter;
		((BoxCollider)attack.GetComponent<Collider>()).center = guilayouts[DEVICE_LAYOUT_INDEX].AttackButtonColliderCenter;
		((BoxCollider)jump.GetComponent<Collider>()).center = guilayouts[DEVICE_LAYOUT_INDEX].JumpButtonColliderCenter;
		((BoxCollider)slowDownperk.GetComponent<Collider>()).center = guilayouts[DEVICE_LAYOUT_INDEX].PerkButtonColliderCenter;
	}

	/// <summary>
	/// Unity's `Vector3 ==` compares with a small tolerance, so tiny float drift still counts as
	/// default. The check covers all five positions but only four scales; the perk's scale is not
	/// compared.
	/// </summary>
	private bool ButtonsInDefaultPosition()
	{
		if (arrowLeft.transform.localPosition == guilayouts[DEVICE_LAYOUT_INDEX].ArrowLeftLocalPosition && arrowRight.transform.localPosition == guilayouts[DEVICE_LAYOUT_INDEX].ArrowRightLocalPosition && attack.transform.localPosition == guilayouts[DEVICE_LAYOUT_INDEX].AttackButtonLocalPosition && jump.transform.localPosition == guilayouts[DEVICE_LAYOUT_INDEX].JumpButtonLocalPosition && arrowLeft.transform.localScale == guilayouts[DEVICE_LAYOUT_INDEX].ArrowLeftLocalScale && arrowRight.transform.localScale == guilayouts[DEVICE_LAYOUT_INDEX].ArrowRightLocalScale && attack.transform.localScale == guilayouts[DEVICE_LAYOUT_INDEX].AttackButtonLocalScale && jump.transform.localScale == guilayouts[DEVICE_LAYOUT_INDEX].JumpButtonLocalScale && slowDownperk.transform.localPosition == guilayouts[DEVICE_LAYOUT_INDEX].PerkButtonLocalPosition)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Each collider's local size is divided by the button's scale ratio, so its world size stays
	/// at the device default. For example, a preset x of 1.0 with a current x of 2.0 gives the
	/// default size × 0.5. Extents are then reset, clipped pairwise and turned into colliders, and
	/// finally all five grow by 0.5 per axis.
	/// </summary>
	private void CalculateColliders()
	{
		DraggButton[] buttons = new DraggButton[5] { arrowLeft, arrowRight, jump, attack, slowDownperk };
		// Stays zero if the index is neither 0 nor 1; an error is logged and the size
		// multiplications below then give zero-sized colliders.
		Vector3 defaultColliderSize = Vector3.zero;
		switch (DEVICE_LAYOUT_INDEX)
		{
		case 0:
			defaultColliderSize = GConst.GUI_DEFAULT_COL_SIZE_SMALL;
			break;
		case 1:
			defaultColliderSize = GConst.GUI_DEFAULT_COL_SIZE_LARGE;
			break;
		default:
			DebugMuffin.LogError("Collider Calculation: Unknown device index");
			break;
		}
		((BoxCollider)arrowLeft.GetComponent<Collider>()).size = defaultColliderSize * (guilayouts[DEVICE_LAYOUT_INDEX].ArrowLeftLocalScale.x / arrowLeft.transform.localScale.x);
		((BoxCollider)arrowRight.GetComponent<Collider>()).size = defaultColliderSize * (guilayouts[DEVICE_LAYOUT_INDEX].ArrowRightLocalScale.x / arrowRight.transform.localScale.x);
		((BoxCollider)attack.GetComponent<Collider>()).size = defaultColliderSize * (guilayouts[DEVICE_LAYOUT_INDEX].AttackButtonLocalScale.x / attack.transform.localScale.x);
		((BoxCollider)jump.GetComponent<Collider>()).size = defaultColliderSize * (guilayouts[DEVICE_LAYOUT_INDEX].JumpButtonLocalScale.x / jump.transform.localScale.x);
		// Extents must be cleared before the pair checks, because `CheckCollision` only tightens
		// the existing limits with `Min`/`Max`.
		foreach (DraggButton draggButton in buttons)
		{
			draggButton.ResetExtends();
		}
		// Visits each unordered pair exactly once: 5 buttons give 10 calls, with the earlier array
		// entry passed first.
		for (int j = 0; j < buttons.Length - 1; j++)
		{
			for (int k = j + 1; k < buttons.Length; k++)
			{
				CheckCollision(buttons[j], buttons[k]);
			}
		}
		// Builds each collider from the clipped extents, using the preset scale as its reference.
		arrowLeft.CreateColliderAfterExtends(guilayouts[DEVICE_LAYOUT_INDEX].ArrowLeftLocalScale);
		arrowRight.CreateColliderAfterExtends(guilayouts[DEVICE_LAYOUT_INDEX].ArrowRightLocalScale);
		jump.CreateColliderAfterExtends(guilayouts[DEVICE_LAYOUT_INDEX].JumpButtonLocalScale);
		attack.CreateColliderAfterExtends(guilayouts[DEVICE_LAYOUT_INDEX].AttackButtonLocalScale);
		// Adds a fixed margin of 0.5 per axis to all five colliders, the perk included, after the
		// extents have been applied.
		foreach (DraggButton draggButton2 in buttons)
		{
			((BoxCollider)draggButton2.GetComponent<Collider>()).size += Vector3.one * 0.5f;
		}
	}

	/// <summary>
	/// When two colliders' world bounds overlap, the shared border is placed at the midpoint of the
	/// two button positions. The axis with the larger distance is split; on a tie the y axis is
	/// split. The button on the lower side of that axis has its max limit pulled to the midpoint
	/// and the other has its min raised, both in their own local space, and z is never changed.
	/// </summary>
	private void CheckCollision(DraggButton draggButton1, DraggButton draggButton2)
	{
		if (draggButton1.ButtonCollider.bounds.Intersects(draggButton2.ButtonCollider.bounds))
		{
			float distanceX = Mathf.Abs(draggButton1.transform.position.x - draggButton2.transform.position.x);
			float distanceY = Mathf.Abs(draggButton1.transform.position.y - draggButton2.transform.position.y);
			// Both local-space conversions below depend on this midpoint being placed first.
			centerPoint.transform.position = (draggButton1.transform.position + draggButton2.transform.position) / 2f;
			Vector3 centerInFirst = draggButton1.transform.InverseTransformPoint(centerPoint.transform.position);
			Vector3 centerInSecond = draggButton2.transform.InverseTransformPoint(centerPoint.transform.position);
			// Copies taken before any assignment, so each new limit is compared against the value
			// from before this call.
			Vector3 maxExtends = draggButton1.MaxExtends;
			Vector3 minExtends = draggButton2.MinExtends;
			Vector3 firstMinExtends = draggButton1.MinExtends;
			Vector3 secondMaxExtends = draggButton2.MaxExtends;
			// Worked case: first button at (0,0), second at (4,1). dx=4 beats dy=1, and the first
			// lies left and below, so the first's max x and the second's min x both move to the
			// world x of 2.
			if (draggButton1.transform.position.x < draggButton2.transform.position.x)
			{
				if (draggButton1.transform.position.y < draggButton2.transform.position.y)
				{
					if (distanceX > distanceY)
					{
						draggButton1.MaxExtends = new Vector3(Mathf.Min(centerInFirst.x, maxExtends.x), maxExtends.y, maxExtends.z);
						draggButton2.MinExtends = new Vector3(Mathf.Max(centerInSecond.x, minExtends.x), minExtends.y, minExtends.z);
					}
					else
					{
						draggButton1.MaxExtends = new Vector3(maxExtends.x, Mathf.Min(centerInFirst.y, maxExtends.y), maxExtends.z);
						draggButton2.MinExtends = new Vector3(minExtends.x, Mathf.Max(centerInSecond.y, minExtends.y), minExtends.z);
					}
				}
				else if (distanceX > distanceY)
				{
					draggButton1.MaxExtends = new Vector3(Mathf.Min(centerInFirst.x, maxExtends.x), maxExtends.y, maxExtends.z);
					draggButton2.MinExtends = new Vector3(Mathf.Max(centerInSecond.x, minExtends.x), minExtends.y, minExtends.z);
				}
				else
				{
					draggButton1.MinExtends = new Vector3(firstMinExtends.x, Mathf.Max(centerInFirst.y, firstMinExtends.y), firstMinExtends.z);
					draggButton2.MaxExtends = new Vector3(secondMaxExtends.x, Mathf.Min(centerInSecond.y, secondMaxExtends.y), secondMaxExtends.z);
				}
			}
			else if (draggButton1.transform.position.y < draggButton2.transform.position.y)
			{
				if (distanceX > distanceY)
				{
					draggButton1.MinExtends = new Vector3(Mathf.Max(centerInFirst.x, firstMinExtends.x), firstMinExtends.y, firstMinExtends.z);
					draggButton2.MaxExtends = new Vector3(Mathf.Min(centerInSecond.x, secondMaxExtends.x), secondMaxExtends.y, secondMaxExtends.z);
				}
				else
				{
					draggButton1.MaxExtends = new Vector3(maxExtends.x, Mathf.Min(centerInFirst.y, maxExtends.y), maxExtends.z);
					draggButton2.MinExtends = new Vector3(minExtends.x, Mathf.Max(centerInSecond.y, minExtends.y), minExtends.z);
				}
			}
			else if (distanceX > distanceY)
			{
				draggButton1.MinExtends = new Vector3(Mathf.Max(centerInFirst.x, firstMinExtends.x), firstMinExtends.y, firstMinExtends.z);
				draggButton2.MaxExtends = new Vector3(Mathf.Min(centerInSecond.x, secondMaxExtends.x), secondMaxExtends.y, secondMaxExtends.z);
			}
			else
			{
				draggButton1.MinExtends = new Vector3(firstMinExtends.x, Mathf.Max(centerInFirst.y, firstMinExtends.y), firstMinExtends.z);
				draggButton2.MaxExtends = new Vector3(secondMaxExtends.x, Mathf.Min(centerInSecond.y, secondMaxExtends.y), secondMaxExtends.z);
			}
		}
	}

	/// <summary>
	/// Writes twelve floats per button: local position, local scale, collider center and collider
	/// size, each split into X, Y and Z keys prefixed with the transform's name.
	/// </summary>
	private void SaveButtonToPref(Transform buttonTransform)
	{
		PrefsWriter.SetValue("guiLocalPos" + buttonTransform.name + "X", buttonTransform.localPosition.x);
		PrefsWriter.SetValue("guiLocalPos" + buttonTransform.name + "Y", buttonTransform.localPosition.y);
		PrefsWriter.SetValue("guiLocalPos" + buttonTransform.name + "Z", buttonTransform.localPosition.z);
		PrefsWriter.SetValue("guiLocalScale" + buttonTransform.name + "X", buttonTransform.localScale.x);
		PrefsWriter.SetValue("guiLocalScale" + buttonTransform.name + "Y", buttonTransform.localScale.y);
		PrefsWriter.SetValue("guiLocalScale" + buttonTransform.name + "Z", buttonTransform.localScale.z);
		PrefsWriter.SetValue("guiColCetner" + buttonTransform.name + "X", ((BoxCollider)buttonTransform.GetComponent<Collider>()).center.x);
		PrefsWriter.SetValue("guiColCetner" + buttonTransform.name + "Y", ((BoxCollider)buttonTransform.GetComponent<Collider>()).center.y);
		PrefsWriter.SetValue("guiColCetner" + buttonTransform.name + "Z", ((BoxCollider)buttonTransform.GetComponent<Collider>()).center.z);
		PrefsWriter.SetValue("guiColSize" + buttonTransform.name + "X", ((BoxCollider)buttonTransform.GetComponent<Collider>()).size.x);
		PrefsWriter.SetValue("guiColSize" + buttonTransform.name + "Y", ((BoxCollider)buttonTransform.GetComponent<Collider>()).size.y);
		PrefsWriter.SetValue("guiColSize" + buttonTransform.name + "Z", ((BoxCollider)buttonTransform.GetComponent<Collider>()).size.z);
	}
}
