/*
 * Posts a screenshot of the game with a score message to the player's Facebook photos. Each tap
 * shows the loading panel and then branches on state. If FacebookManager reports no init, it runs
 * FB.Init, whose completion only hides the panel. If the user is not logged in, it logs in and, on
 * success, starts the upload and fetches the profile picture. If the user is already logged in, it
 * uploads at once. The upload's Callback hides the loading panel and shows either errorMessage or
 * menumi for three seconds, while the button's own BoxCollider stays off.
 */
using UnityEngine;
using System.Collections;
using Facebook;

public class ButtonShareFacebook : GeneralButton 
{
	[SerializeField]
	private GameObject menumi;
	[SerializeField]
	private GameObject messageLoading;
	[SerializeField]
	private GameObject errorMessage;
	
	public string ApiQuery = string.Empty;
	
	/// <summary>
	/// Local position for every panel. panelScale is the size a panel returns to after shrinking
	/// out, because ScaleTo leaves it at zero and the next ScaleFrom animates toward the current
	/// scale.
	/// </summary>
	private Vector3 centerPosition = new Vector3(8, -6.5f, -30);
	private Vector3 panelScale = new Vector3(1.2f, 0.24f, 1);
	
	protected override void OnButtonInitialize()
	{
		base.OnButtonInitialize();
	}
	
	/// <summary>
	/// The loading panel is shown first on every tap; it is hidden when init completes, when
	/// login fails or is cancelled, or by Callback.
	/// </summary>
	protected override void OnExecuteMouseButtonUp()
	{
		base.OnExecuteMouseButtonUp ();
		StartCoroutine(ShowLoading(messageLoading));
		
		if (FacebookManager.IsInit) {
			if (FB.IsLoggedIn) {
				StartCoroutine(TakeScreenshot());

			} else {
				CallFBLogin();
			}
		} else {
			CallFBInit();
		}
	}

	public void CallFBLogin() 
	{
		// Requests the email and publish_actions permissions. LoginCallback handles the error,
		// cancel and success cases.
		FB.Login("email,publish_actions", LoginCallback);
	}

	void LoginCallback(FBResult result) 
	{
		if (result.Error != null) {
        	Debug.Log("Error Response:\n" + result.Error);
			StartCoroutine(HideLoading(messageLoading));
		}
		else if (!FB.IsLoggedIn) {
        	Debug.Log("Login cancelled by Player");
			StartCoroutine(HideLoading(messageLoading));
		} else {
		
			// On success, the screenshot upload and the 128x128 profile-picture request are both
			// started. The loading panel stays up until the upload's Callback hides it.
			FacebookManager.IsLogin = true;
			StartCoroutine(TakeScreenshot());
			
			if (FB.IsLoggedIn) {
				
				FacebookManager.IsLogin = true;
				FbDebug.Log("Already logged in");
				OnLoggedIn();

			} else {
				FbDebug.Log("Don't logged in");
			}
		}
	}
	
	/// <summary>
	/// Pops the panel in after 0.5 s and holds it until 3 s. It then shrinks it over 0.4 s,
	/// restores panelScale, hides it and re-enables the button. ShowError uses the same timing.
	/// </summary>
	private IEnumerator ShowMenu(GameObject menu)
	{
		transform.GetComponent<BoxCollider>().enabled = false;
		menu.SetActive(true);
		menu.transform.localPosition = centerPosition;
		iTween.ScaleFrom(menu, iTween.Hash("scale", Vector3.zero, "time", 0.4f, "delay", 0.5f, "easetype", iTween.EaseType.easeOutBack));
		
		yield return new WaitForSeconds(3.0f);
		
		iTween.ScaleTo(menu, iTween.Hash("scale", Vector3.zero, "time", 0.4f, "easetype", iTween.EaseType.easeInBack));
			
		yield return new WaitForSeconds(0.4f);
		
		menu.transform.localScale = panelScale;
		transform.GetComponent<BoxCollider>().enabled = true;
		menu.SetActive(false);
	}

	
	/// <summary>
	/// Only pops the panel in; HideLoading takes it away and may turn the collider back on.
	/// </summary>
	private IEnumerator ShowLoading(GameObject messageLoading)
	{
		transform.GetComponent<BoxCollider>().enabled = false;
		messageLoading.SetActive(true);
		messageLoading.transform.localPosition = centerPosition;
		iTween.ScaleFrom(messageLoading, iTween.Hash("scale", Vector3.zero, "time", 0.4f, "delay", 0.5f, "easetype", iTween.EaseType.easeOutBack));
		
		yield return new WaitForSeconds(0.4f);
	}
	
