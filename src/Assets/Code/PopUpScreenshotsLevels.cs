/*
 * Runs a looping slideshow of four level screenshots. Each screenshot is followed 0.2 seconds
 * apart by two monster thumbnails and a pop sound, and the full set stays up for 2 seconds.
 * OnEnable hides all twelve objects and restarts the coroutine, so each time the pop-up is shown
 * the slideshow begins again from the windmill. Unity stops coroutines when their GameObject is
 * deactivated, so hiding the pop-up ends the loop.
 */
using UnityEngine;
using System.Collections;

public class PopUpScreenshotsLevels : MonoBehaviour {
	public AudioClip soundPop;
	public Button buttonGetFullVersion;
	public Button buttonUnlockAllLevels;
	public Button buttonDismissPopup;
	public TextMesh buyLevelsText;
	public GameObject screenShotWindmill;
	public GameObject thumbWindmillMonster1;
	public GameObject thumbWindmillMonster2;
	public GameObject screenShotCastle;
	public GameObject thumbCastleMonster1;
	public GameObject thumbCastleMonster2;
	public GameObject screenShotGhostTown;
	public GameObject thumbGhostTownMonster1;
	public GameObject thumbGhostTownMonster2;
	public GameObject screenShotLava;
	public GameObject thumbLavaMonster1;
	public GameObject thumbLavaMonster2;

	private void OnEnable()
	{
		// Only screenShotLava is tested; the other eleven references are used without checks, so
		// whenever it is assigned they must all be assigned too.
		if (screenShotLava) { // just in case we haven't hooked it up, if statement to work across all levels
			// initial values
			screenShotWindmill.gameObject.SetActive(false);
			thumbWindmillMonster1.gameObject.SetActive(false);
			thumbWindmillMonster2.gameObject.SetActive(false);
			screenShotCastle.gameObject.SetActive(false);
			thumbCastleMonster1.gameObject.SetActive(false);
			thumbCastleMonster2.gameObject.SetActive(false);
			screenShotGhostTown.gameObject.SetActive(false);
			thumbGhostTownMonster1.gameObject.SetActive(false);
			thumbGhostTownMonster2.gameObject.SetActive(false);
			screenShotLava.gameObject.SetActive(false);
			thumbLavaMonster1.gameObject.SetActive(false);
			thumbLavaMonster2.gameObject.SetActive(false);
			// lets start lets shoooowww
			StopCoroutine("SlideShowScreenshots");
			StartCoroutine("SlideShowScreenshots");
		}
	}

	private IEnumerator SlideShowScreenshots()
	{
		while (true) {
			// The lava slide from the previous pass stays up until this point, so it is cleared at
			// the top of the loop rather than at the end.
			screenShotLava.gameObject.SetActive(false);
			thumbLavaMonster1.gameObject.SetActive(false);
			thumbLavaMonster2.gameObject.SetActive(false);
			screenShotWindmill.gameObject.SetActive(true);
			yield return new WaitForSeconds(0.2f);
			thumbWindmillMonster1.gameObject.SetActive(true);
			yield return new WaitForSeconds(0.2f);
			thumbWindmillMonster2.gameObject.SetActive(true);
			// The pop plays once per slide, together with the second thumbnail.
			AudioUtils.PlayClipAtPoint(soundPop, transform.position);
			// One slide lasts 0.2 + 0.2 + 2 = 2.4 seconds, so a full pass through the four levels
			// takes 9.6 seconds of scaled time.
			yield return new WaitForSeconds(2f);
			screenShotWindmill.gameObject.SetActive(false);
			thumbWindmillMonster1.gameObject.SetActive(false);
			thumbWindmillMonster2.gameObject.SetActive(false);
			screenShotCastle.gameObject.SetActive(true);
			yield return new WaitForSeconds(0.2f);
			thumbCastleMonster1.gameObject.SetActive(true);
			yield return new WaitForSeconds(0.2f);
			thumbCastleMonster2.gameObject.SetActive(true);
			AudioUtils.PlayClipAtPoint(soundPop, transform.position);
			yield return new WaitForSeconds(2f);
			screenShotCastle.gameObject.SetActive(false);
			thumbCastleMonster1.gameObject.SetActive(false);
			thumbCastleMonster2.gameObject.SetActive(false);
			screenShotGhostTown.gameObject.SetActive(true);
			yield return new WaitForSeconds(0.2f);
			thumbGhostTownMonster1.gameObject.SetActive(true);
			yield return new WaitForSeconds(0.2f);
			thumbGhostTownMonster2.gameObject.SetActive(true);
			AudioUtils.PlayClipAtPoint(soundPop, transform.position);
			yield return new WaitForSeconds(2f);
			screenShotGhostTown.gameObject.SetActive(false);
			thumbGhostTownMonster1.gameObject.SetActive(false);
			thumbGhostTownMonster2.gameObject.SetActive(false);
			screenShotLava.gameObject.SetActive(true);
			yield return new WaitForSeconds(0.2f);
			thumbLavaMonster1.gameObject.SetActive(true);
			yield return new WaitForSeconds(0.2f);
			thumbLavaMonster2.gameObject.SetActive(true);
			AudioUtils.PlayClipAtPoint(soundPop, transform.position);
			yield return new WaitForSeconds(2f);
		}
	}
}
