/*
 * Shows and hides a tutorial TextMesh. Start hides the renderer and sets the text. OnShow waits,
 * enables the renderer and fades the text in; OnHide waits, fades it out and disables the
 * renderer. Outside the editor the text is always TextiPad; in the editor, defaultText picks it.
 */
using UnityEngine;
using System.Collections;

public class TutorialText : MonoBehaviour
{
	public float waitTimeBeforeShowing = 0f;
	public float waitTimeBeforeHiding = 0f;
	
	public bool fadeInOnCall = true;
	public bool fadeOutOnCall = true;
	public float fadeSpeedSeconds = 0.25f;
	
	public string TextiPad = string.Empty;
	public string TextiPhone = string.Empty;
	
	public bool showImediately = false;
	
	private TextMesh myTextMesh;
	
	public DefaultImageAndText defaultText;
	// Use this for initialization
	public void Start () 
	{
		myTextMesh = gameObject.GetComponent ( typeof(TextMesh) ) as TextMesh;

		
		renderer.enabled = false;
		
		myTextMesh.text = TextiPad;
		
		// StartCoroutine runs only up to the first wait, so the editor text swap below still
		// happens before the renderer is enabled.
		if(showImediately)
		{
			OnShow();
		}

		if(Application.isEditor)
		{
			if(defaultText == DefaultImageAndText.iPad)
			{
				myTextMesh.text = TextiPad;
			}
			else
			{
				myTextMesh.text = TextiPhone;
			}
		}
	}
	
	public void OnShow()
	{
		StartCoroutine(StartTextCoroutine());
	}
	public void OnHide()
	{
		StartCoroutine(StopTextCoroutine());
	}
	IEnumerator StartTextCoroutine()
	{
		yield return new WaitForSeconds(waitTimeBeforeShowing);
		renderer.enabled = true;
		
		if(fadeInOnCall)
		{
			iTween.FadeTo(gameObject, 1, fadeSpeedSeconds);
			yield return new WaitForSeconds(0.5f);
		}
		else
		{
			iTween.FadeTo(gameObject, 1, 0.05f);
		}

		yield return new WaitForSeconds(0.5f);
	}
	
	IEnumerator StopTextCoroutine()
	{
		yield return new WaitForSeconds(waitTimeBeforeHiding);
		// With fading, the renderer turns off 0.5 seconds after the fade starts, whatever
		// fadeSpeedSeconds is. Without fading, it turns off in the same frame as the 0.05-second
		// fade.
		if(fadeOutOnCall)
		{
			iTween.FadeTo(gameObject, 0f, fadeSpeedSeconds);
			yield return new WaitForSeconds(0.5f);
		}
		else
		{
			iTween.FadeTo(gameObject, 0f, 0.05f);
		}
		renderer.enabled = false;
	}
}
