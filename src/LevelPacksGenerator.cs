using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Responsible for creating the level buttons inside the level pack selection.
/// </summary>
public class LevelPacksGenerator : MonoBehaviour
{
    /// <summary>
    /// Prefab for the level buttons inside the level pack selection that change
    /// into modified version of the level scene.
    /// </summary>
    [SerializeField]
    private GameObject levelSlotPrefab;
    
    /// <summary>
    /// Text asset with the list of levels ordered by theme that is split into
    /// multiple lists of level ids corresponding to each theme.
    /// </summary>
    [SerializeField]
    private TextAsset levelList;
    
    /// <summary>
    /// Textures for indicating a level has been played already.
    /// </summary>
    [SerializeField]
    private Texture2D[] packPlayedLevelTexture;
    
    /// <summary>
    /// Textures for indicating a level still needs to be played.
    /// </summary>
    [SerializeField]
    private Texture2D[] packLockedLevelTexture;
    
    /// <summary>
    /// Buttons that lead to additional theme levels.
    /// </summary>
    [SerializeField]
    private ButtonGotoLevelPack[] themeLevelMenuButton;
    
    #region Debug
    /// <summary>
    /// Setting for debug purposes that allows all levels to be accessible.
    /// This is useful for development and testing purposes.
    /// </summary>
    [SerializeField]
    private bool overrideLocks;
    
    /// <summary>
    /// Debug setting that allows all buy screens to be accessible freely.
    /// </summary>
    [SerializeField]
    private bool overrideBuyScreens;
    
    /// <summary>
    /// Debug setting that allows paid level content to be in a locked state.
    /// </summary>
    [SerializeField]
    private bool blockPaidLevels;
    
    /// <summary>
    /// Debug setting that allows a player to have all levels locked before the
    /// game starts.
    /// </summary>
    [SerializeField]
    private bool lockAllLevelsOnAwake;

    /// <summary>
    /// Deletes all saved preferences when the level selection is set up.
    /// </summary>
    [SerializeField]
    private bool resetEverything;
    #endregion

    /// <summary>
    /// Textures of the different medals
    /// </summary>
    [SerializeField]
    private Texture2D[] medalsTextures;
    
    /// <summary>
    /// Texture objects to indicate the type of level being played.
    /// </summary>
    [SerializeField]
    private Texture2D tilesEden, tilesCave, tilesMine, tilesPsycho, tilesDark, tilesCenter, tilesMantle;
    
    #region Unlocking Pack Stuff
    
    /// <summary>
    /// Root object representing the visual bits of the eden theme indication.
    /// </summary>
    private GameObject combinedTiles;
    
    [SerializeField]
    private GameObject unlockPack01ThemeSelect, // no longer used. Intended for transitioning to elite level pack
        unlockPack01PackSelect, // popup screen for cave level pack
        unlockPack01StoreSelect, // new level pack popup item in store screen
        unlockPack01ThemeLevelButton; // button for revealing the price of the level pack

    /// <summary>
    /// Removes the "available" texture of the button so that it becomes locked.
    /// </summary>
    [SerializeField]
    private Texture2D unlockPack01ThemeLevelTexture;
    
    [SerializeField]
    private GameObject unlockPack02ThemeSelect, // no longer used. Intended for transitioning to elite level pack
        unlockPack02PackSelect, // popup screen for mantle level pack
        unlockPack02StoreSelect, // new level pack popup item in store screen
        unlockPack02ThemeLevelButton; // button for revealing the price of the level pack
    
    /// <summary>
    /// Removes the "available" texture of the button so that it becomes locked.
    /// </summary>
    [SerializeField]
    private Texture2D unlockPack02ThemeLevelTexture;
    
    /// <summary>
    /// Popup item in the store screen for removing advertisements.
    /// </summary>
    [SerializeField]
    private GameObject unlockRemoveAdsStoreSelect;
    
    /// <summary>
    /// The amount of medals required before the player is allowed to purchase
    /// the cave level pack. There is an option in the inspector to override
    /// this requirement.
    /// </summary>
    [SerializeField]
    private int medalsForUnlockPack01 = 10;

    /// <summary>
    /// The amount of medals required before the player is allowed to purchase
    /// the mantle level pack. There is an option in the inspector to override
    /// this requirement.
    /// </summary>
    [SerializeField]
    private int medalsForUnlockPack02 = 12;

    /// <summary>
    /// Level pack popup prefab for cave level pack.
    /// </summary>
    [SerializeField]
    private GameObject nagScreenLevelPack01Prefab;
    
    /// <summary>
    /// Level pack popup prefab for mantle level pack.
    /// </summary>
    [SerializeField]
    private GameObject nagScreenLevelPack02Prefab;
    
    /// <summary>
    /// The default locked level pack popup screen. There is an option in the
    /// inspector to override this requirement.
    /// </summary>
    [SerializeField]
    private GameObject nagScreenNeedMedalsPrefab;

    /// <summary>
    /// Text asset with the list of level ids that hold a big star medal.
    /// </summary>
    [SerializeField]
    private TextAsset specialStarsLevelList;
    
    /// <summary>
    /// Holds a sequential list of all level ids loaded from the level list.
    /// </summary>
    private List<string> linearLevels = new List<string>();

    /// <summary>
    /// Holds a list of the level ids with the minimum star requirements.
    /// </summary>
    private List<string> specialStarsLevels = new List<string>();

    /// <summary>
    /// used to check whether we have obtained enough points to unlock the bonus levels on the galaxy pack
    /// </summary>
    private bool unlockedEliteLevelsByStars = false;

    // minimum medal counts needed to unlock the cave, mines and mantle levels packs
    int aggregate = 0; // used to calculate required medals for cave, mines and mantle

    [SerializeField]
    private MainMenuGUI NewGameMenu;  
    [SerializeField]
    private GameObject StoreButton;   
    
    // total medals and obtained medals for all themes
    int totalMedals = 0; 
    int allObtainedMedals = 0; 
    
    // total obtained medals for eden theme
    public int totalMedalsEden = 0; 
    public int totalMedalsCaves = 0; 
    public int totalMedalsMines = 0; 
    public int totalMedalsAqua = 0; 
    public int totalMedalsPsycho = 0; 
    public int totalMedalsDark = 0; 
    public int totalMedalsCenter = 0; 
    
    // calculated threshold medals required to unlock the seven level packs
    public int requiredMedalsEden = 0;
    public int requiredMedalsCaves = 0;
    public int requiredMedalsMines = 0;
    public int requiredMedalsAqua = 0;
    public int requiredMedalsPsycho = 0;
    public int requiredMedalsDark = 0;
    public int requiredMedalsCenter = 0;
    
    // obtained medals for the seven level packs
    public int obtainedMedalsEden = 0;
    public int obtainedMedalsCaves = 0;
    public int obtainedMedalsMines = 0;
    public int obtainedMedalsAqua = 0;
    public int obtainedMedalsPsycho = 0;
    public int obtainedMedalsDark = 0;
    public int obtainedMedalsCenter = 0;

    #endregion

    /// <summary>
    /// Level pack vs. level id
    /// </summary>
    private List<List<string>> levelPacks = new List<List<string>>();
    
    [HideInInspector]
    public LevelDecoType LevelLockedDecoType = LevelDecoType.Eden;
    
    /// <summary>
    /// The minimum percentage of the number of medals that must be completed before 
    /// advancing to the next level pack.
    /// </summary>
    private double minimunPercentRequired = 0.7;

    /// <summary>
    /// The total number of medals that have been won so far in the game.
    /// </summary>
    /// <value>The number of medals won so far.</value>
    public int totalMedalsWon { get;  set; }

    /// <summary>
    /// Exposes the first level of each pack to buttons allowing them to show the requirements
    /// in a tooltip.
    /// </summary>
    public List<List<string>> LevelPacks
    {
        get 
        {
            return levelPacks;
        }
        set
        {
            levelPacks = value;
        }
    }
    
