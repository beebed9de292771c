using UnityEngine;
using System.Collections.Generic;
using System;

public class ScrollListNavElement : Button
{
    /// <summary>
    /// If this Scroll List is altered during the game via prefabs or something, the scroll list on this object
    /// has to be found again.
    /// </summary>
    UIScrollList scrollList;
    UIScrollList TheScrollList
    {
        get
        {
            if (this.scrollList == null)
            {
                scrollList = this.GetComponent<UIScrollList>();
            }
            return this.scrollList;
        }
    }

    ///<summary>
    /// If we are using two scroll lists simultaneously that operate the same element, like languages and bad selections
    /// then this element MUST be the parent of the two scroll lists, and one of the buttons needs to actually be 
    /// this scroll list (itself) and then the other one needs to be THIS scroll list, so IT handles it.
    /// Ok wow, this is going to be hard to understand.
    /// </summary>
    public Button doTheActionOfThisButtonWhenPressed;

    protected override void Start()
    {
        this.neighbours = new Dictionary<KeyCode, List<Button>>
        {
            { KeyCode.DownArrow, this.downNeighbours },
            { KeyCode.UpArrow, this.upNeighbours },
            { KeyCode.RightArrow, this.rightNeighbours },
            { KeyCode.LeftArrow, this.leftNeighbours }
        };

        foreach (ScrollListItem item in this.TheScrollList.Items)
        {
            item.SetHighlightEnabled(false);
        }
        this.Selected = this.setSelectedOnEnable;
        this.UpdateAppearanceBasedOnSelected();
    }

    public override void UpdateAppearanceBasedOnSelected()
    {
        for (int i = 0; i < this.TheScrollList.Items.Count; i++)
        {
            this.TheScrollList.Items[i].SetHighlightEnabled(false);
        }

        if (this.TheScrollList.SelectedItem == null)
        {
            if (this.TheScrollList.Items.Count > 0)
            {
                this.TheScrollList.Items[0].SetHighlightEnabled(this.selected);
            }
        }
        else
        {
            this.TheScrollList.SelectedItem.SetHighlightEnabled(this.selected);
        }
    }

    public override void UpdateKeys()
    {
        for (int k = 0, keysCnt = this.pollForKeys.Count; k < keysCnt; k++)
        {
            if (this.pollForKeys[k] == KeyCode.Return)
            {
                if (this.Selected && Input.GetKeyDown("joystick button 0"))
                {
                    if (this.doTheActionOfThisButtonWhenPressed && this.doTheActionOfThisButtonWhenPressed.gameObject.activeInHierarchy)
                    {
                        doTheActionOfThisButtonWhenPressed.ButtonClicked();
                    }
                    else
                    {
                        DebugMuffin.LogWarning("this \"BUTTON\"-like creature cannot be touched - it does not have any button to delegate its function when one of the keys it is put to poll has been pressed. MIND. BLOWN.");
                    }
                    break;
                }
            }
            else if (Input.GetKeyDown(this.pollForKeys[k]))
            {
                if (this.doTheActionOfThisButtonWhenPressed && this.doTheActionOfThisButtonWhenPressed.gameObject.activeInHierarchy)
                {
                    doTheActionOfThisButtonWhenPressed.ButtonClicked();
                }
                else
                {
                    DebugMuffin.LogWarning("this \"BUTTON\"-like creature cannot be touched - it does not have any button to delegate its function when one of the keys it is put to poll has been pressed. MIND. BLOWN.");
                }
                break;
            }
        }

        if (this.selected)
        {
            KeyCode keyPressed = InputGUI.ArrowPressed;
            if (keyPressed != KeyCode.None && keyPressed != KeyCode.Return)
            {
                Button button = this.GetNeighbour(keyPressed);
                switch (keyPressed)
                {
                    case KeyCode.LeftArrow:
                        if (this.TheScrollList.SelectedItem.Index == 0)
                        {
                            if (button != null)
                            {
                                this.StartCoroutine(SetNextSelectedAndDeselectCurrent(button));
                            }
                        }
                        else
                        {
                            this.TheScrollList.ScrollPosition = ((this.TheScrollList.SelectedItem.Index - 1) * NormalizedDistanceBetweenItems);
                        }
                        break;
                    case KeyCode.RightArrow:
                        if (this.TheScrollList.SelectedItem.Index == this.TheScrollList.Items.Count - 1)  //could be null here, if no neighbour has been set in the nav element!
                        {
                            if (button != null)
                            {
                                this.StartCoroutine(SetNextSelectedAndDeselectCurrent(button));
                            }
                        }
                        else
                        {
                            this.TheScrollList.ScrollPosition = ((this.TheScrollList.SelectedItem.Index + 1) * NormalizedDistanceBetweenItems);
                        }
                        break;
                    case KeyCode.UpArrow:
                    case KeyCode.DownArrow:
                        if (button != null)
                        {
                            this.StartCoroutine(SetNextSelectedAndDeselectCurrent(button));
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// The standard difference between the scroll slider's value where an item is located now, and where
    /// the next item is located. The numbers are from 0 to 1.0, so if there are two items, with indices 0 and 1,
    /// the standard progression of positions would be: 0 ; 1.0-0/1.0
    /// </summary>
    float NormalizedDistanceBetweenItems
    {
        get { return 1.0f / (TheScrollList.Items.Count - 1); }
    }

    public override void UpdateTouch()
    {
    }
}
