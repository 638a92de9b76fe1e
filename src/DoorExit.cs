/*
 * Holds a level exit's serialized settings: the next entrance, whether it becomes a checkpoint,
 * and a camera position defaulting to (0, 1.55, -110). Both texture methods lazily cache the child
 * skinned mesh's material.
 */
using UnityEngine;

public class DoorExit: MonoBehaviour 
{
	[SerializeField]
	private DoorEntrance nextEntrance;

	[SerializeField]
	private Texture2D eliteTextureExit;
	[SerializeField]
	private Texture2D normalTextureExit;
	
	[SerializeField]
	private Texture2D eliteTextureCheckpoint;
	[SerializeField]
	private Texture2D normalTextureCheckpoint;
	
	private new Material material;
	
	[SerializeField]
	private Vector3 cameraPosition = new Vector3(0, 1.55f, -110);

	public Vector3 CameraPosition 
	{
		get { return cameraPosition; }
		set { cameraPosition = value; }
	}
	
	[SerializeField]
	private bool setNextEntranceAsCheckpoint = true;
	
	public DoorEntrance NextEntrance {
		get { return nextEntrance; }
		set { nextEntrance = value; }
	}

	public bool SetNextEntranceAsCheckpoint
	{
		get { return setNextEntranceAsCheckpoint; }
		set { setNextEntranceAsCheckpoint = value; }
	}
		
	public void SwitchTextureToElite() 
	{
		if (material == null)
			material = GetComponentInChildren<SkinnedMeshRenderer>().material;
		
		// Texture choice depends only on whether nextEntrance is set: unset gives the exit
		// texture, set gives the checkpoint texture even when setNextEntranceAsCheckpoint is
		// false.
		if(nextEntrance == null)
			material.mainTexture = eliteTextureExit;
		else 
			material.mainTexture = eliteTextureCheckpoint;
	}
	
	public void SwitchTextureToNormal() 
	{
		if (material == null)
			material = GetComponentInChildren<SkinnedMeshRenderer>().material;
		
		if(nextEntrance == null)
			material.mainTexture = normalTextureExit;
		else
			material.mainTexture = normalTextureCheckpoint;
	}
}
