using UnityEngine;

public class SetPreviousMenu : MonoBehaviour 
{
	//assigns previous menu to the pack selector or the level selector button
	
	//the button go to the level pack section to have set the last visited menu
	public ButtonGotoMenuSection ButtonToSetPreviousMenu;
	
	//the button go to the level pack section to have set the last visited pack
	public ButtonGotoLevelPack ButtonToSetPreviousLevelPack;
	
	//the last visited pack as string values
	[HideInInspector]
	public string currentPack = string.Empty;
	
	//sets this game object as the previous menu of the menu section button
	public void SetAsPreviousMenu()
	{
		//disable level pack button
		if(ButtonToSetPreviousLevelPack)
		{
			ButtonToSetPreviousLevelPack.enabled = false;
			ButtonToSetPreviousMenu.enabled = true;
		}	
		
		// GameObject.Find looks up by name, so this returns the first active object with the same
		// name, which may not be this one, or null if it is inactive.
		ButtonToSetPreviousMenu.MenuSectionToGo = GameObject.Find(this.name);
		
		return;
	}
	
	//sets the current pack as the previous pack of the level pack button
	public void SetAsPreviousMenuPack()
	{
		//disable menu section button
		if(ButtonToSetPreviousMenu)
		{
			ButtonToSetPreviousMenu.enabled = false;
			ButtonToSetPreviousLevelPack.enabled = true;			
		}		
		
		// Stores the pack name set by SetCurrentPack; empty until that has been called.
		ButtonToSetPreviousLevelPack.LevelPackName = currentPack;
		
		return;	
	}
	
	//sets the current pack
	public void SetCurrentPack(string pack)
	{
		currentPack = pack;
		
		return;
	}
}
