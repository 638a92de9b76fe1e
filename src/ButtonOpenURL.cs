/*
 * Opens the configured URL with Application.OpenURL after the shared release handling, unless that
 * field is empty or null.
 */
using UnityEngine;

public class ButtonOpenURL : GeneralButton 
{
	[SerializeField]
	string url = string.Empty;
	
	protected override void OnButtonInitialize()
	{
		base.OnButtonInitialize();
	}
	
	protected override void OnExecuteMouseButtonUp()
	{
		base.OnExecuteMouseButtonUp();
		
		if(url != string.Empty && url != null)
			Application.OpenURL(url);
	}
}
