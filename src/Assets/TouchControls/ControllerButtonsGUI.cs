/*
 * Drives on-screen controller-button prompts for moving, jumping and shooting by overriding the
 * base class's hide handlers and blink coroutines. Each Hide method stops its blink coroutine by
 * name, then hides its prompt text and button images. It destroys the whole prompt object only if
 * the other two prompt texts are already inactive, so the object goes away after the last of the
 * three is hidden. The move prompt animates the stick image left and right, while jump and shoot
 * simply switch their button on.
 */
using UnityEngine;
using System.Collections;

public class ControllerButtonsGUI : PSButtonsGUI {

    public GameObject buttonJump;
    public GameObject buttonShoot;
    public GameObject buttonLS;
    public GameObject buttonLSLeft;
    public GameObject buttonLSRight;

    public override void HideMove()
    {
        // StopCoroutine with a string only stops a coroutine that was started by that same name,
        // so the base class must start it by name for the blink to halt.
        StopCoroutine("BlinkMovement");
        textMove.gameObject.SetActive(false);
        buttonLS.SetActive(false);
        buttonLSLeft.SetActive(false);
        buttonLSRight.SetActive(false);
        if(!textJump.gameObject.activeSelf && !textShoot.gameObject.activeSelf)
        {
            Destroy(gameObject);
        }
    }

    public override void HideShoot()
    {
        StopCoroutine("BlinkShoot");
        textShoot.gameObject.SetActive(false);
        buttonShoot.SetActive(false);
        if(!textJump.gameObject.activeSelf && !textMove.gameObject.activeSelf)
        {
            Destroy(gameObject);
        }
    }

    public override void HideJump()
    {
        StopCoroutine("BlinkJump");
        textJump.gameObject.SetActive(false);
        buttonJump.SetActive(false);
        if(!textShoot.gameObject.activeSelf && !textMove.gameObject.activeSelf)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Runs forever in a 1.0 s cycle until stopped: centred stick for 0.1 s, left for 0.4 s,
    /// centred for 0.1 s, then right for 0.4 s, with exactly one of the three stick images active
    /// at a time.
    /// </summary>
    protected override IEnumerator BlinkMovement()
    {
        while (true)
        {
            buttonLS.gameObject.SetActive(true);
            buttonLSLeft.gameObject.SetActive(false);
            buttonLSRight.gameObject.SetActive(false);

            yield return new WaitForSeconds(0.1f);

            buttonLS.gameObject.SetActive(false);
            buttonLSLeft.gameObject.SetActive(true);
            buttonLSRight.gameObject.SetActive(false);

            yield return new WaitForSeconds(0.4f);

            buttonLS.gameObject.SetActive(true);
            buttonLSLeft.gameObject.SetActive(false);
            buttonLSRight.gameObject.SetActive(false);

            yield return new WaitForSeconds(0.1f);

            buttonLS.gameObject.SetActive(false);
            buttonLSLeft.gameObject.SetActive(false);
            buttonLSRight.gameObject.SetActive(true);

            yield return new WaitForSeconds(0.4f);
        }
    }

    /// <summary>
    /// Switches the button on once and ends after one frame, so there is no real blinking.
    /// </summary>
    protected override IEnumerator BlinkJump()
    {
        buttonJump.gameObject.SetActive(true);
        yield return null;
    }

    protected override IEnumerator BlinkShoot()
    {
        buttonShoot.gameObject.SetActive(true);
        yield return null;
    }
}
