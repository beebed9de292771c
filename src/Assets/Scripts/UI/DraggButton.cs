/*
 * Lets touches drag buttons around the screen and snaps each one back to its last position that
 * was on screen and clear of other buttons when the touch ends. Awake picks the camera that
 * renders the button's layer. Update records a good position whenever OverlapOthers finds no
 * overlap, then moves the button under the touch only while the shared static collider is this
 * button's own. Positions are saved to prefs as viewport coordinates, and defaults can be read
 * back from separate keys.
 */
using UnityEngine;
using System.Collections.Generic;
public class DraggButton :MonoBehaviour
{

	static List<DraggButton> buttonsThatAreDragged;
	/// <summary>
	/// Shared by all instances, so only one button follows touches at a time; any touch ending
	/// clears it for all.
	/// </summary>
	static Collider draggCollider=null;
	Camera cameraUsed;
	Transform xForm;
	Vector3 lastGoodPosition;
	Collider buttonCollider;
	public bool movable = true;
	Vector3 minExtends = Vector3.zero,maxExtends = Vector3.zero;
	
	// Use this for initialization
	void Awake ()
	{
	    xForm = transform;
		var cameras=Camera.allCameras;
		cameraUsed=null;
		foreach (Camera c in cameras) {
			// Takes the first camera whose culling mask has this object's layer bit set, e.g.
			// layer 5 tests bit value 32.
			if ((c.cullingMask & (1<<gameObject.layer)) != 0) {
				cameraUsed=c;
				break;
			}
		}
		if(cameraUsed==null){
			DebugMuffin.LogWarning("Rendering camera not found , falling back to main camera,"+gameObject.name);
			cameraUsed=Camera.main;
		}
	}
	
