/*
 * A main-menu button that opens a theme's page of level packs, or steps between packs when it is
 * placed on that page's PreviousButton/NextButton children. On release it logs an analytics event
 * for known theme tags, then walks every object tagged "MenuSection". The target theme menu is
 * scaled in or kept, and its LevelPack children are slid so the wanted pack reaches the centre
 * slot while others move aside; every other section shrinks away. It also switches the background
 * to the pack's deco type from LevelPacksGenerator data and rewrites the Previous/Next buttons'
 * pack names. All other colliders stay off while the 0.5 s slide runs. OnButtonInitialize must run
 * first, since it caches the menus, colliders and generator data used here.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;


public class ButtonGotoLevelPack : GeneralButton
{
    [SerializeField]
    private string levelPackName = string.Empty;
    [SerializeField]
    private string buttonTag = string.Empty;
    [SerializeField]
    private AudioClip whooshEnterSound;
    [SerializeField]
    private AudioClip whooshLeaveSound;

    private GameObject[] menuObjs;
    /// <summary>
    /// A snapshot taken at initialize; colliders created later are not in it, so DisableButtons
    /// never touches them.
    /// </summary>
    private BoxCollider[] allBoxColliders;
    private AudioSource myOtherAudio;
    private MainMenuBGK mainMenuBGK;
    private LevelPacksGenerator levelPacksGenerator;
    /// <summary>
    /// The world position a shown menu is moved to. Its negation, used as a local position, is the
    /// slot the code treats as the centred pack.
    /// </summary>
    private Vector3 centerPosition = new Vector3(512, -384, 0);

    /// <summary>
    /// One entry per pack. The first string of each entry is comma-separated, and its third field
    /// names a LevelDecoType.
    /// </summary>
    private List<List<string>> levelPacks = new List<List<string>>();

    #region Properties
    [SerializeField]
    public string ButtonTag
    {
        get { return buttonTag; }
        set { buttonTag = value; }
    }

    public string LevelPackName
    {
        get { return levelPackName; }
        set { levelPackName = value; }
    }

    #endregion
    #region Methods
    protected override void OnButtonInitialize()
    {
        base.OnButtonInitialize();
        menuObjs = GameObject.FindGameObjectsWithTag("MenuSection");
        allBoxColliders = (BoxCollider[])FindSceneObjectsOfType(typeof(BoxCollider));
        mainMenuBGK = (MainMenuBGK)FindObjectOfType(typeof(MainMenuBGK));
        levelPacksGenerator = (LevelPacksGenerator)FindObjectOfType(typeof(LevelPacksGenerator));
        levelPacks = levelPacksGenerator.LevelPacks;
        // A separate AudioSource added at initialize and used for both whoosh clips.
        myOtherAudio = gameObject.AddComponent<AudioSource>();
    }

    protected override void OnExecuteMouseButtonUp()
    {
        base.OnExecuteMouseButtonUp();

        switch (buttonTag)
        {
            case "ButtonThemeDarkWorld":
                FlurryAnalyticsBinding.LogEvent("ButtonThemeDarkWorld");
                GA.API.Design.NewEvent("ButtonThemeDarkWorld");
                break;
            case "ButtonThemeCavern":
                FlurryAnalyticsBinding.LogEvent("ButtonThemeCavern");
                GA.API.Design.NewEvent("ButtonThemeCavern");
                break;
            case "ButtonThemeCenter":
                FlurryAnalyticsBinding.LogEvent("ButtonThemeCenter");
                GA.API.Design.NewEvent("ButtonThemeCenter");
                break;
            case "ButtonThemeEden":
                FlurryAnalyticsBinding.LogEvent("ButtonThemeEden");
                GA.API.Design.NewEvent("ButtonThemeEden");
                break;
            case "ButtonThemeElite":
                FlurryAnalyticsBinding.LogEvent("ButtonThemeElite");
                GA.API.Design.NewEvent("ButtonThemeElite");
                break;
            case "ButtonThemeMantle":
                FlurryAnalyticsBinding.LogEvent("ButtonThemeMantle");
                GA.API.Design.NewEvent("ButtonThemeMantle");
                break;
            case "ButtonThemeMines":
                FlurryAnalyticsBinding.LogEvent("ButtonThemeMines");
                GA.API.Design.NewEvent("ButtonThemeMines");
                break;
            case "ButtonThemePsychodelia":
                FlurryAnalyticsBinding.LogEvent("ButtonThemePsychodelia");
                GA.API.Design.NewEvent("ButtonThemePsychodelia");
                break;
        }

        // Elite packs live in their own menu and always open on that menu's first pack.
        string themeMenuName = "ThemeLevelsMenu";
        if (LevelPackName.Equals("Elite"))
        {
            themeMenuName = "ThemeLevelsMenuElite";
            levelPackName = "Pack0";
        }

        foreach (var menu in menuObjs)
        {
            // Runs for every section, so the Eden pulse on "ThemeMenu" stops and its scale resets
            // whichever menu opens.
            StopMakeEdenScaleUpDown(menu);

            if (menu.name.Equals(themeMenuName))
            {
                // A scale other than one means RemoveMenu shrank the menu away. It is recentred
                // and scaled in after 0.5 s, with both sounds; an already open menu plays only the
                // leave sound.
                if (menu.transform.localScale != Vector3.one)
                {
                    PlayWhooshLeaveSound(0.2f);

                    menu.transform.position = centerPosition;
                    menu.transform.localScale = Vector3.one;
                    iTween.ScaleFrom(menu, iTween.Hash("scale", Vector3.zero, "time", 0.4f, "delay", 0.5f, "easetype", iTween.EaseType.easeOutBack));

                    PlayWhooshEnterSound(0.5f);
                }
                else
                {
                    PlayWhooshLeaveSound(0.2f);
                }

                // First pass: childCounter counts LevelPack children, indexNullPos is the last
                // pack at the world origin, and wantedIndex is the pack named levelPackName. Both
                // indexes stay 0 when nothing matches. A pack at local -centerPosition in a menu
                // at centerPosition with unit scale and no rotation sits at the world origin.
                int childCounter = 0;
                int indexNullPos = 0;
                int wantedIndex = 0;
                foreach (Transform child in menu.transform)
                {
                    if (child.CompareTag("LevelPack"))
                    {
                        if (child.transform.position == Vector3.zero)
                        {
                            indexNullPos = childCounter;
                        }
                        if (child.name.Equals(levelPackName))
                        {
                            wantedIndex = childCounter;
                        }
                        childCounter++;
                    }
                }

                // For non-Elite menus the pack index comes from the name. "Pack2" reads field 2 of
                // levelPacks[2][0]. Enum.Parse throws if that field is not a LevelDecoType name.
                LevelDecoType level_type = LevelDecoType.Eden;
                if (!themeMenuName.Equals("ThemeLevelsMenuElite"))
                {
                    for (int i = 0; i < levelPacks.Count; i++)
                    {
                        if (levelPackName.Equals("Pack" + i))
                        {
                            level_type = (LevelDecoType)Enum.Parse(typeof(LevelDecoType), (levelPacks[i][0].Split(','))[2]);
                        }
                    }
                }
                else
                {
                    level_type = LevelDecoType.Elite;
                }

                // The 0.5 s switch matches the scale-in delay of a menu just opened; an open menu
                // switches at once.
                if (menu.transform.localScale != Vector3.one)
                    mainMenuBGK.SwitchBackgroundTo(level_type, 0.5f);
                else
                    mainMenuBGK.SwitchBackgroundTo(level_type, 0f);

                int levelPackNum = 0;
                string nextPackName = string.Empty;
                string prevPackName = string.Empty;
                foreach (Transform child in menu.transform)
                {
                    if (child.CompareTag("LevelPack"))
                    {
                        if (child.name.Equals(levelPackName))
                        {
                            // Both unlock prompts from the generator are hidden and made
                            // unclickable whenever a pack is shown.
                            levelPacksGenerator.UnlockPack01PackSelect.GetComponent<BoxCollider>().enabled = false;
                            foreach (var cRenderer in levelPacksGenerator.UnlockPack01PackSelect.GetComponentsInChildren<Renderer>())
                            {
                                cRenderer.enabled = false;
                            }

                            levelPacksGenerator.UnlockPack02PackSelect.GetComponent<BoxCollider>().enabled = false;
                            foreach (var cRenderer in levelPacksGenerator.UnlockPack02PackSelect.GetComponentsInChildren<Renderer>())
                            {
                                cRenderer.enabled = false;
                            }

                            // Packs enter from 1500 units away, or 15000 when the menu is scaling
                            // in. A pack before the centred one enters from the left, any other
                            // from the right, then it tweens to the centre in 0.5 s.
                            float moveAmount = 1500;
                            if (menu.transform.localScale != Vector3.one)
                            {
                                moveAmount = 15000;
                            }
                            if (wantedIndex < indexNullPos)
                            {
                                child.localPosition = new Vector3((-moveAmount), 0, 0) - centerPosition;
                            }
                            else
                            {
                                child.localPosition = new Vector3((moveAmount), 0, 0) - centerPosition;
                            }


                            iTween.MoveTo(child.gameObject, iTween.Hash("position", -centerPosition, "time", 0.5f, "islocal", true));
                            iTween.MoveTo(child.gameObject, iTween.Hash("position", -centerPosition, "time", 0.5f, "islocal", true));
                            // Previous is active unless this is the first LevelPack child, and
                            // Next unless it is the last. Neighbour names are built from the
                            // child's position, so pack names must follow their order, e.g. the
                            // third child gets "Pack1" and "Pack3".
                            if (levelPackNum > 0)
                            {
                                menu.transform.FindChild("PreviousButton").GetComponentInChildren<MeshRenderer>().enabled = true;
                                menu.transform.FindChild("PreviousButton").GetComponent<BoxCollider>().enabled = true;
                                prevPackName = "Pack" + (levelPackNum - 1);
                            }
                            else
                            {
                                menu.transform.FindChild("PreviousButton").GetComponentInChildren<MeshRenderer>().enabled = false;
                                menu.transform.FindChild("PreviousButton").GetComponent<BoxCollider>().enabled = false;
                            }

                            if (levelPackNum < (childCounter - 1))
                            {
                                menu.transform.FindChild("NextButton").GetComponentInChildren<MeshRenderer>().enabled = true;
                                menu.transform.FindChild("NextButton").GetComponent<BoxCollider>().enabled = true;
                                nextPackName = "Pack" + (levelPackNum + 1);
                            }
                            else
                            {
                                menu.transform.FindChild("NextButton").GetComponentInChildren<MeshRenderer>().enabled = false;
                                menu.transform.FindChild("NextButton").GetComponent<BoxCollider>().enabled = false;
                            }

                            // DontRequireReceiver keeps this from raising an error when no parent
                            // handles SetCurrentPack.
                            SendMessageUpwards("SetCurrentPack", "Pack" + levelPackNum, SendMessageOptions.DontRequireReceiver);
                        }
                        else
                            if (Vector3.Distance(child.localPosition, -centerPosition) < 1f)
                            {
                                float moveAmount = 1500;
                                if (menu.transform.localScale != Vector3.one)
                                {
                                    moveAmount = 15000;
                                }
                                if (levelPackNum == 0 || levelPackNum == 1 || levelPackNum == 2 || levelPackNum == 3)
                                {
                                    if (levelPackNum == 0 || (levelPackNum == 1 && indexNullPos == 0 || levelPackNum == 3 && indexNullPos == 4))
                                    {
                                        if (levelPackNum < indexNullPos)
                                        {
                                            iTween.MoveTo(child.gameObject, iTween.Hash("position", new Vector3((-moveAmount), 0, 0) - centerPosition, "time", 0.5f, "islocal", true));
                                        }
                                        else
                                        {
                                            iTween.MoveTo(child.gameObject, iTween.Hash("position", new Vector3((moveAmount), 0, 0) - centerPosition, "time", 0.5f, "islocal", true));
                                        }
                                    }
                                    else
                                    {
                                        child.localPosition = new Vector3((-moveAmount), 0, 0) - centerPosition;
                                    }

                                }
                                // Index 4 tweens only when indexNullPos is 3; other indexes 4–6
                                // snap left, and indexes above 6 are not moved.
                                if (levelPackNum == 4 || levelPackNum == 5 || levelPackNum == 6)
                                {
                                    if (levelPackNum == 4 && indexNullPos == 3)
                                    {
                                        if (levelPackNum < indexNullPos)
                                        {
                                            iTween.MoveTo(child.gameObject, iTween.Hash("position", new Vector3((-moveAmount), 0, 0) - centerPosition, "time", 0.5f, "islocal", true));
                                        }
                                        else
                                        {
                                            iTween.MoveTo(child.gameObject, iTween.Hash("position", new Vector3((moveAmount), 0, 0) - centerPosition, "time", 0.5f, "islocal", true));
                                        }
                                    }
                                    else
                                    {
                                        child.localPosition = new Vector3((-moveAmount), 0, 0) - centerPosition;
                                    }
                                }
                            }
                            else
                            {
                                // Off-centre, unwanted packs are parked to the right in a row.
                                // Index 2 with moveAmount 1500 goes to x = 4500 before
                                // centerPosition is subtracted.
                                float moveAmount = 1500;
                                if (menu.transform.localScale != Vector3.one)
                                {
                                    moveAmount = 15000;
                                }

                                child.localPosition = new Vector3((moveAmount * (levelPackNum + 1)), 0, 0) - centerPosition;
                            }
                        levelPackNum++;
                    }
                }

                // Restores "Elite" so the next press on this button opens the Elite menu again.
                if (level_type == LevelDecoType.Elite)
                {
                    levelPackName = "Elite";
                }

                // Colliders stay off for 0.55 s, just past the 0.5 s slide.
                StartCoroutine(DisableButtons());

                // An empty name is written when there is no neighbour; those buttons were disabled
                // above.
                menu.transform.FindChild("PreviousButton").GetComponentInChildren<ButtonGotoLevelPack>().LevelPackName = prevPackName;
                menu.transform.FindChild("NextButton").GetComponentInChildren<ButtonGotoLevelPack>().LevelPackName = nextPackName;

            }
            else
            {
                // A zero scale left by RemoveMenu is what the open check above reads as "hidden".
                StartCoroutine(RemoveMenu(menu));
            }
        }
    }

    /// <summary>
    /// Pulses the Eden theme button between its scale and 1.1 times it, ping-pong, only on
    /// "ThemeMenu" while StatsManager reports "Level026" locked.
    /// </summary>
    private void MakeEdenScaleUpDown(GameObject menu)
    {
        if (menu.name == "ThemeMenu" && StatsManager.IsLevelLocked("Level026"))
        {
            iTween.ScaleFrom(menu.transform.FindChild("ButtonThemeEden").gameObject, iTween.Hash("scale", menu.transform.FindChild("ButtonThemeEden").localScale * 1.1f, "time", 0.4f, "easetype", iTween.EaseType.easeInOutSine, "looptype", iTween.LoopType.pingPong));
        }
    }

    private void StopMakeEdenScaleUpDown(GameObject menu)
    {
        if (menu.name == "ThemeMenu")
        {
            // Stops the tween and forces scale one, because stopping mid-pulse leaves the button
            // at an in-between size.
            iTween.Stop(menu.transform.FindChild("ButtonThemeEden").gameObject);
            menu.transform.FindChild("ButtonThemeEden").localScale = Vector3.one;
        }
    }

    private IEnumerator RemoveMenu(GameObject menu)
    {
        iTween.ScaleTo(menu, iTween.Hash("scale", Vector3.zero, "time", 0.4f, "easetype", iTween.EaseType.easeInBack));
        yield return new WaitForSeconds(0.4f);
        // The menu is parked far off-screen after the 0.4 s shrink, so it no longer shows or gets
        // in the way.
        menu.transform.position = new Vector3(10000, 10000, 0);
    }

    /// <summary>
    /// Only colliders this call switched off are re-enabled, so ones already off stay off. The null
    /// checks skip colliders destroyed since initialize.
    /// </summary>
    private IEnumerator DisableButtons()
    {
        List<BoxCollider> newcols = new List<BoxCollider>();
        foreach (BoxCollider col in allBoxColliders)
        {
            if (col != null)
                if (!col.CompareTag("Wall") && col.enabled)
                {
                    col.enabled = false;
                    newcols.Add(col);
                }
        }

        yield return new WaitForSeconds(0.55f);

        foreach (BoxCollider col in newcols)
        {
            if (col != null)
                col.enabled = true;
        }
    }

    private void PlayWhooshEnterSound(float delay)
    {
        // Sound is gated by PlayerPrefs "SoundON", which defaults to 1 (on). A missing clip plays
        // nothing, and iTween.Stab plays the clip on myOtherAudio after the delay.
        if (PlayerPrefs.GetInt("SoundON", 1) == 1)
        {
            if (whooshEnterSound != null)
            {
                iTween.Stab(gameObject, iTween.Hash("audiosource", myOtherAudio, "audioclip", whooshEnterSound, "delay", delay, "volume", AudioManager.Instance.GUIButtonWhooshEnterVolume));
            }
        }
    }
    
    private void PlayWhooshLeaveSound(float delay)
    {
        if (PlayerPrefs.GetInt("SoundON", 1) == 1)
        {
            if (whooshLeaveSound != null)
            {
                // The volume comes from AudioManager's exit setting, separate from the enter
                // sound's volume.
                iTween.Stab(gameObject, iTween.Hash("audiosource", myOtherAudio, "audioclip", whooshLeaveSound, "delay", delay, "volume", AudioManager.Instance.GUIButtonWhooshExitVolume));
            }
        }
    }
    #endregion
}
