// Stand-ins for the Android and China-store bridges: PurchaseAndroid (a Chinese store, ad and sign-in SDK),
// SingletonClass (a Chinese payment SDK and its Java activity), CmBillingAndroid (China Mobile billing),
// LmMobAndroidConnector (an offer-wall ad SDK) and NearMeHandler (Oppo NearMe achievements and leaderboards).
// No purchase, no sign-in, no ad: every answer is "not bought / not signed in / not available".
using System;
using UnityEngine;

public class PurchaseAndroid
{
	public class PayInfo
	{
		public string pointNum = "0";
	}

	static readonly PurchaseAndroid instance = new PurchaseAndroid();
	public static int adState;
	public static bool m_showVipState;
	public static bool gIsQQJingPin;
	public static bool gLoginSuccess;

	public static PurchaseAndroid getInstance()
	{
		return instance;
	}

	public void SendEevent(int index, string param1, string param2, string param3) { }
	public void SendAdShowEeventByIndex(int index, string param1, string param2, string param3) { }
	public void SetLevelState(int state, string level) { }
	public void ShowAdmobAd() { }
	public void ShowCp() { }
	public void ShowBanner(bool show) { }
	public void AdResult(string code) { }
	public void getTanChuangState() { }
	public void LoginOut() { }
	public void payCallBack(string payResult) { }

	public void ShowAd(string objectName, int index, Action<string> onSuccess, Action<string> onFailure)
	{
		if (onFailure != null)
			onFailure("not available");
	}

	public bool getLoginState()
	{
		return false;
	}

	public void ExitGame()
	{
		Application.Quit();
	}

	public PayInfo getPayInfByIndex(int index)
	{
		return new PayInfo();
	}
}

public static class SingletonClass
{
	public class JavaActivity
	{
		public void Call(string method) { }
	}

	public static readonly JavaActivity activity = new JavaActivity();

	public static void MelroVikBuyItem(int index) { }

	public static int isAD(int place, int kind)
	{
		return 0;
	}
}

public class CmBillingAndroid
{
	public static readonly CmBillingAndroid Instance = new CmBillingAndroid();

	public bool GetActivateFlag(string productId)
	{
		return false;
	}

	public void RunBillingView(bool useSms, bool repeated, string productId) { }
}

public class LmMobAndroidConnector
{
	public static readonly LmMobAndroidConnector Instance = new LmMobAndroidConnector();

	public void ShowOfferWall() { }
}

public class NearMeHandler : MonoBehaviour
{
	public static NearMeHandler Instance;

	void Awake()
	{
		Instance = this;
	}

	public void Initialize() { }
	public void UnlockAchievement(string achievementId) { }
	public void PostLeaderboardScore(string leaderboardId, int score) { }
	public void ShowDashboard() { }
}
