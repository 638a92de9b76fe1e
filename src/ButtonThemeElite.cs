/*
 * Swaps which button behaviour runs on this object. While LevelPack01Unlocked is false, only
 * ButtonGotoMenuSection is enabled. Unlocking enables ButtonGotoLevelPack and ButtonSendMessage in
 * its place.
 */
using UnityEngine;
using System.Collections;

public class ButtonThemeElite : MonoBehaviour {
	
	public void Start()
	{
		if(!StoreKitManager.LevelPack01Unlocked)
		{
			GetComponent<ButtonGotoMenuSection>().enabled = true;
			GetComponent<ButtonGotoLevelPack>().enabled = false;
			GetComponent<ButtonSendMessage>().enabled = false;
		}
	}
	
	public void UnlockLevels()
	{
		StartCoroutine(UnlockCoroutine());
	}
	
	public void LockLevels()
	{
		GetComponent<ButtonGotoMenuSection>().enabled = true;
		GetComponent<ButtonGotoLevelPack>().enabled = false;
		GetComponent<ButtonSendMessage>().enabled = false;
	}
	
	public IEnumerator UnlockCoroutine()
	{
		// The swap happens 0.1 seconds after UnlockLevels, so a LockLevels call inside that window
		// is overridden when the coroutine resumes.
		yield return new WaitForSeconds(0.1f);
		
		GetComponent<ButtonGotoMenuSection>().enabled = false;
		GetComponent<ButtonGotoLevelPack>().enabled = true;
		GetComponent<ButtonSendMessage>().enabled = true;
	}
}
