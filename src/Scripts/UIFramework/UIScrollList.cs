using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MyUtils;

/// <summary>
/// A scroll list that contains list items which can be scrolled through by dragging the finger.
/// The center item is always in its "focused" state.
/// </summary>
[AddComponentMenu("EZ GUI/Controls/Scroll List")]
public class UIScrollList : MonoBehaviour, IUIObject
{
	/// <summary>
	/// When true, ClipItems does nothing, only the selected item and its neighbours are shown, and
	/// ResetFocusedItem is a no-op.
	/// </summary>
	public bool coverFlow;

	/// <summary>
	/// The horizontal or vertical orientation of the scroll list.
	/// </summary>
	public ORIENTATION orientation = ORIENTATION.HORIZONTAL;

	/// <summary>
	/// Raised with the newly focused item as sender, only when the focused item changes.
	/// </summary>
	public System.EventHandler selectedItemChanged;

	/// <summary>
	/// Denotes the direction that the scrolling positive values go.
	/// </summary>
	public DIRECTION direction = DIRECTION.TtoB_LtoR;

	/// <summary>
	/// Determines whether left to right mouse presses or touches can influence the scrolling of this list.
	/// </summary>
	/// <title>Allow Drag Scrolling</title>
	public bool touchScroll = true;

	/// <summary>
	/// The exact width / height of the viewable area of the scrolllist.
	/// </summary>
	/// <title>Scroll Rect Size</title>
	private Vector2 viewableArea;

	/// <summary>
	/// The percentage [0-1] of the available width / height of the scrolllist that is usable by items and is the area that can be scrolled through.
	/// </summary>
	/// <title>Scroll Rect Size</title>
	public float viewableAreaPercent = 1.0f;

	private Vector2 dragableArea;

	public Collider focusZoneCollider;
	/// <summary>
	/// Stays 1 × 1 when no focus collider is assigned.
	/// </summary>
	private Vector2 focusZoneArea = Vector2.one;

	/// <summary>
	/// The alignment of the items in the scrolllist: centered, aligned on the lowest corner point or aligned on the highest corner point.
	/// </summary>
	public ALIGNMENT alignment = ALIGNMENT.CENTER;

	protected Rect3D clientClippingRect;
	private float itemSpacing;
	private float spacingAtEnds;
	public bool clipWhenMoving;

	/// <summary>
	/// The percentage [0-1] of the extents of an item in the direction that the scrolllist scrolls that denotes the spacing between two scrolllist items.
	/// </summary>
	public float itemSpacingPercent = 0.2f;

	/// <summary>
	/// Should there be extra spacing at both ends of the scrolllist, so that the user can drag the content of the scrolllist even if it fits in the available space?
	/// </summary>
	public bool spacingAtEndsBool = true;

	/// <summary>
	/// Should an item be activated when it is added to the list?
	/// </summary>
	public bool activateWhenAdding = true;

	/// <summary>
	/// If true, the items that are outside of the scrolllists clientrect is deactivated. You may want to turn it off when using millions of items, but it is otherwise highly recommended to keep on.
	/// </summary>
	public bool clipContents = true;

	/// <summary>
	/// Any scroll actions that occur for an object that is being moved smaller than this threshold will not cause the object to become deselected.
	/// </summary>
	public float dragThreshold = 5f;

	/// <summary>
	/// A scroll sound is played when scrolling the list from item to item. Does not work if the scroll list is controlled via the joystick/d-pad.
	/// </summary>
	public AudioClip scrollSound;

	/// <summary>
	/// This defines the object whose method is invoked when an item is selected.
	/// </summary>
	public MonoBehaviour scriptWithMethodToInvoke;

	/// <summary>
	/// This method is invoked on the <see cref="scriptWithMethodToInvoke"/> when an item is selected.
	/// </summary>
	public string methodToInvokeOnSelect;
	
	/// <summary>
	/// This variable will store all of the list items that have been created and all of the created gameobjects and items that have been drag'n'dropped into the editor.
	/// </summary>
	/// <see cref="Items"/>
	protected List<ScrollListItem> items = new List<ScrollListItem>();

	/// <summary>
	/// The objects in the scene that should be used as list items. INTERNAL USE ONLY.
	/// </summary>
	public GameObject[] sceneItems = new GameObject[0];

	/// <summary>
	/// The prefab items that should be instantiated as list items when starting. INTERNAL USE ONLY.
	/// </summary>
	public PrefabListItem[] prefabItems = new PrefabListItem[0];

	/// <summary>
	/// The amount of pixels that the contents take up in the scroll direction.
	/// </summary>
	protected float contentExtents;

	/// <summary>
	/// Stores the currently selected list item, and will be null if no item is selected.
	/// </summary>
	/// <seealso cref="SelectedItem"/>
	protected ScrollListItem selectedItem;

	/// <summary>
	/// Internal bookkeeping.
	/// </summary>
	protected float scrollPos;

	/// <summary>
	/// The invisible object that actually gets moved when the list is scrolled.
	/// </summary>
	protected GameObject mover;

	protected EZInputDelegate inputDelegate;
	protected EZValueChangedDelegate changeDelegate;

	protected Vector3 cachedPos = Vector3.zero;
	protected Quaternion cachedRot = Quaternion.identity;
	protected Vector3 cachedScale = Vector3.zero;

    protected bool m_started = false;
	protected bool m_controlIsEnabled = true;
	
	/// <summary>
	/// True from the first drag until the glide settles inside [0, 1.001].
	/// </summary>
	protected bool isScrolling = false;
	/// <summary>
	/// Set on release; Update glides only when both this and isScrolling are set.
	/// </summary>
	protected bool noTouch;
	/// <summary>
	/// Low-pass filtered drag step, in scroll-position units per frame; it becomes scrollDelta on
	/// release.
	/// </summary>
	private float scrollInertia;
	/// <summary>
	/// Over-scroll allowance as a fraction of the scroll range; see UpdateContentExtents.
	/// </summary>
	protected float scrollMax;

	/// <summary>
	/// Per-frame change of scrollPos; during a glide, Update decays it.
	/// </summary>
	private float scrollDelta;
	protected const float reboundSpeed = 1.0f;
	protected const float overscrollAllowance = 0.5f;

	protected const float scrollDecelCoef = 0.4f;

	private float lastTime;
	private float timeDelta;

	protected const float lowPassKernelWidthInSeconds = 0.03f;

	protected const float scrollDeltaUpdateInterval = 0.0166f;

	// The low-pass filter's percent weight to apply when deciding the final scroll position will be:
	// lowPassFilterFactor = timeDelta / lowPassKernelWidthInSeconds
	protected const float lowPassFilterFactor = scrollDeltaUpdateInterval / lowPassKernelWidthInSeconds;

	// Indicates whether the item spacing was already calculated.
	private bool itemSpacingWasInitialized = false;

	// How much to move the backside collider towards the viewer.
	protected const float backgroundColliderOffset = 0.01f;

    /// <summary>
    /// visibleItems holds the items shown by the last ClipItems, in ascending Index order.
    /// tempVisItems is the buffer for the next pass.
    /// </summary>
    protected List<ScrollListItem> visibleItems = new List<ScrollListItem>();
    protected List<ScrollListItem> tempVisItems = new List<ScrollListItem>();

    /// <summary>
    /// The last item reported as focused. It differs from selectedItem, which DidSelect and
    /// SetSelectedItem can change on their own.
    /// </summary>
    private ScrollListItem currentFocusedItem;

    public void ScrollToItemNumber(int itemNumber)
    {
        if (itemNumber <= Count)
        {
            // Maps an item number linearly onto [0, 1]: with 5 items, item 2 gives 2 / 4 = 0.5.
            // Going through ScrollPosition also zeroes any glide.
            ScrollPosition = (float)itemNumber / (float)(Count - 1);
        }
        else
        {
            DebugMuffin.LogError("can't scroll to item, because its number is higher than the scolllist total items count");
        }        
    }

    private IEnumerator ScrollToItemNumberSmoothly(int itemNumber)
    {
        if (itemNumber <= Count)
        {
            // Input is ignored during the 0.3 s ease. If deactivating the object cuts the
            // coroutine short, OnEnable sets control back to true.
            this.m_controlIsEnabled = false;

            float targetScrollPosition = (float)itemNumber / (float)(Count - 1);
            float startingScrollPosition = this.ScrollPosition;
            float timer = 0.3F;

            while (timer > 0)
            {
                ScrollPosition = Mathfx.EaseOutExpo(targetScrollPosition, startingScrollPosition, timer / 0.3F);
                timer -= Time.deltaTime;
                yield return null;
            }

            // The last timed frame stops short of the target, so this assignment lands exactly on
            // it.
            ScrollPosition = targetScrollPosition;

            this.m_controlIsEnabled = true;
        }     
    }

	/// <summary>
	/// The scrolling orientation of the list.
	/// </summary>
	public enum ORIENTATION
	{
		/// <summary>
		/// Scroll from left to right or right to left.
		/// </summary>
		HORIZONTAL,
		
		/// <summary>
		/// Scroll from top to bottom or bottom to top.
		/// </summary>
		VERTICAL
	}

	/// <summary>
	/// Denotes the direction that the scrolling positive values go.
	/// </summary>
	public enum DIRECTION
	{
		/// <inheritdoc />
		TtoB_LtoR,

		/// <inheritdoc />
		BtoT_RtoL
	}

	/// <summary>
	/// How the list items should be aligned.
	/// </summary>
	public enum ALIGNMENT
	{
		/// <summary>
		/// Aligned on the highest (y) point, which results in a right (x) alignment when scrolling horizontally or a top (y) alignment when scrolling vertically.
		/// </summary>
		LEFT_TOP,

