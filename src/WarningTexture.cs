/*
 * Cycles a frame index on real time from Awake, holding for up to 3 s after the last frame. While
 * it waits, each frame it turns the object upright or upside down from the device's tilt.
 */
using UnityEngine;
using System.Collections;

public class WarningTexture : MonoBehaviour 
{
	public Texture2D[] imagesequenceIpad;
	public Texture2D[] imagesequenceIphone;
	
	protected int currentIndex;
	public float speedSeconds = 0.5f;
	
	protected Vector3 acc = Vector3.zero;
	protected float rotationAngle = 180;
	protected float delayAtEnd = 3f;
		
	public void Awake()
	{
		ResetImages();	
		StartCoroutine("UpdateImages");
	}
	
	private void ResetImages()
	{
		currentIndex = 0;
	}
	
	public void StartMovingWarning()
	{
		ResetImages();
	}
	
	public void StopMovingWarning()
	{		
	}
	
	IEnumerator UpdateImages()
	{
		while (true) 
		{
			    float pauseEndTime = Time.realtimeSinceStartup + speedSeconds;
				while( Time.realtimeSinceStartup < pauseEndTime)
				{
	  				CheckAngleToShow();
	              	yield return 0;
				}
				
				
			currentIndex++;
			
			if (currentIndex >= imagesequenceIpad.Length)
			{
				float delayEndTime = Time.realtimeSinceStartup + delayAtEnd;
				// StartMovingWarning sets currentIndex to 0, which ends this hold early.
				while( Time.realtimeSinceStartup < delayEndTime && currentIndex!= 0)
				{
					CheckAngleToShow();
	              	yield return 0;
				}
				
				currentIndex = 0;
			}
		}
		
	}
	
	private void CheckAngleToShow()
	{
		acc = Vector3.Lerp(acc, Input.acceleration, 0.1f);
		Vector3 N = Vector3.zero;
		
		N.x =  -acc.y;    // <--  OPPOSITE TO WHAT YOU WOULD EXPECT
		N.y =  acc.x; //    <--  THIS TOO
		
		// Eases 5% per call toward the acceleration angle; between 90 and 270 degrees the object
		// is turned 180 about z in world space.
		rotationAngle = Mathf.LerpAngle(rotationAngle, Mathf.Atan2(acc.y, acc.x) * Mathf.Rad2Deg, 0.05f);
		
		if(rotationAngle > 90 && rotationAngle < 270)
		{
			transform.rotation = Quaternion.Euler( new Vector3(0,0,180));
		}
		else
			transform.rotation = Quaternion.Euler( new Vector3(0,0,0));	
	}
}
