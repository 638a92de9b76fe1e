/*
 * Shows one image at a time from imagesequence on this object's material, scaled to the image's
 * aspect ratio. It steps forward or back through the images. Images are gated in groups of five:
 * each group after the first needs a given level unlocked, and images past index 34 need a medal
 * on Level080. Navigation therefore jumps around locked groups.
 */
using UnityEngine;
 
 
public class GalleryTexture : MonoBehaviour { 
	public Texture2D[]	imagesequence;
	private int currentTextureNumber = 0;
	
    public void Start() { 
		SetTexture(currentTextureNumber);
    }
	
	public void SetTexture(int number)
	{
		// A null entry leaves both the shown image and the index unchanged; an index outside the
		// array throws.
		if(imagesequence[number] != null)
		{
			renderer.material.mainTexture = imagesequence[number];
			
			// Both scale axes are negative. Images more than twice as wide as they are tall (x ≤
			// -4) use 1.5 instead of 2. Example: a 1024x512 image gives ratio 2 and x = -4, so it
			// shrinks to (-3, -1.5, 1).
			float ratio = ((float)imagesequence[number].width / (float)imagesequence[number].height);
			
			transform.localScale = new Vector3(-2.0f*ratio, -2.0f, 1f);
			
			if(transform.localScale.x <= -4.0f)
			{
				transform.localScale = new Vector3(-1.5f*ratio, -1.5f, 1f);
			}
			
			currentTextureNumber = number;
		}
	}
	
	public void GotoNextimage()
	{
		currentTextureNumber++;
		if (currentTextureNumber >= imagesequence.Length)
			currentTextureNumber = 0;
		
		// Stepping into a locked group jumps back to image 0. Example: moving from 4 to 5 while
		// Level021 is locked returns to 0.
		if(currentTextureNumber > 4 && StatsManager.IsLevelLocked("Level021"))
			currentTextureNumber = 0;
		
		if(currentTextureNumber > 9 && StatsManager.IsLevelLocked("Level031"))
			currentTextureNumber = 0;
			
		if(currentTextureNumber > 14 && StatsManager.IsLevelLocked("Level041"))
			currentTextureNumber = 0;
		
		if(currentTextureNumber > 19 && StatsManager.IsLevelLocked("Level051"))
			currentTextureNumber = 0;
		
		if(currentTextureNumber > 24 && StatsManager.IsLevelLocked("Level061"))
			currentTextureNumber = 0;
		
		if(currentTextureNumber > 29 && StatsManager.IsLevelLocked("Level071"))
			currentTextureNumber = 0;
		
		if(currentTextureNumber > 34 && StatsManager.GetNumberOfMedalsLevel("Level080") == 0)
			currentTextureNumber = 0;
		
		SetTexture(currentTextureNumber);
	}
	
	public void GotoPreviousImage()
	{
		currentTextureNumber--;
		
		if (currentTextureNumber < 0)
			currentTextureNumber = imagesequence.Length-1;
		
		// Going back checks the highest group first and clamps to the last image of the nearest
		// open group. Example: wrapping from 0 to the end with Level021 locked always ends at 4.
		if(currentTextureNumber > 34 && StatsManager.GetNumberOfMedalsLevel("Level080") == 0)
			currentTextureNumber = 34;
		
		if(currentTextureNumber > 29 && StatsManager.IsLevelLocked("Level071"))
			currentTextureNumber = 29;
		if(currentTextureNumber > 24 && StatsManager.IsLevelLocked("Level061"))
			currentTextureNumber = 24;
		if(currentTextureNumber > 19 && StatsManager.IsLevelLocked("Level051"))
			currentTextureNumber = 19;
		if(currentTextureNumber > 14 && StatsManager.IsLevelLocked("Level041"))
			currentTextureNumber = 14;
		if(currentTextureNumber > 9 && StatsManager.IsLevelLocked("Level031"))
			currentTextureNumber = 9;
		if(currentTextureNumber > 4 && StatsManager.IsLevelLocked("Level021"))
			currentTextureNumber = 4;
		SetTexture(currentTextureNumber);
	}
}
