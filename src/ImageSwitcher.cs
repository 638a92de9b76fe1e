/*
 * On start, frees unused assets and forces a garbage collection; neither texture field is read
 * here.
 */
using UnityEngine;
using System;

public class ImageSwitcher : MonoBehaviour 
{
	public Texture2D imageIpad;
	public Texture2D imageIphone;
	
	void Start()
	{
		Resources.UnloadUnusedAssets();
		GC.Collect();
 	}
}
