/*
 * Logs the configured event name to Flurry when the button is released, and skips the call when
 * the name is empty.
 */
using UnityEngine;

public class ButtonSendFlurryEvent : GeneralButton 
{
	[SerializeField]
	private string flurryEvent = string.Empty;
	
	protected override void OnButtonInitialize()
	{
		base.OnButtonInitialize();
	}
	
	protected override void OnExecuteMouseButtonUp()
	{
		base.OnExecuteMouseButtonUp();
		
		if(flurryEvent != string.Empty) {
			FlurryAnalyticsBinding.LogEvent(flurryEvent);
		}
	}
}
