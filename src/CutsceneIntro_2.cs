/*
 * Plays the second intro part from the Start coroutine and then loads "Level001", about 13.8 s
 * after it starts. section1 to section3 and section6 to section7 are swapped behind fades of the
 * transition plane. section4, section5 and section6 each cross-fade in over the section before.
 * The incoming section is made transparent, placed at the origin and faded to alpha 1. Meanwhile
 * the outgoing section waits at Vector3.forward and is moved to (500,500,0) once the fade ends.
 * The text is hidden at the start.
 */
using UnityEngine;
using System.Collections;

public class CutsceneIntro_2 : MonoBehaviour {
	public MenuButton continueButton;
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
		MusicManager.PlayMusic(MusicType.Intro);
		
 
        // Get the camera's initial position
        Vector3 cameraInitialPosition = theCamera.transform.position;

         // Hide the text
        HideText(0.0f);


        yield return new WaitForSeconds(2.0f);

        // At 2 s the plane's renderer is enabled and faded to alpha 1 over half a second;
        // includechildren false limits the fade to the plane itself.
        transistionPlane.renderer.enabled = true;
        iTween.FadeTo(transistionPlane, iTween.Hash("alpha",1f,"time",0.5f,"includechildren",false));

        yield return new WaitForSeconds(1.0f);

        iTween.Stop(section1.gameObject);

        // The swap happens at 3 s, once the plane has been fully opaque for half a second.
        section1.transform.position = new Vector3(500, 500, 0);
        section2.transform.position = Vector3.zero;
        theCamera.transform.position = cameraInitialPosition;

        iTween.FadeTo(transistionPlane, 0, 0.5f);

        // The plane fades to 0 by 3.5 s; section2 is then shown until the next fade at 4.5 s.
        yield return new WaitForSeconds(1.5f);

        transistionPlane.renderer.enabled = true;
        iTween.FadeTo(transistionPlane, iTween.Hash("alpha",1f,"time",0.5f,"includechildren",false));

        yield return new WaitForSeconds(1.0f);

        iTween.Stop(section2.gameObject);

        section2.transform.position = new Vector3(500, 500, 0);
        // section3 takes over at 5.5 s and is shown until 6.6 s.
        section3.transform.position = Vector3.zero;
        theCamera.transform.position = cameraInitialPosition;

        iTween.FadeTo(transistionPlane, 0, 1.0f);

        yield return new WaitForSeconds(1.0f);

        // A 0.01 s fade to alpha 0, followed by the 0.1 s wait, makes section4 transparent before
        // it is placed at the origin.
        iTween.FadeTo(section4, iTween.Hash("alpha",0f,"time",0.01f));
        yield return new WaitForSeconds(0.1f);

        // section3 is moved one unit along z instead of away, so it stays near the origin while
        // section4 fades in over 0.25 s.
        section3.transform.position = Vector3.forward;
        section4.transform.position = Vector3.zero;
        iTween.FadeTo(section4, iTween.Hash("alpha",1f,"time",0.25f,"includechildren",false));

        yield return new WaitForSeconds(0.25f);

        // With section4 fully faded in at 6.85 s, section3 can be moved to (500,500,0).
        section3.transform.position = new Vector3(500, 500, 0);

        yield return new WaitForSeconds(1.0f);

        // The same cross-fade for section5: it is made transparent at 7.85 s and faded in over 0.5
        // s from 7.95 s.
        iTween.FadeTo(section5, iTween.Hash("alpha",0f,"time",0.01f));
        yield return new WaitForSeconds(0.1f);
        
        section4.transform.position = Vector3.forward;
        section5.transform.position = Vector3.zero;
        iTween.FadeTo(section5, iTween.Hash("alpha",1f,"time",0.5f,"includechildren",false));

        yield return new WaitForSeconds(0.5f);

        section4.transform.position = new Vector3(500, 500, 0);

        yield return new WaitForSeconds(0.5f);

        // Again for section6: it is made transparent at 8.95 s and faded in over 0.25 s from 9.05
        // s, after which section5 is moved away.
        iTween.FadeTo(section6, iTween.Hash("alpha",0f,"time",0.01f));
        yield return new WaitForSeconds(0.1f);

        section5.transform.position = Vector3.forward;
        section6.transform.position = Vector3.zero;
        iTween.FadeTo(section6, iTween.Hash("alpha",1f,"time",0.25f,"includechildren",false));

        yield return new WaitForSeconds(0.25f);

        section5.transform.position = new Vector3(500, 500, 0);

        yield return new WaitForSeconds(1.0f);

        // At 10.3 s the plane covers the change to section7, which is placed at 11.3 s.
        transistionPlane.renderer.enabled = true;
        iTween.FadeTo(transistionPlane, iTween.Hash("alpha",1f,"time",0.5f,"includechildren",false));

        yield return new WaitForSeconds(1.0f);

        section6.transform.position = new Vector3(500, 500, 0);
        section7.transform.position = Vector3.zero;

        iTween.FadeTo(transistionPlane, 0, 1.0f);

        yield return new WaitForSeconds(1.5f);

        transistionPlane.renderer.enabled = true;
        iTween.FadeTo(transistionPlane, iTween.Hash("alpha",1f,"time",0.5f,"includechildren",false));

        yield return new WaitForSeconds(1.0f);

        // After the last fade to alpha 1 the scene named "Level001" is loaded at 13.8 s; it must
        // be a scene included in the build.
        Application.LoadLevel("Level001");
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
