/*
 * Plays the closing cutscene from the Start coroutine. It pans section1, then shows section2 to
 * section5, each placed at the origin while the previous one is moved to (500,500,0) and the
 * camera reset. section4 and section5 are panned as well. A plane fade leads into section7, which
 * is panned before "THE END" fades in. Last, one child of section7 fades out, the text fades away,
 * an achievement is reported and the GameManager's GoBackToMenu coroutine is started.
 */
using UnityEngine;
using System.Collections;

public class CutsceneOutro : MonoBehaviour {
	public GameObject continueButton;
	public Camera theCamera;
	public TextMesh textMesh;
	public TextMesh backdropTextMesh;
	public GameObject section1;
	public GameObject section2;
	public GameObject section3;
	public GameObject section4;
	public GameObject section5;
	public GameObject section6;
	public GameObject section7;
	public GameObject transistionPlane;
	
	public void Awake() {
	}
	public IEnumerator Start() {
		CutsceneIntro.CheckForAspectRatio();
        MusicManager.PlayMusic(MusicType.Outro);


		// Get the camera's initial position
		Vector3 cameraInitialPosition = theCamera.transform.position;

 		// Disable interface during the intro
        continueButton.collider.enabled = false;
       continueButton.GetComponentInChildren<MeshRenderer>().material.color = new Color(0.968f, 0.737f, 0.227f);

        // Hide the text
        HideText(0.0f);
        
        // Wait
         yield return new WaitForSeconds(1.0f);
       
        continueButton.GetComponentInChildren<MeshRenderer>().material.color = new Color(0.968f, 0.737f, 0.227f);
        transistionPlane.collider.enabled = false;
        
        yield return new WaitForSeconds(2.0f);
        
        
		// The pan starts at 3 s (1 + 2) and ends at 9 s; the collider comes back at 4 s.
		iTween.MoveTo(section1, iTween.Hash("x", -25.0f, "time", 6.0f, "easetype", iTween.EaseType.easeInOutSine));
		yield return new WaitForSeconds(1.0f);
        continueButton.collider.enabled = true;

		yield return new WaitForSeconds(7.0f);
		// At 11 s the pan is over; Stop clears any tween still on section1.
		iTween.Stop(section1.gameObject);
		
		section1.transform.position = new Vector3(500, 500, 0);
        section2.transform.position = Vector3.zero;
        theCamera.transform.position = cameraInitialPosition;
        
        iTween.FadeTo(transistionPlane, 0, 1.0f);
        
        yield return new WaitForSeconds (3.0f);

        section2.transform.position = new Vector3(500, 500, 0);
        // section3 follows at 14 s and section4 at 17 s, each after three seconds on screen.
        section3.transform.position = Vector3.zero;
        theCamera.transform.position = cameraInitialPosition;
        
        iTween.FadeTo(transistionPlane, 0, 1.0f);
        
        yield return new WaitForSeconds (3.0f);

        section3.transform.position = new Vector3(500, 500, 0);
        section4.transform.position = Vector3.zero;
        theCamera.transform.position = cameraInitialPosition;
        
        yield return new WaitForSeconds(1.0f);

        // At 18 s section4 starts an 8 s move to y = -111; the 10 s wait holds until 28 s, two
        // seconds after it ends.
        iTween.MoveTo(section4, iTween.Hash("y", -111.0f, "time", 8.0f, "easetype", iTween.EaseType.easeInOutSine));
        iTween.FadeTo(transistionPlane, 0, 1.0f);
        
        yield return new WaitForSeconds (10.0f);
        
        iTween.Stop(section4.gameObject);

        section4.transform.position = new Vector3(500, 500, 0);
        section5.transform.position = Vector3.zero;
        theCamera.transform.position = cameraInitialPosition;

        yield return new WaitForSeconds(1.0f);

        // section5 appears at 28 s and pans to x = 38 from 29 s to 35 s.
        iTween.MoveTo(section5, iTween.Hash("x", 38.0f, "time", 6.0f, "easetype", iTween.EaseType.easeInOutSine));
        iTween.FadeTo(transistionPlane, 0, 1.0f);

        yield return new WaitForSeconds(7.0f);

        transistionPlane.renderer.enabled = true;
        // At 36 s the renderer is enabled and the plane faded to alpha 1, hiding the swap that
        // follows one second later.
        iTween.FadeTo(transistionPlane, iTween.Hash("alpha",1f,"time",1f,"includechildren",false));

        yield return new WaitForSeconds(1f);

        section5.transform.position = new Vector3(500, 500, 0);
        theCamera.transform.position = cameraInitialPosition;
        section7.transform.position = Vector3.zero;
        theCamera.transform.position = cameraInitialPosition;
        iTween.FadeTo(transistionPlane, 0, 0.75f);
        
        yield return new WaitForSeconds (0.75f);
		// Turned off at 37.75 s, when the 0.75 s fade back to 0 has finished.
		transistionPlane.renderer.enabled = false;
		
		// Pans section7 to y = -100 from 37.75 s to 49.75 s; the 13 s wait ends one second after
		// that.
		iTween.MoveTo(section7, iTween.Hash("y", -100.0f, "time", 12.0f, "easetype", iTween.EaseType.easeInOutSine));
   		yield return new WaitForSeconds(13.0f);
   		// Both text meshes get the same string, but only textMesh's object is faded in, over half
   		// a second.
   		textMesh.text="THE END";
        backdropTextMesh.text="THE END";
        iTween.FadeTo(textMesh.gameObject, 1.0f, 0.5f);
        
        yield return new WaitForSeconds(2.0f);
        // transform.Find returns null when section7 has no child named "Section7_A", so that child
        // must exist for the fade.
        iTween.FadeTo(section7.transform.Find("Section7_A").gameObject, 0, 2.0f); 
        yield return new WaitForSeconds(2.5f);
        // Starts a one-second fade-out of the text at 55.25 s, the same moment the achievement is
        // reported and GoBackToMenu begins.
        iTween.FadeTo(textMesh.gameObject, 0, 1.0f);

        GameCenterSingleton.Instance.ReportAchievementProgress("com.quadelio.welsaria.grabbity.blueCrystal", 110f);

        GameManager gameManager = (GameManager) FindObjectOfType(typeof(GameManager));
     	 // GoBackToMenu runs as a coroutine owned by this component, so it continues only while
     	 // this object stays active.
     	 StartCoroutine(gameManager.GoBackToMenu());

		yield return 0;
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
}