		/// <summary>
		/// Center aligned in the middle of the scroll area.
		/// </summary>
		CENTER,

		/// <summary>
		/// Aligned on the lowest (y) point, which results in a left (x) alignment when scrolling horizontally or a bottom (y) alignment when scrolling vertically.
		/// </summary>
		RIGHT_BOTTOM,
	}
	
	/// <summary>
	/// Gets the internal list containing all of the scrolllist items. Mainly intended for internal use. May change in the future.
	/// </summary>
	/// <value>
	/// A <see cref="List{ScrollListItem}"/>.
	/// </value>
	public List<ScrollListItem> Items
	{
		get { return items; }
	}

	/// <summary>
	/// Initializes the spacing between list elements.
	/// </summary>
	/// <param name='scrollListItem'>
	/// Any item from this scrolllist.
	/// </param>
	private void InitializeItemSpacing(ScrollListItem scrollListItem)
	{
		// Spacing is computed once, from the first item passed in, and reused for every later
		// item. Later changes to itemSpacingPercent or item sizes have no effect, even after
		// ClearList.
		if (itemSpacingWasInitialized)
			return;

		// A null item leaves the flag unset, so the next insert tries again.
		if (scrollListItem != null)
		{
			scrollListItem.FindOuterEdges();

			// Calculate the item spacing;
			if (this.orientation == ORIENTATION.HORIZONTAL)
			{
				// Example: an item 4 wide with itemSpacingPercent 0.2 gives a spacing of 0.8.
				this.itemSpacing = Mathf.Abs(scrollListItem.BottomRightEdge.x - scrollListItem.TopLeftEdge.x) *
					itemSpacingPercent;
			}
			else
			{
				this.itemSpacing = Mathf.Abs(scrollListItem.TopLeftEdge.y - scrollListItem.BottomRightEdge.y) *
					itemSpacingPercent;
			}

			//Calculate the outer spacing at both ends. Only used if applicable.
			if(spacingAtEndsBool)
			{
				if (this.orientation == ORIENTATION.HORIZONTAL)
				{
					// End spacing is one item's size plus one spacing; in the example, 4 + 0.8 =
					// 4.8.
					this.spacingAtEnds = Mathf.Abs(scrollListItem.BottomRightEdge.x - scrollListItem.TopLeftEdge.x) +
					itemSpacing;
				}
				else
				{
					this.spacingAtEnds = Mathf.Abs(scrollListItem.TopLeftEdge.y - scrollListItem.BottomRightEdge.y) +
					itemSpacing;
				}
				// Only the part beyond a normal spacing is added now (4.8 - 0.8 = 4). The item's
				// own itemSpacing is added when it is appended.
				if(spacingAtEnds > 0) contentExtents += (spacingAtEnds - itemSpacing);
			}
			
			// Only need to calculate this once, since the spacing won't ever change.
			itemSpacingWasInitialized = true;
		}
		else
		{
			DebugMuffin.LogError("could not init item spacing: item was null");
		}
	}

	/// <summary>
	/// Initializes the mover GameObject that functions as the hidden object underneath all list items and also creates collider bounds components for the scroll area.
	/// as well as the focuszone.
	/// </summary>
	private void InitializeMoverAndBounds()
	{
		// First create the hidden object that will slide behind the scene and does the gui object sliding animation.
		this.mover = new GameObject();
		this.mover.name = "Mover";
		this.mover.transform.parent = transform;
		this.mover.transform.localPosition = Vector3.zero;
		this.mover.transform.localRotation = Quaternion.identity;
		this.mover.transform.localScale = Vector3.one;

		// By default we see the first item in every case, we must do stuff a bit different for certain directions.
		if (this.direction == DIRECTION.BtoT_RtoL)
		{
			this.scrollPos = 1;
		}
		
		this.SetFullBounds();
		this.SetFocusZoneBounds();
	}

	private void SetFullBounds()
	{
		if (GetComponent<Collider>())
		{
            // Collider.bounds is the world-space axis-aligned box, so a rotated or scaled list
            // yields the size of that enclosing box.
            this.dragableArea = new Vector2(Mathf.Abs(GetComponent<Collider>().bounds.max.x - GetComponent<Collider>().bounds.min.x),
                                            Mathf.Abs(GetComponent<Collider>().bounds.max.y - GetComponent<Collider>().bounds.min.y));
            this.viewableArea = dragableArea;
		}
		else
		{
			DebugMuffin.LogError("You need to add a collider to the scrollList, to represent its bounds");
		}
	}

	private void SetFocusZoneBounds()
	{
		if (focusZoneCollider)
		{
            this.focusZoneArea = new Vector2(Mathf.Abs(focusZoneCollider.bounds.max.x - focusZoneCollider.bounds.min.x),
                                             Mathf.Abs(focusZoneCollider.bounds.max.y - focusZoneCollider.bounds.min.y));
		}
		else
		{
			DebugMuffin.LogError("You need to add a child collider to the scrollList, to represent its focus zone bounds");
		}
	}

    private void Awake()
    {
        // The mover must exist before preset items are inserted, because InsertItem parents every
        // item to it. The bounds must also be known before any positions are computed.
        InitializeMoverAndBounds();
        InitializePresetItems();
    }

	/// <summary>
	/// Initializes the preset items.
	/// </summary>
	private void InitializePresetItems()
	{
		// This runs from Awake and from the first InsertItem. m_started is set before any items
		// are added, so the nested InsertItem calls don't re-enter.
		if (this.m_started)
		{
			return;
		}
		this.m_started = true;
		
		// Primed so Update's first timeDelta is not measured from 0.
		this.lastTime = Time.realtimeSinceStartup;
		this.cachedPos = transform.position;
		this.cachedRot = transform.rotation;
		this.cachedScale = transform.lossyScale;
		
		this.CalcClippingRect();

		if (this.GetComponent<Collider>() == null && this.touchScroll)
		{
			// Add a raycast backside to the scroll list so that the user can drag items in the scrolling area.
			BoxCollider backgroundCollider = (BoxCollider)this.gameObject.AddComponent(typeof(BoxCollider));
			// Same size as the viewport and 0.001 thick, offset backgroundColliderOffset along the
			// list's local forward axis.
			backgroundCollider.size = new Vector3(viewableArea.x, viewableArea.y, 0.001f);
            backgroundCollider.center = Vector3.forward * backgroundColliderOffset;
			// A trigger, so it has no physical response.
			backgroundCollider.isTrigger = true;
		}

		if (this.sceneItems.Length > 0)
		{
			for (int i = 0; i < this.sceneItems.Length; i++)
			{
				if (this.sceneItems[i] != null)
				{
					this.AddItem(this.sceneItems[i]);
				}
			}

			this.FocusItems(true);
		}

		for (int i = 0; i < this.prefabItems.Length; i++)
		{
			if (this.prefabItems[i] != null)
			{
				if (prefabItems[i].item == null)
				{
					// An entry without its own prefab reuses the first entry's prefab. If that is
					// empty too, the entry is skipped.
					if (prefabItems[0].item != null)
					{
						// Allow the copy paste of prefabs without actually using a loaded prefab.
						CreateItem(prefabItems[0].item, prefabItems[i].itemText == string.Empty ? null : prefabItems[i].itemText);
					}
				}
				else
				{
					// Empty text maps to null, which leaves the prefab's own text untouched in
					// InsertItem.
					CreateItem(prefabItems[i].item, prefabItems[i].itemText == string.Empty ? null : prefabItems[i].itemText);	
				}
			}
		}
	}

	protected void CalcClippingRect()
	{
		// The three points are the viewport's top-left, top-right and bottom-left corners around
		// the list's origin, taken to world space below.
		this.clientClippingRect.FromPoints(new Vector3(-viewableArea.x * 0.5f, viewableArea.y * 0.5f),
										   new Vector3(viewableArea.x * 0.5f, viewableArea.y * 0.5f),
			                               new Vector3(-viewableArea.x * 0.5f, -viewableArea.y * 0.5f));

        clientClippingRect.MultFast(transform.localToWorldMatrix);
	}

	/// <summary>
	/// Scrolls to position.
	/// </summary>
	/// <param name='pos'>
	/// A position between 0 and 1 that represents the position of the scroll bar. To convert to inches, set to pos * <see cref="ContentExtents"/>, when settings you can use <see cref="ContentExtents"/> as well.
	/// </param>
	protected void ScrollListTo_Internal(float pos, bool firstInit)
	{
		// A NaN position is dropped without moving anything; 0 / 0 from mapping an item number
		// over a one-item list is one such case.
		if (float.IsNaN(pos))
			return;

		float space;

		if (this.orientation == ORIENTATION.VERTICAL)
		{
			space = contentExtents + spacingAtEnds - viewableArea.y;
			float dir = this.direction == DIRECTION.TtoB_LtoR ? 1.0f : -1.0f;

			// Clamp(space, 0, space) yields 0 whenever the content fits (space < 0), so the mover
			// stays put and pos has no effect. Otherwise the mover travels pos × space. Example:
			// 18.4 content + 4.8 end spacing - 10 view = 13.2, so pos 0.5 moves it 6.6 upward.
			mover.transform.localPosition = Vector3.up * dir * Mathf.Clamp(space, 0, space) * pos;
		}
		else
		{
			space = contentExtents + spacingAtEnds - viewableArea.x;
            float dir = this.direction == DIRECTION.TtoB_LtoR ? -1.0f : 1.0f;

			// Same rule horizontally. For TtoB_LtoR the mover goes toward negative x, so later
			// items come in from the right.
			mover.transform.localPosition = Vector3.right * dir * Mathf.Clamp(space, 0, space) * pos;
		}

		// internal bookkeeping
		this.scrollPos = pos;

		this.ClipItems();

		// Check if there is a focused item.
		this.FocusItems(firstInit);
	}

