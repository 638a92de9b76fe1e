/*
 * Calls the shared cutscene aspect-ratio check when the scene starts; nothing else happens.
 */
using UnityEngine;
using System.Collections;

public class BuyPack01 : MonoBehaviour 
{
	public Camera theCamera;
	public void Awake()
	{
		
	}
	
	// Use this for initialization
	public IEnumerator Start () 
	{
		CutsceneIntro.CheckForAspectRatio();
		yield return null;
	}
}
