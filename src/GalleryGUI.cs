/*
 * Passes next and previous image requests to the assigned GalleryTexture.
 */
using UnityEngine;

public class GalleryGUI : MonoBehaviour
{	
	[SerializeField]
	private GalleryTexture galleryTex;	

	public void GotoNextImage(){
		galleryTex.GotoNextimage();
	}
	public void GotoPreviousImage(){
		galleryTex.GotoPreviousImage();
	}
}