	/// <summary>
	/// Scrolls to position.
	/// </summary>
	/// <param name='pos'>
	/// A position between 0 and 1 that represents the position of the scroll bar. To convert to inches, set to pos * <see cref="ContentExtents"/>, when settings you can use <see cref="ContentExtents"/> as well.
	/// </param>
	public void ScrollListTo(float pos)
	{
		scrollInertia = 0;
		scrollDelta = 0;
		ScrollListTo_Internal(pos, true);
	}

	/// <summary>
	/// Gets the current scroll position. This is not measured in pixels, but as an offset with a value between 0 and 1. To convert to inches, multiply the value with <see cref="ContentExtents"/>.
	/// </summary>
	/// <value>
	/// A float between 0 and 1.
	/// </value>
	/// <seealso cref="ContentExtents"/>
	public float ScrollPosition
	{
		get
		{
			return scrollPos;
		}
		set
		{
			ScrollListTo(value);
		}
	}
	
	/// <summary>
	/// Insert an item in the list at the specified position.
	/// </summary>
	/// <param name='item'>
	/// A <see cref="ScrollListItem"/> that should be inserted.
	/// </param>
	/// <param name='position'>
	/// The position that the item should be inserted at in the item list.
	/// </param>
	public void InsertItem(ScrollListItem item, int position)
	{
		this.InsertItem(item, position, null);
	}

	/// <summary>
	/// Insert an item in the list at the specified position with a specified material and item text.
	/// </summary>
	/// <param name='item'>
	/// A <see cref="ScrollListItem"/> that should be inserted.
	/// </param>
	/// <param name='position'>
	/// The position that the item should be inserted at in the item list.
	/// </param>
	/// <param name='text'>
	/// An item string to associate with the item.
	/// </param>
	/// <param name='material'>
	/// A material used for the preview of the scroll list item.
	/// </param>
	public void InsertItem(ScrollListItem item, int position, string text, Material material)
	{
		InsertItem(item, position, text);
		item.thumbImage.material = material;
	}
	
	/// <summary>
	/// Insert an item in the list at the specified position.
	/// </summary>
	/// <param name='item'>
	/// The <see cref="ScrollListItem"/> that should be inserted in the list.
	/// </param>
	/// <param name='position'>
	/// The position that the item should be inserted at in the items list.
	/// </param>
	/// <param name='text'>
	/// An item string to associate with the item.
	/// </param>
	public void InsertItem(ScrollListItem item, int position, string text)
	{
        // Ensures preset items are added first, so they precede this item in the list.
        if (!m_started)
		{
			this.InitializePresetItems();
		}
		
		item.Initialize();
		this.InitializeItemSpacing(item);
		if (this.activateWhenAdding)
		{
			item.Show();
		}
		
		// set the mover to parent of new item
		item.transform.parent = this.mover.transform;
		item.transform.localPosition = Vector3.zero;

		if (text != null)
		{
            item.ItemTextMesh.SetText(text, true);
		}

		// need to do this since keyboards can add text at runtime and we need to
		// get the extents correct
		item.FindOuterEdges();
		
		// Out-of-range positions are clamped: a negative position inserts at the front, and
		// anything past the end appends.
		position = Mathf.Clamp(position, 0, items.Count);
		// Appending is incremental: only this item is placed, relative to the last one. Any other
		// position re-lays out every item through PositionItems.
		if (position == items.Count)
		{
			// add item to list indices
			ScrollListItem lastItem;
			float xPos = 0, yPos = 0;

			// this will increase the contentExtents by the height of the item plus the spacing.
			// Needs to be calculated in the if method structure below because the localPosition of the item has to be set first.
			float updateContentExtents = 0;

			bool changeSpan = false;

			// do things different for horizontal vs. vertical layout
			if (this.orientation == ORIENTATION.HORIZONTAL)
			{
				if (items.Count > 0)
				{
					changeSpan = true;
					// we have an item that came before us
					lastItem = items[items.Count - 1];

					// we set the x position to be relative to the last item
					// by default it will be relative in 0 span
					if (this.direction == DIRECTION.TtoB_LtoR)
					{
						// The new item's left edge goes itemSpacing past the last item's right
						// edge. Example: last item at x 2 with right edge +2, spacing 0.8 and a
						// new left edge of -2 give 2 + 2 + 0.8 + 2 = 6.8.
						xPos = lastItem.transform.localPosition.x + lastItem.BottomRightEdge.x + itemSpacing -
							item.TopLeftEdge.x;
					}
					else
					{
						xPos = lastItem.transform.localPosition.x - lastItem.BottomRightEdge.x - itemSpacing +
							item.TopLeftEdge.x;
					}
				}
				else
				{
					if (spacingAtEnds > 0) changeSpan = true;
					// we are the first item (oragainst left edge)
					if (this.direction == DIRECTION.TtoB_LtoR)
					{
						// First item: its left edge sits spacingAtEnds inside the viewport's left
						// edge.
						xPos = viewableArea.x * -0.5f - item.TopLeftEdge.x + spacingAtEnds;
					}
					else
					{
						xPos = viewableArea.x * 0.5f - item.BottomRightEdge.x - spacingAtEnds;
					}
				}

				// align how we held at the start, to center / right / left
				switch (this.alignment)
				{
					case ALIGNMENT.CENTER:
						yPos = 0;
						break;
					case ALIGNMENT.LEFT_TOP:
						yPos = viewableArea.y * 0.5f - item.TopLeftEdge.y;
						break;
					case ALIGNMENT.RIGHT_BOTTOM:
						yPos = viewableArea.y * -0.5f - item.BottomRightEdge.y;
						break;
				}

				// The first item adds itemSpacing only when spacingAtEnds > 0. Together with the
				// spacingAtEnds - itemSpacing from InitializeItemSpacing, this gives width +
				// spacingAtEnds, which matches PositionHorizontally for a single item.
				updateContentExtents = item.BottomRightEdge.x - item.TopLeftEdge.x +
					(changeSpan ? itemSpacing : 0);
			}
			else
			{
				if (items.Count > 0)
				{
					changeSpan = true;
					// we have an item that came before us
					lastItem = items[items.Count - 1];

					// we set the y position to be relative to the last item
					// by default it will be relative in 0 span
					if (this.direction == DIRECTION.TtoB_LtoR)
					{
						// Items run downward: the new item's top edge goes itemSpacing below the
						// last item's bottom edge.
						yPos = lastItem.transform.localPosition.y + lastItem.BottomRightEdge.y - itemSpacing -
							item.TopLeftEdge.y;
					}
					else
					{
						yPos = lastItem.transform.localPosition.y - lastItem.BottomRightEdge.y + itemSpacing +
							item.TopLeftEdge.y;
					}
				}
				else
				{
					if (spacingAtEnds > 0) changeSpan = true;
					// we are the first item (or against bottom/top edge)
					if (this.direction == DIRECTION.TtoB_LtoR)
					{
						yPos = viewableArea.y * 0.5f - item.TopLeftEdge.y - spacingAtEnds;
					}
					else
					{
						yPos = viewableArea.y * -0.5f - item.BottomRightEdge.y + spacingAtEnds;
					}
				}

				// align how we held at the start, to center / right / left
				switch (this.alignment)
				{
					case ALIGNMENT.CENTER:
						xPos = 0;
						break;
					case ALIGNMENT.LEFT_TOP:
						xPos = viewableArea.x * -0.5f - item.TopLeftEdge.x;
						break;
					case ALIGNMENT.RIGHT_BOTTOM:
						xPos = viewableArea.x * 0.5f - item.BottomRightEdge.x;
						break;
				}

				updateContentExtents = item.TopLeftEdge.y - item.BottomRightEdge.y +
					(changeSpan ? itemSpacing : 0);
			}

			item.transform.localPosition = new Vector3(xPos, yPos);
			
			// set index
			item.Index = items.Count;
			
			// Add the item to the list / rearrange
			items.Add(item);
			// Extents must grow before clipping, so the scroll position is rescaled to the new
			// span first.
			this.UpdateContentExtents(updateContentExtents);
			this.ClipItems();
		}
		else
		{
			// if we are not adding the item at the end
			items.Insert(position, item);
			this.PositionItems();
		}

		// Runs with firstInit true, so adding items never plays the scroll sound or sets the
		// controller highlight.
		this.FocusItems(true);
	}

	/// <summary>
	/// Adds an item to the list, which is represented by a GameObject containing a component that is derived from ListItem.
	/// </summary>
	/// <remarks>Should not be called from outside.</remarks>
	/// <param name="itemGO">The item that should be inserted in the list.</param>
    public void AddItem(GameObject itemGO)
    {
        ScrollListItem item = (ScrollListItem)itemGO.GetComponent(typeof(ScrollListItem));
        if (item == null)
        {
            DebugMuffin.LogWarning("GameObject \"" + itemGO.name + "\" does not contain any list item component " +
                               "suitable to be added to scroll list \"" + name + "\".");
            return;
        }

        AddItem(item, null);

        // Set proper hide on first item
        if (this.orientation == ORIENTATION.HORIZONTAL && this.direction == DIRECTION.TtoB_LtoR)
        {
            item.OnExitFocusZoneRight();
        }
    }

	/// <summary>
	/// Adds an item to the existing list of items.
	/// </summary>
	/// <param name="item">The <see cref="ScrollListItem"/> that should be inserted.</param>
	/// <seealso cref="CreateItem(GameObject)"/>
	public void AddItem(ScrollListItem item)
	{
		AddItem(item, null);
	}