	public static List<DraggButton> ButtonsThatAreDragged {
		get {
			// Filled lazily with every DraggButton found in the scene whenever the list has been
			// set to null.
			if(buttonsThatAreDragged==null){
				DraggButton[] draggButtons = (DraggButton[])FindObjectsOfType(typeof(DraggButton));
				buttonsThatAreDragged=new List<DraggButton>();
				foreach (DraggButton item in draggButtons) {
					buttonsThatAreDragged.Add(item);
				}
			}
			return buttonsThatAreDragged;
		}
	}
	public Vector3 MinExtends {
		get { return minExtends;}
		set{ minExtends=value;}
	}
	public Vector3 MaxExtends {
		get { return maxExtends;}
		set{ maxExtends=value;}
	}
	public Collider ButtonCollider{
		get{ return buttonCollider;}
	}
	public Vector3 GoodPosition {
		set {
			lastGoodPosition=value;
		}
	}
	// Update is called once per frame
	void Update ()
	{
		if (movable) {
			// Checked before the move, so a release returns the button to where it sat at the
			// start of the last frame it fit.
			if(!OverlapOthers(cameraUsed))
			{
				lastGoodPosition=xForm.position;
			}
			foreach (var touch in InputGUI.touches) {
				
				if(touch.phase==TouchPhase.Began || touch.phase==TouchPhase.Moved){
					//is button hit
					if(draggCollider==null && touch.phase==TouchPhase.Began){
						draggCollider=InputGUI.GetHitCollider(touch.position,cameraUsed);	
					}
					
					
					if(draggCollider!=null && draggCollider==buttonCollider){
						draggCollider=buttonCollider;
						//set the screen point to current screen pos re target depth
						var screenPoint = cameraUsed.WorldToScreenPoint(xForm.position);
						float depth=screenPoint.z;
						
						
						//get a world point relative to depth
						Vector3 worldPoint = cameraUsed.ScreenToWorldPoint(new Vector3(touch.position.x,touch.position.y, depth));
							xForm.position=worldPoint;
					}
				}else if(touch.phase==TouchPhase.Ended){
					xForm.position=lastGoodPosition;
					draggCollider=null;
				}
			}
		}
	}
	void OnCollisionStay(Collision collisionInfo) {
	}
	void OnCollisionEnter(Collision collision) 
	{
	
	}
	void Start() {
		//set the list to null to recalculate list of draggbuttons in next Frame
		buttonsThatAreDragged=null;
		// Reads the collider here rather than in Awake, and sets the first good position after
		// xForm is assigned.
		buttonCollider=GetComponent<Collider>();
		lastGoodPosition=xForm.position;
	}
	bool OverlapOthers(Camera currentCamera){
		foreach (DraggButton button in ButtonsThatAreDragged) {
			if(button!=this){
				var b=buttonCollider.bounds;
				if(b.Intersects(button.ButtonCollider.bounds)){
					return true;
				}
			}
		}
		// Projects the bounds' corners to pixels; any part left of or below zero, or past the
		// camera's pixel size, counts as off screen.
		Vector2 minScreenSpace=currentCamera.WorldToScreenPoint(buttonCollider.bounds.min),
				maxScreenSpace=currentCamera.WorldToScreenPoint(buttonCollider.bounds.max);

		if(minScreenSpace.x<0 ||minScreenSpace.y<0){
			return true;
		}
		if (maxScreenSpace.x>currentCamera.pixelWidth ||maxScreenSpace.y>currentCamera.pixelHeight){
			return true;
		}
		//trap if GameplayController is present
		if(GamePlayController.Exists()){
			if (GamePlayController.Instance.pauseMenuController.buttonBackButtonPositions.GetComponent<Collider>().bounds.Intersects(buttonCollider.bounds)||
			    GamePlayController.Instance.pauseMenuController.buttonResetButtonPositions.GetComponent<Collider>().bounds.Intersects(buttonCollider.bounds))
			{
				return true;
			}
		}else if (MainMenuView.Instance) {
			if (MainMenuView.Instance.buttonBackButtonPositions.GetComponent<Collider>().bounds.Intersects(buttonCollider.bounds)||
				MainMenuView.Instance.buttonResetButtonPositions.GetComponent<Collider>().bounds.Intersects(buttonCollider.bounds))
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// store screen position to Prefs fo this button
	/// </summary>
	public void SavePosition(){
		// Stored in the 0 to 1 range under the keys name+"_X" and name+"_Y", measured with the
		// main camera.
		Vector3 viewPortPos=Camera.main.WorldToViewportPoint(xForm.position);
		PrefsWriter.SetValue<float>(name+"_X",viewPortPos.x);
		PrefsWriter.SetValue<float>(name+"_Y",viewPortPos.y);
	}
	/// <summary>
	/// Reset the position to defaultposition with preffix "D_X" in Preferences
	/// </summary>
	public void ResetPositionToDefault(){
		Vector3 defaultViewPortPos;
		// Reads from the keys name+"D_X" and name+"D_Y", with -1 returned when a key is missing;
		// only x is tested against it.
		defaultViewPortPos.x= PrefsWriter.GetValue<float>(name+"D_X",-1);
		defaultViewPortPos.y= PrefsWriter.GetValue<float>(name+"D_Y",-1);
		
		if(defaultViewPortPos.x!=-1){
			// The z difference serves as the depth ViewportToWorldPoint needs to place the button
			// at its current world z.
			Vector3 depthAdjust=new Vector3( defaultViewPortPos.x,defaultViewPortPos.y, xForm.position.z-Camera.main.transform.position.z);
			xForm.position=Camera.main.ViewportToWorldPoint(depthAdjust);
			lastGoodPosition=xForm.position;
			
		}else{
			DebugMuffin.LogWarning("Default positions not set");
		}
		
	}
	internal void ResetExtends(){
		// ±999 marks an extent as unset for CreateColliderAfterExtends.
		minExtends=new Vector3(-999,-999,-999f);
		maxExtends=new Vector3(999,999,999);
	}
	internal void CreateColliderAfterExtends(Vector3 originalLocalScale){
		// The collider must be a BoxCollider for this cast to succeed.
		BoxCollider bCollider=(BoxCollider) this.GetComponent<Collider>();
		var currentSize=bCollider.size;
		Vector3 center=Vector3.zero,size=currentSize;
		//x
		if(minExtends.x!=-999){
			if(maxExtends.x!=999){
				center.x=(maxExtends.x+minExtends.x)/2;
				size.x=-minExtends.x+maxExtends.x;
			}else{
				center.x=(currentSize.x/2)+minExtends.x;
				size.x=currentSize.x;
			}
		}else{
			if(maxExtends.x!=999){
				center.x=maxExtends.x-(currentSize.x/2);
				size.x=currentSize.x;	
			}else{
				center.x=0;
				size.x=currentSize.x;
			}
		}
		//y
		if(minExtends.y!=-999){
			if(maxExtends.y!=999){
				center.y=(maxExtends.y+minExtends.y)/2;
				size.y =-minExtends.y+maxExtends.y;
			}else{
				center.y=(currentSize.y/2)+minExtends.y;
				size.y=currentSize.y;
				
			}
		}else{
			if(maxExtends.y!=999){
				center.y=maxExtends.y-(currentSize.y/2);
				size.y =currentSize.y;	
			}else{
				center.y=0;
				size.y =currentSize.y;
			}
		}
		bCollider.size=size;
		bCollider.center=center;
	}
	
}
[System.Serializable]
public class PrefabListItem
{
	public GameObject item;
	public string itemText;
}
