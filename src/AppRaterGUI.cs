/*
 * Handles the answer to a rate-this-app prompt. Either choice resets the saved "AppRaterNumber"
 * preference to 0. Approving also opens a store review page, chosen by the running platform.
 */
using UnityEngine;

public class AppRaterGUI : MonoBehaviour {

    [SerializeField]
    string rateAppstoreNumberIOS = string.Empty;
	public void DenyRater()
	{
		PlayerPrefs.SetInt("AppRaterNumber",0);
	}
	
	public void ApproveRater()
	{
        PlayerPrefs.SetInt("AppRaterNumber", 0);
        // Every platform other than iPhone and Android, the editor included, gets the web page
        // built from rateAppstoreNumberIOS. The two mobile branches use store-app URL schemes
        // instead.
        if (Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android)
        {
            Application.OpenURL("https://itunes.apple.com/co/app/grabbity/id" + rateAppstoreNumberIOS + "?l=en&mt=8");
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Application.OpenURL("itms-apps://ax.itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?id=" + rateAppstoreNumberIOS);
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            Application.OpenURL("market://details?id=com.quadelio.welsaria.grabbity");
        }
	}
}