	/// <summary>
	/// Adds and item to the existing list of items with the specified item string.
	/// </summary>
	/// <param name="item">The <see cref="ScrollListItem"/> that should be inserted.</param>
	/// <param name="text">An item string to associate with the item.</param>
	/// <seealso cref="CreateItem(GameObject, string)"/>
	public void AddItem(ScrollListItem item, string text)
	{
		InsertItem(item, items.Count, text);
	}

	/// <summary>
	/// Creates an item from the specified prefab and adds it to the list.
	/// </summary>
	/// <param name="prefab">The prefab to use for the creation of the item.</param>
	/// <returns>The <see cref="ScrollListItem" /> that was created.</returns>
	public ScrollListItem CreateItem(GameObject prefab)
	{
		return CreateItem(prefab, items.Count, null);
	}

	/// <summary>
	/// Creates an item from the specified prefab with a string.
	/// </summary>
	/// <param name="prefab">The prefab to use for the creation of the item.</param>
	/// <param name="text">An item string to associate with the item.</param>
	/// <returns>The <see cref="ScrollListItem" /> that was created.</returns>
	public ScrollListItem CreateItem(GameObject prefab, string text)
	{
		return CreateItem(prefab, items.Count, text);
	}

	/// <summary>
	/// Create an item and insert it in the list at the specified position.
	/// </summary>
	/// <param name="prefab">
	/// A prefab that should be used for instantiation.
	/// </param>
	/// <param name="position">
	/// The position that the item should be inserted at.
	/// </param>
	/// <returns>
	/// The <see cref="ScrollListItem"/> that was created.
	/// </returns>
	public ScrollListItem CreateItem(GameObject prefab, int position)
	{
		return CreateItem(prefab, position, null);
	}
	
	/// <summary>
	/// Create an item and insert it in the list at the specified position.
	/// </summary>
	/// <param name="prefab">
	/// A prefab that should be used for instantiation.
	/// </param>
	/// <param name="position">
	/// The position that the item should be inserted at.
	/// </param>
	/// <param name="text">
	/// An item string to associate with the item.
	/// </param>
	/// <returns>
	/// The <see cref="ScrollListItem"/> that was created.
	/// </returns>
	public ScrollListItem CreateItem(GameObject prefab, int position, string text)
	{
		GameObject newItemGo = (GameObject)GameObject.Instantiate(prefab);

		ScrollListItem item = (ScrollListItem)newItemGo.GetComponent(typeof(ScrollListItem));

		InsertItem(item, position, text);
		return item;
	}

	/// <summary>
	/// Create an item and insert it in the list at the position specified with the text and specific material.
	/// </summary>
	/// <param name="prefab">
	/// A prefab that should be used for instantiation.
	/// </param>
	/// <param name="position">
	/// The position that the item should be inserted at.
	/// </param>
	/// <param name="text">
	/// An item string to associate with the item.
	/// </param>
	/// <param name="material">
	/// The material to use.
	/// </param>
	/// <returns>The <see cref="ScrollListItem"/> that was created.</returns>
	public ScrollListItem CreateItem(GameObject prefab, int position, string text, Material material)
	{
		GameObject newItemGo = (GameObject)GameObject.Instantiate(prefab);
        newItemGo.AddNewTextMeshesToLanguageUpdates();

        newItemGo.name += text;

		ScrollListItem item = (ScrollListItem)newItemGo.GetComponent(typeof(ScrollListItem));

		InsertItem(item, position, text, material);
		return item;
	}
	
	/// <summary>
	/// Recalculates content extents, new scroll bar and item bounds.
	/// </summary>
	protected void UpdateContentExtents(float change)
	{
        float sOld, sCur;

        float sAddSpace = 0;
        if (change > 0) sAddSpace = spacingAtEnds;
		
		// get scroll area and clip against it
		contentExtents += change;
		
        if (this.orientation == ORIENTATION.HORIZONTAL)
        {
            sOld = contentExtents - change + sAddSpace - viewableArea.x;
            sCur = contentExtents + sAddSpace - viewableArea.x;
            // scrollMax is half a viewport expressed as a fraction of the scrollable span, and it
            // bounds rubber-banding at both ends. Example: viewable 10 with content plus end
            // spacing 30 gives 10 / (30 - 10) × 0.5 = 0.25.
            scrollMax = viewableArea.x / (contentExtents + sAddSpace - this.viewableArea.x) * 0.5f;
		}
		else
		{
            sOld = contentExtents - change + sAddSpace - viewableArea.y;
            sCur = contentExtents + sAddSpace - viewableArea.y;
            scrollMax = viewableArea.y / (contentExtents + sAddSpace - this.viewableArea.y) * 0.5f;
		}
		
		// Keeps the same absolute offset when the span changes. Example: old span 20, new span 25,
		// position 0.5 becomes 20 × 0.5 / 25 = 0.4, which is still 10 units scrolled. The result
		// is clamped to [0, 1], so any over-scroll is dropped here.
		ScrollListTo_Internal(Mathf.Clamp01(sOld * scrollPos / sCur), true);
	}

	/// <summary>
	/// Gets the y-value of an item for vertical centered alignment. - All items have the same y-value when they are centered.
	/// </summary>
	/// <param name="item">Item.</param>
	protected float GetYCentered(ScrollListItem item)
	{
		return 0;
	}

	/// <summary>
	/// Gets the y-value of an item for vertical top alignment.
	/// </summary>
	/// <param name="item">Item.</param>
	protected float GetYAlignTop(ScrollListItem item)
	{
		return viewableArea.y * 0.5f - item.TopLeftEdge.y;
	}

	/// <summary>
	/// Gets the y-value of an item for vertical bottom alignment.
	/// </summary>
	/// <param name="item">Item.</param>
	protected float GetYAlignBottom(ScrollListItem item)
	{
		return viewableArea.y * (-0.5f) - item.BottomRightEdge.y;
	}

	/// <summary>
	/// Gets the x-value of an item for horizontal centered alignment.
	/// </summary>
	/// <param name="item">Item.</param>
	protected float GetXCentered(ScrollListItem item)
	{
		return 0;
	}
	
	/// <summary>
	/// Gets the x-value of an item for horizontal left alignment.
	/// </summary>
	/// <param name="item">Item.</param>
	protected float GetXAlignLeft(ScrollListItem item)
	{
		return viewableArea.x * (-0.5f) - item.TopLeftEdge.x;
	}
	
	/// <summary>
	/// Gets the x-value of an item for horizontal right alignment.
	/// </summary>
	/// <param name="item">Item.</param>
	protected float GetXAlignRight(ScrollListItem item)
	{
		return viewableArea.x * 0.5f - item.BottomRightEdge.x;
	}
	
	/// <summary>
	/// Inserts the items with proper spacing and offsets.
	/// </summary>
	public void PositionItems()
	{
		if (this.orientation == ORIENTATION.HORIZONTAL)
		{
			PositionHorizontally(false);
		}
		else
		{
			PositionVertically(false);	
		}
		
		// A change of 0 recomputes scrollMax and rescales the position for the new extents without
		// adding to them.
		this.UpdateContentExtents(0);
		
		this.ClipItems();
		this.FocusItems(true);
	}
	
	/// <summary>
	/// Recalculates the positions of all items. Use this function when you manually change sizes of items after
	/// adding them to the list.
	/// </summary>
	public void RepositionItems()
	{
		if (this.orientation == ORIENTATION.HORIZONTAL)
		{
			PositionHorizontally(true);
		}
		else
		{
			PositionVertically(true);	
		}
		
		this.UpdateContentExtents(0);
		
		this.ClipItems();
		this.FocusItems(true);
	}
	
	/// <summary>
	/// Helper function. Prevents code duplication and decision structure duplication inside of the PositionItems() function.
	/// </summary>
	/// <param name="updateExtents">
	/// Should the item outer edges be recalculated?
	/// - Might be necessary when the user drags items into the scene and / or the hierarchy and then presses the "Position Items" button.
	/// </param>
	protected void PositionHorizontally(bool updateExtents)
	{
		contentExtents = 0;
		float offset;
        ItemAlignmentDel yAlignFunc;

		switch (this.alignment)
		{
			case ALIGNMENT.CENTER:
				yAlignFunc = GetYCentered;
				break;
			case ALIGNMENT.LEFT_TOP:
				yAlignFunc = GetYAlignTop;
				break;
			case ALIGNMENT.RIGHT_BOTTOM:
				yAlignFunc = GetYAlignBottom;
				break;
			default:
				yAlignFunc = GetYCentered;
				break;
		}

		if (this.direction == DIRECTION.TtoB_LtoR)
		{
			// Lays items left to right, starting spacingAtEnds inside the viewport's left edge.
			// Each step advances by the item's width plus itemSpacing.
			offset = viewableArea.x * -0.5f + spacingAtEnds;

			for (int i = 0; i < items.Count; i++)
			{
				if (updateExtents)	items[i].FindOuterEdges();
				items[i].transform.localPosition =
					new Vector3(offset - items[i].TopLeftEdge.x, yAlignFunc.Invoke(items[i]));
				contentExtents += items[i].BottomRightEdge.x - items[i].TopLeftEdge.x + itemSpacing;

				offset += items[i].BottomRightEdge.x - items[i].TopLeftEdge.x + itemSpacing;
				// Index is rewritten on every layout, which keeps it equal to list position after
				// inserts and removals.
				items[i].Index = i;
			}
		}
		else
		{
			offset = viewableArea.x * 0.5f - spacingAtEnds;

			for (int i = 0; i < items.Count; i++)
			{
				if (updateExtents) items[i].FindOuterEdges();
				items[i].transform.localPosition =
					new Vector3(offset - items[i].BottomRightEdge.x, yAlignFunc.Invoke(items[i]));
				contentExtents += items[i].BottomRightEdge.x - items[i].TopLeftEdge.x + itemSpacing;

				offset -= items[i].BottomRightEdge.x - items[i].TopLeftEdge.x + itemSpacing;
				items[i].Index = i;
			}
		}

		// contentExtents ends as the sum of widths, plus (n - 1) spacings, plus one spacingAtEnds.
		// Example: three items 4 wide, spacing 0.8 and ends 4.8 give 12 + 1.6 + 4.8 = 18.4. When
		// spacingAtEnds is 0, the trailing itemSpacing stays in.
		if(spacingAtEnds > 0) contentExtents += spacingAtEnds - itemSpacing;

        HideItemsFarFromSelectedItem();
	}
	
