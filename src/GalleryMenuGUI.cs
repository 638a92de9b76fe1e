/*
 * Builds the gallery grid in Awake. It spawns one button prefab per item under this object, then
 * numbers, places and locks each by level progress. It also reports achievement progress for every
 * stage already reached. Buttons send GotoImage up to this component, which hands the number to
 * GalleryTexture.
 */
using UnityEngine;

public class GalleryMenuGUI : MonoBehaviour
{
	[SerializeField]
	private GalleryTexture galleryTex;
	
	[SerializeField]
	private GameObject galleryButton;

	/// <summary>
	/// 41 buttons in rows of ten; i of 40 starts a fifth row.
	/// </summary>
	private int galleryItems = 41;
	
	public void Awake ()
	{
		int row = 0;
		for(int i = 0; i < galleryItems; i++){
			if(i >= 40){
				row = 4;
			}else if(i >= 30){
				row = 3;
			}else if(i >= 20){
				row = 2;
			}else if(i >= 10){
				row = 1;
			}else{
				row = 0;
			}
			GameObject newButton = (GameObject)Instantiate(galleryButton);
            newButton.transform.parent = transform;
			newButton.GetComponent<GalleryButton>().ButtonNumber = i;
			// Called directly so label and stored colours are set now; Unity calls Start again
			// later, repeating the same work.
			newButton.GetComponent<GalleryButton>().Start();
			// Columns are 90 apart and rows 140; e.g. i = 23 is row 2, column 3, giving (-190, 45,
			// 0).
			newButton.transform.localPosition = new Vector3(-460 + (90 * (i % 10)), 325 - 140 * row, 0);
			// Checks accumulate: button i = 12 is locked if Level021 or Level031 is locked. A
			// later passing check never unlocks it, and each button past a reached threshold
			// reports that achievement again.
			if(i > 4){
				if(StatsManager.IsLevelLocked("Level021")){
					newButton.GetComponent<GalleryButton>().Locked = true;
				}else{
					GameCenterSingleton.Instance.ReportAchievementProgress("com.quadelio.welsaria.grabbity.firstGallery", 110f);
				}
			}
			if(i > 9){
				if(StatsManager.IsLevelLocked("Level031")){
					newButton.GetComponent<GalleryButton>().Locked = true;
				}else{
					GameCenterSingleton.Instance.ReportAchievementProgress("com.quadelio.welsaria.grabbity.secondGallery", 110f);
				}
			}
			if(i > 14){
				if(StatsManager.IsLevelLocked("Level041")){
					newButton.GetComponent<GalleryButton>().Locked = true;
				}else{
					GameCenterSingleton.Instance.ReportAchievementProgress("com.quadelio.welsaria.grabbity.thirdGallery", 110f);
				}
			}
			if(i > 19){
				if(StatsManager.IsLevelLocked("Level051")){
					newButton.GetComponent<GalleryButton>().Locked = true;
				}else{
					GameCenterSingleton.Instance.ReportAchievementProgress("com.quadelio.welsaria.grabbity.fourthGallery", 110f);
				}
			}
			if(i > 24){
				if(StatsManager.IsLevelLocked("Level061")){
					newButton.GetComponent<GalleryButton>().Locked = true;
				}else{
					GameCenterSingleton.Instance.ReportAchievementProgress("com.quadelio.welsaria.grabbity.fifthGallery", 110f);
				}
			}
            
            if (i > 29)
            {
                if (StatsManager.IsLevelLocked("Level071"))
                {
                    newButton.GetComponent<GalleryButton>().Locked = true;
                }
                else
                {
                    GameCenterSingleton.Instance.ReportAchievementProgress("com.quadelio.welsaria.grabbity.sixthGallery", 110f);
                }
            }

            // The last stage needs at least one medal in Level080 instead of an unlocked level.
            if (i > 34)
            {
                if (StatsManager.GetNumberOfMedalsLevel("Level080") <= 0)
                {
					newButton.GetComponent<GalleryButton>().Locked = true;
				}else{
					GameCenterSingleton.Instance.ReportAchievementProgress("com.quadelio.welsaria.grabbity.seventhGallery", 110f);
				}
			}
		}
	}
	
	public void GotoImage(int imageNumber){
		galleryTex.SetTexture(imageNumber);
	}
}
