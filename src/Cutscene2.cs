/*
 * Runs a cutscene on fixed timings from Start. It plays cave music and pans section1, then swaps
 * in section2 and section3 by moving them between an out-of-view spot and the origin. It then
 * fades the transition plane out, reports achievement progress and asks the GameManager to load
 * the next level. The text helpers fade a text mesh in or out.
 */
using UnityEngine;
using System.Collections;

public class Cutscene2 : MonoBehaviour {
	public GameObject continueButton;
	
	public Camera theCamera;
	
	public TextMesh textMesh;
	public TextMesh backdropTextMesh;
	
	public GameObject section1;
	public GameObject section2;
	public GameObject section3;
	
	public GameObject transistionPlane;
	
	public void Awake()
	{
	}
	
	// Use this for initialization
	public IEnumerator Start () 
	{
		CutsceneIntro.CheckForAspectRatio();
		
		MusicManager.PlayMusic(MusicType.Cave);
		Vector3 cameraInitialPosition = theCamera.transform.position;
		continueButton.collider.enabled = false;
		continueButton.GetComponentInChildren<MeshRenderer>().material.color = new Color(0.968f, 0.737f, 0.227f);
		
		HideText(0f);
		// Timeline from start: transition collider off at 1 s, section1 pan at 2 s, continue
		// button usable at 3 s, section2 at 10 s, section3 at 13 s, level load at 18 s.
		yield return new WaitForSeconds(1f);
		transistionPlane.collider.enabled = false;
		yield return new WaitForSeconds(1f);
		
		continueButton.GetComponentInChildren<MeshRenderer>().material.color = new Color(0.968f, 0.737f, 0.227f);
		
	
		iTween.MoveTo(section1, iTween.Hash("x",34f,"time", 6f, "easetype", iTween.EaseType.easeInOutSine));
		
		yield return new WaitForSeconds(1f);
		continueButton.collider.enabled = true;
		yield return new WaitForSeconds(7f);
		
		iTween.Stop(section1.gameObject);
		// (500, 500, 0) parks a section out of view; the active section sits at the origin.
		section1.transform.position = new Vector3(500f, 500f, 0f);
		section2.transform.position = Vector3.zero;
		
		theCamera.transform.position = cameraInitialPosition;
		
		yield return new WaitForSeconds(3f);
		section2.transform.position = new Vector3(500f, 500f, 0f);
		section3.transform.position = Vector3.zero;
		
		iTween.MoveTo(section3, iTween.Hash("x",-38f,"time", 6f, "easetype", iTween.EaseType.easeInOutSine));
		
		iTween.FadeTo(transistionPlane, 0f, 1f);
		yield return new WaitForSeconds(5f);
		GameCenterSingleton.Instance.ReportAchievementProgress("com.quadelio.welsaria.grabbity.purpleCrystal", 110);
		(GameObject.FindObjectOfType(typeof(GameManager)) as GameManager).LoadLevel(false, false);
		yield return 0;
	}
	
	private void ShowAndHideText(string text,  float delay)
	{
		ShowText(text);
		HideText(delay);
	}
	
	private void ShowText(string text)
	{
		// Both meshes get the text, but only textMesh is faded in.
		textMesh.text = text;
		backdropTextMesh.text = text;
		iTween.FadeTo(textMesh.gameObject, 1f, 1f);
	}
	
	private void HideText(float delay)
	{
		iTween.FadeTo(textMesh.gameObject, iTween.Hash("alpha", 0, "time", 1f, "delay", delay));
	}
}
