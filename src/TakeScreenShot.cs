using UnityEngine;
using System.Collections;

public class TakeScreenShot : MonoBehaviour {
	
	Texture2D ScreenShot;
	RenderTexture rt;
	/// <summary>
	/// Render target size. The 32 passed below is the depth buffer's bits.
	/// </summary>
	int resX = 4800;
	int resY = 3200;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	public void Update () 
	{
		if(Input.GetKeyDown(KeyCode.K))
		{
			rt = new RenderTexture(resX,resY,32);
	        ScreenShot = new Texture2D (resX,resY);
	        camera.targetTexture = rt;
	        StartCoroutine("take");
		}
	}
	
	IEnumerator take()
	{
	    // Waits until the camera has rendered into rt this frame.
	    yield return new WaitForEndOfFrame (); //this delay HAS to be here.
	    RenderTexture.active=rt;
	    // ReadPixels reads from RenderTexture.active, so rt must be made active first.
	    ScreenShot.ReadPixels(new Rect(0,0,resX,resY),0,0 );
	    ScreenShot.Apply();
	    byte[] bytes = ScreenShot.EncodeToPNG();
	    Destroy (ScreenShot);
	    // Writes one level above the data folder and overwrites the file each time.
	    System.IO.File.WriteAllBytes(Application.dataPath + "/../SavedScreen.png", bytes);
	    
		// The camera keeps drawing into rt until the next frame ends.
		yield return new WaitForEndOfFrame (); //this delay HAS to be here.
	    camera.targetTexture=null;
	    RenderTexture.active=null;
	    Destroy (rt);
	}
}
