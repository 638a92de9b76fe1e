/*
 * Runs a one-section cutscene from the Start coroutine. It sizes the camera for 4:3, starts the
 * Mantle music and pans section1 for six seconds. It then reports achievement progress and asks
 * the scene's GameManager to load a level. The continue button has no active collider for its
 * first three seconds.
 */
using UnityEngine;
using System.Collections;

public class Cutscene4b : MonoBehaviour {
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
        MusicManager.PlayMusic(MusicType.Mantle);

        // Disable interface during the intro
        continueButton.collider.enabled = false;
        continueButton.GetComponentInChildren<MeshRenderer>().material.color = new Color(0.968f, 0.737f, 0.227f);

        // Hide the text
        HideText(0.0f);

		
 		// Wait a second before starting
		yield return new WaitForSeconds(1.0f);
        
        // Turned off at 1 s; from here the plane's collider takes no part in raycasts or mouse
        // events.
        transistionPlane.collider.enabled = false;
        
        // Wait a second (To ensure player doesn't skip the text at the start of the cutscene)
        yield return new WaitForSeconds(1.0f);
        
         // You can tap on continue button now
        continueButton.GetComponentInChildren<MeshRenderer>().material.color = new Color(0.968f, 0.737f, 0.227f);
        
                
        // First screen
        iTween.MoveTo(section1, iTween.Hash("x", -38.0f, "time", 6.0f, "easetype", iTween.EaseType.easeInOutSine));

        
		yield return new WaitForSeconds(1.0f);
        continueButton.collider.enabled = true;
		// The pan starts at 2 s and lasts 6 s; this wait ends at 8 s (2 + 1 + 5), when it
		// finishes.
		yield return new WaitForSeconds(5.0f);
      
        // Fades the plane to alpha 0 over one second; the following one-second wait lets it run
        // before the scene changes.
        iTween.FadeTo(transistionPlane, 0, 1.0f);
        yield return new WaitForSeconds(1.0f);

        // Reports progress 110 on the achievement through GameCenterSingleton's shared Instance.
        GameCenterSingleton.Instance.ReportAchievementProgress("com.quadelio.welsaria.grabbity.yellowCrystal", 110f);

        // FindObjectOfType returns null when no GameManager is in the scene, so one must be
        // present.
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
    	// Fades textMesh's object to alpha 0 over one second after delay seconds.
    	iTween.FadeTo(textMesh.gameObject,iTween.Hash("alpha",0,"time",1.0f,"delay",delay));
    }
}
