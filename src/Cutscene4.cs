/*
 * Plays a four-section cutscene from the Start coroutine. It sizes the camera for 4:3, starts the
 * Psycho music and pans section1. It then places section2, section3 and section4 at the origin in
 * turn, moving the previous one to (500,500,0). The continue button's collider stays off until 3
 * s. At the end it reports achievement progress and has the GameManager load a level.
 */
using UnityEngine;
using System.Collections;

public class Cutscene4 : MonoBehaviour {
	public GameObject continueButton;
	public Camera theCamera;
	public TextMesh textMesh;
	public TextMesh backdropTextMesh;
	public GameObject section1;
	public GameObject section2;
	public GameObject section3;
	public GameObject section4;
	public GameObject transistionPlane;
	
	public void Awake() {
	}
	public IEnumerator Start() {
		CutsceneIntro.CheckForAspectRatio();
        MusicManager.PlayMusic(MusicType.Psycho);

		// Get the camera's initial position
		Vector3 cameraInitialPosition = theCamera.transform.position;
		
 		// Disable interface during the intro
        continueButton.collider.enabled = false;
        continueButton.GetComponentInChildren<MeshRenderer>().material.color = new Color(0.968f, 0.737f, 0.227f);

        // Hide the text
        HideText(0.0f);
        
        // Wait
         yield return new WaitForSeconds(1.0f);
        
        transistionPlane.collider.enabled = false;
        
                // Wait a second
        yield return new WaitForSeconds(1.0f);
        
        
         // You can tap on continue button now
        continueButton.GetComponentInChildren<MeshRenderer>().material.color = new Color(0.968f, 0.737f, 0.227f);
       
        
        
        // First screen
        iTween.MoveTo(section1, iTween.Hash("x", -38.0f, "time", 6.0f, "easetype", iTween.EaseType.easeInOutSine));
        
		yield return new WaitForSeconds(1.0f);
        // Re-enabled at 3 s (1 + 1 + 1), one second into the pan.
        continueButton.collider.enabled = true;
		yield return new WaitForSeconds(7.0f);
		// At 10 s the pan, begun at 2 s with a 6 s duration, has ended; Stop removes any tween
		// left on section1.
		iTween.Stop(section1.gameObject);
		
		section1.transform.position = new Vector3(500, 500, 0);
        section2.transform.position = Vector3.zero;
        theCamera.transform.position = cameraInitialPosition;
        
        
        iTween.FadeTo(transistionPlane, 0, 1.0f);
        
        // section2 stays at the origin for three seconds, until 13 s.
        yield return new WaitForSeconds (3.0f);

        iTween.Stop(section2.gameObject);
        section2.transform.position = new Vector3(500, 500, 0);
        section3.transform.position = Vector3.zero;
        // Each swap puts the camera back at the position captured at the start.
        theCamera.transform.position = cameraInitialPosition;
        
        
        iTween.FadeTo(transistionPlane, 0, 1.0f);
        
        yield return new WaitForSeconds (3.0f);

        section3.transform.position = new Vector3(500, 500, 0);
        section4.transform.position = Vector3.zero;

        iTween.FadeTo(transistionPlane, 0, 1.0f);
        // One second after section4 is placed (at 16 s), the achievement is reported and the level
        // change is requested.
        yield return new WaitForSeconds(1.0f);

        // Reports progress 110 on the achievement through GameCenterSingleton's shared Instance.
        GameCenterSingleton.Instance.ReportAchievementProgress("com.quadelio.welsaria.grabbity.orangeCrystal", 110f);

        // FindObjectOfType returns null if the scene has no GameManager, so one must exist for
        // LoadLevel to be reached.
        GameManager gameManager = (GameManager) FindObjectOfType(typeof(GameManager));
        gameManager.LoadLevel(false, false);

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
    	iTween.FadeTo(textMesh.gameObject,iTween.Hash("alpha",0,"time",1.0f,"delay",delay));
    }
}
