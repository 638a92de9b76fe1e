using UnityEngine;

public class ThemeMenuGUI : MonoBehaviour
{
	//the script that manages the elite level pack
	public EliteLevelPacksGenerator elitePack;	
	
	//switches tiles' texture to elite
	public void SwitchTextureToElite()
	{
		elitePack.SwitchTilesTextureToElite();
	}
	
	//updates Medals stats on begin
	void Start()
	{
		// Assumes a LevelPacksGenerator exists in the scene; otherwise packScript is null and the
		// next line throws.
		LevelPacksGenerator packScript = (LevelPacksGenerator)FindObjectOfType(typeof(LevelPacksGenerator));
		int obtainedMedals = packScript.GetAllObtainedMedals;
		int totalMedals = packScript.GetTotalMedals;
		
		// D3 pads both counts to three digits, for example 12 of 150 shows "012/150". Needs an
		// object tagged TotalScore_PackSelector in the scene.
		GameObject.FindGameObjectWithTag("TotalScore_PackSelector").GetComponent<TextMesh>().text = ""+obtainedMedals.ToString("D3") +"/" +totalMedals.ToString("D3");
		
		return;
	}
}
