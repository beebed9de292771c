/*
 * Fills the base layout's transform fields for the touch controls from one entry of
 * layoutCreator.guilayouts. Entry 1 is used on tablets and entry 0 otherwise.
 * InitializeGUITransforms indexes that list with device_layout_id, so the index must already be
 * settled when it runs. The arrows and the jump, attack and perk buttons take their positions and
 * collider data either from the layout entry or, when the "rebel at device" pref is set, from
 * per-control prefs keys that fall back to the layout values. All the other controls always come
 * from the layout entry.
 */
using UnityEngine;

public class CustomGUILayout : MainGUILayout {
    /// <summary>
    /// Per-device layout table. guilayouts must have an entry at index 0, and also one at index 1
    /// when running on a tablet, or every lookup below throws.
    /// </summary>
    public GUILayoutCreator layoutCreator;

    /// <summary>
    /// Index into layoutCreator.guilayouts. It stays at the int default 0 unless Awake finds a
    /// tablet, in which case it becomes 1. It is read on every line of InitializeGUITransforms and
    /// ReadPostionFromPrefs.
    /// </summary>
    private int device_layout_id;
	// Use this for initialization
    protected override void Awake()
    {
        base.Awake();
        // Only two layouts are ever chosen: 1 for tablets and 0 for everything else.
        if (ConditionalCompile.IsTablet)
        {
            device_layout_id = 1;
        }
    }
	protected override void InitializeGUITransforms()
	{
        // Scales for the five movable controls are taken from the layout before the branch. On the
        // prefs path some of them are overwritten again.
        arrowLeftLocalScale = layoutCreator.guilayouts[device_layout_id].ArrowLeftLocalScale;
        arrowRightLocalScale = layoutCreator.guilayouts[device_layout_id].ArrowRightLocalScale;
        jumpButtonLocalScale = layoutCreator.guilayouts[device_layout_id].JumpButtonLocalScale;
        attackButtonLocalScale = layoutCreator.guilayouts[device_layout_id].AttackButtonLocalScale;
        perkButtonLocalScale = layoutCreator.guilayouts[device_layout_id].PerkButtonLocalScale;

        // The stored "rebel at device" flag decides where the five movable controls get their
        // position and collider data. With no stored value, the default false selects the layout
        // entry.
        if (PrefsWriter.GetValue("rebel at device", false))
        {
            // Prefs path: positions, collider data and most scales come from per-control keys.
            ReadPostionFromPrefs();
        }
        else
        {
            // Layout path: each control's local position, collider center and collider size come
            // straight from the chosen layout entry, with no prefs lookup.
            arrowLeftLocalPosition = layoutCreator.guilayouts[device_layout_id].ArrowLeftLocalPosition;
            arrowLeftColliderCenter = layoutCreator.guilayouts[device_layout_id].ArrowLeftColliderCenter;
            arrowLeftColliderSize = layoutCreator.guilayouts[device_layout_id].ArrowLeftColliderSize;
            
            arrowRightLocalPosition = layoutCreator.guilayouts[device_layout_id].ArrowRightLocalPosition;
            arrowRightColliderSize = layoutCreator.guilayouts[device_layout_id].ArrowRightColliderSize;
            arrowRightColliderCenter = layoutCreator.guilayouts[device_layout_id].ArrowRightColliderCenter;

            jumpButtonLocalPosition = layoutCreator.guilayouts[device_layout_id].JumpButtonLocalPosition;
            jumpButtonColliderCenter = layoutCreator.guilayouts[device_layout_id].JumpButtonColliderCenter;
            jumpButtonColliderSize = layoutCreator.guilayouts[device_layout_id].JumpButtonColliderSize;
            
            attackButtonLocalPosition = layoutCreator.guilayouts[device_layout_id].AttackButtonLocalPosition;
            attackButtonColliderCenter = layoutCreator.guilayouts[device_layout_id].AttackButtonColliderCenter;
            attackButtonColliderSize = layoutCreator.guilayouts[device_layout_id].AttackButtonColliderSize;
            
            perkButtonLocalPosition = layoutCreator.guilayouts[device_layout_id].PerkButtonLocalPosition;
            perkButtonColliderCenter = layoutCreator.guilayouts[device_layout_id].PerkButtonColliderCenter;
            perkButtonColliderSize = layoutCreator.guilayouts[device_layout_id].PerkButtonColliderSize;
        }
        
        // These controls sit outside the flag check, so they are always placed from the layout
        // entry, even when the movable ones come from prefs.
        pauseButtonLocalPosition = layoutCreator.guilayouts[device_layout_id].PauseButtonLocalPosition;
        pauseButtonLocalScale = layoutCreator.guilayouts[device_layout_id].PauseButtonLocalScale;
        pauseButtonColliderCenter = layoutCreator.guilayouts[device_layout_id].PauseButtonColliderCenter;
        pauseButtonColliderSize = layoutCreator.guilayouts[device_layout_id].PauseButtonColliderSize;

        dianmingButtonLocalPosition = layoutCreator.guilayouts[device_layout_id].DianmingButtonLocalPosition;
        dianmingButtonLocalScale = layoutCreator.guilayouts[device_layout_id].DianmingButtonLocalScale;
        dianmingButtonColliderCenter = layoutCreator.guilayouts[device_layout_id].DianmingButtonColliderCenter;
        dianmingButtonColliderSize = layoutCreator.guilayouts[device_layout_id].DianmingButtonColliderSize;

        changeRoleButtonLocalPosition = layoutCreator.guilayouts[device_layout_id].ChangeRoleButtonLocalPosition;
        changeRoleButtonLocalScale = layoutCreator.guilayouts[device_layout_id].ChangeRoleButtonLocalScale;
        changeRoleButtonColliderCenter = layoutCreator.guilayouts[device_layout_id].ChangeRoleButtonColliderCenter;
        changeRoleButtonColliderSize = layoutCreator.guilayouts[device_layout_id].ChangeRoleButtonColliderSize;

        stopButtonLocalPosition = layoutCreator.guilayouts[device_layout_id].StopButtonLocalPosition;
        stopButtonLocalScale = layoutCreator.guilayouts[device_layout_id].StopButtonLocalScale;
        stopButtonColliderCenter = layoutCreator.guilayouts[device_layout_id].StopButtonColliderCenter;
        stopButtonColliderSize = layoutCreator.guilayouts[device_layout_id].StopButtonColliderSize;

        // The rage meter and top-left UI get only position and scale (the top-left UI only scale).
        // No collider values are set for them.
        rageMeterLocalPosition = layoutCreator.guilayouts[device_layout_id].RageMeterLocalPosition;
        rageMeterLocalScale = layoutCreator.guilayouts[device_layout_id].RageMeterLocalScale;
        topLeftUILocalScale = layoutCreator.guilayouts[device_layout_id].TopLeftUILocalScale;

        // Set last, after every field above has been assigned, so any check of initialized sees a
        // complete layout.
        initialized = true;
	}

