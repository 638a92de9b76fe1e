/*
 * Passes the stored or a given message name up the parent hierarchy.
 */
using UnityEngine;

public class SendMessageUpwards : MonoBehaviour {
	public string message = string.Empty;

	public void SendTheMessage() {
		this.SendMessageUpwards(message);
	}

	public void SendCutsomMessage(string customMessage) {
		this.SendMessageUpwards(customMessage);
	}
}
