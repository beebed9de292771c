/*
 * Runs a tutorial overlay with three prompts (move, shoot and jump), each paired with blinking
 * button images. ShowButtonsGUI turns on the chosen prompt texts and restarts their blink
 * coroutines. Each Hide method stops its coroutine, hides its text, and leaves its button in the
 * off image. The whole object is destroyed once no prompt text is active. Coroutines are started
 * and stopped by string name, so those strings must match the method names.
 */
using UnityEngine;
using System.Collections;

public class TutorialKeyboardGUI : MonoBehaviour {

	public TextMesh textJump;
	public TextMesh textShoot;
	public TextMesh textMove;


	public GameObject buttonX;
	public GameObject buttonSquare;
	public GameObject buttonRight;
	public GameObject buttonLeft;
	
	public GameObject buttonXOff;
	public GameObject buttonSquareOff;
	public GameObject buttonRightOff;
	public GameObject buttonLeftOff;

	public void HideMove(){
		// Stop the blink first, or it would keep toggling the arrow images after the prompt is
		// hidden.
		StopCoroutine("BlinkMovement");
		textMove.gameObject.SetActive(false);
		buttonRight.transform.parent.gameObject.SetActive(false);

		// activeInHierarchy is also false when a text's parent is inactive, so this destroys the
		// object once the other two prompts are gone.
		if(!textJump.gameObject.activeInHierarchy && !textShoot.gameObject.activeInHierarchy){
			GameObject.Destroy(this.gameObject);
		}

	}
	public void HideShoot()
	{
		StopCoroutine("BlinkShoot");
		textShoot.gameObject.SetActive(false);
		buttonSquare.gameObject.SetActive(false);
		// Forcing the off image keeps the button from freezing in whatever state the blink loop
		// left it.
		buttonSquareOff.gameObject.SetActive(true);
		if(!textJump.gameObject.activeInHierarchy)
		{
			// The square button's parent is hidden only after the jump prompt is also gone.
			buttonSquare.transform.parent.gameObject.SetActive(false);
			if(!textMove.gameObject.activeInHierarchy){
				GameObject.Destroy(this.gameObject);
			}
		}
	}
	public void HideJump()
	{
		StopCoroutine("BlinkJump");
		textJump.gameObject.SetActive(false);
		buttonX.gameObject.SetActive(false);
		buttonXOff.gameObject.SetActive(true);
		if(!textShoot.gameObject.activeInHierarchy)
		{
			buttonX.transform.parent.gameObject.SetActive(false);
			if(!textMove.gameObject.activeInHierarchy){
				GameObject.Destroy(this.gameObject);
			}
		}
	}
	public void ShowButtonsGUI(bool showMove, bool showShoot, bool showJump)
	{

		if(showMove)
		{
			// Stopping before starting keeps repeated calls from running two copies of the same
			// blink loop.
			StopCoroutine("BlinkMovement");
			StartCoroutine("BlinkMovement");
			textMove.gameObject.SetActive(true);

		}
		if(showShoot)
		{
			StopCoroutine("BlinkShoot");
			StartCoroutine("BlinkShoot");
			textShoot.gameObject.SetActive(true);
		}
		if(showJump)
		{
			StopCoroutine("BlinkJump");
			StartCoroutine("BlinkJump");
			textJump.gameObject.SetActive(true);
		}

	}

	/// <summary>
	/// Swaps which arrow is lit every 0.4 seconds, with each off image set opposite to its lit one,
	/// until stopped by name.
	/// </summary>
	IEnumerator BlinkMovement()
	{

		while(true)
		{
			buttonRight.gameObject.SetActive(false);
			buttonLeft.gameObject.SetActive(true);
			buttonRightOff.gameObject.SetActive(true);
			buttonLeftOff.gameObject.SetActive(false);
			yield return new WaitForSeconds(0.4f);
			buttonRight.gameObject.SetActive(true);
			buttonLeft.gameObject.SetActive(false);
			buttonRightOff.gameObject.SetActive(false);
			buttonLeftOff.gameObject.SetActive(true);
			yield return new WaitForSeconds(0.4f);
		}
	}

	/// <summary>
	/// Each cycle lasts 0.8 seconds, with the X button lit for the first 0.4 seconds.
	/// </summary>
	IEnumerator BlinkJump()
	{
		while(true)
		{
			buttonX.gameObject.SetActive(true);
			buttonXOff.gameObject.SetActive(false);
			yield return new WaitForSeconds(0.4f);
			buttonX.gameObject.SetActive(false);
			buttonXOff.gameObject.SetActive(true);
			yield return new WaitForSeconds(0.4f);
		}
	}
	IEnumerator BlinkShoot()
	{
		while(true)
		{
			buttonSquare.gameObject.SetActive(false);
			buttonSquareOff.gameObject.SetActive(true);
			yield return new WaitForSeconds(0.4f);
			buttonSquare.gameObject.SetActive(true);
			buttonSquareOff.gameObject.SetActive(false);
			yield return new WaitForSeconds(0.4f);
		}
	}
}
