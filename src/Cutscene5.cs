/*
 * Shows three sections in turn without panning, from the Start coroutine. It sizes the camera for
 * 4:3 and plays the Dark music. The continue button's collider stays off until 3 s. At 6 s
 * section2 is placed at the origin and at 9 s section3. At 10 s it reports achievement progress
 * and the GameManager loads a level.
 */
using UnityEngine;
using System.Collections;

public class Cutscene5 : MonoBehaviour {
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
		
 		MusicManager.PlayMusic(MusicType.Dark);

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
       
        
		yield return new WaitForSeconds(1.0f);
        // Enabled at 3 s, the sum of the three one-second waits.
        continueButton.collider.enabled = true;
		yield return new WaitForSeconds(3.0f);
		// At 6 s Stop clears any tween still on section1 before it is moved to (500,500,0).
		iTween.Stop(section1.gameObject);
		
		section1.transform.position = new Vector3(500, 500, 0);
        section2.transform.position = Vector3.zero;
        // The camera goes back to the position read at the start, so section2 is framed from
        // there.
        theCamera.transform.position = cameraInitialPosition;
        
        
        iTween.FadeTo(transistionPlane, 0, 1.0f);
        
        // section2 remains at the origin for three seconds, until 9 s.
        yield return new WaitForSeconds (3.0f);

        section2.transform.position = new Vector3(500, 500, 0);
        section3.transform.position = Vector3.zero;

        iTween.FadeTo(transistionPlane, 0, 1.0f);

        // One second after section3 is placed, the cutscene reports progress and changes level.
        yield return new WaitForSeconds(1.0f);

        // Reports progress 110 on the achievement through GameCenterSingleton's shared Instance.
        GameCenterSingleton.Instance.ReportAchievementProgress("com.quadelio.welsaria.grabbity.greenCrystal", 110f);

		// FindObjectOfType returns null if no GameManager exists in the scene, so one must be
		// there for LoadLevel to run.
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
