/*
 * Shows and hides an image sequence on request. OnShow and OnHide start coroutines that wait a
 * configured delay, fade the object, and start or stop the UpdateImages frame loop. Frames advance
 * on real time, and at the end of a loop the image can fade out, pause and fade back in before
 * restarting. The renderer starts hidden unless showImediately calls OnShow at once.
 */
using UnityEngine;
using System.Collections;

public class AnimatedTextureEventBased : MonoBehaviour 
{
	public Texture2D[] imagesequenceIpad;
	public Texture2D[] imagesequenceIphone;
	
	protected int currentIndex;
	public float speedSeconds = 0.5f;
	public float fadeSpeedSeconds = 0.25f;
	public bool loop  = true;	
	
	public float waitTimeBeforeShowing;
	public float waitTimeBeforeHiding;
	public float waitTimeAfterLoop;
	
	public bool fadeInOnCall;
	public bool fadeOutOnCall;
	public bool fadeOutOnLoopEnd;
	
	public bool showImediately;
	
	public DefaultImageAndText defaultImage;
	
	
	public void Start()
	{
		renderer.enabled = false;
		
		if(showImediately)
			OnShow();
	}
	
	public void Update()
	{
		// Rotation is forced every frame, so any other rotation of this transform is overwritten.
		transform.localRotation = Quaternion.Euler( 0,180,-180);	
	}
	
	public void OnShow()
	{
		StartCoroutine( StartAnimatedTextureCoroutine() );
	}
	
	public void OnHide()
	{
		StartCoroutine( StopAnimatedTextureCoroutine() );
	}
	
	IEnumerator StartAnimatedTextureCoroutine()
	{
		yield return new WaitForSeconds(waitTimeBeforeShowing);
		
		renderer.enabled = true;		
		
		ResetImages();	
		StartCoroutine("UpdateImages");
		
		
		if(fadeInOnCall)
		{
			iTween.FadeTo(gameObject, 1.0f, fadeSpeedSeconds);
				
			// The wait is 0.5 s whatever fadeSpeedSeconds is.
			yield return new WaitForSeconds(0.5f); 
		}
		else
			iTween.FadeTo(gameObject, 1.0f, 0.05f);
		
		yield return new WaitForSeconds(0.5f); 
	}
	
	IEnumerator StopAnimatedTextureCoroutine()
	{
		yield return new WaitForSeconds(waitTimeBeforeHiding);
		
		if(fadeOutOnCall)
		{
			iTween.FadeTo(gameObject, 0f, fadeSpeedSeconds);
				
			yield return new WaitForSeconds(0.5f); 
		}
		else
			iTween.FadeTo(gameObject, 0f, 0.05f);
		
		
		
		// Stopping by name works because UpdateImages was started by name.
		StopCoroutine("UpdateImages");
		
		renderer.enabled = false;	
	}
	
	private void ResetImages()
	{
		currentIndex = 0;
		
		if(DisplayMetricsAndroid.DeviceInches >= 7d)
		{
			renderer.material.mainTexture = imagesequenceIpad[currentIndex];
		}
		else
		{
			renderer.material.mainTexture = imagesequenceIphone[currentIndex];
		}
	}
	
	
	IEnumerator UpdateImages()
	{
		while (true) 
		{
			float pauseEndTime = Time.realtimeSinceStartup + speedSeconds;
			
			while( Time.realtimeSinceStartup < pauseEndTime)
			{
              	yield return 0;
			}
			
			currentIndex++;
			
			// The iPhone array needs at least as many frames as the iPad array used here. The
			// end-of-loop waits use scaled time, unlike the real-time frame pacing; e.g.
			// fadeSpeedSeconds 0.25 and waitTimeAfterLoop 1 keep the image out for 1.25 s before
			// it fades back.
			if (currentIndex >= imagesequenceIpad.Length)
			{
				if(loop)
				{
					if(fadeOutOnLoopEnd)
					{
						iTween.FadeTo(gameObject, 0, fadeSpeedSeconds);
						yield return new WaitForSeconds(fadeSpeedSeconds + waitTimeAfterLoop);
						iTween.FadeTo(gameObject, 1, fadeSpeedSeconds);
					}
					else
					{
						yield return new WaitForSeconds(waitTimeAfterLoop);
					}
						
					currentIndex = 0;
				}
				else
				{
					currentIndex = imagesequenceIpad.Length - 1;
				}
			}
			
			if(DisplayMetricsAndroid.DeviceInches >= 7d)
			{
				renderer.material.mainTexture = imagesequenceIpad[currentIndex];
			}
			else
			{
				renderer.material.mainTexture = imagesequenceIphone[currentIndex];
			}

		}
	}
}
