using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Lanravo/TriggerManager")]
[RequireComponent(typeof(BoxCollider))]
public class TriggerManager : MonoBehaviour {
	[SerializeField]
	private TriggerType triggerType;
	[SerializeField]
	private float timeDelay;
    /// <summary>
    /// Completions still awaited before the trigger fires. It starts at the monitored list's count
    /// in Start.
    /// </summary>
    private int numberOfEventsToMonitor;

	[SerializeField]
	private List<GameObject> objectsToMonitor = new List<GameObject>();
	[SerializeField]
	private List<BaseEventReciever> objectsToExecute = new List<BaseEventReciever>();
	
	[SerializeField]
	private bool destroyWhenExecuting=true;
	
	[SerializeField]
	public bool DetectPlayerOnly=true;
	[SerializeField]
	public bool AllMonitoringEventMustExecute=true;
	
	private bool eventExecuted = false;
	
	private bool addingNewObject= false;
	
	//used to reset parameters when player dies
	//Saved Checkpoint properties
	private bool savedEventExecuted=false;
	private bool savedColliderEnabled;
	private int savedNumberOfEventsToMonitor;
	
	//Gets/Sets
	//returns the trigger type
	public TriggerType TriggerType {
		get {
			return triggerType;
		}
		set {
			triggerType = value;
		}
	}
	//returns the Time delay in seconds
	public float TimeDelay {
		get {
			return timeDelay;
		}
		set {
			timeDelay = value;
		}
	}
	//returns the list of objects to execute, write to it if you want to edit it
	public List<BaseEventReciever> ObjectsToExecute {
		get {
			return objectsToExecute;
		}
		set {
			objectsToExecute = value;
		}
	}
	
	public bool AddingNewObject {
		get {
			return addingNewObject;
		}
		set {
			addingNewObject = value;
		}
	}
	
	public List<GameObject> ObjectsToMonitor {
		get {
			return objectsToMonitor;
		}
		set {
			objectsToMonitor = value;
		}
	}
	
	public bool DestroyWhenExecuting {
		get {
			return destroyWhenExecuting;
		}
		set {
			destroyWhenExecuting = value;
		}
	}

	public void Start() {
		// Only MonitorComplete triggers wire up their monitors. Each non-null monitored object
		// must carry CanSendAndRecieveEvents.
		if (TriggerType == TriggerType.MonitorComplete) {
	       numberOfEventsToMonitor = ObjectsToMonitor.Count;
	       foreach (GameObject monitored in objectsToMonitor) {
				if (monitored != null) monitored.GetComponent<CanSendAndRecieveEvents>().TriggerToProcess = this;
			}
		}
	}
	
	public void OnTriggerEnter(Collider col) {
		// Fires for a collider tagged Player; with DetectPlayerOnly cleared, for any collider.
		if (TriggerType == TriggerType.OnTriggerEnter && (!DetectPlayerOnly || col.CompareTag("Player"))) {
			OnExecute();
		}
	}
	
	/// <summary>
	/// Notices from objects not in the list are ignored. With three monitored objects and the
	/// all-must-execute flag, the third notice fires the trigger. A repeat notice from one object
	/// also counts down.
	/// </summary>
	public void ReceiveCompleteNotification(GameObject fromWhom) {
		if (objectsToMonitor.Contains(fromWhom)) {
			if (AllMonitoringEventMustExecute) {
				numberOfEventsToMonitor--;
				if (numberOfEventsToMonitor <= 0) {
					OnExecute();
				}
			} else {
				OnExecute();
			}
		}
	}
	
	//called to execute event
	public void OnExecute() {
		// With destroyWhenExecuting off, eventExecuted never becomes true, so every later call
		// runs the receivers again.
		if ( eventExecuted == false)
		{
			ProcessEvent();
			if (destroyWhenExecuting) eventExecuted = true;
		}
	}
	
	//process events
	private void ProcessEvent() {
			foreach (BaseEventReciever receiver in objectsToExecute) {
				receiver.Execute();
			}
	}
	
	//reset the values when player talks to check point
	private void OnResetCheckpoint() {
		// Restores the snapshot taken by OnSaveCheckpoint.
		collider.enabled = savedColliderEnabled;
		eventExecuted = savedEventExecuted;
		numberOfEventsToMonitor = savedNumberOfEventsToMonitor;
	}
	
	//Save parameters
	private void OnSaveCheckpoint() {
		savedColliderEnabled = collider.enabled;
		savedEventExecuted = eventExecuted;
		// Saves the full list count, not the remaining count. After a reset, a countdown that
		// stood at 1 of 3 starts again from 3.
		savedNumberOfEventsToMonitor = objectsToMonitor.Count;
	}
}
