/*
 * Component holding per-platform Unity Ads game IDs as public fields, editable in the Inspector.
 */
using UnityEngine;

public class UnityAdsHelper : MonoBehaviour {

    public string  iosGameID = "IOS_GAME_ID";
    public string androidGameID = "ANDROID_GAME_ID";

    void Start () {
    }

}