	/// <summary>
	/// Used to decide whether the store should pop up.
	/// </summary>
    public GameObject UnlockPack01PackSelect 
    {
        get
        {
            return unlockPack01PackSelect;
        }
        set
        {
            unlockPack01PackSelect = value;
        }
    }

	/// <summary>
	/// Used to decide whether the store should pop up.
	/// </summary>
    public GameObject UnlockPack02PackSelect 
    {
        get
        {
            return unlockPack02PackSelect;
        }
        set
        {
            unlockPack02PackSelect = value;
        }
    }
    
    /// <summary>
    /// Gets a value indicating whether this <see cref="LevelPacksGenerator"/> override buy screens.
    /// </summary>
    public bool OverrideBuyScreens 
    {
        get 
        { 
            return overrideBuyScreens;        
        }   
    }
    
    /// <summary>
    /// Object that represents the theme being used by all levels in the level pack.
    /// </summary>
    public GameObject CombinedTiles 
    {
        get
        {
            return combinedTiles;
        }
        set
        {
            combinedTiles = value;
        }
    }
    
    /// <summary>
    /// List of levels with ids that contain bonus shaped medals. 
    /// </summary>
    public List<string> SpecialStarsLevels 
    {
        get
        {
            return specialStarsLevels;
        }
        set
        {
            specialStarsLevels = value;
        }
    }
    
    /// <summary>
    /// Used to check player results in finding all medals. To finish the bonus levels.
    /// </summary>
    /// <value>All obtained medal information.</value>
    public int GetAllObtainedMedals 
    {
        get 
        {
            return allObtainedMedals;
        }
        set
        {
            allObtainedMedals = value;
        }
    }
    
    /// <summary>
    /// Used to check whether all medals have been accounted for to finish the 
    /// bonus levels.
    /// </summary>
    /// <value>Total medal information.</value>
    public int GetTotalMedals 
    {
        get 
        {
            return totalMedals;
        }
        set
        {
            totalMedals = value;
        }
    }
    
