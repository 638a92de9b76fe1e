/*
 * Calls the method named by message on this object's scripts when released; Broadcast also reaches
 * its children and Upwards its ancestors. An empty or null name sends nothing.
 */
using UnityEngine;

public class ButtonSendMessage : GeneralButton 
{
	[SerializeField]
	private SendMessageType messageType;
	
	[SerializeField]
	private string message = string.Empty;
	
	protected override void OnButtonInitialize()
	{
		base.OnButtonInitialize();
	}
	
	protected override void OnExecuteMouseButtonUp()
	{
		base.OnExecuteMouseButtonUp();
		
		if(message != string.Empty && message != null) {
			
			switch(messageType)
			{
				case SendMessageType.Normal:
					// Unity's default SendMessageOptions require a receiver, so a name that no
					// script on the target implements is logged as an error.
					SendMessage(message);
					break;
				case SendMessageType.Broadcast:
					BroadcastMessage(message);
					break;
				case SendMessageType.Upwards:
					SendMessageUpwards(message);
					break;
				default:
					break;
			}
		}
	}
}
