/*
 * Plays a timed image-sequence overlay with fades. In gameplay levels it starts itself, then at
 * the end resets the DoorEntrance and destroys its parent. In the main menu it starts through
 * StartAnimatedTexture and moves the section named by MenuToMoveAwayInMainGUI 1500 units aside
 * while playing, then back. UpdateImages advances frames on real time until it is stopped by name,
 * and a 7-inch screen threshold picks the texture set.
 */
using UnityEngine;
using System.Collections;

public class AnimatedTexture : MonoBehaviour 
{
	public Texture2D[] imagesequenceIpad;
	public Texture2D[] imagesequenceIphone;
	
	protected int currentIndex;
	public float speedSeconds = 0.5f;
	public bool loop  = true;	
	public float timeDuration = 2f;
	public bool useAccelerometer = true;
	public string MenuToMoveAwayInMainGUI = "TutorialsMenuGUI";
	
	protected Vector3 acc = Vector3.zero;
	protected float rotationAngle = 180;
	
	public void Start()
	{
		if(Application.loadedLevelName!= StatsManager.GetMainMenuLevelName())
		{
			StartCoroutine("StartAnimatedTextureCoroutine");
		}
	}
	
	public void StartAnimatedTexture()
	{
		StartCoroutine("StartAnimatedTextureCoroutine");
	}
	
	/// <summary>
	/// In the main menu a run lasts about 0.5 + timeDuration + 0.5 + 0.5 s, which is 3.5 s with the
	/// defaults. WaitForSeconds uses scaled time, so a timeScale of 0 holds the run.
	/// </summary>
	IEnumerator StartAnimatedTextureCoroutine()
	{
		GameObject[] objs = GameObject.FindGameObjectsWithTag("MenuSection");
		if(Application.loadedLevelName == StatsManager.GetMainMenuLevelName())
		{	
			
			foreach(GameObject menu in objs)
			{
				if(menu.name == MenuToMoveAwayInMainGUI)
				{
					menu.transform.Translate( new Vector3(1500f, 0f, 0f));
				}
			}
		}
		renderer.enabled = true;
		
		// The parent must have a child named BGK.
		transform.parent.Find("BGK").renderer.enabled = true;
		
		// A scale of (-1, -1) mirrors the texture on both axes.
		renderer.material.mainTextureScale = -Vector3.one;
		
		
		if(Application.loadedLevelName != StatsManager.GetMainMenuLevelName())
		{
			iTween.FadeTo(transform.parent.gameObject, 1.0f, 0.01f);
		}
		else
		{
			iTween.FadeTo(transform.parent.gameObject, 1.0f, 0.5f);
			iTween.FadeTo(transform.parent.FindChild("BGK").gameObject, 0.5f, 0.5f);
			
			ResetImages();	
			
			yield return new WaitForSeconds(0.5f); 
			
			iTween.FadeTo(gameObject, 1.0f, 0.5f);
		}
		
		ResetImages();
		// Started by name so that StopCoroutine("UpdateImages") at the end can stop it.
		StartCoroutine("UpdateImages");
		
		yield return new WaitForSeconds(timeDuration); 
		
		iTween.FadeTo(gameObject, 0f, 0.5f);
			
		yield return new WaitForSeconds(0.5f); 
		
		iTween.FadeTo(transform.parent.gameObject, 0f, 0.5f);
		
		yield return new WaitForSeconds(0.5f); 
		
		
		
		
		if(Application.loadedLevelName == StatsManager.GetMainMenuLevelName())
		{	
			
			foreach(GameObject menu in objs)
			{
				if(menu.name == MenuToMoveAwayInMainGUI)
				{
					menu.transform.Translate( new Vector3(-1500f, 0f, 0f));
				}
			}
		}
		
		
		if(Application.loadedLevelName != StatsManager.GetMainMenuLevelName())
		{
			DoorEntrance theDoor = GameObject.FindObjectOfType(typeof(DoorEntrance)) as DoorEntrance;
			
			theDoor.ResetDoor();
			
			// Destroy takes effect after the frame, so the lines below still run.
			Destroy(transform.parent.gameObject);
		}
		
		renderer.enabled = false;	
		
		transform.parent.Find("BGK").renderer.enabled = false;						
		transform.parent.Find("BGK").collider.enabled = false;
		
		StopCoroutine("UpdateImages");
	}
	
	private void ResetImages()
	{
		currentIndex = 0;
		// Screens of 7 inches or more use the iPad set, and the chosen array must have a first
		// frame.
		if(DisplayMetricsAndroid.DeviceInches >= 7d)
		{
			renderer.material.mainTexture = imagesequenceIpad[currentIndex];
		}
		else
		{
			renderer.material.mainTexture = imagesequenceIphone[currentIndex];
		}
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
			// Paced on realtimeSinceStartup, so frames advance even while timeScale is 0.
			float pauseEndTime = Time.realtimeSinceStartup + speedSeconds;
			
			while( Time.realtimeSinceStartup < pauseEndTime)
			{
              	yield return 0;
			}
			
			currentIndex++;
			
			// Wraps on the iPad array length, so the iPhone array needs at least as many frames.
			// With loop off, the last frame is reassigned on each tick.
			if (currentIndex >= imagesequenceIpad.Length)
			{
				if(loop)
				{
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
	
	private void CheckAngleToShow()
	{
		acc = Vector3.Lerp(acc, Input.acceleration, 0.1f);
		Vector3 N = Vector3.zero;
		
		N.x =  -acc.y;    // <--  OPPOSITE TO WHAT YOU WOULD EXPECT
		N.y =  acc.x; //    <--  THIS TOO
		
		// rotationAngle eases 5% per call toward the acceleration angle, and between 90 and 270
		// degrees the texture is flipped 180 about z. For example, acc (-1, 0) gives an angle of
		// 180.
		rotationAngle = Mathf.LerpAngle(rotationAngle, Mathf.Atan2(acc.y, acc.x) * Mathf.Rad2Deg, 0.05f);
		
		if(rotationAngle > 90 && rotationAngle < 270)
		{
			transform.localRotation = Quaternion.Euler( new Vector3(0,180,180));
		}
		else
			transform.localRotation = Quaternion.Euler( new Vector3(0,180,0));	
	}
}
