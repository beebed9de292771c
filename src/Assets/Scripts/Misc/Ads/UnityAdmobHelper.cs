/*
 * Component that runs its Admob setup from Start and logs each Escape key release from Update.
 */
using UnityEngine;

public class UnityAdmobHelper : MonoBehaviour
{
    void Start ()
    {
        initAdmob();
    }
	
	// Update is called once per frame
	void Update ()
    {
        // This is true only on the frame the key comes up, so there is one log per release.
        if (Input.GetKeyUp(KeyCode.Escape))
            Debug.Log(KeyCode.Escape + "-----------------");
	}
    private void initAdmob()
    {
    }

    public static void showAdmobInterstitial()
    {
    }

    private void onInterstitialEvent(string eventName, string msg)
    {
    }

}
