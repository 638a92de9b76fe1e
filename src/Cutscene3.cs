/*
 * Plays a timed cutscene from the Start coroutine, which Unity runs because it returns
 * IEnumerator. It sizes the camera for 4:3 screens, starts the Mine music and pans section1. It
 * then swaps in section2 and section3 and asks the scene's GameManager to load a level. A section
 * is shown by placing it at the origin, while the previous one is moved to (500,500,0). The text
 * helpers write one string into both text meshes and fade textMesh's object.
 */
using UnityEngine;
using System.Collections;

public class Cutscene3 : MonoBehaviour {
	public GameObject continueButton;
	public Camera theCamera;
	public TextMesh textMesh;
	public TextMesh backdropTextMesh;
	public GameObject section1;
	public GameObject section2;
	public GameObject section3;
	public GameObject transistionPlane;
	
	public void Awake() {
	}
	public IEnumerator Start() {
		CutsceneIntro.CheckForAspectRatio();
		MusicManager.PlayMusic(MusicType.Mine);
        // Get the camera's initial position
        Vector3 cameraInitialPosition = theCamera.transform.position;


        // Start // (disable interface during the intro)
        continueButton.collider.enabled = false;
       continueButton.GetComponentInChildren<MeshRenderer>().material.color = new Color(0.968f, 0.737f, 0.227f);

        // Hide the text
        HideText(0.0f);
		
 		// Wait a second before starting
		yield return new WaitForSeconds(1.0f);
        
        transistionPlane.collider.enabled = false;
        
        // Wait a second
        yield return new WaitForSeconds(1.0f);


        // You can tap on continue button now
        continueButton.GetComponentInChildren<MeshRenderer>().material.color = new Color(0.968f, 0.737f, 0.227f);

        
        
        // First screen
        iTween.MoveTo(section1, iTween.Hash("x", -38.0f, "time", 6.0f, "easetype", iTween.EaseType.easeInOutSine));
        // The collider comes back at 3 s (1 + 1 + 1), one second after the pan starts.
        yield return new WaitForSeconds(1.0f);
        continueButton.collider.enabled = true;
		yield return new WaitForSeconds(7.0f);

		// The pan began at 2 s and runs 6 s, so at 10 s it is finished; Stop clears any tween
		// still on section1 before it is moved away.
		iTween.Stop(section1.gameObject);

        section1.transform.position = new Vector3(500, 500, 0);
        section2.transform.position = Vector3.zero;
        // Restores the position read at the start, so the new section is framed from the same
        // point.
        theCamera.transform.position = cameraInitialPosition;

        iTween.FadeTo(transistionPlane, 0, 1.0f);

        yield return new WaitForSeconds (3.0f);

        section2.transform.position = new Vector3(500, 500, 0);
        section3.transform.position = Vector3.zero;

        iTween.MoveTo(section3, iTween.Hash("x", 38.0f, "time", 6.0f, "easetype", iTween.EaseType.easeInOutSine));
        iTween.FadeTo(transistionPlane, 0, 1.0f);
        
        yield return new WaitForSeconds(5.0f);
        
        GameManager gameManager = (GameManager) FindObjectOfType(typeof(GameManager));
        // FindObjectOfType returns null when no GameManager exists in the scene, so one must be
        // present here.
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
    	// Fades textMesh's object to alpha 0 over one second, starting after delay seconds;
    	// HideText(0) begins at once.
    	iTween.FadeTo(textMesh.gameObject,iTween.Hash("alpha",0,"time",1.0f,"delay",delay));
    }
}
