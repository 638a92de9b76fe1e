/*
 * Holds the settings that a receiver sends as the one argument of its message to a target. A
 * single object carries camera, dialogue, moving-object, door, conveyor, stomper and coil values.
 */
using UnityEngine;

[System.Serializable]
public class BaseEventProperties {
	
	//for camera properties
	public float CameraDistance;
	public float CameraBaseOffset;
	public float CameraGeneralOffset;
	public float HeightOffset;
	
	//for dialogue
	public GameObject Target;
	public bool GUIButtonSetBombAttack=false;
	
	
	public GameObject MovingObjectTarget;
	public float MovingObjectTime;
	
	//for door properties
	public float DoorOpenDistance = 2.5f;
	/// <summary>
	/// These defaults apply to each new instance unless serialized values replace them.
	/// </summary>
	public float DoorCloseDistance = 2.5f;
	public float DoorOpenTime = 1.5f;
	public float DoorCloseTime = 1.5f;
	
	public bool ConveyorBeltActivated = true;
	public float ConveyorBeltSpeed = 2;
	public bool StomperActivated = true;
	public bool CoilActivated = true;
}