	/// <summary>
	/// Helper function. Prevents code duplication and decision structure duplication inside of the PositionItems() function.
	/// </summary>
	/// <param name="updateExtents">
	/// Should the item outer edges be recalculated?
	/// - Might be necessary when the user drags items into the scene and / or the hierarchy and then presses the "Position Items" button.
	/// </param>
	protected void PositionVertically(bool updateExtents)
	{
		contentExtents = 0;
		float offset;
        ItemAlignmentDel xAlignFunc;

		switch (this.alignment)
		{
			case ALIGNMENT.CENTER:
				xAlignFunc = GetXCentered;
				break;
			case ALIGNMENT.LEFT_TOP:
				xAlignFunc = GetXAlignLeft;
				break;
			case ALIGNMENT.RIGHT_BOTTOM:
				xAlignFunc = GetXAlignRight;
				break;
			default:
				xAlignFunc = GetXCentered;
				break;
		}

		if (this.direction == DIRECTION.TtoB_LtoR)
		{
			// Vertical layout starts spacingAtEnds below the viewport's top edge and steps
			// downward by height plus itemSpacing.
			offset = viewableArea.y * 0.5f - spacingAtEnds;

			for (int i = 0; i < items.Count; i++)
			{
				if (updateExtents)	items[i].FindOuterEdges();
				items[i].transform.localPosition =
					new Vector3(xAlignFunc.Invoke(items[i]), offset - items[i].TopLeftEdge.y);
				contentExtents += items[i].TopLeftEdge.y - items[i].BottomRightEdge.y + itemSpacing;

				offset -= items[i].TopLeftEdge.y - items[i].BottomRightEdge.y + itemSpacing;
				items[i].Index = i;
			}
		}
		else
		{
			offset = viewableArea.y * -0.5f + spacingAtEnds;

			for (int i = 0; i < items.Count; i++)
			{
				if (updateExtents) items[i].FindOuterEdges();
				items[i].transform.localPosition =
					new Vector3(xAlignFunc.Invoke(items[i]), offset - items[i].BottomRightEdge.y);
				contentExtents += items[i].TopLeftEdge.y - items[i].BottomRightEdge.y + itemSpacing;

				offset += items[i].TopLeftEdge.y - items[i].BottomRightEdge.y + itemSpacing;
				items[i].Index = i;
			}
		}

		if(spacingAtEnds > 0) contentExtents += spacingAtEnds - itemSpacing;
	}

    protected void ClipItems()
    {
        // In coverFlow mode clipping is skipped entirely, and HideItemsFarFromSelectedItem decides
        // visibility instead.
        if (this.mover == null || items.Count < 1 || !clipContents || coverFlow) return;

        ScrollListItem firstVisItem = null;
        ScrollListItem lastVisItem = null;

        if (this.orientation == ORIENTATION.HORIZONTAL)
        {
            float moverXPos = mover.transform.localPosition.x;
            // Viewport edges expressed in mover-local coordinates, i.e. where an item's own x must
            // fall to be visible.
            float clipMin = viewableArea.x * -0.5f - moverXPos; // as local coord in the list
            float clipMax = viewableArea.x * 0.5f - moverXPos; // as local coord in the list
            
            // Starting guess for the first visible item, assuming items spread evenly over the
            // scroll range: 11 items at position 0.55 give index 5. Clamp01 keeps the index valid
            // during over-scroll. The walk from here makes uneven sizes cost only extra steps.
            int test = (int)(((float)(items.Count - 1)) * Mathf.Clamp01(scrollPos));
            float itemxpos;

            if(direction == DIRECTION.TtoB_LtoR)
            {
                itemxpos = items[test].transform.localPosition.x;

                if (items[test].BottomRightEdge.x + itemxpos >= clipMin)
                {
                    --test;

                    for (; test > -1; --test)
                    {
                        itemxpos = items[test].transform.localPosition.x;

                        if (items[test].BottomRightEdge.x + itemxpos < clipMin)
                            break;
                    }

                    // The backward walk stops at the first item lying fully before the view, or at
                    // -1. The item after it is therefore the first visible one.
                    firstVisItem = items[test + 1];
                }
                else
                {
                    for (; test < items.Count; ++test)
                    {
                        itemxpos = items[test].transform.localPosition.x;

                        if (items[test].BottomRightEdge.x + itemxpos >= clipMin)
                        {
                            firstVisItem = items[test];
                            break;
                        }
                    }
                }

                // Items after the first are shown up to and including the first one whose far edge
                // reaches the opposite viewport edge.
                if (firstVisItem != null)
                {
                    tempVisItems.Add(firstVisItem);
                    firstVisItem.Show();

				    itemxpos = firstVisItem.transform.localPosition.x;
				    if (firstVisItem.BottomRightEdge.x + itemxpos < clipMax)
				    {
				    	
					    test = firstVisItem.Index + 1;
					    for (; test < items.Count; ++test)
					    {
						    itemxpos = items[test].transform.localPosition.x;
						    
						    if (items[test].BottomRightEdge.x + itemxpos >= clipMax)
						    {
							    items[test].Show();
							    tempVisItems.Add(items[test]);
							    break;
						    }

						    items[test].Show();
							tempVisItems.Add(items[test]);
					    }
				    }
			    }
            }
            else
            {
                itemxpos = items[test].transform.localPosition.x;

                if (items[test].TopLeftEdge.x + itemxpos <= clipMax)
                {
                    --test;

                    for (; test > -1; --test)
                    {
                        itemxpos = items[test].transform.localPosition.x;

                        if (items[test].TopLeftEdge.x + itemxpos > clipMax)
                            break;
                    }

                    firstVisItem = items[test + 1];
                }
                else
                {
                    for (; test < items.Count; ++test)
                    {
                        itemxpos = items[test].transform.localPosition.x;

                        if (items[test].TopLeftEdge.x + itemxpos <= clipMax)
                        {
                            firstVisItem = items[test];
                            break;
                        }
                    }
                }

                if (firstVisItem != null)
                {
                    tempVisItems.Add(firstVisItem);
                    firstVisItem.Show();

				    itemxpos = firstVisItem.transform.localPosition.x;
				    if (firstVisItem.TopLeftEdge.x + itemxpos > clipMin)
				    {
				    	
					    test = firstVisItem.Index + 1;
					    for (; test < items.Count; ++test)
					    {
						    itemxpos = items[test].transform.localPosition.x;
						    
						    if (items[test].TopLeftEdge.x + itemxpos <= clipMin)
						    {
							    items[test].Show();
							    tempVisItems.Add(items[test]);
							    break;
						    }

						    items[test].Show();
							tempVisItems.Add(items[test]);
					    }
				    }
			    }
            }
        }
        else
        {
            float moverYPos = mover.transform.localPosition.y;
			// In vertical mode clipMin is the top edge (larger y) and clipMax the bottom, because
			// items run downward from the top.
			float clipMin = viewableArea.y * 0.5f - moverYPos; // as local coord in the list
			float clipMax = viewableArea.y * -0.5f - moverYPos; // as local coord in the list
			
			int test = (int)(((float)(items.Count - 1)) * Mathf.Clamp01(scrollPos));
			float itemypos;

            if (direction == DIRECTION.TtoB_LtoR)
            {
                itemypos = items[test].transform.localPosition.y;

                if (items[test].BottomRightEdge.y + itemypos <= clipMin)
                {
                    --test;

                    for (; test > -1; --test)
                    {
                        itemypos = items[test].transform.localPosition.y;

                        if (items[test].BottomRightEdge.y + itemypos > clipMin)
                            break;
                    }

                    firstVisItem = items[test + 1];
                }
                else
                {
                    for (; test < items.Count; ++test)
                    {
                        itemypos = items[test].transform.localPosition.y;

                        if (items[test].BottomRightEdge.y + itemypos <= clipMin)
                        {
                            firstVisItem = items[test];
                            break;
                        }
                    }
                }

                if (firstVisItem != null)
                {
                    tempVisItems.Add(firstVisItem);
                    firstVisItem.Show();

				    itemypos = firstVisItem.transform.localPosition.y;
				    if (firstVisItem.BottomRightEdge.y + itemypos > clipMax)
				    {
				    	
					    test = firstVisItem.Index + 1;
					    for (; test < items.Count; ++test)
					    {
						    itemypos = items[test].transform.localPosition.y;
						    
						    if (items[test].BottomRightEdge.y + itemypos <= clipMax)
						    {
							    items[test].Show();
							    tempVisItems.Add(items[test]);
							    break;
						    }

						    items[test].Show();
							tempVisItems.Add(items[test]);
					    }
				    }
			    }
            }
            else
            {
                itemypos = items[test].transform.localPosition.y;

                if (items[test].TopLeftEdge.y + itemypos >= clipMax)
                {
                    --test;

                    for (; test > -1; --test)
                    {
                        itemypos = items[test].transform.localPosition.y;

                        if (items[test].TopLeftEdge.y + itemypos < clipMax)
                            break;
                    }

                    firstVisItem = items[test + 1];
                }
                else
                {
                    for (; test < items.Count; ++test)
                    {
                        itemypos = items[test].transform.localPosition.y;

                        if (items[test].TopLeftEdge.y + itemypos >= clipMax)
                        {
                            firstVisItem = items[test];
                            break;
                        }
                    }
                }

                if (firstVisItem != null)
                {
                    tempVisItems.Add(firstVisItem);
                    firstVisItem.Show();

				    itemypos = firstVisItem.transform.localPosition.y;
				    if (firstVisItem.TopLeftEdge.y + itemypos < clipMin)
				    {
				    	
					    test = firstVisItem.Index + 1;
					    for (; test < items.Count; ++test)
					    {
						    itemypos = items[test].transform.localPosition.y;
						    
						    if (items[test].TopLeftEdge.y + itemypos >= clipMin)
						    {
							    items[test].Show();
							    tempVisItems.Add(items[test]);
							    break;
						    }

						    items[test].Show();
							tempVisItems.Add(items[test]);
					    }
				    }
			    }
            }
        }

        // When nothing intersects the view, the previous visible run is left as it is and nothing
        // is hidden.
        if (firstVisItem == null)
            return;
        
        lastVisItem = tempVisItems[tempVisItems.Count - 1]; // Last visible item, locally


        // Hides only items of the old visible run that fall outside the new one. Both runs are in
        // ascending Index order, so trimming from each end suffices. Fully disjoint runs hide
        // everything old.
        if (visibleItems.Count > 0)
        {
            // Check if one list's range is a subrange within the other list's set of items
            if (visibleItems[0].Index > lastVisItem.Index || visibleItems[visibleItems.Count - 1].Index < firstVisItem.Index)
            {
                for (int i = 0; i < visibleItems.Count; ++i)
                    visibleItems[i].Hide();
            }
            else
            {
                for (int i = 0; i < visibleItems.Count; ++i)
                {
                    if (visibleItems[i].Index < firstVisItem.Index)
                        visibleItems[i].Hide();
                    else
                        break;
                }

                for (int i = visibleItems.Count - 1; i > -1; --i)
                {
                    if (visibleItems[i].Index > lastVisItem.Index)
                        visibleItems[i].Hide();
                    else
                        break;
                }
            }
        }

		// Double buffer: the freshly built run becomes visibleItems, and the old list is cleared
		// for reuse instead of allocating per scroll step.
		List<ScrollListItem> swapItems = visibleItems;
		visibleItems = tempVisItems;
		tempVisItems = swapItems;

        tempVisItems.Clear();
    }