    /// <summary>
    /// Used for initialization purposes; mostly level allocation procedures.
    /// </summary>
    public void Awake()
    {
        if(resetEverything)
            PlayerPrefs.DeleteAll();

        // Written on every Awake, so the inspector's blockPaidLevels value always replaces
        // whatever was stored before.
        PlayerPrefs.SetInt("PaidLevelsLocked", blockPaidLevels ? 1 : 0);
        
        // First-run defaults: the rating counter and rated flag start at 0, and music and sound
        // start on. These must be set before the rating counter is incremented further down.
        if(StatsManager.GetIsFirstTimePlaying()) 
        {
            StatsManager.SetIsFirstTimePlaying(false);
            PlayerPrefs.SetInt("AppRaterNumber", 0);
            PlayerPrefs.SetInt("RatedApp", 0);
            PlayerPrefs.SetInt("MusicON",  1);
            PlayerPrefs.SetInt("SoundON",  1);            
        }

        // Check for forcing unlock on standalone version
        if(StatsManager.GetIsStandalone(123456))
        {
            // Both pack flags are set in StoreKitManager and in PlayerPrefs, so later reads from
            // either source agree.
            StoreKitManager.LevelPack01Unlocked = true;
            StoreKitManager.LevelPack02Unlocked = true;
            
            PlayerPrefs.SetInt("LevelPack01Unlocked", StoreKitManager.LevelPack01Unlocked ? 1 : 0);
            PlayerPrefs.SetInt("LevelPack02Unlocked", StoreKitManager.LevelPack02Unlocked ? 1 : 0);
        }

        // The Previous button starts hidden and inactive. GotoLevelSelect turns it back on only
        // when the selected pack has a pack before it.
        GameObject levels = GameObject.Find("ThemeLevelsMenu");        
        levels.transform.FindChild("PreviousButton").GetComponentInChildren<MeshRenderer>().enabled = false;
        levels.transform.FindChild("PreviousButton").GetComponent<BoxCollider>().enabled = false;

        // Index into levelPacks of the pack that holds the last unlocked non-Elite level. When the
        // menu is asked to open on a pack, it opens on this one.
        int itemDisplayIndex = 0;
        // The menu is built at unit scale and shrunk to zero at the end of Awake, so it stays
        // hidden until a menu transition scales it up.
        transform.localScale = Vector3.one;

        // Rebuilt from scratch, because ResetPacksCoroutine calls Awake again on the same
        // instance.
        linearLevels = new List<string>();
        levelPacks = new List<List<string>>();

        // Becomes true only when some unlocked non-Elite level other than the very first one
        // exists. That is what separates a continued game from a new one.
        bool lastLevelCheckingNeeded = false;
        if(levelList != null)
        {
            StringReader textReader = new StringReader(levelList.text);
            var line = textReader.ReadLine();
            var i = 0;
            bool firstTime = true;
            int currentPackIndex = -1;
            LevelLockedDecoType = LevelDecoType.Eden;
            
            while(line != null)
            {
                // Any line containing a '-' starts a new pack. The file must begin with such a
                // line, because level lines are appended to the last pack in levelPacks.
                if(line.Contains("-"))
                {
                    currentPackIndex++;
                    levelPacks.Add(new List<string>());
                    line = textReader.ReadLine();
                    continue;
                }
                
                // A level line is "levelId,theme" or "levelId,theme,sceneName". The theme must
                // parse as a LevelDecoType name.
                string[] parts = line.Split(new char[]{','});
                string levelId = parts[0];
                if(parts.Length > 2)
                {
                    // Stored as "globalIndex,levelId,theme[,sceneName]". The index i counts across
                    // all packs, so the first level of the second pack carries the next number
                    // after the last level of the first pack.
                    levelPacks[levelPacks.Count-1].Add(i + "," + levelId + "," + parts[1] + "," + parts[2]);                    
                }
                else
                {
                    levelPacks[levelPacks.Count-1].Add(i + "," + levelId + "," + parts[1]);
                }
                linearLevels.Add(levelId);
                
                // The very first level in the file is always unlocked, even when
                // lockAllLevelsOnAwake is set, so there is always one playable level.
                if(firstTime)
                {
                    StatsManager.SetLevelLocked(levelId, false);
                    firstTime = false;
                }
                else if(lockAllLevelsOnAwake)
                    StatsManager.SetLevelLocked(levelId, true);
                
                if(StatsManager.IsLevelLocked(levelId) == false)
                {
                    // Elite levels never change the menu theme or the pack to open. After the
                    // loop, LevelLockedDecoType holds the theme of the last unlocked non-Elite
                    // level in file order.
                    if((LevelDecoType)System.Enum.Parse(typeof(LevelDecoType), parts[1]) != LevelDecoType.Elite)
                    {
                        LevelLockedDecoType = (LevelDecoType)System.Enum.Parse(typeof(LevelDecoType), parts[1]);
                        // An unlocked first level alone (i == 0) does not count as progress.
                        if(i > 0)
                            lastLevelCheckingNeeded = true;
                        itemDisplayIndex = levelPacks.Count-1;
                    }
                }
                i++;
                
                line = textReader.ReadLine();
            }
            
            ((MainMenuBGK)FindObjectOfType(typeof(MainMenuBGK))).SwitchBackgroundTo(LevelLockedDecoType, 0);
        }

        StatsManager.SetIsNewGame(false);
        // With no progress past the first level, the game is treated as new and the Continue
        // button is locked.
        if(lastLevelCheckingNeeded == false)
        {
            StatsManager.SetIsNewGame(true);
            GameObject.FindGameObjectWithTag("ContinueButton").GetComponent<ButtonGotoMenuSection>().Locked = true;
        }
            

        int textureScaleX = 1;
        specialStarsLevels = new List<string>();
        if(specialStarsLevelList != null)
        {
            StringReader textReader = new StringReader(specialStarsLevelList.text);
            var line = textReader.ReadLine();
               
            while(line != null)
            	{
    			specialStarsLevels.Add(line);
    			line = textReader.ReadLine();
            	}
            	
        	}
        	
        // This must run before the pack loop. It fills the per-theme medal totals that
        // updateScoreInNagScreen turns into thresholds. It reads levelPacks[0] through
        // levelPacks[6], so the level list must define at least seven packs.
        CheckForAchievements();
        StatsManager.SetCurrentPageTheme(0);
        
        // reset since we are using this later
        aggregate = 0;
        // Each call to updateScoreInNagScreen adds to aggregate in pack order, so thresholds only
        // work out when packs are visited in ascending order starting from aggregate = 0.
        for(int pack = 0; pack < levelPacks.Count; pack++)
        {
            GameObject packParent = new GameObject("Pack" + pack);
            packParent.tag = "LevelPack";
            packParent.transform.parent = transform;
            // Packs sit 10000 units apart on x, so only the pack positioned at the centre is on
            // screen. The extra offset of (512, -384) moves each pack's origin to the top-left of
            // the 1024x768 view.
            packParent.transform.localPosition = new Vector3(10000*pack, 0, 0) - new Vector3(512, -384, 0);
            // Every pack button starts locked. It is unlocked only if the pack's first slot turns
            // out to be playable.
            themeLevelMenuButton[pack].Locked = true;

            GameObject nagScreen = (GameObject)Instantiate(nagScreenNeedMedalsPrefab);
            nagScreen.SetActive(false);
            nagScreen.name = "NagScreen";
            nagScreen.transform.parent = packParent.transform;
            nagScreen.transform.localPosition = new Vector3(495, -370, -5);

            // do special NeedMoreMedals prefab
            if(pack == 1 || pack == 2 || pack == 3 || pack == 4 || pack == 5 || pack == 6)
                this.updateScoreInNagScreen(pack, nagScreen);

            // Slots run five per row, with rows starting at j = 5, 10 and 15. Short packs are
            // pushed down to look centred: 10 or fewer levels shift by a full row, and 11 to 15
            // levels shift by half a row. For example, 8 levels take yPos 1 and 2, which gives y =
            // -220 and -360.
            float yPos = 0; 
            for(int j = 0; j < levelPacks[pack].Count; j++)
            {  
                // start a new lower lane section when this slot index count per lane is reached
                if(j >= 15)
                    yPos = 3;
                else if(j >= 10)
                    yPos = 2;
                else if(j >= 5)
                    yPos = 1;
                else
                    yPos = 0;
                
                // adjust position if only 1 row first (no yPos)
                if(levelPacks[pack].Count <= 15)
                    yPos += 0.5f;
                
                if(levelPacks[pack].Count <= 10)
                    yPos += 0.5f;
                
                // create level slot based on prefab
                GameObject slot = (GameObject) Instantiate(levelSlotPrefab);
                slot.transform.parent = packParent.transform;

                // set up level slot information
                string[] parts = levelPacks[pack][j].Split(new char[]{','});
                slot.name = parts[1];
                if(parts.Length > 3)
                    slot.GetComponent<ButtonDoLevelAction>().SpecificLevelNameToLoad = parts[3];
                else
                    slot.GetComponent<ButtonDoLevelAction>().SpecificLevelNameToLoad = parts[1];
                slot.GetComponent<ButtonDoLevelAction>().LevelNumber = int.Parse(parts[0]);
                // Column x = 162 + 150 * (j % 5), so the five columns sit at 162, 312, 462, 612
                // and 762.
                slot.transform.localPosition = new Vector3(162 + 150*(j%5), -80 -140*yPos, 0);

                // set up texture for level slots
                if(StatsManager.IsLevelLocked(parts[1]) && overrideLocks == false)
                {
                    slot.GetComponentInChildren<TextMesh>().text = string.Empty;
                    slot.GetComponent<ButtonDoLevelAction>().Locked = true;
                    slot.transform.FindChild("Model").GetComponent<MeshRenderer>().material.mainTexture = packLockedLevelTexture[pack];
                }
                else
                {
                    // A pack's button is unlocked only when its first slot is unlocked. The loop
                    // below reapplies the locked texture to every button still locked.
                    if(j == 0)
                    {
                        themeLevelMenuButton[pack].Locked = false;
                        themeLevelMenuButton[pack].GetComponentInChildren<Renderer>().material.color = Color.gray;
                    }
                   
                    // The label shown is the global index plus one, so numbering continues across
                    // packs instead of restarting at 1.
                    slot.GetComponentInChildren<TextMesh>().text = string.Empty + (slot.GetComponent<ButtonDoLevelAction>().LevelNumber+1);
                    slot.GetComponent<ButtonDoLevelAction>().Locked = false;
                    
                    slot.transform.FindChild("Model").GetComponent<MeshRenderer>().material.mainTexture = packPlayedLevelTexture[pack];
                    // textureScaleX flips between 1 and -1 for each slot, so the texture on every other
                    // slot is mirrored horizontally.
                    slot.transform.FindChild("Model").GetComponent<MeshRenderer>().material.mainTextureScale = new Vector2(textureScaleX, 1);
                }
                
                // disable medals for locked levels or set them up appropriately
                if(StatsManager.IsLevelLocked(slot.name))
                {
                    slot.transform.FindChild("Trophy1").GetComponent<Renderer>().enabled = false;
                    slot.transform.FindChild("Trophy2").GetComponent<Renderer>().enabled = false;
                    slot.transform.FindChild("Trophy3").GetComponent<Renderer>().enabled = false;
                    slot.transform.FindChild("Trophy4").GetComponent<Renderer>().enabled = false;
                }
                else
                {
                    slot.transform.FindChild("Trophy1").GetComponent<Renderer>().enabled = true;
                    slot.transform.FindChild("Trophy2").GetComponent<Renderer>().enabled = true;
                    slot.transform.FindChild("Trophy3").GetComponent<Renderer>().enabled = true;
                    slot.transform.FindChild("Trophy1").GetComponent<Renderer>().material.color = Color.gray;
                    slot.transform.FindChild("Trophy2").GetComponent<Renderer>().material.color = Color.gray;
                    slot.transform.FindChild("Trophy3").GetComponent<Renderer>().material.color = Color.gray;
                    bool isBigStarLevel = false;
                    foreach(string id in specialStarsLevels)
                    {
                        // Here a level counts as a big-star level when any entry in the special
                        // list contains its id. The medal totals elsewhere require an exact match
                        // instead.
                        if(id.Contains(slot.name))
                        {
                            isBigStarLevel = true;
                        }
                    }
                    
                    if(isBigStarLevel)
                    {
                        slot.transform.FindChild("Trophy4").GetComponent<Renderer>().enabled = true;
                        slot.transform.FindChild("Trophy4").GetComponent<Renderer>().material.color = Color.gray;
                    }
                    else
                        slot.transform.FindChild("Trophy4").GetComponent<Renderer>().enabled = false;
                }

                // set up medal textures
                int medalCount = StatsManager.GetNumberOfMedalsLevel(slot.name);
                // The stored medal count includes the big-coin medal. Trophy4 shows the big coin,
                // and the remaining count fills Trophy1 to Trophy3 in order.
                if(medalCount != 0)
                {
                    if(StatsManager.GetHasMedalBigCoinLevel(slot.name))
                    {   
                        // The big coin is taken out of the count, so a level with the big coin and
                        // two regular medals (count 3) lights Trophy4, Trophy1 and Trophy2.
                        medalCount--;
                        slot.transform.FindChild("Trophy4").GetComponent<Renderer>().enabled = true;
                        slot.transform.FindChild("Trophy4").GetComponent<Renderer>().material.mainTexture = medalsTextures[1];
                        slot.transform.FindChild("Trophy4").GetComponent<Renderer>().material.color = Color.gray;
                    }
                    
                    if(medalCount >= 1)
                    {
                        slot.transform.FindChild("Trophy1").GetComponent<Renderer>().enabled = true;
                        slot.transform.FindChild("Trophy1").GetComponent<Renderer>().material.mainTexture = medalsTextures[1];
                        slot.transform.FindChild("Trophy1").GetComponent<Renderer>().material.color = Color.gray;
                    }
                    
                    if(medalCount >= 2)
                    {
                        slot.transform.FindChild("Trophy2").GetComponent<Renderer>().enabled = true;
                        slot.transform.FindChild("Trophy2").GetComponent<Renderer>().material.mainTexture = medalsTextures[1];
                        slot.transform.FindChild("Trophy2").GetComponent<Renderer>().material.color = Color.gray;
                    }
                    
                    if(medalCount >= 3)
                    {
                        slot.transform.FindChild("Trophy3").GetComponent<Renderer>().enabled = true;
                        slot.transform.FindChild("Trophy3").GetComponent<Renderer>().material.mainTexture = medalsTextures[1];
                        slot.transform.FindChild("Trophy3").GetComponent<Renderer>().material.color = Color.gray;
                    }
                }
                else
                {
                }

                // Slots in packs 1 to 6 are hidden entirely, model, number and object, until the
                // total medals earned reach that pack's threshold from getStatePlayThisLevel.
                if(pack == 1 || pack == 2 || pack == 3 || pack == 4 || pack == 5 || pack == 6)
                {                   
                    if (getStatePlayThisLevel(pack)) 
                        slot.transform.FindChild("Model").GetComponent<Renderer>().enabled = true;
                    else
                    {
                        slot.transform.FindChild("Model").GetComponent<Renderer>().enabled = false;
                        slot.transform.FindChild("LevelNumber").GetComponent<Renderer>().enabled = false;
                        slot.SetActive(false);
                    }
                }

                // textureScaleX is not reset between packs, so the mirroring pattern carries on from
                // where the previous pack ended.
                textureScaleX *= -1;
            }
        }
        
        // This runs after all slots are built, because a pack button's Locked state is only final
        // once its first slot has been checked.
        for(int pack = 0; pack < levelPacks.Count; pack++)
        {
        	  if(themeLevelMenuButton[pack].Locked == true)
        	  	themeLevelMenuButton[pack].GetComponentInChildren<Renderer>().material.mainTexture = packLockedLevelTexture[pack];
        }

        bool showMenuStore = false;

        // Each of these one-shot requests is cleared as soon as it is read, so it opens only once.
        // Showing either one also suppresses the rating prompt below.
        if(StatsManager.IsShowLevelMenuPack())
        {
            StatsManager.SetShowLevelMenuPack(false);

            // "Pack" + index matches the names given to the pack objects above, which
            // GotoLevelSelect compares against child names.
            StatsManager.SetCurrentLevelPackToShow("Pack" + itemDisplayIndex);
            GotoLevelSelect();
            showMenuStore = true;
        }

        if(StatsManager.IsShowMenuStore())
        {
            StatsManager.SetShowMenuStore(false);
            ShowMenuStore();
            showMenuStore = true;
        }     
        
        // The menu is hidden at zero scale. Menu transitions bring it back by scaling it up.
        transform.localScale = Vector3.zero;
        
        // The counter goes up on every Awake, including reruns from ResetPacks. The rating menu
        // appears from the 7th time onward, as long as the app is not marked as rated and no store
        // or pack was just shown.
        PlayerPrefs.SetInt("AppRaterNumber", PlayerPrefs.GetInt("AppRaterNumber", 0)+1);
        if(PlayerPrefs.GetInt("AppRaterNumber", 0) > 6 && PlayerPrefs.GetInt("RatedApp", 0) == 0 && !showMenuStore)
        {
            GameObject[] menuSections = GameObject.FindGameObjectsWithTag("MenuSection");
            foreach(GameObject menu in menuSections)
            {
                if(menu.name == "MainMenu")
                {
                    menu.transform.position = new Vector3(2000, -2000, 0);
                }
                
                if(menu.name == "AppRaterMenu")
                {
                    menu.transform.position = new Vector3(512, -384, 0);
                    menu.transform.localScale = Vector3.one;
                    iTween.ScaleFrom(menu, iTween.Hash("scale", Vector3.zero, "time", 0.4f, "delay", 0.5f, "easetype", iTween.EaseType.easeOutBack));
                }
            }
        }

        // The store status is refreshed before AttemptUnlockPacks reads StoreKitManager flags such
        // as RemoveAdsUnlocked.
        StoreKitManager.UpdateStoreStatus();
        AttemptUnlockPacks(false);
        
        // This is pushed again here because CheckForAchievements ran before the pack loop computed
        // the thresholds, so the values it pushed were stale.
        StatsManager.RequiredMedalsEden = this.requiredMedalsEden;
        StatsManager.RequiredMedalsCaves = this.requiredMedalsCaves;
        StatsManager.RequiredMedalsMines = this.requiredMedalsMines;
        StatsManager.RequiredMedalsAqua = this.requiredMedalsAqua;
        StatsManager.RequiredMedalsPsycho = this.requiredMedalsPsycho;
        StatsManager.RequiredMedalsDark = this.requiredMedalsDark;
        StatsManager.RequiredMedalsCenter = this.requiredMedalsCenter;

    }

