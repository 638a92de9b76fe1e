/*
 * A button that, when released, runs one of several scene-changing actions picked in the
 * inspector: reload, next level, the main menu (optionally flagging the level-select or store
 * page), a specific level, or leaving a cutscene. Most branches first turn off every BoxCollider
 * not tagged "Wall", so no further taps register during the transition. They then tint the object
 * tagged "TransitionTexture" and fade it in before the scene changes. Reload and next-level hand
 * off to GameManager.LoadLevel. The menu and specific-level branches use the local LoadLevel
 * coroutine, which fades, unloads unused assets and calls Application.LoadLevel after 2.1 s.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class ButtonDoLevelAction : GeneralButton
{
    [SerializeField]
    private LoadLevelAction action = LoadLevelAction.ReloadLevel;
    [SerializeField]
    private string specificLevelNameToLoad = string.Empty;
    /// <summary>
    /// Used only by LoadSpecificLevel, which stores it in StatsManager as the current level.
    /// </summary>
    private int levelNumber;
    /// <summary>
    /// Default name, replaced in OnButtonInitialize by the name StatsManager returns.
    /// </summary>
    private string mainMenuLevelName = "MainMenu";
    public GameObject transistionPlane;

    #region Properties
    public string SpecificLevelNameToLoad
    {
        get { return specificLevelNameToLoad; }
        set { specificLevelNameToLoad = value; }
    }

    public int LevelNumber
    {
        get { return levelNumber; }
        set { levelNumber = value; }
    }
    #endregion

    #region Methods
    protected override void OnButtonInitialize()
    {
        base.OnButtonInitialize();
        mainMenuLevelName = StatsManager.GetMainMenuLevelName();
    }

    protected override void OnExecuteMouseButtonUp()
    {
        base.OnExecuteMouseButtonUp();

        // Analytics fire only when a target scene name is set; an empty name logs nothing.
        if (specificLevelNameToLoad != string.Empty)
        {
            FlurryAnalyticsBinding.LogEvent(specificLevelNameToLoad);
            
            GA.API.Design.NewEvent("LoadLevel_"+specificLevelNameToLoad);
        }

        switch (action)
        {
            case LoadLevelAction.LoadNextLevel:
                // The fade coroutine runs for about a second, so colliders are disabled at once to
                // stop repeat taps from starting a second load.
                StartCoroutine(showIntersitial());

                DisableColliders();
                break;
            case LoadLevelAction.ReloadLevel:
                Dictionary<string, string> method_args = new Dictionary<string, string>();
                method_args.Add("LevelName", Application.loadedLevelName);
                FlurryAnalyticsBinding.LogEventWithParameters("ReloadLevel", 1, method_args);
                GA.API.Design.NewEvent("ReloadLevel_" + Application.loadedLevel);

                // The overlay goes fully transparent here and is not faded, so the reload happens
                // without a visible fade.
                GameObject.FindGameObjectWithTag("TransitionTexture").renderer.material.color = new Color(0, 0, 0, 0);
                DisableColliders();
                // The current level is lowered by one before the same GameManager.LoadLevel(true,
                // true) call that LoadNextLevel uses. For example, level 7 is stored as 6 first.
                StatsManager.SetCurrentLevel(StatsManager.GetCurrentLevel() - 1);
                ((GameManager)FindObjectOfType(typeof(GameManager))).LoadLevel(true, true);
                break;
            case LoadLevelAction.LoadMainMenu:
                DisableColliders();
                // Alpha starts at 0 so the overlay is invisible until the coroutine fades it up.
                GameObject.FindGameObjectWithTag("TransitionTexture").renderer.material.color = new Color(0.5f, 0.5f, 0.5f, 0f);
                StartCoroutine(LoadLevel(mainMenuLevelName));
                break;
            case LoadLevelAction.LoadMainMenuOnLevelSelect:
                // The flag is written to StatsManager before the scene changes, because nothing in
                // this object survives the load.
                StatsManager.SetShowLevelMenuPack(true);

                DisableColliders();
                GameObject.FindGameObjectWithTag("TransitionTexture").renderer.material.color = new Color(0.5f, 0.5f, 0.5f, 0f);
                StartCoroutine(LoadLevel(mainMenuLevelName));
                break;
            case LoadLevelAction.LoadMainMenuOnStore:
                StatsManager.SetShowMenuStore(true);

                DisableColliders();
                GameObject.FindGameObjectWithTag("TransitionTexture").renderer.material.color = new Color(0.5f, 0.5f, 0.5f, 0f);
                FlurryAnalyticsBinding.LogEvent("UsedGotoMenuStoreButtonIn_" + Application.loadedLevelName);
                StartCoroutine(LoadLevel(mainMenuLevelName));
                break;
            case LoadLevelAction.LoadSpecificLevel:
                // The level number and the scene name come from two separate fields, so both must
                // be set for this action.
                StatsManager.SetCurrentLevel(levelNumber);
                DisableColliders();
                GameObject.FindGameObjectWithTag("TransitionTexture").renderer.material.color = new Color(0.5f, 0.5f, 0.5f, 0f);
                StartCoroutine(LoadLevel(specificLevelNameToLoad));
                break;
            case LoadLevelAction.LoadLevelInCinematicMode:
                // Hides this button, stops this script's coroutines and GameManager's, and reports
                // an achievement for the current cutscene before GameManager.LoadLevel(true,
                // false).
                foreach (Renderer renderer in GetComponentsInChildren<Renderer>())
                {
                    renderer.enabled = false;
                }
                StopAllCoroutines();
                ((GameManager)FindObjectOfType(typeof(GameManager))).StopAllCoroutines();
                
                // Each listed cutscene scene maps to one achievement; any other scene reports
                // none.
                if (Application.loadedLevelName == "Cutscene_2")
                {
                    GameCenterSingleton.Instance.ReportAchievementProgress("com.quadelio.welsaria.grabbity.purpleCrystal", 110);
                }
                else
                    if (Application.loadedLevelName == "Cutscene_4")
                    {
                        GameCenterSingleton.Instance.ReportAchievementProgress("com.quadelio.welsaria.grabbity.orangeCrystal", 110);
                    }
                    else
                        if (Application.loadedLevelName == "Cutscene_4b")
                        {
                            GameCenterSingleton.Instance.ReportAchievementProgress("com.quadelio.welsaria.grabbity.yellowCrystal", 110);
                        }
                        else
                            if (Application.loadedLevelName == "Cutscene_5")
                            {
                                GameCenterSingleton.Instance.ReportAchievementProgress("com.quadelio.welsaria.grabbity.greenCrystal", 110);
                            }
                            else
                                if (Application.loadedLevelName == "Cutscene_Outro")
                                {
                                    GameCenterSingleton.Instance.ReportAchievementProgress("com.quadelio.welsaria.grabbity.blueCrystal", 110);
                                }
                ((GameManager)FindObjectOfType(typeof(GameManager))).LoadLevel(true, false);
                break;
            default:
                break;
        }
    }

    IEnumerator showIntersitial()
    {
        // The overlay's collider and renderer are switched on, so it is shown before the
        // red-tinted fade to alpha 1 over one second.
        GameObject.FindGameObjectWithTag("TransitionTexture").collider.enabled = true;
        GameObject.FindGameObjectWithTag("TransitionTexture").renderer.enabled = true;

        GameObject.FindGameObjectWithTag("TransitionTexture").renderer.material.color = new Color(1, 0, 0, 0);

        iTween.FadeTo(GameObject.FindGameObjectWithTag("TransitionTexture"), 1, 1);
        // The wait matches the one-second fade, so the level loads once the overlay is opaque.
        yield return new WaitForSeconds(1f);
        
        ((GameManager)FindObjectOfType(typeof(GameManager))).LoadLevel(true, true);
    }

    IEnumerator LoadLevel(string level)
    {
        // Waits one frame end before touching the overlay.
        yield return new WaitForEndOfFrame();

        GameObject.FindGameObjectWithTag("TransitionTexture").collider.enabled = true;
        GameObject.FindGameObjectWithTag("TransitionTexture").renderer.enabled = true;

        GameObject.FindGameObjectWithTag("TransitionTexture").renderer.material.color = new Color(0.5f, 0.5f, 0.5f, 0f);
        iTween.FadeTo(GameObject.FindGameObjectWithTag("TransitionTexture"), 1, 1);

        // Unused assets are unloaded while the fade runs.
        Resources.UnloadUnusedAssets();

        // 2.1 s is longer than the one-second fade, so the overlay is fully opaque at load time.
        yield return new WaitForSeconds(2.1f);

        Application.LoadLevel(level);
    }

    /// <summary>
    /// Finds every BoxCollider in the scene and leaves "Wall"-tagged ones on; nothing here turns
    /// the others back on.
    /// </summary>
    static private void DisableColliders()
    {
        BoxCollider[] boxColliders = (BoxCollider[])FindSceneObjectsOfType(typeof(BoxCollider));
        foreach (BoxCollider col in boxColliders)
        {
            if (!col.CompareTag("Wall"))
            {
                col.enabled = false;
            }
        }
    }
    #endregion
}
