using UnityEngine;

/// <summary>
/// Starts analytics once per run. SessionStarted is static, so this component placed in later
/// scenes does nothing.
/// </summary>
public class FlurryStartSession : MonoBehaviour {
	
	//Choose if you want to use the normal BUILD API key or the DEVTEST BUILD API key
	public bool useDevTestAPIVersion = false;
	
	//For building purposes
	public string flurryAPIKey = string.Empty;
	
	//For DevTest reporting
	public string flurryAPIKeyDevTestVersion = string.Empty;

	// Use this for initialization
	void Start () {
		//Check if we are on a iPhone and that we havent started any session yet
		if( !FlurryAnalyticsBinding.SessionStarted && Application.platform == RuntimePlatform.IPhonePlayer && !(Application.isEditor) && (useDevTestAPIVersion ? flurryAPIKeyDevTestVersion : flurryAPIKey) != string.Empty){
			//Set this to true since we are going to start the flurry session
			FlurryAnalyticsBinding.SessionStarted = true;
			
			//Check if this is a DEVTEST BUILD instead of a RELEASE BUILD
			if(useDevTestAPIVersion){
				// The empty check above covers the key that the flag picks.
				FlurryAnalyticsBinding.StartSession(flurryAPIKeyDevTestVersion);	
			} else {
				FlurryAnalyticsBinding.StartSession(flurryAPIKey);
			}
		}
	}
}
