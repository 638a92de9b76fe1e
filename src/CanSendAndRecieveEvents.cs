/*
 * Marks an object as an event source. It keeps a serialized reference, hidden in the inspector, to
 * the trigger it reports to.
 */
using UnityEngine;

[AddComponentMenu("Lanravo/Can send and recieve events")]
public class CanSendAndRecieveEvents : MonoBehaviour {
	public BaseEventSystemType EventType;

	[SerializeField]
	[HideInInspector]
	private TriggerManager triggertoSendMessage;

	public TriggerManager TriggerToProcess {
		get {
			return triggertoSendMessage;
		}
		set {
			triggertoSendMessage = value;
		}
	}
}