    /// <summary>
    /// Reads per-control layout overrides from prefs for the attack, jump, left arrow, right arrow
    /// and perk controls, one float per axis. Each key is a prefix, the control's object name and
    /// an axis letter. For example, for an attack button named "Attack", its x position is read
    /// from "guiLocalPosAttackX". Every lookup defaults to the matching component of the layout
    /// entry, so a missing key falls back per axis: if only the X key is stored, x comes from prefs
    /// while y and z come from the layout.
    /// </summary>
    public void ReadPostionFromPrefs()
    {
        // transf is reused for each control in turn. Because the keys include transf.name,
        // renaming a control's GameObject leaves its saved values unread and the layout defaults
        // apply instead. attackButton and the other controls must be assigned before this runs,
        // since .name is read on each of them.
        var transf = attackButton;
        float x = PrefsWriter.GetValue("guiLocalPos" + transf.name + "X", layoutCreator.guilayouts[device_layout_id].AttackButtonLocalPosition.x);
        float y = PrefsWriter.GetValue("guiLocalPos" + transf.name + "Y", layoutCreator.guilayouts[device_layout_id].AttackButtonLocalPosition.y);
        float z = PrefsWriter.GetValue("guiLocalPos" + transf.name + "Z", layoutCreator.guilayouts[device_layout_id].AttackButtonLocalPosition.z);
        attackButtonLocalPosition = new Vector3(x, y, z);

        // Collider center keys use this prefix exactly as written, so values are found only if
        // they were saved under the same prefix.
        x = PrefsWriter.GetValue("guiColCetner" + transf.name + "X", layoutCreator.guilayouts[device_layout_id].AttackButtonColliderCenter.x);
        y = PrefsWriter.GetValue("guiColCetner" + transf.name + "Y", layoutCreator.guilayouts[device_layout_id].AttackButtonColliderCenter.y);
        z = PrefsWriter.GetValue("guiColCetner" + transf.name + "Z", layoutCreator.guilayouts[device_layout_id].AttackButtonColliderCenter.z);
        attackButtonColliderCenter = new Vector3(x, y, z);

        // Collider size keys. Like the others, each axis falls back to the layout separately.
        x = PrefsWriter.GetValue("guiColSize" + transf.name + "X", layoutCreator.guilayouts[device_layout_id].AttackButtonColliderSize.x);
        y = PrefsWriter.GetValue("guiColSize" + transf.name + "Y", layoutCreator.guilayouts[device_layout_id].AttackButtonColliderSize.y);
        z = PrefsWriter.GetValue("guiColSize" + transf.name + "Z", layoutCreator.guilayouts[device_layout_id].AttackButtonColliderSize.z);
        attackButtonColliderSize = new Vector3(x, y, z);

        // Scale is read here too. When called from InitializeGUITransforms, it replaces the scale
        // that method has just assigned from the layout.
        x = PrefsWriter.GetValue("guiLocalScale" + transf.name + "X", layoutCreator.guilayouts[device_layout_id].AttackButtonLocalScale.x);
        y = PrefsWriter.GetValue("guiLocalScale" + transf.name + "Y", layoutCreator.guilayouts[device_layout_id].AttackButtonLocalScale.y);
        z = PrefsWriter.GetValue("guiLocalScale" + transf.name + "Z", layoutCreator.guilayouts[device_layout_id].AttackButtonLocalScale.z);
        attackButtonLocalScale = new Vector3(x, y, z);

        // Jump button: the same four groups of keys, with its own layout values as defaults.
        transf = jumpButton;
        x = PrefsWriter.GetValue("guiLocalPos" + transf.name + "X", layoutCreator.guilayouts[device_layout_id].JumpButtonLocalPosition.x);
        y = PrefsWriter.GetValue("guiLocalPos" + transf.name + "Y", layoutCreator.guilayouts[device_layout_id].JumpButtonLocalPosition.y);
        z = PrefsWriter.GetValue("guiLocalPos" + transf.name + "Z", layoutCreator.guilayouts[device_layout_id].JumpButtonLocalPosition.z);
        jumpButtonLocalPosition = new Vector3(x, y, z);

        x = PrefsWriter.GetValue("guiColCetner" + transf.name + "X", layoutCreator.guilayouts[device_layout_id].JumpButtonColliderCenter.x);
        y = PrefsWriter.GetValue("guiColCetner" + transf.name + "Y", layoutCreator.guilayouts[device_layout_id].JumpButtonColliderCenter.y);
        z = PrefsWriter.GetValue("guiColCetner" + transf.name + "Z", layoutCreator.guilayouts[device_layout_id].JumpButtonColliderCenter.z);
        jumpButtonColliderCenter = new Vector3(x, y, z);

        x = PrefsWriter.GetValue("guiColSize" + transf.name + "X", layoutCreator.guilayouts[device_layout_id].JumpButtonColliderSize.x);
        y = PrefsWriter.GetValue("guiColSize" + transf.name + "Y", layoutCreator.guilayouts[device_layout_id].JumpButtonColliderSize.y);
        z = PrefsWriter.GetValue("guiColSize" + transf.name + "Z", layoutCreator.guilayouts[device_layout_id].JumpButtonColliderSize.z);
        jumpButtonColliderSize = new Vector3(x, y, z);

        x = PrefsWriter.GetValue("guiLocalScale" + transf.name + "X", layoutCreator.guilayouts[device_layout_id].JumpButtonLocalScale.x);
        y = PrefsWriter.GetValue("guiLocalScale" + transf.name + "Y", layoutCreator.guilayouts[device_layout_id].JumpButtonLocalScale.y);
        z = PrefsWriter.GetValue("guiLocalScale" + transf.name + "Z", layoutCreator.guilayouts[device_layout_id].JumpButtonLocalScale.z);
        jumpButtonLocalScale = new Vector3(x, y, z);

        // Left arrow, read the same way as the jump button.
        transf = arrowLeft;
        x = PrefsWriter.GetValue("guiLocalPos" + transf.name + "X", layoutCreator.guilayouts[device_layout_id].ArrowLeftLocalPosition.x);
        y = PrefsWriter.GetValue("guiLocalPos" + transf.name + "Y", layoutCreator.guilayouts[device_layout_id].ArrowLeftLocalPosition.y);
        z = PrefsWriter.GetValue("guiLocalPos" + transf.name + "Z", layoutCreator.guilayouts[device_layout_id].ArrowLeftLocalPosition.z);
        arrowLeftLocalPosition = new Vector3(x, y, z);

        x = PrefsWriter.GetValue("guiColCetner" + transf.name + "X", layoutCreator.guilayouts[device_layout_id].ArrowLeftColliderCenter.x);
        y = PrefsWriter.GetValue("guiColCetner" + transf.name + "Y", layoutCreator.guilayouts[device_layout_id].ArrowLeftColliderCenter.y);
        z = PrefsWriter.GetValue("guiColCetner" + transf.name + "Z", layoutCreator.guilayouts[device_layout_id].ArrowLeftColliderCenter.z);
        arrowLeftColliderCenter = new Vector3(x, y, z);

        x = PrefsWriter.GetValue("guiColSize" + transf.name + "X", layoutCreator.guilayouts[device_layout_id].ArrowLeftColliderSize.x);
        y = PrefsWriter.GetValue("guiColSize" + transf.name + "Y", layoutCreator.guilayouts[device_layout_id].ArrowLeftColliderSize.y);
        z = PrefsWriter.GetValue("guiColSize" + transf.name + "Z", layoutCreator.guilayouts[device_layout_id].ArrowLeftColliderSize.z);
        arrowLeftColliderSize = new Vector3(x, y, z);

        x = PrefsWriter.GetValue("guiLocalScale" + transf.name + "X", layoutCreator.guilayouts[device_layout_id].ArrowLeftLocalScale.x);
        y = PrefsWriter.GetValue("guiLocalScale" + transf.name + "Y", layoutCreator.guilayouts[device_layout_id].ArrowLeftLocalScale.y);
        z = PrefsWriter.GetValue("guiLocalScale" + transf.name + "Z", layoutCreator.guilayouts[device_layout_id].ArrowLeftLocalScale.z);
        arrowLeftLocalScale = new Vector3(x, y, z);

        // Right arrow, read the same way as the jump button.
        transf = arrowRight;
        x = PrefsWriter.GetValue("guiLocalPos" + transf.name + "X", layoutCreator.guilayouts[device_layout_id].ArrowRightLocalPosition.x);
        y = PrefsWriter.GetValue("guiLocalPos" + transf.name + "Y", layoutCreator.guilayouts[device_layout_id].ArrowRightLocalPosition.y);
        z = PrefsWriter.GetValue("guiLocalPos" + transf.name + "Z", layoutCreator.guilayouts[device_layout_id].ArrowRightLocalPosition.z);
        arrowRightLocalPosition = new Vector3(x, y, z);

        x = PrefsWriter.GetValue("guiColCetner" + transf.name + "X", layoutCreator.guilayouts[device_layout_id].ArrowRightColliderCenter.x);
        y = PrefsWriter.GetValue("guiColCetner" + transf.name + "Y", layoutCreator.guilayouts[device_layout_id].ArrowRightColliderCenter.y);
        z = PrefsWriter.GetValue("guiColCetner" + transf.name + "Z", layoutCreator.guilayouts[device_layout_id].ArrowRightColliderCenter.z);
        arrowRightColliderCenter = new Vector3(x, y, z);

        x = PrefsWriter.GetValue("guiColSize" + transf.name + "X", layoutCreator.guilayouts[device_layout_id].ArrowRightColliderSize.x);
        y = PrefsWriter.GetValue("guiColSize" + transf.name + "Y", layoutCreator.guilayouts[device_layout_id].ArrowRightColliderSize.y);
        z = PrefsWriter.GetValue("guiColSize" + transf.name + "Z", layoutCreator.guilayouts[device_layout_id].ArrowRightColliderSize.z);
        arrowRightColliderSize = new Vector3(x, y, z);

        x = PrefsWriter.GetValue("guiLocalScale" + transf.name + "X", layoutCreator.guilayouts[device_layout_id].ArrowRightLocalScale.x);
        y = PrefsWriter.GetValue("guiLocalScale" + transf.name + "Y", layoutCreator.guilayouts[device_layout_id].ArrowRightLocalScale.y);
        z = PrefsWriter.GetValue("guiLocalScale" + transf.name + "Z", layoutCreator.guilayouts[device_layout_id].ArrowRightLocalScale.z);
        arrowRightLocalScale = new Vector3(x, y, z);

        // The perk button gets position and collider values only. No guiLocalScale keys are read
        // for it, so its scale stays whatever InitializeGUITransforms set from the layout.
        transf = perkButton;
        x = PrefsWriter.GetValue("guiLocalPos" + transf.name + "X", layoutCreator.guilayouts[device_layout_id].PerkButtonLocalPosition.x);
        y = PrefsWriter.GetValue("guiLocalPos" + transf.name + "Y", layoutCreator.guilayouts[device_layout_id].PerkButtonLocalPosition.y);
        z = PrefsWriter.GetValue("guiLocalPos" + transf.name + "Z", layoutCreator.guilayouts[device_layout_id].PerkButtonLocalPosition.z);
        perkButtonLocalPosition = new Vector3(x, y, z);

        x = PrefsWriter.GetValue("guiColCetner" + transf.name + "X", layoutCreator.guilayouts[device_layout_id].PerkButtonColliderCenter.x);
        y = PrefsWriter.GetValue("guiColCetner" + transf.name + "Y", layoutCreator.guilayouts[device_layout_id].PerkButtonColliderCenter.y);
        z = PrefsWriter.GetValue("guiColCetner" + transf.name + "Z", layoutCreator.guilayouts[device_layout_id].PerkButtonColliderCenter.z);
        perkButtonColliderCenter = new Vector3(x, y, z);

        x = PrefsWriter.GetValue("guiColSize" + transf.name + "X", layoutCreator.guilayouts[device_layout_id].PerkButtonColliderSize.x);
        y = PrefsWriter.GetValue("guiColSize" + transf.name + "Y", layoutCreator.guilayouts[device_layout_id].PerkButtonColliderSize.y);
        z = PrefsWriter.GetValue("guiColSize" + transf.name + "Z", layoutCreator.guilayouts[device_layout_id].PerkButtonColliderSize.z);
        perkButtonColliderSize = new Vector3(x, y, z);
    }
}
