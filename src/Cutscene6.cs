/*
 * Plays a two-section cutscene from the Start coroutine. It sizes the camera for 4:3, starts the
 * Center music and shows section1 until 6 s. It then swaps in section2 and pans it while the
 * transition plane fades out. The continue button's collider is off until 3 s. The GameManager is
 * asked to load a level once the pan has run for eight seconds.
 */
using UnityEngine;
using System.Collections;

public class Cutscene6 : MonoBehaviour {
	public GameObject continueButton;
	public Camera theCamera;
	public TextMesh textMesh;
	public TextMesh backdropTextMesh;
	public GameObject section1;
	public GameObject section2;
	public GameObject transistionPlane;
	
	public void Awake() {
	}
	public IEnumerator Start() {
		CutsceneIntro.CheckForAspectRatio();
        MusicManager.PlayMusic(MusicType.Center);

        // Get the camera's initial position
        Vector3 cameraInitialPosition = theCamera.transform.position;

 		// Disable interface during the intro
        continueButton.collider.enabled = false;
        continueButton.GetComponentInChildren<MeshRenderer>().material.color = new Color(0.968f, 0.737f, 0.227f);

        // Hide the text
        HideText(0.0f);

		
 		// Wait a second before starting
		yield return new WaitForSeconds(1.0f);
        
        transistionPlane.collider.enabled = false;
        
        // Wait a second (To ensure player doesn't skip the text at the start of the cutscene)
        yield return new WaitForSeconds(1.0f);

         // You can tap on continue button now
        continueButton.GetComponentInChildren<MeshRenderer>().material.color = new Color(0.968f, 0.737f, 0.227f);
       
        
		yield return new WaitForSeconds(1.0f);
        // Re-enabled at 3 s (1 + 1 + 1).
        continueButton.collider.enabled = true;
		yield return new WaitForSeconds(3.0f);

		// At 6 s Stop clears any tween on section1 before it is moved away.
		iTween.Stop(section1.gameObject);

        section1.transform.position = new Vector3(500, 500, 0);
        section2.transform.position = Vector3.zero;
        theCamera.transform.position = cameraInitialPosition;
        
        // Moves section2 to x = -65 over 9 s, from 6 s to 15 s.
        iTween.MoveTo(section2, iTween.Hash("x", -65.0f, "time", 9.0f, "easetype", iTween.EaseType.easeInOutSine));
        iTween.FadeTo(transistionPlane, 0, 1.0f);
        
        // The level is requested at 14 s, one second before the 9 s pan would reach x = -65.
        yield return new WaitForSeconds (8.0f);
   
		// FindObjectOfType returns null when the scene has no GameManager, so one must exist here.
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
