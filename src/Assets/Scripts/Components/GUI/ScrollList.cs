/*
 * Scrolls a row or column of pooled items by dragging and eases the nearest item into focus.
 * smoothValue is a fractional item index: a finger that touched down inside the list's screen
 * bounds drives it directly, release picks a target index (currentValue) projected from recent
 * drag speed, and otherwise SmoothDamp eases toward that target. Each frame the container is
 * shifted from initialPos by smoothValue*scrollSpeed, and the item nearest smoothValue is enlarged
 * and either pushed forward or, with likeIphoneTunes, turned and moved by its fractional offset.
 * Setup, run from Start or SetVariablesAfterNewPoz, sets the index range and anchor that Update
 * relies on.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Scroll list.
/// Turns vertically or horizontally, center items into main focus
/// Very complex.. do not touch it.
/// 
/// </summary>
public class ScrollList : MonoBehaviour {
    /// <summary>
    /// The focused item's scale when exactly centred; it falls by the fractional offset, so at 0.3
    /// off centre the scale is 1.2.
    /// </summary>
    private const float SELECTED_SCALE_PERCENT = 1.5f;
    private const float INITIAL_Z = 6f;
    /// <summary>
    /// With likeIphoneTunes, side items are turned 90 degrees about y and placed at z INITIAL_Z.
    /// </summary>
    private const float NOT_SELECTED_Y_ANGLE = 90f;
    private const float JUMP_FORWARD_BY = -3f;

    public bool likeIphoneTunes = false;
    private ObjectPool<ScrollListItem> items;
    public enum ScrollListOrientation { Vertical, Horizontal }
    public ScrollListOrientation orientation = ScrollListOrientation.Horizontal;

    public float distanceBetweenItems = 2;
    public float scrollSpeed = 5f;
    private Rect listBounds;

    private Transform xForm;

    private float smoothValue; // desired value
    private Vector3 initialPos;

    /// <summary>
    /// Creates the pool lazily over this transform, so callers can fill it before Start runs.
    /// </summary>
    public List<ScrollListItem> Items{
        get{
            if(items == null){
                items = new ObjectPool<ScrollListItem>(transform);
            }
            return items.Items;
        }
    }
    public int IndexOfSelectedItem{
        get{
            return intSmoothValue;
        }
    }

    public void SetVariablesAfterNewPoz(){
        // Touches are hit-tested against the collider's area as projected through the main camera.
        listBounds = InputManager.TranslateButtonPoz(GetComponent<Collider>(),Camera.main);
        Setup();
    }
    void Awake(){
        xForm = transform;
    }
    
    public void Start() {
        if(items == null){
            items = new ObjectPool<ScrollListItem>(xForm);
        }

        Vector3 distance = Vector3.zero;
        if(orientation == ScrollListOrientation.Horizontal){
            distance = new Vector3(distanceBetweenItems,0,0);
        }else{
            distance = new Vector3(0,distanceBetweenItems,0);
        }
        // Each item is placed one spacing after the previous one, starting from item 0's own
        // position.
        for(int i=1;i<items.Items.Count;i++){
            items[i].transform.localPosition = items[i-1].transform.localPosition+distance;
            if(likeIphoneTunes){
                Vector3 lpos = items[i].transform.localPosition;
                lpos.z = INITIAL_Z;
                items[i].transform.localPosition = lpos;
                lpos = items[i].transform.localEulerAngles;
                lpos.y = NOT_SELECTED_Y_ANGLE;
                items[i].transform.localEulerAngles = lpos;
            }
        }
        if(!likeIphoneTunes){
            items[0].Selected = true;
        }
        listBounds = InputManager.TranslateButtonPoz(GetComponent<Collider>(),Camera.main);
        Setup();
        
    }
    public Vector3 InitialPos{
        set{
            initialPos = value;
        }
    }
    

    private Matrix4x4 matrix = Matrix4x4.identity;

    /// <summary>
    /// Indexed by fingerId: 1 marks a finger whose touch began inside listBounds, and only such
    /// fingers drag the list.
    /// </summary>
    private int[] fingerStartArea = new int[5];
    /// <summary>
    /// Set to 1/partWidth, so moving a finger partWidth pixels (320 by default) scrolls by one
    /// item.
    /// </summary>
    private float partFactor = 1;

    /// <summary>
    /// The last five smoothValue samples, newest first; their mean gives the drag speed used on
    /// release.
    /// </summary>
    private float[] prevSmoothValue = new float[5];
    private float smoothDragOffset = 0.2f;

    private float smoothStartPos;
    private float xVelocity;
    private float realtimeStamp;

    public float maxSpeed = 20f;
    public float partWidth = 320f;

    public int currentValue;

    private int maxValue;

    private bool touched;

    private Vector3 pos;
    private Vector2 tPos;

    private float normalizedSmoothValue;
    private int intSmoothValue;

    /// <summary>
    /// Also re-anchors initialPos to the current position and snaps smoothValue to currentValue, so
    /// calling it again after moving the list leaves no jump.
    /// </summary>
    private void Setup() {
        maxValue = items.Items.Count-1;
        partFactor = 1f / partWidth;
        smoothValue = currentValue;
        if(matrix == Matrix4x4.zero){
            matrix = Matrix4x4.identity.inverse;
        }
        initialPos = xForm.localPosition;
    }

    void Update(){
        int prevIndexOfSelectedItem = intSmoothValue;

        // Rounds to the nearest item: smoothValue 2.4 gives index 2 at offset 0.4, and 2.6 gives
        // index 3 at offset 0.4.
        intSmoothValue = Mathf.RoundToInt(smoothValue);
        normalizedSmoothValue = Mathf.Abs(smoothValue - intSmoothValue);

        items[intSmoothValue].ChangeScaleTo(SELECTED_SCALE_PERCENT-normalizedSmoothValue);
        if(!likeIphoneTunes){//Without scroll animation
            items[intSmoothValue].MoveOnZ(JUMP_FORWARD_BY);
            if(intSmoothValue!=prevIndexOfSelectedItem){
                items[prevIndexOfSelectedItem].MoveOnZ(0);
            }
        }

        Vector3 newPos = Vector3.zero;
        if(orientation == ScrollListOrientation.Horizontal){
            newPos.x = smoothValue * scrollSpeed;
        }else{
            newPos.y = smoothValue * scrollSpeed;
        }
        if(orientation == ScrollListOrientation.Horizontal){
            // Horizontal lists keep their current y, so vertical moves made elsewhere are not
            // undone.
            initialPos.y = xForm.localPosition.y;
        }
        // With smoothValue 2 and scrollSpeed 5, the container sits 10 units left of initialPos.
        xForm.localPosition = initialPos - newPos;
        touched = false;
        foreach (TouchGUI touch in InputGUI.touches) {
            pos = new Vector3(touch.position.x, touch.position.y, 0f);
            tPos = matrix.inverse.MultiplyPoint3x4(pos);

            if (touch.phase == TouchPhase.Began && listBounds.Contains(tPos) ) {
                fingerStartArea[touch.fingerId] = 1;
            }

            if (fingerStartArea[touch.fingerId] == 1) {
                touched = true;
                if (touch.phase == TouchPhase.Began) {
                    // Chosen so smoothValue is unchanged at touch-down; afterwards, moving right
                    // by partWidth pixels lowers it by 1. Only the x position is used, in both
                    // orientations.
                    smoothStartPos = smoothValue + (tPos[0] * partFactor);
                    FillArrayWithValue(prevSmoothValue, smoothValue);
                }
                smoothValue = smoothStartPos - (tPos[0] * partFactor);
                
                // Allows 0.12 item of overscroll past either end while dragging.
                if (smoothValue < -0.12f) {
                    smoothValue = -0.12f;
                }else if(smoothValue > maxValue+0.12f){
                    smoothValue = maxValue+0.12f;
                }

                if (touch.phase == TouchPhase.Ended) {
                    // Projects one step ahead: with smoothValue 3.3 and a history mean of 2.9 the
                    // projection is 3.7, which is 0.7 from a currentValue of 3, so the target
                    // becomes 4 (clamped to 0..maxValue) and xVelocity is seeded with 0.4.
                    if (		Mathf.Abs(currentValue - (smoothValue+(smoothValue-GetAvgValue(prevSmoothValue))))>smoothDragOffset
                               ||	Mathf.Abs(currentValue - (smoothValue+(smoothValue-GetAvgValue(prevSmoothValue))))<-smoothDragOffset){
                        int tempValue = Mathf.Clamp((int) Mathf.Round(smoothValue+(smoothValue-GetAvgValue(prevSmoothValue))), 0, maxValue);
                        if (tempValue!=currentValue){
                            currentValue = tempValue;
                        }
                        xVelocity = (smoothValue-GetAvgValue(prevSmoothValue));
                    }
                }

                for (int i=prevSmoothValue.Length-1;i>0;--i){
                    prevSmoothValue[i] = prevSmoothValue[i-1];
                }
                prevSmoothValue[0] = smoothValue;
            }
            if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
                fingerStartArea[touch.fingerId] = 0;
            }
        }

        if (!touched){
            // Eases over about 0.3 s, capped at maxSpeed, using real elapsed time, so
            // Time.timeScale does not slow it.
            smoothValue = Mathf.SmoothDamp ( smoothValue, currentValue, ref xVelocity, 0.3f, maxSpeed, Time.realtimeSinceStartup - realtimeStamp );
        }
        realtimeStamp = Time.realtimeSinceStartup;

        if(likeIphoneTunes){
            Vector3 rot = items[intSmoothValue].transform.localEulerAngles;
            // Rotation grows with the offset: at 0.25 it is 45 degrees, and at 0.5 it is 90
            // degrees with z at 6, matching the side pose, so focus hands over smoothly. The sign
            // flips when smoothValue lies above the index.
            rot.y = (NOT_SELECTED_Y_ANGLE)*normalizedSmoothValue*2;
            if(smoothValue>intSmoothValue){
                rot.y*=-1;
            }
            items[intSmoothValue].transform.localEulerAngles = rot;
            Vector3 lpos = items[intSmoothValue].transform.localPosition;
            lpos.z = normalizedSmoothValue*2*INITIAL_Z;
            items[intSmoothValue].transform.localPosition = lpos;
            if(prevIndexOfSelectedItem!=intSmoothValue){
                // The item that lost focus gets the side pose, turned one way or the other
                // depending on whether it is now after or before the focused item.
                rot.y = prevIndexOfSelectedItem > intSmoothValue ? NOT_SELECTED_Y_ANGLE : -NOT_SELECTED_Y_ANGLE;
                lpos = items[prevIndexOfSelectedItem].transform.localPosition;
                lpos.z = INITIAL_Z;
                items[prevIndexOfSelectedItem].transform.localPosition = lpos;
                items[prevIndexOfSelectedItem].transform.localEulerAngles = rot;
                items[prevIndexOfSelectedItem].ChangeScaleTo(items[prevIndexOfSelectedItem].InitialScale);
            }
        }
        // In plain mode the Selected flag and the enlarged scale move to the new nearest item.
        if(prevIndexOfSelectedItem != intSmoothValue && !likeIphoneTunes){
            items[prevIndexOfSelectedItem].Selected = false;
            items[intSmoothValue].Selected = true;
            items[prevIndexOfSelectedItem].ChangeScaleTo(items[prevIndexOfSelectedItem].InitialScale);
        }
    }

    private float GetAvgValue(float[] arr){
        float avg = 0;
        for(int item=0;item<arr.Length;item++){
            avg+=arr[item];
        }
        return avg/arr.Length;
    }
    private void FillArrayWithValue(float[] arr, float val){
        for(int item=0;item<arr.Length;item++){
            arr[item]=val;
        }
    }
}