    private void HideItemsFarFromSelectedItem()
    {
        // Only the selected item and its direct neighbours stay shown. Example: selecting index 5
        // of 10 hides 0–3 and 7–9, and shows 4 (exited left) and 6 (exited right).
        if(SelectedItem != null && coverFlow)
        {
            int selectedItemIndex = SelectedItem.Index;

            if (selectedItemIndex >= 2)
            {
                for (int i = 0; i <= selectedItemIndex - 2; ++i)
                {
                    items[i].Hide();
                }
            }

            if (selectedItemIndex <= Count - 2)
            {
                for (int i = selectedItemIndex + 2; i < Count; ++i)
                {
                    items[i].Hide();
                }
            }

            if(selectedItemIndex >= 1)
            {
                items[selectedItemIndex - 1].Show();
                items[selectedItemIndex - 1].OnExitFocusZoneLeft();
            }

            if (selectedItemIndex < Count - 1)
            {
                items[selectedItemIndex + 1].Show();
                items[selectedItemIndex + 1].OnExitFocusZoneRight();
            }

            SelectedItem.Show();
        }
    }

	/// <summary>
	/// Finds the focused item in the list - the item that is in the middle of the list.
	/// </summary>
	protected void FocusItems(bool firstInit)
	{
		// Try early outs.
		if (this.mover == null || items.Count < 1)
		{
			return;
		}
		
		ScrollListItem focusedItem = null;

		if (this.orientation == ORIENTATION.HORIZONTAL)
		{
			float moverXPos = this.mover.transform.localPosition.x;
			// The focus zone is measured like the viewport but with focusZoneArea, which stays 1 ×
			// 1 when no focus collider was found.
			float viewableClipMin = focusZoneArea.x * -0.5f - moverXPos;
			
			float itemxpos;
			float viewableClipMax = focusZoneArea.x * 0.5f - moverXPos;
			
			int testIndex = (int)(((float)(items.Count - 1)) * Mathf.Clamp01(scrollPos));
			
			if (this.direction == DIRECTION.TtoB_LtoR)
			{
				itemxpos = items[testIndex].transform.localPosition.x;
				
				if (items[testIndex].BottomRightEdge.x + itemxpos >= viewableClipMin)
				{
					--testIndex;
					
					for (; testIndex > -1; --testIndex)
					{
						itemxpos = items[testIndex].transform.localPosition.x;
						
						if (items[testIndex].BottomRightEdge.x + itemxpos < viewableClipMin)
							break;
					}
					
					focusedItem = items[testIndex + 1];
				}
				else
				{
					for (; testIndex < items.Count; ++testIndex)
					{
						itemxpos = items[testIndex].transform.localPosition.x;
						
						if (items[testIndex].BottomRightEdge.x + itemxpos >= viewableClipMin)
						{
							focusedItem = items[testIndex];
							break;
						}
					}
				}
			}
			else
			{
				itemxpos = items[testIndex].transform.localPosition.x;
				
				if (items[testIndex].TopLeftEdge.x + itemxpos <= viewableClipMax)
				{
					--testIndex;
					
					for (; testIndex > -1; --testIndex)
					{
						itemxpos = items[testIndex].transform.localPosition.x;
						
						if (items[testIndex].TopLeftEdge.x + itemxpos > viewableClipMax)
							break;
					}
					
					focusedItem = items[testIndex + 1];
				}
				else
				{
					for (; testIndex < items.Count; ++testIndex)
					{
						itemxpos = items[testIndex].transform.localPosition.x;
						
						if (items[testIndex].TopLeftEdge.x + itemxpos <= viewableClipMax)
						{
							focusedItem = items[testIndex];
							break;
						}
					}
				}
			}
		}
		else
		{
			float moverYPos = mover.transform.localPosition.y;
			float viewableClipMax = focusZoneArea.y * 0.5f - moverYPos;
			
			float itemypos;
			float viewableClipMin = focusZoneArea.y * -0.5f - moverYPos;
			
			int testIndex = (int)(((float)(items.Count - 1)) * Mathf.Clamp01(scrollPos));
			
			if (this.direction == DIRECTION.TtoB_LtoR)
			{
				itemypos = items[testIndex].transform.localPosition.y;
				
				if (items[testIndex].BottomRightEdge.y + itemypos <= viewableClipMax)
				{
					--testIndex;
					
					for(; testIndex > -1; --testIndex)
					{
						itemypos = items[testIndex].transform.localPosition.y;
						
						if (items[testIndex].BottomRightEdge.y + itemypos > viewableClipMax)
							break;
					}
					
					focusedItem = items[testIndex + 1];
				}
				else
				{
					for (; testIndex < items.Count; ++testIndex)
					{
						itemypos = items[testIndex].transform.localPosition.y;
						
						if (items[testIndex].BottomRightEdge.y + itemypos <= viewableClipMax)
						{
							focusedItem = items[testIndex];
							break;
						}
					}
				}
			}
			else
			{
				itemypos = items[testIndex].transform.localPosition.y;
				
				if (items[testIndex].TopLeftEdge.y + itemypos >= viewableClipMin)
				{
					--testIndex;
					
					for (; testIndex > -1; --testIndex)
					{
						itemypos = items[testIndex].transform.localPosition.y;
						
						if (items[testIndex].TopLeftEdge.y + itemypos < viewableClipMin)
							break;
					}
					focusedItem = items[testIndex + 1];
				}
				else
				{
					for (; testIndex < items.Count; ++testIndex)
					{
						itemypos = items[testIndex].transform.localPosition.y;
						
						if (items[testIndex].TopLeftEdge.y + itemypos >= viewableClipMin)
						{
							focusedItem = items[testIndex];
							break;
						}
					}
				}
			}
		}

        // Notifications run only when the focused item actually changes, so repeated calls during
        // a drag stay silent.
        if ((focusedItem != null) && (focusedItem != currentFocusedItem))
        {
            if (selectedItemChanged != null)
                selectedItemChanged(focusedItem, EventArgs.Empty);

            //  We need to call this only after the controller/joystick mode has been set up, so we only set it when user scrolls for the controller (not when joystick is connected - never gets called on startup, too)
            if (!firstInit && JoyStickInputHelper.ControllerConnected)
                focusedItem.SetHighlightEnabled(true);

            // Do not play the scroll sound if the list is being initialized, or if there is no sound defined
			if (scrollSound && !firstInit)
				AudioUtils.PlayClipAtPoint(scrollSound, transform.position);

            // focusZoneCollider must be assigned here. The old item's side of the focus zone
            // centre picks its exit animation.
            if(currentFocusedItem != null && !coverFlow)
            {
                float itemXPos = focusZoneCollider.transform.InverseTransformPoint(currentFocusedItem.transform.position).x;

                //  If the item is completely on the right of the screen, make it hide toward the right, else assume
                //  it's on the left.
                if (itemXPos > 0f)
                    currentFocusedItem.OnExitFocusZoneRight();
                else
                    currentFocusedItem.OnExitFocusZoneLeft();
            }

		    // The old item has already been sent out. The new one enters and becomes SelectedItem,
		    // which deselects the previous selection.
		    currentFocusedItem = focusedItem;
            currentFocusedItem.OnEnterFocusZone();
            SelectedItem = currentFocusedItem;
            HideItemsFarFromSelectedItem();
		}
	}