	private IEnumerator ShowError(GameObject error)
	{
		transform.GetComponent<BoxCollider>().enabled = false;
		error.SetActive(true);
		error.transform.localPosition = centerPosition;
		iTween.ScaleFrom(error, iTween.Hash("scale", Vector3.zero, "time", 0.4f, "delay", 0.5f, "easetype", iTween.EaseType.easeOutBack));
		
		yield return new WaitForSeconds(3.0f);
		
		iTween.ScaleTo(error, iTween.Hash("scale", Vector3.zero, "time", 0.4f, "easetype", iTween.EaseType.easeInBack));
			
		yield return new WaitForSeconds(0.4f);
		error.transform.localScale = panelScale;
		transform.GetComponent<BoxCollider>().enabled = true;
		error.SetActive(false);
	}
	
	private IEnumerator HideLoading(GameObject messageLoading)
	{
		// Shrinks the panel over 0.4 s, then resets its scale so the next ShowLoading grows it
		// back to panelScale.
		iTween.ScaleTo(messageLoading, iTween.Hash("scale", Vector3.zero, "time", 0.4f, "easetype", iTween.EaseType.easeInBack));
			
		yield return new WaitForSeconds(0.4f);
		
		messageLoading.transform.localScale = panelScale;
		// A result panel still shown keeps the button off; it turns it back on when it closes.
		transform.GetComponent<BoxCollider>().enabled = !menumi.activeSelf && !errorMessage.activeSelf;
		messageLoading.SetActive(false);
	}

	void CallFBInit()
	{
		// OnHideUnity only logs; the loading panel is hidden by OnInitComplete.
		FB.Init(OnInitComplete, OnHideUnity);
	}
	
	void OnInitComplete()
	{
    	Debug.Log("FB.Init completed: Is user logged in? " + FB.IsLoggedIn);
		StartCoroutine(HideLoading(messageLoading));
	}

    private void OnLoggedIn()
    {
	    FbDebug.Log("Logged in. ID: " + FB.UserId);
	    FB.API(Util.GetPictureURL("me", 128, 128), HttpMethod.GET, MyPictureCallback);
    }
    
	void MyPictureCallback(FBResult result) {
				
		FbDebug.Log("MyPictureCallback");
		
		if (result.Error != null)
		{
			FbDebug.Error(result.Error);
			// On error, the same request is sent again with this method as its callback, so it
			// repeats until a request succeeds.
			FB.API(Util.GetPictureURL("me", 128, 128), HttpMethod.GET, MyPictureCallback);
			return;
		}
		
		FacebookManager.TextureProfile = result.Texture;
	}

	void OnHideUnity(bool isGameShown)
	{
    	Debug.Log("Is game showing? " + isGameShown);
	}
	
	public IEnumerator TakeScreenshot()
	{
		// Waiting for the end of the frame lets ReadPixels copy the fully rendered frame. RGB24
		// drops alpha, and the texture is destroyed once it is encoded to PNG.
		yield return new WaitForEndOfFrame();
		var width = Screen.width;
		var height = Screen.height;
		var tex = new Texture2D(width, height, TextureFormat.RGB24, false);
		tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
		tex.Apply();
 
		byte[] screenshot = tex.EncodeToPNG();
		Destroy(tex);
 
		var wwwForm = new WWWForm();
		wwwForm.AddBinaryData("image", screenshot, "Grabbity.png");
		
		// A Spanish system language picks the Spanish text and every other language gets English.
		// The posted level is CurrentLevel plus one, so level 0 is posted as Level 1.
		string language = Application.systemLanguage.ToString();
		if(language == "Spanish"){
			wwwForm.AddField("message", "¡Logré superar un nuevo nivel en Grabbity.  Realicé " + FacebookManager.CurrentScore +" puntos en tan solo " + FacebookManager.CurrentTotalTime + " segundos en el Nivel " + (FacebookManager.CurrentLevel+1) + "!"  );
		}else{
			wwwForm.AddField("message", "¡I just beated a new level in Grabbity. I made "  + FacebookManager.CurrentScore +" points in just " + FacebookManager.CurrentTotalTime + " seconds in the Level "  +(FacebookManager.CurrentLevel+1)+"!");
		}
		FB.API("me/photos",HttpMethod.POST, Callback, wwwForm);
	}
	
	void Callback(FBResult result) {
		
		// Runs on both success and error, so the loading panel always closes and the collider is
		// turned back on once the result panel closes.
		StartCoroutine(HideLoading(messageLoading));
		
		if (!string.IsNullOrEmpty(result.Error)) {
		    Debug.Log("Error Response:\n" + result.Error);
		    StartCoroutine(ShowError(errorMessage));
		} else {
		    StartCoroutine(ShowMenu(menumi));
		}
	}
}
