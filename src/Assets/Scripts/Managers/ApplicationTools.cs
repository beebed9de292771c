/*
 * Loads scenes by name through static calls. The two main-menu loaders also reset the time scale
 * and set a static flag for the menu scene about which screen to open.
 */
using UnityEngine;

public class ApplicationTools {

	public static void LoadLevelGamePlay()
    {
        Application.LoadLevel("GamePlay");
    }

	public static void LoadLevelMainMenu(bool skipToLevelSelectScreen)
    {
        Debug.Log("LoadLevelMainMenu....");
        // Time scale persists across scene loads, so it is reset to normal speed before the menu
        // loads.
        Time.timeScale = 1;
        GeneralPurposeVariables.skipToLevelSelectMenuInMainMenu = skipToLevelSelectScreen;
        UnityEngine.Application.LoadLevel("MainMenu");
    }
	public static void LoadLevelMainMenuAtPrestigeModeSelect()
    {
        Time.timeScale = 1;
			GeneralPurposeVariables.skipToPrestigeModeSelectInMainMenu = true;	
        UnityEngine.Application.LoadLevel("MainMenu");
    }
	

}
