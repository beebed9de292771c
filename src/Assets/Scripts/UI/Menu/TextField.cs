/*
 * Draws an immediate-mode text box over the screen area of this object's collider, as seen by the
 * menu camera, and exposes the typed text.
 */
using UnityEngine;

public class TextField : MonoBehaviour {

	public Camera menuCamera;
	public GUISkin guiSkinLarge;
	public GUISkin guiSkinSmall;
	Rect pixelBounds;
	string text;
	
	void Start () {
		pixelBounds = InputManager.TranslateButtonPoz(this.GetComponent<Collider>(), menuCamera);
		//flip it
		pixelBounds.y = Screen.height - pixelBounds.y - pixelBounds.height;
		// The collider is needed only to measure the screen area, so it is removed once that is
		// done.
		Destroy (GetComponent<Collider>());
	}
	
	void OnGUI()
	{
		if (Screen.width < 800)
		{
			GUI.skin = guiSkinSmall;
		}
		else
		{
			GUI.skin = guiSkinLarge;
		}
		
		text = GUI.TextField(pixelBounds, text);
	}

	public string Text
	{
		get { return text; }
		set { text = value; }
	}
}
