/*
 * On Start, points the sibling ButtonGotoMenuSection at themeMenu for a new game and logs a Flurry
 * event, or at warningMenu otherwise.
 */
using UnityEngine;

public class NewGameCheckData : MonoBehaviour 
{
	[SerializeField]
	GameObject themeMenu;
	[SerializeField]
	GameObject warningMenu;
	
	public void Start () 
	{
		SetMenu();
	}
	
	public void SetMenu()
	{
		if(StatsManager.IsNewGame())
		{   
			GetComponent<ButtonGotoMenuSection>().MenuSectionToGo = themeMenu;
			FlurryAnalyticsBinding.LogEvent("NewGame_Button");
		}
		else
		{
			GetComponent<ButtonGotoMenuSection>().MenuSectionToGo = warningMenu;
		}
	}
}