    /// <summary>
    /// Determines the playability of this level.
    /// </summary>
    /// <param name="pageLevels">The page of levels to be play.</param>
    /// <returns>A value whether this level is available to be played. </returns>
    private bool getStatePlayThisLevel(int pageLevels)
    {
        // Maps a pack index to the threshold that lets its levels be played. Pack 1 uses
        // requiredMedalsEden, pack 2 uses Caves, and so on, one step behind the pack index. Any
        // other index returns false. The comparison is against medals earned across all packs.
        bool result = false;
        if(pageLevels == 1) 
        {
            if(allObtainedMedals >= requiredMedalsEden)
                result = true;
        } 
        else if (pageLevels == 2) 
        {
            if(allObtainedMedals >= this.requiredMedalsCaves)
                result = true;

        } 
        else if (pageLevels == 3) 
        {
            if(allObtainedMedals >= this.requiredMedalsMines)
                result = true;
        } 
        else if (pageLevels == 4) 
        {
            if(allObtainedMedals >= this.requiredMedalsAqua)
                result = true;
        } 
        else if (pageLevels == 5) 
        {
            if(allObtainedMedals >= this.requiredMedalsPsycho)
                result = true;
        } 
        else if (pageLevels == 6) 
        {
            if(allObtainedMedals >= this.requiredMedalsDark)
                result = true;
        } 
        else if (pageLevels == 7) 
        {
            if(allObtainedMedals >= this.requiredMedalsCenter)
                result = true;
        } 
        else 
        {
            result = false;
        }
        
        return result;
    }

