/*
 * Collects platform-dependent helpers as static members. These cover input that treats the mouse
 * as one touch, purchase flags read from stored preferences, device classification from screen
 * ratio, memory and cores, screen sleep and orientation, and Android calls made through
 * AndroidJavaClass. CheckForPhoneSlidedStatus polls the Android configuration once per real-time
 * second and uses the static psPhoneSlided flag to raise its open or close handler when the state
 * changes.
 */
using UnityEngine;
using System.Collections;

public static class ConditionalCompile
{
	/// <summary>
	/// Evaluated once, from SystemInfo.deviceModel, when the class is first used; PSPhoneSlided and
	/// GuerrillaBobStoreLink depend on it.
	/// </summary>
	public static readonly bool IS_PLAYSTATION_PHONE = (SystemInfo.deviceModel.Contains("Sony Ericsson") && SystemInfo.deviceModel.Contains("R800")) || SystemInfo.deviceModel.Contains("Z1i");

    public static int InputTouchCount()
    {
        // A held or just-released mouse button counts as exactly one touch, whatever the real
        // touch count is.
        if (Input.GetMouseButton(0) || Input.GetMouseButton(1) || Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1))
        {
            return 1;
        }
        return Input.touchCount;
    }

    public static void ToggleCursor(bool show)
    {
    }

    public static TouchGUI GetTouch(int aID)
    {
        TouchGUI ret = new TouchGUI();
        // With no real touches, ID 0 is built from the mouse: Began on press, Moved while held,
        // otherwise Stationary, with zero delta. Every other case goes to Input.GetTouch, which
        // expects an index below Input.touchCount.
        if (Input.touchCount == 0 && aID == 0)
        {
            ret.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            ret.fingerId = 0;
            ret.phase = TouchPhase.Stationary;
            ret.deltaPosition = Vector2.zero;
            if (Input.GetMouseButtonDown(aID))
            {
                ret.phase = TouchPhase.Began;
            }
            else if (Input.GetMouseButton(aID))
            {
                ret.phase = TouchPhase.Moved;
            }
        }
        else
        {
            var t = Input.GetTouch(aID);
            ret.position = t.position;
            ret.phase = t.phase;
            ret.fingerId = t.fingerId;
            ret.deltaPosition = t.deltaPosition;
        }
        return ret;
    }

    public static bool IsFullGameBought()
    {
        // True only when both stored flags are true; a missing key reads as true, so a fresh
        // preference store reports true.
        return PrefsWriter.GetValue<bool>("DEMO_MODE_LVLS", true) && PrefsWriter.GetValue<bool>("DEMO_MODE_CHARACTERS", true);
    }

    public static bool IsMoreLevelsBought()
    {
        if (GConst.ChinaMobile)
        {
            var ret = CmBillingAndroid.Instance.GetActivateFlag("com.zenvavo.muffinknightfree.alllevels");
            // On that GConst build the activate flag is inverted, so a flag of true returns false.
            return !ret;
        }
        return PrefsWriter.GetValue<bool>("DEMO_MODE_LVLS", true);
    }

    public static bool IsOtherCharactersBought()
    {
        if (GConst.ChinaMobile)
        {
            // On that GConst build other characters always report as not bought.
            return false;
        }
        return PrefsWriter.GetValue<bool>("DEMO_MODE_CHARACTERS", true);
    }

    public static bool IsNetworkReachable
    {
        get { return Application.internetReachability != NetworkReachability.NotReachable; }
    }

    public static bool IsTablet
    {
        get
        {
            return false;
        }
    }

    public static bool IsIphoneX
    {
        get
        {
            // Any aspect ratio above 2 in either orientation counts; for example, 2436x1125 gives
            // about 2.17 and returns true, while 1920x1080 gives 1.78 and returns false.
            return (Screen.width / (float)Screen.height > 2 || Screen.height / (float)Screen.width > 2);
        }
    }

    public static void SetScreenTimeout()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    public static void ResetScreenTimeout()
    {
    }

    public static void SetScreenOrientation(bool inUpdate)
    {
        // These two builds skip both the sleep setting and the orientation handling.
        if (GConst.GameStickBuild || GConst.OuyaBuild)
        {
            return;
        }
        // Calls with inUpdate true skip the sleep setting and only check orientation.
        if (!inUpdate)
        {
            SetScreenTimeout();
        }

        if (IsTablet)
        {
            // Sets orientation only when the physical landscape side differs from the current
            // screen orientation, so calls that repeat after they match change nothing.
            if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft && Screen.orientation != ScreenOrientation.LandscapeLeft)
            {
                Screen.orientation = ScreenOrientation.LandscapeLeft;
            }
            if (Input.deviceOrientation == DeviceOrientation.LandscapeRight && Screen.orientation != ScreenOrientation.LandscapeRight)
            {
                Screen.orientation = ScreenOrientation.LandscapeRight;
            }
        }
    }

    public static void PlayIntroMovie()
    {
        if (!GConst.AmazonStreamingBox)
        {
            Debug.Log("PlayIntroMovie.1.............");
            Handheld.PlayFullScreenMovie("Intro.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput);
        }
    }

    public static int DevicePerformanceRank
    {
        get
        {
            return 11;
        }
    }

    public static DevicePerformance DeviceRange
    {
        get
        {
            if (GConst.OuyaBuild)
            {
                return DevicePerformance.High;
            }

            // Both conditions must hold; for example, 1024 MB with 4 cores is High, while 1024 MB
            // with 2 cores is Mid.
            if (SystemInfo.systemMemorySize > 500 && SystemInfo.processorCount > 2)
            {
                return DevicePerformance.High;
            }

            return DevicePerformance.Mid;
        }
    }

    /// <summary>
    /// Gets the name of the device.
    /// </summary>
    /// <value>The name of the device.</value>
    public static string DeviceName
    {
        get
        {
            // Outside the editor, the model is read from the Java android.os.Build.MODEL field, so
            // this branch assumes an Android player.
            if (!Application.isEditor)
            {
                AndroidJavaClass buildJavaClass = new AndroidJavaClass("android.os.Build");
                return buildJavaClass.GetStatic<string>("MODEL");
            }
            return SystemInfo.deviceName;
        }
    }

    /// <summary>
    /// Logs the device model and OS to analytics once.
    /// </summary>
    public static void GADeviceModelAndOS()
    {
        if (!PrefsWriter.GetValue<bool>("modelPosted", false))
        {
            // The flag is stored before logging, so the two events are sent at most once while
            // that stored flag remains.
            PrefsWriter.SetValue<bool>("modelPosted", true);
            string deviceModel = SystemInfo.deviceModel;
            Analytics.logEvent("DEVICE_MODEL", "MODEL", deviceModel);
            Analytics.logEvent("DEVICE_OS", "OS", SystemInfo.operatingSystem);
        }
    }

    public static void UpdateGamePlayInput(InputController aInputController)
    {
        // Input sources in priority order are keys, then UpdateMogaInput, then touch; each later
        // source runs only when the earlier call returns false.
        if (!aInputController.ReadKeysInput())
		{
			if (!aInputController.UpdateMogaInput())
			{
				aInputController.ReadTouchInput();
			}
		}
	}
	
    public static void UpdateGamePlayButton(GamePlayButton aButton)
    {
        aButton.UpdateTouch();
	}
	
    internal static void CheckSecurity()
    {
	
	}
	
    private static bool psPhoneSlided;

    public static bool PSPhoneSlided
    {
        // Reads true only on a device matched by IS_PLAYSTATION_PHONE, whatever value was stored.
        get { return psPhoneSlided && IS_PLAYSTATION_PHONE; }
        set { psPhoneSlided = value; }
    }

    private static AndroidJavaObject currentConfig = null;

    private static void InitAndroidConfigLink()
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            // Caches the current activity's Configuration object, whose fields each poll then
            // reads with Get.
            currentConfig = currentActivity.Call<AndroidJavaObject>("getResources").Call<AndroidJavaObject>("getConfiguration");
        }
    }

    
    /// <summary>
    /// Polls the phone slider state and raises the open/close handlers when it changes.
    /// </summary>
    public static IEnumerator CheckForPhoneSlidedStatus(System.EventHandler phoneSlidOpen, System.EventHandler phoneSlidClose, MonoBehaviour aMono)
    {
        InitAndroidConfigLink();
        while (true)
        {
            int nav = currentConfig.Get<int>("navigationHidden");
            // A value of 0 or 2 counts as closed and any other value as open; a handler is
            // invoked, with null sender and arguments, only when the result differs from
            // PSPhoneSlided.
            if (nav == 2 || nav == 0) //check if closed
            {
                if (PSPhoneSlided && phoneSlidClose != null)
                {
                    phoneSlidClose.Invoke(null, null);
                }
                PSPhoneSlided = false;
            }
            else
            {
                if (!PSPhoneSlided && phoneSlidOpen != null)
                {
                    phoneSlidOpen.Invoke(null, null);
                }
                PSPhoneSlided = true;
            }
            // Waits through a nested coroutine on aMono using real time, so polling continues
            // while Time.timeScale is zero.
            yield return aMono.StartCoroutine(RealTimeWaitForSeconds(1));
        }
    }

    public static IEnumerator RealTimeWaitForSeconds(float amount)
    {
        float timer = Time.realtimeSinceStartup;
        // Uses unscaled time and stops on the first frame where more than amount seconds have
        // passed, so an amount of 0 still yields once.
        while (Time.realtimeSinceStartup - timer <= amount)
        {
            yield return null;
        }
    }

    internal static void GoToGameRatingPage()
    {
        Application.OpenURL("market://details?id=com.zenvavo.muffinknight");
    }

    public static string GuerrillaBobStoreLink
    {
        get
        {
            // Gives the store listing for the variant matching IS_PLAYSTATION_PHONE, and the
            // standard listing otherwise.
            if (IS_PLAYSTATION_PHONE)
            {
                return "market://details?id=com.zenvavo.guerrillabobxperiaplay";
            }
            return "market://details?id=com.zenvavo.guerrillabob";
        }
    }
}