    /// <summary>
    /// Resets the item that is currently focused and reevaluates the focus.
    /// </summary>
    public void ResetFocusedItem()
    {
        // Forgetting the current item makes the next FocusItems treat whatever it finds as new.
        // Events then fire and OnEnterFocusZone runs again, even for the same item.
        if (!coverFlow)
        {
            currentFocusedItem = null;
            FocusItems(true);
        }
    }

	/// <summary>
	/// Marks the item as selected.
	/// </summary>
	public void DidSelect(ScrollListItem item)
	{
		if (selectedItem != null)
			selectedItem.Selected = false;
		selectedItem = item;
		item.Selected = true;
		DidClick(item);
	}
	
	/// <summary>
	/// Notifies the list that an item was clicked *after* the click is verified.
	/// </summary>
	public void DidClick(ScrollListItem item)
	{
		// The method is looked up by name on scriptWithMethodToInvoke.
		if (scriptWithMethodToInvoke != null)
			scriptWithMethodToInvoke.Invoke(methodToInvokeOnSelect, 0.0f);
		if (changeDelegate != null)
			changeDelegate(this);
	}

	public void ListDragged(POINTER_INFO ptr)
	{
		// Also ignored while the smooth scroll coroutine has control disabled.
		if (!this.touchScroll || !controlIsEnabled)
			return;

		if (ptr.inputDelta.sqrMagnitude == 0)
		{
			// A held but motionless pointer zeroes scrollDelta. The inertia filter then decays
			// toward 0, so releasing after a pause does not fling.
			scrollDelta = 0;
			return;
		}

		Plane plane = new Plane();
        float planeDist;

        // Both the current and previous pointer rays are intersected with the mover's plane and
        // brought into list-local space. This puts the delta in the same units as item positions,
        // whatever the camera distance.
        plane.SetNormalAndPosition(this.mover.transform.forward * -1.0f, this.mover.transform.position);

        plane.Raycast(ptr.ray, out planeDist);

        Vector3 cur = ptr.ray.origin + ptr.ray.direction * planeDist;

        plane.Raycast(ptr.prevRay, out planeDist);
        
        Vector3 last = ptr.prevRay.origin + ptr.prevRay.direction * planeDist;

        cur = transform.InverseTransformPoint(cur);
        last = transform.InverseTransformPoint(last);

        Vector3 locDelta = cur - last;

		// mark the speed changed - we still have more info to add before applying it
		if (this.orientation == ORIENTATION.HORIZONTAL)
		{
			// Pointer travel becomes a fraction of the scrollable span. Dragging toward +x lowers
			// the position, while dragging up (below) raises it. Example: a 2-unit drag over a
			// 13.2 span moves 2 / 13.2 ≈ 0.15.
			scrollDelta = -locDelta.x / (contentExtents + spacingAtEnds - viewableArea.x);
            scrollDelta *= base.transform.localScale.x;
		}
		else
		{
			scrollDelta = locDelta.y / (contentExtents + spacingAtEnds - viewableArea.y);
            scrollDelta *= base.transform.localScale.y;
		}
		
		
		float newScroll = scrollPos + scrollDelta;
		if (newScroll > 1)
		{
			// Rubber band while dragging past an end. The step shrinks linearly with the overshoot
			// and reaches zero at scrollMax beyond the end. Example: scrollMax 0.25 and newScroll
			// 1.1 keep 1 - 0.1 / 0.25 = 60% of the step.
			scrollDelta *= Mathf.Clamp01(1 - (newScroll - 1) / scrollMax);
		}
		else if (newScroll < 0)
		{
			scrollDelta *= Mathf.Clamp01(1 + newScroll / scrollMax);
		}

		if (this.direction == DIRECTION.BtoT_RtoL)
		{
			scrollDelta *= -1f;
		}
		
		ScrollListTo_Internal(scrollPos + scrollDelta, false);

		// With noTouch false, Update stays in its filtering branch until PointerReleased.
		// isScrolling makes Update carry the motion on after release.
		noTouch = false;
		isScrolling = true;
	}

	/// <summary>
	/// Checks the scroll items.
	/// </summary>
	/// <param name='ptr'>
	/// The stored touch/click input information
	/// </param>
	public void CheckHitScrollItems(POINTER_INFO ptr)
	{
		if (!this.touchScroll || !controlIsEnabled)
			return;

        // Each hit collider is checked against every item. The first item claiming a hit starts
        // the smooth scroll, and the search ends there.
        RaycastHit[] hits = Physics.RaycastAll(ptr.ray, 1000);

        foreach(RaycastHit hit in hits)
        {
            bool didHit = false;

            foreach(ScrollListItem item in items)
            {
                if(item.CheckIfClicked(hit.collider))
                {
                    StartCoroutine(ScrollToItemNumberSmoothly(item.Index));
                    didHit = true;
                    break;
                }
            }

            if(didHit)
            {
                break;
            }
        }
	}

	/// <summary>
	/// Update function that should be called when (mouse button != pressed or no touch on the screen).
	/// </summary>
	public void PointerReleased()
	{
		this.noTouch = true;

		// Hands the filtered drag speed to the Update glide. If the inertia is exactly 0,
		// scrollDelta keeps whatever the last drag step set.
		if (this.scrollInertia != 0)
		{
			// If released use our existing speed to keep things smooth
			scrollDelta = this.scrollInertia;
		}
		
		// Reset so the next drag starts filtering from rest.
		this.scrollInertia = 0;
	}

    public void OnEnable()
    {
        gameObject.SetActive(true);
        m_controlIsEnabled = true;
        // Restores control, then recomputes visibility and focus without sound.
        HideItemsFarFromSelectedItem();
        ClipItems();
        FocusItems(true);
    }

	/// <summary>
	/// The exact content extents of how much space (in pixels) would be needed to display all items without scrolling them.
	/// </summary>
	public float ContentExtents
	{
		get { return contentExtents; }
	}

	/// <summary>
	/// Gets or sets the selected item.
	/// </summary>
	/// <value>
	/// A <see cref="ScrollListItem"/>. Set to null to deselect the item.
	/// </value>
	public ScrollListItem SelectedItem
	{
		get { return selectedItem; }
		set 
		{ 
			// The previous item is always deselected first; null leaves nothing selected.
			if (selectedItem != null)
				selectedItem.Selected = false;
			if (value == null)
			{
				selectedItem = null;
				return;
			}
			selectedItem = value;
			selectedItem.Selected = true;
		}
	}


	/// <summary>
	/// Selects the item at the provided index
	/// </summary>
	public void SetSelectedItem(int index)
	{
		if (index < 0 || index >= items.Count)
		{
			if (selectedItem != null) selectedItem.Selected = false;
			selectedItem = null;
			return;
		}
		
		ScrollListItem newItem = items[index];
		if (selectedItem != null)
			selectedItem.Selected = false;
		selectedItem = newItem;
		newItem.Selected = true;

	}

	/// <summary>
	/// The amount of items that the scroll list contains.
	/// </summary>
	public int Count
	{
		get { return items.Count; }
	}

	/// <summary>
	/// Gets the <see cref="ScrollListItem"/> at the specified index.
	/// </summary>
	/// <param name='index'>
	/// The index of the item.
	/// </param>
	/// <returns>
	/// The <see cref="ScrollListItem"/> at the specified index or null if the index was out of bounds.
	/// </returns>
	public ScrollListItem GetItem(int index)
	{
		if (index < 0 || index >= items.Count)
		{
			return null;
		}
		
		return items[index];
	}
	
	/// <summary>
	/// Removes the item at the specified index.
	/// </summary>
	/// <param name='index'>
	/// The index of the item.
	/// </param>
	/// <param name='destroy'>
	/// If set to <c>true</c> this item will be destroyed. If set to false the item will simply be disabled (deactivated) and parented to null.
	/// </param>
	public void RemoveItem(int index, bool destroy)
	{
		if (index < 0 || index >= items.Count)
		{
			return;
		}

		//Also remove it from the current visible list
		if (selectedItem == items[index])
		{
			selectedItem = null;
			items[index].Selected = false;
		}
        // Dropped from the visible run so ClipItems will not try to hide it later.
        visibleItems.Remove(items[index]);

		if (destroy)
		{
			Destroy(items[index].gameObject);
		}
		else
		{
			items[index].transform.parent = null;
			items[index].Hide();
		}
		
		items.RemoveAt(index);
		// The re-layout closes the gap and renumbers Index for the items after it.
		this.PositionItems();
	}
	
	/// <summary>
	/// Removes the specified item from the scroll list
	/// </summary>
	/// <param name='item'>
	/// Item to remove.
	/// </param>
	/// <param name='destroy'>
	/// If set to <c>true</c> the item is destroyed, otherwise the item is disabled (deactivated) and parented to null.
	/// </param>
	public void RemoveItem(ScrollListItem item, bool destroy)
	{
		for (int i = 0; i < items.Count; i++)
		{
			if (items[i] == item)
			{
				RemoveItem(i, destroy);
				return;
			}
		}
	}
	
	/// <summary>
	/// Clears the list of all items.
	/// </summary>
	/// <param name='destroy'>
	/// If set to <c>true</c> the items are destroyed, otherwise they are disabled (deactivated) and parented to null.
	/// </param>
	public void ClearList(bool destroy)
	{
		selectedItem = null;
		for (int i = 0; i < items.Count; i++)
		{
			// Items are detached right away because Destroy only takes effect at the end of the
			// frame.
			items[i].transform.parent = null;
			if (destroy)
			{
				Destroy(items[i].gameObject);
			}
			else
			{
				items[i].Hide();
			}
		}
        visibleItems.Clear();
		items.Clear();
		// Recomputes extents and scroll limits for the now-empty list.
		this.PositionItems();
	}
	