    /// <summary>
    /// Calculates the medals required for the given pack and shows the nag
    /// screen with the score when the player does not have enough medals.
    /// </summary>
    /// <param name='nagScreen'>
    /// Nag screen.
    /// </param>
    private void updateScoreInNagScreen(int pageLevels, GameObject nagScreen)
    {
        // Requires the nag screen prefab to have a child "ScoreText" with a "Score" child that
        // carries a TextMesh.
        GameObject scoreField = nagScreen.transform.FindChild("ScoreText").gameObject.transform.FindChild("Score").gameObject;
        
        int roundUpPercent = 0;
        if(pageLevels == 1) 
        {
            // The threshold is cumulative. Each pack adds 70% of the previous theme's total,
            // rounded to the nearest integer by Convert.ToInt32, to aggregate, and later packs add
            // a fixed extra. For example, Eden 48 gives 34, Caves 40 gives 28 (so Caves needs 62),
            // and Mines 50 gives 35, so Mines needs 97 + 10 = 107.
            roundUpPercent = System.Convert.ToInt32(this.totalMedalsEden * minimunPercentRequired);
            aggregate += (roundUpPercent);
            
            this.requiredMedalsEden = aggregate;
            
            if(this.allObtainedMedals < this.requiredMedalsEden) 
            {
                // "D3" pads to three digits, so 7 earned out of 34 required shows as "007/034".
                scoreField.GetComponent<TextMesh>().text = string.Empty + allObtainedMedals.ToString("D3") + "/" + this.requiredMedalsEden.ToString("D3");
                nagScreen.SetActive(true);
            }
            else
            {
                nagScreen.SetActive(false);
                // The current page theme ends up as the highest pack whose threshold is met,
                // because packs are visited in ascending order.
                StatsManager.SetCurrentPageTheme(1);
            }
            
            
        } 
        else if (pageLevels == 2) 
        {
            roundUpPercent = System.Convert.ToInt32(this.totalMedalsCaves * minimunPercentRequired);
            aggregate += (roundUpPercent);
            this.requiredMedalsCaves = aggregate;
            
            if(this.allObtainedMedals < this.requiredMedalsCaves)
            {
                scoreField.GetComponent<TextMesh>().text = string.Empty + allObtainedMedals.ToString("D3") + "/" +  this.requiredMedalsCaves.ToString("D3");
                nagScreen.SetActive(true);
            }
            else
            {
                nagScreen.SetActive(false);
                StatsManager.SetCurrentPageTheme(2);
            }
        } 
        else if (pageLevels == 3) 
        {
            roundUpPercent = System.Convert.ToInt32(this.totalMedalsMines * minimunPercentRequired);
            aggregate += (roundUpPercent);
            // The fixed extra grows by 10 for each pack from Mines onward (10, 20, 30, 40, 50), on
            // top of the running aggregate.
            this.requiredMedalsMines = aggregate + 10;
            
            if(this.allObtainedMedals < this.requiredMedalsMines)
            {
                scoreField.GetComponent<TextMesh>().text = string.Empty + allObtainedMedals.ToString("D3") + "/" +  this.requiredMedalsMines.ToString("D3");
                nagScreen.SetActive(true);
            }
            else
            {
                nagScreen.SetActive(false);
                StatsManager.SetCurrentPageTheme(3);
            }
        } 
        else if (pageLevels == 4) 
        {
            roundUpPercent = System.Convert.ToInt32(this.totalMedalsAqua * minimunPercentRequired);
            aggregate += (roundUpPercent);
            this.requiredMedalsAqua = aggregate + 20;
            
            if(this.allObtainedMedals < this.requiredMedalsAqua)
            {
                scoreField.GetComponent<TextMesh>().text = string.Empty + allObtainedMedals.ToString("D3") + "/" +  this.requiredMedalsAqua.ToString("D3");
                nagScreen.SetActive(true);
            }
            else
            {
                nagScreen.SetActive(false);
                StatsManager.SetCurrentPageTheme(4);
            }
        } 
        else if (pageLevels == 5) 
        {
            roundUpPercent = System.Convert.ToInt32(this.totalMedalsPsycho * minimunPercentRequired);
            aggregate += (roundUpPercent);
            this.requiredMedalsPsycho = aggregate + 30;
            
            if(this.allObtainedMedals < this.requiredMedalsPsycho)
            {
                scoreField.GetComponent<TextMesh>().text = string.Empty + allObtainedMedals.ToString("D3") + "/" +  this.requiredMedalsPsycho.ToString("D3");
                nagScreen.SetActive(true);
            }
            else
            {
                nagScreen.SetActive(false);
                StatsManager.SetCurrentPageTheme(5);
            }
        } 
        else if (pageLevels == 6) 
        {
            roundUpPercent = System.Convert.ToInt32(this.totalMedalsDark * minimunPercentRequired);
            aggregate += (roundUpPercent);
            this.requiredMedalsDark = aggregate + 40;
            
            if(this.allObtainedMedals < this.requiredMedalsDark)
            {
                scoreField.GetComponent<TextMesh>().text = string.Empty + allObtainedMedals.ToString("D3") + "/" +  this.requiredMedalsDark.ToString("D3");
                nagScreen.SetActive(true);
            }
            else
            {		
                nagScreen.SetActive(false);
                StatsManager.SetCurrentPageTheme(6);
            }
        } 
        else if (pageLevels == 7) 
        {
            roundUpPercent = System.Convert.ToInt32(this.totalMedalsCenter * minimunPercentRequired);
            aggregate += (roundUpPercent);
            this.requiredMedalsCenter = aggregate + 50;
            
            if(this.allObtainedMedals < this.requiredMedalsCenter)
            {
                scoreField.GetComponent<TextMesh>().text = string.Empty + allObtainedMedals.ToString("D3") + "/" +  this.requiredMedalsCenter.ToString("D3");
                nagScreen.SetActive(true);
            }
            else
            {
                nagScreen.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Called when the first level pack has been purchased.
    /// </summary>
    void OnPack01Unlock()
    {	
        // achievement: Development Support
        GameCenterSingleton.Instance.ReportAchievementProgress("com.quadelio.welsaria.grabbity.devSupportCool", 110);
        FlurryAnalyticsBinding.LogEvent("LevelPack01Purchased", false);
        
        StoreKitManager.LevelPack01Unlocked = true;
        PlayerPrefs.SetInt("LevelPack01Unlocked", StoreKitManager.LevelPack01Unlocked ? 1 : 0);
        ((LevelPacksGenerator)FindObjectOfType(typeof(LevelPacksGenerator))).AttemptUnlockPacks(true);
    }

    /// <summary>
    /// Called when the second level pack has been purchased.
    /// </summary>
    void OnPack02Unlock()
    {			
        // achievement: Development Support
        GameCenterSingleton.Instance.ReportAchievementProgress("com.quadelio.welsaria.grabbity.devSupport", 110);	
        FlurryAnalyticsBinding.LogEvent("LevelPack02Purchased", false);
        
        StoreKitManager.LevelPack02Unlocked = true;
        PlayerPrefs.SetInt("LevelPack02Unlocked", StoreKitManager.LevelPack02Unlocked ? 1 : 0);
        ((LevelPacksGenerator)FindObjectOfType(typeof(LevelPacksGenerator))).AttemptUnlockPacks(true);
    }

    /// <summary>
    /// Determines the total obtained medal per screen.
    /// </summary>
    void GetTotalObtainedMedals()
    {
        // Each level is worth 3 medals, plus 1 if its id exactly matches an entry in the special
        // list. This method adds to the existing totals without resetting them first.
        foreach(string id in linearLevels)
        {
            totalMedals += 3;
            foreach(string spId in specialStarsLevels)
            {
                if(spId == id)
                    totalMedals += 1;
            }
            
            allObtainedMedals += StatsManager.GetNumberOfMedalsLevel(id);
        }
    }

    /// <summary>
    /// Checks for the total number of medals.
    /// </summary>
    void CheckForAchievements()
    {
        // achievement: big stars wonderland
        bool goForStarWonderland = true;
        // If the special list is empty, this achievement is reported as earned.
        foreach(string bigId in specialStarsLevels)
        {
            if(StatsManager.GetHasMedalBigCoinLevel(bigId) == false)
            {
                goForStarWonderland = false;
            }
        }
        
        if(goForStarWonderland == true)
            GameCenterSingleton.Instance.ReportAchievementProgress("com.quadelio.welsaria.grabbity.constellation", 110);
        
        // The overall and per-theme totals are reset here so that repeated calls do not double
        // count. Each level is worth 3 medals, or 4 when its id exactly matches an entry in the
        // special list.
        this.totalMedals = 0;
        this.allObtainedMedals = 0;
        totalMedalsEden = totalMedalsCaves = totalMedalsMines = totalMedalsAqua = totalMedalsPsycho = totalMedalsDark = totalMedalsCenter = 0;
        obtainedMedalsEden = obtainedMedalsCaves = obtainedMedalsMines = obtainedMedalsAqua = obtainedMedalsPsycho = obtainedMedalsDark = obtainedMedalsCenter = 0;
        
        // total medals counter
        foreach(string id in linearLevels)
        {
            totalMedals += 3;
            foreach(string spId in specialStarsLevels)
            {
                if(spId == id)
                    totalMedals += 1;
            }
            
            allObtainedMedals += StatsManager.GetNumberOfMedalsLevel(id);
        }
        
        // counters for individual theme swaps
        for(int j = 0; j < levelPacks[0].Count; j++)
        {
            // Pack entries are "globalIndex,levelId,...", so parts[1] is the level id. The break
            // stops a level that appears twice in the special list from being counted twice.
            string[] parts = levelPacks[0][j].Split(new char[]{','});
            this.totalMedalsEden += 3;
            foreach(string spId in specialStarsLevels)
            {
                if(spId == parts[1])
                {
                    this.totalMedalsEden += 1;
                    break;
                }
            }
            
            obtainedMedalsEden += StatsManager.GetNumberOfMedalsLevel(parts[1]);
        }
        
        for(int j = 0; j < levelPacks[1].Count; j++)
        {
            string[] parts = levelPacks[1][j].Split(new char[]{','});
            this.totalMedalsCaves += 3;
            foreach(string spId in specialStarsLevels)
            {			
                if(spId == parts[1])
                {
                    this.totalMedalsCaves += 1;
                    break;
                }
                }
				
                obtainedMedalsCaves += StatsManager.GetNumberOfMedalsLevel(parts[1]);
            }
			
		for(int j = 0; j < levelPacks[2].Count; j++)
		{
    		string[] parts = levelPacks[2][j].Split(new char[]{','});
    		this.totalMedalsMines += 3;

            foreach(string spId in specialStarsLevels)
            {
                if(spId == parts[1])
                {
                    this.totalMedalsMines += 1;

                    break;
                }
            }

            obtainedMedalsMines += StatsManager.GetNumberOfMedalsLevel(parts[1]);
        }
        
        for(int j = 0; j < levelPacks[3].Count; j++)
        {
            string[] parts = levelPacks[3][j].Split(new char[]{','});
            this.totalMedalsAqua += 3;
            foreach(string spId in specialStarsLevels)
            {
                if(spId == parts[1])
                {
                    this.totalMedalsAqua += 1;
                    
                    break;
                }
            }
            
            obtainedMedalsAqua += StatsManager.GetNumberOfMedalsLevel(parts[1]);
        }
        
        for(int j = 0; j < levelPacks[4].Count; j++)
    	{   
            string[] parts = levelPacks[4][j].Split(new char[]{','});
            this.totalMedalsPsycho += 3;
            foreach(string spId in specialStarsLevels)
            {
                if(spId == parts[1])
                {
                    this.totalMedalsPsycho += 1;
                        
                    break;
                }
            }
            
            obtainedMedalsPsycho += StatsManager.GetNumberOfMedalsLevel(parts[1]);
        }
        
        for(int j = 0; j < levelPacks[5].Count; j++)
        {
            string[] parts = levelPacks[5][j].Split(new char[]{','});
            this.totalMedalsDark += 3;
            foreach(string spId in specialStarsLevels)
            {
                if(spId == parts[1])
                {
                    this.totalMedalsDark += 1;
						
                    break;
                }
            }
			
            obtainedMedalsDark += StatsManager.GetNumberOfMedalsLevel(parts[1]);
        }
        
        for(int j = 0; j < levelPacks[6].Count; j++)
        {
            string[] parts = levelPacks[6][j].Split(new char[]{','});
            this.totalMedalsCenter += 3;
            foreach(string spId in specialStarsLevels)
            {
                if(spId == parts[1])
                {
                    this.totalMedalsCenter += 1;
						
                    break;
                }
            }

            obtainedMedalsCenter += StatsManager.GetNumberOfMedalsLevel(parts[1]);
        }
        
        // achievement: Universe (won all medals)
        if(this.allObtainedMedals >= this.totalMedals)
            GameCenterSingleton.Instance.ReportAchievementProgress("com.quadelio.welsaria.grabbity.galaxy", 110);
        
        // achievements for individual theme victories
        if(obtainedMedalsEden >= totalMedalsEden)
        {
            // Completing every Eden medal is what opens the Elite levels, through
            // AttemptUnlockPacks.
            unlockedEliteLevelsByStars = true;
            GameCenterSingleton.Instance.ReportAchievementProgress("com.quadelio.welsaria.grabbity.masterEden", 110);
        }
        
        if(obtainedMedalsCaves >= totalMedalsCaves)
            GameCenterSingleton.Instance.ReportAchievementProgress("com.quadelio.welsaria.grabbity.masterCaves", 110);
        
        if(obtainedMedalsMines >= totalMedalsMines)
            GameCenterSingleton.Instance.ReportAchievementProgress("com.quadelio.welsaria.grabbity.masterMines", 110);
        
        if(obtainedMedalsAqua >= totalMedalsAqua)
            GameCenterSingleton.Instance.ReportAchievementProgress("com.quadelio.welsaria.grabbity.masterAqua", 110);
        
        if(obtainedMedalsPsycho >= totalMedalsPsycho)
            GameCenterSingleton.Instance.ReportAchievementProgress("com.quadelio.welsaria.grabbity.masterPsycho", 110);
        
        if(obtainedMedalsDark >= totalMedalsDark)
            GameCenterSingleton.Instance.ReportAchievementProgress("com.quadelio.welsaria.grabbity.masterDark", 110);
        
        if(obtainedMedalsCenter >= totalMedalsCenter)
            GameCenterSingleton.Instance.ReportAchievementProgress("com.quadelio.welsaria.grabbity.masterCenter", 110);
        
        // StatsManager receives the overall and per-theme counts here. The required values pushed
        // here are whatever the fields held at this point.
        StatsManager.AllObtainedMedals = allObtainedMedals;
        StatsManager.TotalMedals = totalMedals;
        
        StatsManager.RequiredMedalsEden = this.requiredMedalsEden;
        StatsManager.RequiredMedalsCaves = this.requiredMedalsCaves;
        StatsManager.RequiredMedalsMines = this.requiredMedalsMines;
        StatsManager.RequiredMedalsAqua = this.requiredMedalsAqua;
        StatsManager.RequiredMedalsPsycho = this.requiredMedalsPsycho;
        StatsManager.RequiredMedalsDark = this.requiredMedalsDark;
        StatsManager.RequiredMedalsCenter = this.requiredMedalsCenter;
        
        StatsManager.ObtainedMedalsEden = this.obtainedMedalsEden;
        StatsManager.ObtainedMedalsCaves = this.obtainedMedalsCaves;
        StatsManager.ObtainedMedalsMines = this.obtainedMedalsMines;
        StatsManager.ObtainedMedalsAqua = this.obtainedMedalsAqua;
        StatsManager.ObtainedMedalsPsycho = this.obtainedMedalsPsycho;
        StatsManager.ObtainedMedalsDark = this.obtainedMedalsDark;
        StatsManager.ObtainedMedalsCenter = this.obtainedMedalsCenter;
    }

    /// <summary>
    /// Determines if store may purchase one or more level packs so they can
    /// do so.
    /// </summary>
    /// <param name="reset">If set to <c>true</c> reset.</param>
    public void AttemptUnlockPacks(bool reset)
    {			
        // reset colors when store popup is shown
        unlockRemoveAdsStoreSelect.transform.FindChild("Text").FindChild("Price").renderer.material.color = Color.white;
        // Colours are reset to white first, so that leftover pressed or disabled tints from
        // earlier calls do not remain.
        unlockRemoveAdsStoreSelect.transform.FindChild("Text").renderer.material.color = Color.white;
        unlockRemoveAdsStoreSelect.GetComponentInChildren<ButtonPurchasePack>().OriginalColor = Color.white;
        
        ((ButtonThemeElite)FindObjectOfType(typeof(ButtonThemeElite))).LockLevels();
        
        // Once ads are removed, the item stops taking purchases and its collider is turned off, so
        // it can no longer be pressed.
        if(StoreKitManager.RemoveAdsUnlocked == true)
        {
            unlockRemoveAdsStoreSelect.GetComponentInChildren<ButtonPurchasePack>().enabled = false;
            unlockRemoveAdsStoreSelect.GetComponentInChildren<ButtonGotoMenuSection>().enabled = true;
            unlockRemoveAdsStoreSelect.transform.FindChild("Text").FindChild("Price").GetComponent<TextMesh>().text = "Unlocked!";
            unlockRemoveAdsStoreSelect.GetComponent<BoxCollider>().enabled = false;
        }
        
        // The Elite levels are always relocked first and then unlocked again here, so their state
        // matches the current medal count on every call.
        if(unlockedEliteLevelsByStars == true)
        {
            ((ButtonThemeElite)FindObjectOfType(typeof(ButtonThemeElite))).UnlockLevels();
        }
    }
    
    void ShowMenuStore()
    {
        // A menu section counts as open when it sits at (512, -384). Every other section is scaled
        // away.
        Vector3 midScreenWorldPoint = new Vector3(512, -384, 0); 
        GameObject[] menuSections = GameObject.FindGameObjectsWithTag("MenuSection");
        foreach(GameObject menuSection in menuSections)
        {
            if(menuSection.name == "StoreMenuGUI")
            {
                if(menuSection.transform.position != midScreenWorldPoint)
                {
                    // default
                    menuSection.transform.position = midScreenWorldPoint;
                    
                    menuSection.transform.localScale = Vector3.one;
                    iTween.ScaleFrom(menuSection, iTween.Hash("scale", Vector3.zero, "time", 0.4f, "delay", 0.5f, "easetype", iTween.EaseType.easeOutBack));
                }
            }
            else
            {
                iTween.ScaleTo(menuSection, iTween.Hash("scale", Vector3.zero, "time", 0.4f,  "easetype", iTween.EaseType.easeInBack));
            }	
        }
    }
    
    /// <summary>
    /// Find a the object with the tilemap for the level pack and switch the 
    /// texture of the object based on the level theme. Also runs a FadeView from 
    /// black effect by black for start up effecet.
    /// </summary>
    public IEnumerator Start() 
    {
        // Start runs after Awake, so the medal totals shown here are already computed.
        MusicManager.PlayMusic(MusicType.Main);
        combinedTiles = GameObject.FindGameObjectWithTag("CombinedTiles");	
        GameObject.FindGameObjectWithTag("TotalScore").GetComponent<TextMesh>().text = string.Empty + this.allObtainedMedals.ToString("D3") + "/" + this.totalMedals.ToString("D3");
        
        if(combinedTiles != null)
        {
            // Elite has no case here, so an Elite theme leaves the existing texture unchanged.
            switch(LevelLockedDecoType)
            {
                case LevelDecoType.Mine:
                    combinedTiles.renderer.material.mainTexture = tilesMine;	
                break;
                    
                case LevelDecoType.Eden:
                    combinedTiles.renderer.material.mainTexture = tilesEden;
                break;
                    
                case LevelDecoType.Cave:
                    combinedTiles.renderer.material.mainTexture = tilesCave;
                break;
                    
                case LevelDecoType.Psycho:
                    combinedTiles.renderer.material.mainTexture = tilesPsycho;
                break;
                    
                case LevelDecoType.Dark:
                    combinedTiles.renderer.material.mainTexture = tilesDark;
                break;

                case LevelDecoType.Center:
                    combinedTiles.renderer.material.mainTexture = tilesCenter;	
                break;

                case LevelDecoType.Mantle:
                    combinedTiles.renderer.material.mainTexture = tilesMantle;
                break;
            }
        }
        else
        {
            // Without a combined tile object, each non-GUI wall is retextured one by one.
            GameObject[] walls = GameObject.FindGameObjectsWithTag("Wall");
            foreach(GameObject wall in walls)
            {
                if(LayerMask.LayerToName(wall.layer) == "GUI")
                    continue;
                
                switch(LevelLockedDecoType)
                {
                    case LevelDecoType.Mine:
                        wall.GetComponentInChildren<Renderer>().material.mainTexture = tilesMine;	
                    break;
                        
                    case LevelDecoType.Eden:
                        wall.GetComponentInChildren<Renderer>().material.mainTexture = tilesEden;
                    break;
                        
                    case LevelDecoType.Cave:
                        wall.GetComponentInChildren<Renderer>().material.mainTexture = tilesCave;
                    break;
                        
                    case LevelDecoType.Psycho:
                        wall.GetComponentInChildren<Renderer>().material.mainTexture = tilesPsycho;
                    break;
                        
                    case LevelDecoType.Dark:
                        wall.GetComponentInChildren<Renderer>().material.mainTexture = tilesDark;
                    break;

                    case LevelDecoType.Center:
                        wall.GetComponentInChildren<Renderer>().material.mainTexture = tilesCenter;	
                    break;

                    case LevelDecoType.Mantle:
                        wall.GetComponentInChildren<Renderer>().material.mainTexture = tilesMantle;
                    break; 
                }
            }  
        } 
        
        // Every collider apart from walls and tutorial planes is turned off for the two-second
        // fade-in, so nothing can be pressed while the screen is still black.
        BoxCollider[] cols = (BoxCollider[])FindSceneObjectsOfType(typeof(BoxCollider));
        foreach(BoxCollider col in cols)
        {
            if(!col.CompareTag("Wall") && !col.CompareTag("TutorialPlane"))
                col.enabled = false;
        }
        
        //instantiate a camera fade object and add the script automatically
        GameObject go = iTween.CameraFadeAdd();
        //event objects 
        go.layer = LayerMask.NameToLayer("GUI");
        // The fade goes from fully black to clear over 2 seconds, which matches the wait below.
        iTween.CameraFadeDepth(0);
        iTween.CameraFadeFrom(1,2);
        yield return new WaitForSeconds(2);
        
        foreach(BoxCollider col in cols)
        {
            // This null check skips colliders destroyed during the wait. The same tag filter is
            // applied as above, so walls and tutorial planes are not touched.
            if(col != null && !col.CompareTag("Wall") && !col.CompareTag("TutorialPlane"))
                col.enabled = true;
        }
    }
    
    /// <summary>
    /// Resets the level packs level packs.
    /// </summary>
    public void ResetPacks()
    {
        StartCoroutine(ResetPacksCoroutine());
    }

    IEnumerator ResetPacksCoroutine()
    {
        // Destroy takes effect at the end of the frame. Waiting one frame per pack ensures the old
        // packs are gone before Awake rebuilds new ones with the same names and tag.
        foreach(GameObject pack in GameObject.FindGameObjectsWithTag("LevelPack"))
        {
            Destroy(pack);
            yield return new WaitForEndOfFrame();
        }
        
        // This reruns the full set-up, including the rating counter and first-level unlock, and
        // then rebuilds the Elite packs.
        Awake();
        GameObject.Find("ThemeLevelsMenuElite").GetComponent<EliteLevelPacksGenerator>().Awake();
    }
    
    /// <summary>
    /// Run effects of enhanced items who focus button direct to the themes pack 
    /// selection section for opening the level select.
    /// </summary>
    public void GotoLevelSelect()
    {
        Vector3 midScreenWorldPoint = new Vector3(512, -384, 0); 
        GameObject[] menuSections = GameObject.FindGameObjectsWithTag("MenuSection");
        foreach(GameObject menuSection in menuSections)
        {
            if(menuSection.name == "ThemeLevelsMenu")
            {
                if(menuSection.transform.position != midScreenWorldPoint)
                {
                    // default
                    menuSection.transform.position = midScreenWorldPoint;
                    
                    menuSection.transform.localScale = Vector3.one;
                    iTween.ScaleFrom(menuSection, iTween.Hash("scale", Vector3.zero, "time", 0.4f, "delay", 0.5f, "easetype", iTween.EaseType.easeOutBack));
                }
                
                int idx = 0;
                // packDefaultIndex is the pack whose world position is exactly the origin.
                // packSelectedIndex is the pack whose name matches the requested one. Both count
                // only children tagged LevelPack, in child order.
                int packDefaultIndex = 0, packSelectedIndex = 0;
                foreach(Transform child in menuSection.transform)
                {
                    if(child.CompareTag("LevelPack"))
                    {
                        // An exact comparison: a pack part way through a tween does not match.
                        if(child.transform.position == Vector3.zero)
                            packDefaultIndex = idx;
                        
                        if(child.name == StatsManager.GetCurrentLevelPackToShow())
                            packSelectedIndex = idx;
                        
                        idx++;
                    }
                }
                
                int j = 0;
                string nextIdPack = string.Empty, prevIdPack = string.Empty;
                foreach(Transform child in menuSection.transform)
                {
                    if(child.CompareTag("LevelPack"))
                    {
                        // for the selected pack, bring it into view immediately
                        if(child.name == StatsManager.GetCurrentLevelPackToShow())
                        {
                            LevelPacksGenerator levelPacksGenerator = (LevelPacksGenerator)FindObjectOfType(typeof(LevelPacksGenerator));
                            
                            // Entering any pack hides both pack purchase popups and turns off
                            // their colliders.
                            levelPacksGenerator.UnlockPack01PackSelect.GetComponent<BoxCollider>().enabled = false;
                            foreach(Renderer renderer in levelPacksGenerator.UnlockPack01PackSelect.GetComponentsInChildren<Renderer>())
                                renderer.enabled = false;
                            
                            levelPacksGenerator.UnlockPack02PackSelect.GetComponent<BoxCollider>().enabled = false;
                            foreach(Renderer renderer in levelPacksGenerator.UnlockPack02PackSelect.GetComponentsInChildren<Renderer>())
                                renderer.enabled = false;
                            
                            // snap it to the left or right depending on its position relative to the current pack
                            if(packSelectedIndex < packDefaultIndex)
                                child.localPosition = new Vector3(-1500, 0 , 0) - midScreenWorldPoint;
                            else
                                child.localPosition = new Vector3(1500, 0 , 0) - midScreenWorldPoint;
                            
                            // then bring it into view
                            iTween.MoveTo(child.gameObject, iTween.Hash("position", -midScreenWorldPoint, "time", 0.75f, "islocal", true));
                            
                            // Previous and Next target "Pack" + (j ± 1). This assumes the child
                            // order matches the pack numbering, which holds when packs are created
                            // in index order under this transform.
                            if(j > 0)
                            {
                                menuSection.transform.FindChild("PreviousButton").GetComponentInChildren<MeshRenderer>().enabled = true;
                                menuSection.transform.FindChild("PreviousButton").GetComponent<BoxCollider>().enabled = true;
                                prevIdPack = "Pack" + (j-1);
                            }
                            else
                            {
                                menuSection.transform.FindChild("PreviousButton").GetComponentInChildren<MeshRenderer>().enabled = false;
                                menuSection.transform.FindChild("PreviousButton").GetComponent<BoxCollider>().enabled = false;
                            }
                            
                            // idx is the number of LevelPack children, so the last pack gets no
                            // Next button.
                            if(j < idx-1)
                            {	
                                menuSection.transform.FindChild("NextButton").GetComponentInChildren<MeshRenderer>().enabled = true;
                                menuSection.transform.FindChild("NextButton").GetComponent<BoxCollider>().enabled = true;
                                nextIdPack = "Pack" + (j+1);
                            }
                            else
                            {
                                menuSection.transform.FindChild("NextButton").GetComponentInChildren<MeshRenderer>().enabled = false;
                                menuSection.transform.FindChild("NextButton").GetComponent<BoxCollider>().enabled = false;
                            }
                        }
                        else if(Vector3.Distance(child.localPosition, -midScreenWorldPoint) < 1)
                        {
                            // if this is the current level pack, position it to the left or right depending on
                            // its position relative to the selected pack
                            if(j < packSelectedIndex)
                                iTween.MoveTo(child.gameObject, iTween.Hash("position", new Vector3(-1500, 0 , 0) - midScreenWorldPoint, "time", 0.75f, "islocal", true));
                            else
                                iTween.MoveTo(child.gameObject, iTween.Hash("position", new Vector3(1500, 0 , 0) - midScreenWorldPoint, "time", 0.75f, "islocal", true));
                        }
                        else
                        {
                            // otherwise, keep packs lined up one after the other
                            child.localPosition = new Vector3(1500*(j+1), 0 , 0) - midScreenWorldPoint;
                        }
                        
                        j++;
                    }
                }
                
                // An empty name is written when there is no neighbour, which clears any target
                // left from a previous selection.
                menuSection.transform.FindChild("PreviousButton").GetComponentInChildren<ButtonGotoLevelPack>().LevelPackName = prevIdPack;
                menuSection.transform.FindChild("NextButton").GetComponentInChildren<ButtonGotoLevelPack>().LevelPackName = nextIdPack;
            }
            else
            {
                iTween.ScaleTo(menuSection, iTween.Hash("scale", Vector3.zero, "time", 0.4f,  "easetype", iTween.EaseType.easeInBack));
            }
        }
    }
    
    /// <summary>
    /// Switches the tiles texture to the texture.
    /// </summary>
    /// <param name="type">Type.</param>
    public void SwitchTilesTextureTo(LevelDecoType type)
    {   
        // If the type has no case, tiles stays null and the texture is cleared.
        Texture2D tiles = null;
        
        combinedTiles = GameObject.FindGameObjectWithTag("CombinedTiles");
        switch(type)
        {
            case LevelDecoType.Mine:
                tiles = tilesMine;	
            break;
                
            case LevelDecoType.Eden:
                tiles = tilesEden;
            break;
                
            case LevelDecoType.Cave:
                tiles = tilesCave;
            break;
                
            case LevelDecoType.Psycho:
                tiles = tilesPsycho;
            break;
                
            case LevelDecoType.Dark:
                tiles = tilesDark;
            break;

            case LevelDecoType.Center:
                tiles = tilesCenter;	
            break;

            case LevelDecoType.Mantle:
                tiles = tilesMantle;
            break;

            // Elite reuses the cave texture, drawn through a grey shader with black as _GrayColor.
            case LevelDecoType.Elite:
                tiles = tilesCave;
            break;

            default:
            break;
        }      
        
        if(combinedTiles == null)
        {
            GameObject[] walls = GameObject.FindGameObjectsWithTag("Wall");
            foreach(GameObject wall in walls)
            {
                if(LayerMask.LayerToName(wall.layer) == "GUI")
                    continue;
                
                if(type == LevelDecoType.Elite)
                {
                    // Shader.Find returns only shaders included in the build, so both shader names
                    // must be referenced or always included in the build.
                    wall.GetComponentInChildren<Renderer>().material.shader = Shader.Find("RGB -> Grey Texture");
                    wall.GetComponentInChildren<Renderer>().material.SetColor("_GrayColor", Color.black);
                }
                else
                {
                    wall.GetComponentInChildren<Renderer>().material.shader = Shader.Find("Mobile/Transparent/Vertex Color");
                }                
                wall.GetComponentInChildren<Renderer>().material.mainTexture = tiles;
            }            
        }
        else
        {                
            if(type == LevelDecoType.Elite)
            {
                combinedTiles.renderer.material.shader = Shader.Find("RGB -> Grey Texture");
                combinedTiles.renderer.material.SetColor("_GrayColor", Color.black);
            }
            else
            {
                combinedTiles.renderer.material.shader = Shader.Find("Mobile/Transparent/Vertex Color");
            }    
            combinedTiles.renderer.material.mainTexture = tiles;
        }
    }
}
