/*
 * Runs the opening cutscene from the Start coroutine. It moves intro1 up in three steps, then
 * shows intro2, intro3 and intro4, each behind a fade of the transition plane. Finally it loads
 * the scene named "Cutscene_Intro_2". Each fade enables the plane's renderer before raising alpha
 * to 1. It disables the renderer one second after starting the fade back to 0, once the fade has
 * finished. The static CheckForAspectRatio is also called at the start of every other cutscene to
 * size the main camera for 4:3 screens.
 */
using UnityEngine;
using System.Collections;

public class CutsceneIntro : MonoBehaviour {
	public GameObject continueButton;
	public Camera theCamera;
	public TextMesh textMesh;
	public TextMesh backdropTextMesh;
	public GameObject intro1;
	public GameObject intro2;
	public GameObject intro3;
	public GameObject intro4;
	public GameObject transistionPlane;
	
	public void Awake() {
	}
	
	public IEnumerator Start() {
		CheckForAspectRatio();
 		
        MusicManager.PlayMusic(MusicType.Intro);

        // Get the camera's initial position
        Vector3 cameraInitialPosition = theCamera.transform.position;

        // Disable interface during the intro
        continueButton.collider.enabled = false;
       continueButton.GetComponentInChildren<MeshRenderer>().material.color = new Color(0.968f, 0.737f, 0.227f);

        // Hide the text
        HideText(0.0f);
		
        transistionPlane.collider.enabled = false;
        
        continueButton.GetComponentInChildren<MeshRenderer>().material.color = new Color(0.968f, 0.737f, 0.227f);
        
		
		// First screen
		iTween.MoveTo(intro1, iTween.Hash("y", 34, "time", 5.5f, "easetype", iTween.EaseType.easeInOutSine));
		yield return new WaitForSeconds(1.0f);
		continueButton.collider.enabled = true;
 		yield return new WaitForSeconds(4.0f);
 		
        // Starts at 5 s, before the 5.5 s move ends, with an ease-out toward y = 39 over 3.5 s.
        iTween.MoveTo(intro1, iTween.Hash("y", 39, "time", 3.5f, "easetype", iTween.EaseType.easeOutSine));
        yield return new WaitForSeconds(2.0f);
        // At 7 s intro1 moves on to y = 115 over five seconds, ending at 12 s.
        iTween.MoveTo (intro1, iTween.Hash("y",115,"time",5f,"easetype",iTween.EaseType.easeInOutSine));
        yield return new WaitForSeconds(6.0f );
        // The renderer is turned on before fading to alpha 1 so that the plane is drawn while it
        // covers the swap; includechildren false fades only the plane itself.
        transistionPlane.renderer.enabled= true;
        iTween.FadeTo (transistionPlane, iTween.Hash("alpha",1f,"time",1f,"includechildren",false));
       	yield return new WaitForSeconds(2.0f);
       	// At 15 s the plane is opaque, so intro1 can be stopped and swapped for intro2 out of
       	// view.
       	iTween.Stop(intro1.gameObject);

        intro1.transform.position = new Vector3(500, 500, 0);
        intro2.transform.position = Vector3.zero;
        theCamera.transform.position = cameraInitialPosition;
        
       
        iTween.FadeTo(transistionPlane, iTween.Hash("alpha",0f,"time",1f,"includechildren",false));
    	yield return new WaitForSeconds(1.0f);
		// Disabled at 16 s, after the one-second fade to 0 has finished.
		transistionPlane.renderer.enabled = false;
        yield return new WaitForSeconds(1.5f);
        // Fade from image
        
        iTween.FadeTo(transistionPlane, iTween.Hash("alpha",1f,"time",1f,"includechildren",false));
        transistionPlane.renderer.enabled = true;
        	yield return new WaitForSeconds(1.0f);
        intro2.transform.position = new Vector3(500, 500, 0);
        // intro3 is placed at 18.5 s, while the plane has been fading to alpha 1 for a second.
        intro3.transform.position = Vector3.zero;

        iTween.MoveTo(intro3, iTween.Hash("x", -38.0f, "time", 6.0f, "easetype", iTween.EaseType.easeInOutSine));
		
        iTween.FadeTo(transistionPlane, iTween.Hash("alpha",0f,"time",1f,"includechildren",false));
         yield return new WaitForSeconds(1.0f);
        transistionPlane.renderer.enabled = false;
        yield return new WaitForSeconds(5f);
	
 	 	iTween.FadeTo(transistionPlane, iTween.Hash("alpha",1f,"time",1f,"includechildren",false));
        transistionPlane.renderer.enabled = true;
        	yield return new WaitForSeconds(1.0f);
        intro3.transform.position = new Vector3(500, 500, 0);
        intro4.transform.position = Vector3.zero;

        // At 25.5 s intro4 starts a 6 s pan to x = 38 as the plane fades out.
        iTween.MoveTo(intro4, iTween.Hash("x", 38.0f, "time", 6.0f, "easetype", iTween.EaseType.easeInOutSine));
        iTween.FadeTo(transistionPlane, iTween.Hash("alpha",0f,"time",1f,"includechildren",false));        
        
              yield return new WaitForSeconds(1.0f);
        transistionPlane.renderer.enabled = false;
        yield return new WaitForSeconds(4f);
        // Called at 30.5 s, while the intro4 pan runs until 31.5 s; Application.LoadLevel needs
        // "Cutscene_Intro_2" to be a scene included in the build.
        Application.LoadLevel("Cutscene_Intro_2"); 
	}

    void ShowAndHideText(string text, float delay) {
    	ShowText(text);
    	HideText(delay);
    }
    
    void ShowText(string text) {
    	textMesh.text = text;
    	backdropTextMesh.text = text;
    	iTween.FadeTo(textMesh.gameObject, 1.0f, 1.0f);
    }
    
    void HideText(float delay) {
    	// Fades textMesh's object to alpha 0 over one second after delay seconds.
    	iTween.FadeTo(textMesh.gameObject,iTween.Hash("alpha",0,"time",1.0f,"delay",delay));
    }

	/// <summary>
	/// Sets the main camera's orthographic size to 14 only when its aspect is close to 4:3; for
	/// example, 1024x768 gives 1.333 and gets 14, while 1920x1080 gives 1.778 and keeps its size.
	/// </summary>
	public static void CheckForAspectRatio () {
		if (Mathf.Approximately(Camera.main.aspect, 4.0f / 3.0f))
		{
			Camera.main.orthographicSize = 14;
		}
	}
}