	/// <summary>
	/// This method is called when some finger/pointer input occurs. This method is public so that external components
	/// (that are not being showcased by this component) can trigger input events.
	/// </summary>
	public void OnInput(POINTER_INFO ptr)
	{
		if(!m_controlIsEnabled)
			return;
		
		// Check tap state
		if(Vector3.SqrMagnitude(ptr.origPos - ptr.devicePos) > dragThreshold * dragThreshold)
		{
			ptr.isTap = false;
			
			if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
			{
				// Don't allow tap (drag list will trigger tap at low threshold amounts otherwise).
				ptr.evt = POINTER_INFO.INPUT_EVENT.RELEASE;
			}
		}
		else
		{
			ptr.isTap = true;
		}
		
		// The delegate gets the adjusted tap flag and event by ref, and may change them before
		// they are acted on.
		if(inputDelegate != null)
			inputDelegate(ref ptr);
		
		// A tap scrolls smoothly to the item hit, and is then also handled as a release below.
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
			CheckHitScrollItems(ptr);
        
        
        
        switch(ptr.evt)
        {
            case POINTER_INFO.INPUT_EVENT.NO_CHANGE:
            {
                // NO_CHANGE with a held pointer still counts as dragging, so a resting finger
                // zeroes the speed.
                if (ptr.activeInput)
                    this.ListDragged(ptr);
                
                break;
            }
            case POINTER_INFO.INPUT_EVENT.DRAG:
			{
                // Drags still within the tap threshold do not move the list.
                if (!ptr.isTap)
                {
                    this.ListDragged(ptr);
                }
				break;
			}
			case POINTER_INFO.INPUT_EVENT.RELEASE:
			case POINTER_INFO.INPUT_EVENT.TAP:
			case POINTER_INFO.INPUT_EVENT.RELEASE_OFF:
			{
				this.PointerReleased();
				
				break;
			}
        }
    }

    // Dragging the items
    void Update()
    {
        // Real time is used, so the glide runs regardless of Time.timeScale.
        timeDelta = Time.realtimeSinceStartup - lastTime;
        lastTime = Time.realtimeSinceStartup;

        // The clipping rect follows the transform. Items are re-clipped on movement only when
        // clipWhenMoving is set.
        if (this.cachedPos != transform.position || this.cachedRot != transform.rotation || this.cachedScale != transform.lossyScale)
        {
            this.cachedPos = transform.position;
            this.cachedRot = transform.rotation;
            this.cachedScale = transform.lossyScale;

            this.CalcClippingRect();

            if (this.clipWhenMoving)
            {
                this.ClipItems();
                this.FocusItems(true);
            }
        }

        if (isScrolling && noTouch)
        {
            // Sliding the list around (in a screen space plane)
            scrollDelta -= (scrollDelta * scrollDecelCoef * (timeDelta / 0.166f));

            if (scrollPos < 0)
            {
                // Pulls an under-scroll back toward 0 by a share of the overshoot each frame. At
                // 60 fps with reboundSpeed 1 that is about 10%, e.g. -0.2 becomes -0.18. The
                // remaining step is then damped by how far past the end the list is, relative to
                // scrollMax.
                scrollPos -= scrollPos * reboundSpeed * (timeDelta / 0.166f);
                scrollDelta *= Mathf.Clamp01(1 + scrollPos / scrollMax);// we are too far back - drag back
            }
            else if (scrollPos > 1)
            {
                // Mirror of the rule above for an over-scroll past 1. For example, 1.2 becomes
                // about 1.18 at 60 fps.
                scrollPos -= (scrollPos - 1) * reboundSpeed * (timeDelta / 0.166f);
                scrollDelta *= Mathf.Clamp01(1 - (scrollPos - 1) / scrollMax);// we are too far forward - drag back
            }

            // Clip small values to 0
            if (Mathf.Abs(scrollDelta) < 0.0001f)
            {
                // Negligible motion is zeroed. Only a position within ±0.0001 of 0 is snapped; a
                // position past 1 keeps rebounding on later frames.
                scrollDelta = 0;
                // force the list to align properly
                if (scrollPos > -0.0001f && scrollPos < 0.0001f)
                {
                    scrollPos = Mathf.Clamp01(scrollPos);
                }
            }

            ScrollListTo_Internal(scrollPos + scrollDelta, false);
            // The glide ends only at rest inside [0, 1.001]. The rebound shrinks the overshoot
            // geometrically and never lands exactly on 1, so the small tolerance lets it finish.
            if (scrollPos >= 0.0f && scrollPos <= 1.001f && scrollDelta == 0)
            {
                isScrolling = false;
            }
        }
        else
        {
            // While the pointer is down or the list is at rest, inertia follows the latest drag
            // step through a low-pass filter. The weight is lowPassFilterFactor = 0.0166 / 0.03 ≈
            // 0.55, so each frame keeps about 45% of the old value. PointerReleased hands this
            // smoothed value to scrollDelta as the fling speed.
            scrollInertia = Mathf.Lerp(scrollInertia, scrollDelta, lowPassFilterFactor);
        }
    }

	/// <see cref="IUIObject.controlIsEnabled"/>
	public bool controlIsEnabled
	{
		get
		{
			return m_controlIsEnabled;
		}
		set
		{
			// Propagated to every item, so items follow the list's enabled state.
			m_controlIsEnabled = value;
			for(int i = 0; i < items.Count; i++)
				items[i].ControlIsEnabled = value;
		}
	}

	/// <inheritdoc />
	public bool GotFocus()
	{
		return false;
	}
	
	/// <summary>
	/// Specifies a function that receives events when the ScrollListItem is activated.
	/// </summary>
	/// <remarks>See the <see cref="inputDelegate"/> variable for limitations on usage.</remarks>
	public void SetInputDelegate(EZInputDelegate del)
	{
		inputDelegate = del;
	}
	
	/// <summary>
	/// Registers an additional function that receives events when the ScrollListItem is activated.
	/// </summary>
	/// <remarks>See the <see cref="inputDelegate"/> variable for limitations on usage.</remarks>
	public void AddInputDelegate(EZInputDelegate del)
	{
		inputDelegate += del;	
	}
	
	/// <summary>
	/// Unregisters an additional function that receives events when the ScrollListItem is activated.
	/// </summary>
	/// <remarks>See the <see cref="inputDelegate"/> variable for limitations on usage.</remarks>
	public void RemoveInputDelegate(EZInputDelegate del)
	{
		inputDelegate -= del;
	}
	
	/// <summary>
	/// Specifies a function that receives events when an item is clicked.
	/// </summary>
	/// <remarks>See also the <see cref="changeDelegate"/> variable for limitations on usage.</remarks>
	public void SetValueChangedDelegate(EZValueChangedDelegate del)
	{
		changeDelegate = del;
	}
	
	/// <summary>
	/// Registers an additional function that receives events when an item is clicked.
	/// </summary>
	/// <remarks>See also the <see cref="changeDelegate"/> variable for limitations on usage.</remarks>
	public void AddValueChangedDelegate(EZValueChangedDelegate del)
	{
		changeDelegate += del;
	}
	
	/// <summary>
	/// Unregisters an additional function that receives events when an item is clicked.
	/// </summary>
	/// <remarks>See also the <see cref="changeDelegate"/> variable for limitations on usage.</remarks>
	public void RemoveValueChangedDelegate(EZValueChangedDelegate del)
	{
		changeDelegate -= del;
	}

	protected delegate float ItemAlignmentDel(ScrollListItem item);

	void OnDrawGizmos()
    {
        // Until Awake has read the collider, viewableArea is zero and the outline collapses to a
        // point.
        Vector3 point1 = transform.position - transform.TransformDirection(Vector3.right * viewableArea.x * 0.5f * transform.lossyScale.x) +
                         transform.TransformDirection(Vector3.up * viewableArea.y * 0.5f * transform.lossyScale.y);
        Vector3 point2 = transform.position - transform.TransformDirection(Vector3.right * viewableArea.x * 0.5f * transform.lossyScale.x) -
                         transform.TransformDirection(Vector3.up * viewableArea.y * 0.5f * transform.lossyScale.y);
        Vector3 point3 = transform.position + transform.TransformDirection(Vector3.right * viewableArea.x * 0.5f * transform.lossyScale.x) -
                         transform.TransformDirection(Vector3.up * viewableArea.y * 0.5f * transform.lossyScale.y);
        Vector3 point4 = transform.position + transform.TransformDirection(Vector3.right * viewableArea.x * 0.5f * transform.lossyScale.x) +
                         transform.TransformDirection(Vector3.up * viewableArea.y * 0.5f * transform.lossyScale.y);


        Gizmos.color = new Color(1.0f, 0, 0.5f, 1.0f);
        Gizmos.DrawLine(point1, point2);
        Gizmos.DrawLine(point2, point3);
        Gizmos.DrawLine(point3, point4);
        Gizmos.DrawLine(point4, point1);
    }

	public static UIScrollList Create(string name, Vector3 pos)
	{
		GameObject go = new GameObject(name);

		go.transform.position = pos;

		UIScrollList scrollList = (UIScrollList) go.AddComponent(typeof(UIScrollList));

		return scrollList;
    }

    public static UIScrollList Create(string name, Vector3 pos, Quaternion rotation)
    {
        GameObject go = new GameObject(name);

        go.transform.position = pos;
        go.transform.rotation = rotation;

        UIScrollList scrollList = (UIScrollList)go.AddComponent(typeof(UIScrollList));

        return scrollList;
    }
}
