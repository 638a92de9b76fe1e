/*
 * Drives the level-complete screen. At scene start it counts the level's coins, dims the three
 * trophy slots, hides the coin and time readouts, and shows the medal total over all linear levels
 * beside the best-time target. After the win, PopulateValues turns the StatsManager start mark
 * into elapsed seconds and writes them back, and SaveScores, both reveal paths,
 * GetTemporaryMedalsScore and CheckForEndOfLevelAchievements all read that value, so
 * PopulateValues must run first. Medals are counted the same way everywhere: one for finishing,
 * one for all coins, one for meeting the best time, and one for the big coin. Results are revealed
 * either by an animated coroutine or at once by DoStaticNumberCalculation, which stops the
 * coroutine and sends the ad, Facebook and online reports only if the coroutine has not already
 * sent them.
 */
using UnityEngine;
using System.Collections;

public class WinGUI : MonoBehaviour
{
	#region Level results

	/// <summary>
	/// Shows the medal total across all linear levels as three digits; the coroutine reads it back
	/// with int.Parse, so it must always hold a plain number.
	/// </summary>
	[SerializeField]
	private TextMesh levelScoreText;
	[SerializeField]
	private TextMesh timeAmount;
	/// <summary>
	/// Filled once in Start with the level's best-time target as mm:ss.
	/// </summary>
	[SerializeField]
	private TextMesh bestTimeAmount;
	[SerializeField]
	private TextMesh coinsAmount;
	/// <summary>
	/// Shows "/" plus the coin count found at Start, e.g. "/07" for seven coins.
	/// </summary>
	[SerializeField]
	private TextMesh totalLevelCoinsAmount;
	#endregion

	#region Trophies

	/// <summary>
	/// Label texts set in Start; grey until the medal is earned, then white.
	/// </summary>
	[SerializeField]
	private TextMesh bronzeTrophyScore;
	[SerializeField]
	private TextMesh silverTrophyScore;
	[SerializeField]
	private TextMesh goldTrophyScore;
	[SerializeField]
	private GameObject goldTrophy;
	[SerializeField]
	private GameObject silverTrophy;
	[SerializeField]
	private GameObject bronzeTrophy;
	/// <summary>
	/// Backplates behind each trophy, dimmed in Start and tinted gray together with their trophy
	/// once it unlocks.
	/// </summary>
	[SerializeField]
	private GameObject goldTrophyBGK;
	[SerializeField]
	private GameObject silverTrophyBGK;
	[SerializeField]
	private GameObject bronzeTrophyBGK;
	/// <summary>
	/// Swapped onto the trophy material when a medal is earned; Start only tints and sets no
	/// texture, so the locked look comes from the material as placed in the scene.
	/// </summary>
	[SerializeField]
	private Texture2D unlockedGoldTrophy;
	[SerializeField]
	private Texture2D unlockedSilverTrophy;
	[SerializeField]
	private Texture2D unlockedBronzeTrophy;
	/// <summary>
	/// Big-coin medal object; the renderers under its parent are enabled only when the big coin was
	/// found.
	/// </summary>
	[SerializeField]
	private GameObject startGameObject;
	#endregion

	#region Sounds

	/// <summary>
	/// Played in order, one per medal reveal, by PlayDingStarSound; it needs at least one clip
	/// whenever sound is on.
	/// </summary>
	[SerializeField]
	private AudioClip[] dingStarSounds;
	[SerializeField]
	private AudioClip popoutSound;
	[SerializeField]
	private AudioClip coinsSound;
	[SerializeField]
	private AudioClip timeSound;
	[SerializeField]
	private AudioClip totalStarsSound;
	private int dingStarSoundIndex;
	#endregion

	#region Private variables

	/// <summary>
	/// Holds Time.time from Start until SaveAnalytics turns it into seconds since Start; it is
	/// separate from the StatsManager start mark.
	/// </summary>
	private float completeTime;
	/// <summary>
	/// Number of coin pickups present at Start; the coins medal needs GetCoinsAmountLevel to reach
	/// it, so a level with zero coins always grants it.
	/// </summary>
	private int allCoins;
	#endregion
	/// <summary>
	/// Both flags are only passed through to StatsManager.SaveLevelData.
	/// </summary>
	[SerializeField]
	private bool useFlurry = true;
	[SerializeField]
	private bool useDataFileSaving;
	#region Implementation

	public void Start ()
	{
		// FindObjectsOfType returns only active objects, so coins that are inactive when Start
		// runs are not counted.
		foreach (PickableItem item in FindObjectsOfType (typeof(PickableItem))) {
			if (item.ItemType == ItemType.Coin) {
				allCoins++;
			}
		}

		// Stamps this screen's own clock and the StatsManager start mark, and clears the per-level
		// coin count, medal flags and big-coin flag so a replay starts from zero.
		completeTime = Time.time;
		StatsManager.SetTimeAmountLevel (Time.time);
		StatsManager.SetCoinsAmountLevel (0);
		StatsManager.SetHasMedalCoins (Application.loadedLevelName, false);
		StatsManager.SetHasMedalTime (Application.loadedLevelName, false);
		StatsManager.SetBigCoinFoundLevel (false);

		goldTrophyScore.text = string.Empty + "Best Time\nChallenge";
		silverTrophyScore.text = string.Empty + "All coins\nCollected";
		bronzeTrophyScore.text = string.Empty + "Level\nComplete";

		timeAmount.text = "00:00";
		coinsAmount.text = "00";
		totalLevelCoinsAmount.text = "/" + allCoins.ToString ("D2");
		// Every trophy, backplate and label starts dimmed; the reveal paths brighten only the ones
		// earned.
		bronzeTrophy.renderer.material.color = new Color (0.25f, 0.25f, 0.25f, 1f);
		bronzeTrophyBGK.renderer.material.color = new Color (0.25f, 0.25f, 0.25f, 1f);
		bronzeTrophyScore.renderer.material.color = Color.gray;
		silverTrophy.renderer.material.color = new Color (0.25f, 0.25f, 0.25f, 1f);
		silverTrophyBGK.renderer.material.color = new Color (0.25f, 0.25f, 0.25f, 1f);
		silverTrophyScore.renderer.material.color = Color.gray;
		goldTrophy.renderer.material.color = new Color (0.25f, 0.25f, 0.25f, 1f);
		goldTrophyBGK.renderer.material.color = new Color (0.25f, 0.25f, 0.25f, 1f);
		goldTrophyScore.renderer.material.color = Color.gray;
		// Sums the stored medal counts of every linear level, the same total the coroutine later
		// compares against.
		int totalMedals = 0;
		foreach (string level in ((GameManager)FindObjectOfType (typeof(GameManager))).LinearLevelsList) {
			totalMedals += StatsManager.GetNumberOfMedalsLevel (level);
		}


		// D3 pads to three digits, e.g. 41 becomes "041".
		levelScoreText.text = string.Empty + totalMedals.ToString ("D3");
		// Readouts stay hidden until one of the reveal paths enables them.
		timeAmount.renderer.enabled = false;
		foreach (Renderer rend in coinsAmount.transform.parent.GetComponentsInChildren<Renderer> ()) {
			rend.enabled = false;
		}

		// Best-time target from HighScores, in whole seconds.
		int bestTime = ((HighScores)FindObjectOfType (typeof(HighScores))).BestTime;
		// This overwrites the start mark set above with the best time. Start runs when the level
		// loads, and the player's spawn (DoorEntrance, then Player once it can be controlled) sets
		// the start mark again, so PopulateValues measures from the spawn.
		StatsManager.SetTimeAmountLevel (bestTime);


		string bestTimeMinutes;
		string bestTimeSeconds;
		// Formats seconds as mm:ss. For 75, integer division 75/60 = 1 gives "01:" and 75 % 60 =
		// 15 gives "15", so "01:15"; 45 gives "00:45". Minutes are not capped, so 3725 gives
		// "62:05".
		if (bestTime < 60) {
			bestTimeMinutes = "00:";
			bestTimeSeconds = string.Empty + bestTime.ToString ("D2");
		} else {
			// bestTime / 60 is integer division, so RoundToInt gets an already truncated value and
			// minutes never round up.
			bestTimeMinutes = string.Empty + Mathf.RoundToInt (bestTime / 60).ToString ("D2") + ":";
			bestTimeSeconds = string.Empty + (bestTime % 60).ToString ("D2");
		}
		bestTimeAmount.text = bestTimeMinutes + bestTimeSeconds;

		// Restarts the ding clip sequence for this screen.
		dingStarSoundIndex = 0;
	}

	/// <summary>
	/// Turns the StatsManager start mark into the finished time in whole seconds, writes it back
	/// over the mark, fills the coin and time readouts and counts one win. A second call would
	/// subtract a duration instead of a start mark and add another win, so it runs once per
	/// completion, before any medal code reads the time.
	/// </summary>
	public void PopulateValues ()
	{
		string timeAmountStr = string.Empty;
		string coinsAmountStr = string.Empty;

		coinsAmountStr += StatsManager.GetCoinsAmountLevel ().ToString ("D2");
		// Each part is rounded on its own before adding. Example: Time.time 130.4 with a mark of
		// 10.0 rounds to 120, extra played time 5.6 rounds to 6, so time is 126 and shows "02:06".
		int time = Mathf.RoundToInt (Time.time - StatsManager.GetTimeAmountLevel ()) + Mathf.RoundToInt (StatsManager.GetLevelExtraTimePlayed ());
		// From here GetTimeAmountLevel holds elapsed seconds, which the medal and achievement code
		// compares with the best time.
		StatsManager.SetTimeAmountLevel (time);
		string timeAmountMinutes;
		string timeAmountSeconds;
		if (time < 60) {
			timeAmountMinutes = "00:";
			timeAmountSeconds = string.Empty + time.ToString ("D2");
		} else {
			timeAmountMinutes = string.Empty + Mathf.RoundToInt (time / 60).ToString ("D2") + ":";
			timeAmountSeconds = string.Empty + (time % 60).ToString ("D2");
		}
		timeAmountStr = timeAmountMinutes + timeAmountSeconds;
		coinsAmount.text = coinsAmountStr;
		timeAmount.text = timeAmountStr;

		//Update number of wins
		StatsManager.SetNumberOfWins (StatsManager.GetNumberOfWins () + 1);
	}




	[SerializeField]
	private int NumberOfWinsForNagScreen = 5;

	[SerializeField]
	public GameObject ContinueButton;
	[SerializeField]
	public GameObject MainMenuButton;
	[SerializeField]
	public GameObject ReplayButton;   
	[SerializeField]
	public GameObject NagScreenLevelPack01Prefab;
	[SerializeField]
	public GameObject NagScreenLevelPack02Prefab;
	[SerializeField]
	public GameObject NagScreenUnlockMoreLevelsPrefab;
	[SerializeField]
	public GameObject NagScreenUnlockMoreLevelsPrefabMenu;
	[SerializeField]
	public GameObject NagScreenUnlockMoreLevelsPrefabReplay;


	private double minimunPercentRequired = 0.7;


	/// <summary>
	/// Advances the page theme by at most one step when total medals reach that theme's requirement
	/// and its one-time PlayerPrefs flag is unset, returning the pack name that the ShowNagScreen
	/// methods use as a child name, or "none". Themes 0 to 5 each lead to the next pack; any other
	/// theme value returns "none". Because the flag is set on success, each unlock message appears
	/// only once.
	/// </summary>
	private string GetStateUnlockedLevels (int totalMedalsThisLevel)
	{
		// Recalculated before comparing; SaveScores has already stored this level's medal count by
		// the time it calls here.
		LevelPackManager.RecalculateMedalsObtained ();
		string lvl_pack_name = "none";
		int lastTheme = StatsManager.GetCurrentPageTheme ();
		if (lastTheme == 0) {
			int hasMessage = PlayerPrefs.GetInt ("MessageUnlockedEnden", 0);
			// Example: on theme 0 with the flag unset and the total at or above
			// RequiredMedalsEden, the theme becomes 1 and "theme_caves" is returned; the next call
			// checks theme 1's requirement instead.
			if (StatsManager.AllObtainedMedals >= StatsManager.RequiredMedalsEden && hasMessage == 0) {
				lvl_pack_name = "theme_caves";
				StatsManager.SetCurrentPageTheme (1);
				PlayerPrefs.SetInt ("MessageUnlockedEnden", 1);
			}
		} else if (lastTheme == 1) {
			int hasMessage = PlayerPrefs.GetInt ("MessageUnlockedCaves", 0);
			if (StatsManager.AllObtainedMedals >= StatsManager.RequiredMedalsCaves && hasMessage == 0) {
				lvl_pack_name = "theme_mines";
				StatsManager.SetCurrentPageTheme (2);
				PlayerPrefs.SetInt ("MessageUnlockedCaves", 1);
			}
		} else if (lastTheme == 2) {
			int hasMessage = PlayerPrefs.GetInt ("MessageUnlockedMines", 0);
			if (StatsManager.AllObtainedMedals >= StatsManager.RequiredMedalsMines && hasMessage == 0) {
				lvl_pack_name = "theme_aqua";
				StatsManager.SetCurrentPageTheme (3);
				PlayerPrefs.SetInt ("MessageUnlockedMines", 1);
			}
		} else if (lastTheme == 3) {
			int hasMessage = PlayerPrefs.GetInt ("MessageUnlockedAqua", 0);
			if (StatsManager.AllObtainedMedals >= StatsManager.RequiredMedalsAqua && hasMessage == 0) {
				lvl_pack_name = "theme_physcho";
				StatsManager.SetCurrentPageTheme (4);
				PlayerPrefs.SetInt ("MessageUnlockedAqua", 1);
			}
		} else if (lastTheme == 4) {
			int hasMessage = PlayerPrefs.GetInt ("MessageUnlockedPsycho", 0);
			if (StatsManager.AllObtainedMedals >= StatsManager.RequiredMedalsPsycho && hasMessage == 0) {
				lvl_pack_name = "theme_dark";
				StatsManager.SetCurrentPageTheme (5);
				PlayerPrefs.SetInt ("MessageUnlockedPsycho", 1);
			}
		} else if (lastTheme == 5) {
			int hasMessage = PlayerPrefs.GetInt ("MessageUnlockedDark", 0);
			if (StatsManager.AllObtainedMedals >= StatsManager.RequiredMedalsDark && hasMessage == 0) {
				lvl_pack_name = "theme_center";
				StatsManager.SetCurrentPageTheme (6);
				PlayerPrefs.SetInt ("MessageUnlockedDark", 1);
			}
		} else {
			lvl_pack_name = "none";
		}

		return lvl_pack_name;

	}


	/// <summary>
	/// Instantiates the nag prefab under this screen's parent and reroutes the continue button:
	/// ButtonGotoMenuSection is enabled and pointed at the new object while ButtonDoLevelAction is
	/// disabled, so pressing continue opens the nag section instead of running its level action.
	/// The prefab needs a child named exactly namePrefab, or FindChild returns null and SetActive
	/// throws. The win counter is reset to zero.
	/// </summary>
	public void ShowNagScreenUnlockedLevel (string namePrefab)
	{
		GameObject nagObj = (GameObject)Instantiate (NagScreenUnlockMoreLevelsPrefab);
		nagObj.name = "NagScreen";
		nagObj.transform.parent = this.transform.parent;
		// Each button gets its own copy placed at a different x: 512 here, 1024 for main menu,
		// 2048 for replay.
		nagObj.transform.localPosition = new Vector3 (512, -330, this.transform.localPosition.z);
		ContinueButton.GetComponent<ButtonGotoMenuSection> ().enabled = true;
		ContinueButton.GetComponent<ButtonGotoMenuSection> ().MenuSectionToGo = nagObj;
		ContinueButton.GetComponent<ButtonDoLevelAction> ().enabled = false;
		nagObj.transform.FindChild (namePrefab).gameObject.SetActive (true);
		nagObj.transform.localScale = new Vector3 (0.9f, .9f, 1);
		StatsManager.SetNumberOfWins (0);
	}

	/// <summary>
	/// Same steps for the main-menu button, using its own prefab.
	/// </summary>
	public void ShowNagScreenUnlockedLevelMainMenu (string namePrefab)
	{
		GameObject nagObj = (GameObject)Instantiate (NagScreenUnlockMoreLevelsPrefabMenu);
		nagObj.name = "NagScreen";
		nagObj.transform.parent = this.transform.parent;
		nagObj.transform.localPosition = new Vector3 (1024, -330, this.transform.localPosition.z);
		MainMenuButton.GetComponent<ButtonGotoMenuSection> ().enabled = true;
		MainMenuButton.GetComponent<ButtonGotoMenuSection> ().MenuSectionToGo = nagObj;
		MainMenuButton.GetComponent<ButtonDoLevelAction> ().enabled = false;
		nagObj.transform.FindChild (namePrefab).gameObject.SetActive (true);
		nagObj.transform.localScale = new Vector3 (0.9f, .9f, 1);
		StatsManager.SetNumberOfWins (0);
	}

	/// <summary>
	/// Same steps for the replay button, using its own prefab.
	/// </summary>
	public void ShowNagScreenUnlockedLevelReplay (string namePrefab)
	{
		GameObject nagObj = (GameObject)Instantiate (NagScreenUnlockMoreLevelsPrefabReplay);
		nagObj.name = "NagScreen";
		nagObj.transform.parent = this.transform.parent;
		nagObj.transform.localPosition = new Vector3 (2048, -330, this.transform.localPosition.z);
		ReplayButton.GetComponent<ButtonGotoMenuSection> ().enabled = true;
		ReplayButton.GetComponent<ButtonGotoMenuSection> ().MenuSectionToGo = nagObj;
		ReplayButton.GetComponent<ButtonDoLevelAction> ().enabled = false;
		nagObj.transform.FindChild (namePrefab).gameObject.SetActive (true);
		nagObj.transform.localScale = new Vector3 (0.9f, .9f, 1);
		StatsManager.SetNumberOfWins (0);
	}

	/// <summary>
	/// Counts this run's medals, marks the earned coins, time and big-coin medals for the level,
	/// keeps the higher of new and stored medal count, starts the analytics save and shows the
	/// unlock nag screens when a new theme is reached.
	/// </summary>
	public void SaveScores ()
	{
		int totalTime = Mathf.RoundToInt (StatsManager.GetTimeAmountLevel ());
		int grabbedCoins = StatsManager.GetCoinsAmountLevel ();
		// Equals BigCoinBonus when the big coin was found, else 0; only whether it is above zero
		// matters, so a bonus of 0 or less never grants the big-coin medal.
		int bigCoinValue = ((HighScores)FindObjectOfType (typeof(HighScores))).BigCoinBonus * (StatsManager.GetBigCoinFoundLevel () ? 1 : 0);

		int besttime = ((HighScores)FindObjectOfType (typeof(HighScores))).BestTime;
		// Starts at 1 for finishing. Example: 10 of 10 coins, 50 s against a best of 60, no big
		// coin gives 3.
		int medalNumber = 1;
		if (grabbedCoins >= allCoins) {
			StatsManager.SetHasMedalCoins (Application.loadedLevelName, true);
			medalNumber++;
		}

		// Matching the best time exactly also earns the time medal.
		if (totalTime <= besttime) {
			StatsManager.SetHasMedalTime (Application.loadedLevelName, true);
			medalNumber++;			
		}

		if (bigCoinValue > 0) {
			medalNumber++;
			StatsManager.SetHasMedalBigCoin (Application.loadedLevelName, true);
			GameCenterSingleton.Instance.ReportAchievementProgress ("com.quadelio.welsaria.grabbity.littleStar", 110.0f);
		}

		// Only raises the stored count, so a weaker replay never lowers it; an equal count is
		// written again.
		if (medalNumber >= StatsManager.GetNumberOfMedalsLevel (Application.loadedLevelName)) {
			StatsManager.SetNumberOfMedalsLevel (Application.loadedLevelName, medalNumber);
		}



		// The coroutine body runs during this call up to its single yield, so it saves the medal
		// count stored just above.
		StartCoroutine (SaveAnalytics (totalTime, grabbedCoins, bigCoinValue));


		//Check if there is a nag screen
		string lvlPack = GetStateUnlockedLevels (medalNumber);
		// All three buttons get a nag screen for the same pack.
		if (!lvlPack.Equals ("none")) {
			ShowNagScreenUnlockedLevel (lvlPack);
			ShowNagScreenUnlockedLevelMainMenu (lvlPack);
			ShowNagScreenUnlockedLevelReplay (lvlPack);
		}

	}

	/// <summary>
	/// Reports achievements from the medal total over linear levels and from per-level conditions
	/// keyed by scene name; several can fire in one call. The time-based ones read
	/// GetTimeAmountLevel, so PopulateValues must have run.
	/// </summary>
	public void CheckForEndOfLevelAchievements ()
	{
		int totalMedals = 0;
		foreach (string levelName in ((GameManager)FindObjectOfType (typeof(GameManager))).LinearLevelsList) {
			totalMedals += StatsManager.GetNumberOfMedalsLevel (levelName);
		}
	

		// The checks are independent, so a total of 200 or more reports both the 100 and 200
		// achievements.
		if (totalMedals >= 100) {
			GameCenterSingleton.Instance.ReportAchievementProgress ("com.quadelio.welsaria.grabbity.100stars", 110.0f);
		}
		if (totalMedals >= 200) {
			GameCenterSingleton.Instance.ReportAchievementProgress ("com.quadelio.welsaria.grabbity.200stars", 110.0f);
		}


		if (Application.loadedLevelName == "Level020") {
			GameCenterSingleton.Instance.ReportAchievementProgress ("com.quadelio.welsaria.grabbity.conquerorEden", 110.0f);
		}
		if (Application.loadedLevelName == "Level030") {
			GameCenterSingleton.Instance.ReportAchievementProgress ("com.quadelio.welsaria.grabbity.conquerorCaves", 110.0f);
		}
		if (Application.loadedLevelName == "Level040") {
			GameCenterSingleton.Instance.ReportAchievementProgress ("com.quadelio.welsaria.grabbity.conquerorMines", 110.0f);
		}
		if (Application.loadedLevelName == "Level050") {
			GameCenterSingleton.Instance.ReportAchievementProgress ("com.quadelio.welsaria.grabbity.conquerorAqua", 110.0f);
		}
		if (Application.loadedLevelName == "Level060") {
			GameCenterSingleton.Instance.ReportAchievementProgress ("com.quadelio.welsaria.grabbity.conquerorPsycho", 110.0f);
		}
		if (Application.loadedLevelName == "Level070") {
			GameCenterSingleton.Instance.ReportAchievementProgress ("com.quadelio.welsaria.grabbity.conquerorDark", 110.0f);
		}
		if (Application.loadedLevelName == "Level080") {
			GameCenterSingleton.Instance.ReportAchievementProgress ("com.quadelio.welsaria.grabbity.conquerorCenter", 110.0f);
		}


		//Level 24 Purple menace
		if (Application.loadedLevelName == "Level024") {
			GameCenterSingleton.Instance.ReportAchievementProgress ("com.quadelio.welsaria.grabbity.purpleMenace", 110.0f);
		}

		//Level 31 Yellow menace
		if (Application.loadedLevelName == "Level031") {
			GameCenterSingleton.Instance.ReportAchievementProgress ("com.quadelio.welsaria.grabbity.yellowMenace", 110.0f);
		}

		//Level 49 Red menace
		if (Application.loadedLevelName == "Level049") {
			GameCenterSingleton.Instance.ReportAchievementProgress ("com.quadelio.welsaria.grabbity.redMenace", 110.0f);
		}

		int currentTime = Mathf.RoundToInt (StatsManager.GetTimeAmountLevel ());
		int bestTime = ((HighScores)FindObjectOfType (typeof(HighScores))).BestTime;

		// Same rule as the time medal: equal to the best time counts.
		if (currentTime <= bestTime) {
			//Level 34 Choreographer (amateur)
			if (Application.loadedLevelName == "Level034") {
				GameCenterSingleton.Instance.ReportAchievementProgress ("com.quadelio.welsaria.grabbity.choreographerAmateur", 110.0f);
			}
			//Level 48 Choreographer (master)
			if (Application.loadedLevelName == "Level048") {
				GameCenterSingleton.Instance.ReportAchievementProgress ("com.quadelio.welsaria.grabbity.choreographerMaster", 110.0f);
			}
			//Level 64 Juggler
			if (Application.loadedLevelName == "Level064") {
				GameCenterSingleton.Instance.ReportAchievementProgress ("com.quadelio.welsaria.grabbity.juggler", 110.0f);
			}
			//Level 74 Super focused
			if (Application.loadedLevelName == "Level074") {
				GameCenterSingleton.Instance.ReportAchievementProgress ("com.quadelio.welsaria.grabbity.superFocused", 110.0f);
			}
		}


		//Level 76
		if (Application.loadedLevelName == "Level076") {
			// Only the first Follow enemy found is checked: the loop breaks after it whether dead
			// or not, and with no Follow enemy nothing is reported.
			Enemy[] enemies = (Enemy[])FindObjectsOfType (typeof(Enemy));
			foreach (Enemy e in enemies) {
				if (e.EnemyType == EnemyType.Follow) {
					if (e.IsDead) {
						GameCenterSingleton.Instance.ReportAchievementProgress ("com.quadelio.welsaria.grabbity.leaveNoOneBehind", 110.0f);
					}
					break;
				}
			}

		}
		//Level 72
		if (Application.loadedLevelName == "Level072") {
			// Starts true, so a scene with no enemies also counts as all dead.
			bool allDead = true;
			Enemy[] enemies = (Enemy[])FindObjectsOfType (typeof(Enemy));
			foreach (Enemy e in enemies) {
				if (!e.IsDead) {
					allDead = false;
					break;
				}
			}

			if (allDead) {
				GameCenterSingleton.Instance.ReportAchievementProgress ("com.quadelio.welsaria.grabbity.farFromCute", 110.0f);
			}
		}

		//67,73,47,69
		if (Application.loadedLevelName == "Level067" || Application.loadedLevelName == "Level073" || Application.loadedLevelName == "Level047" || Application.loadedLevelName == "Level069") {
			// Reported when no enemy is dead, including when none are found.
			bool shot = false;
			Enemy[] enemies = (Enemy[])FindObjectsOfType (typeof(Enemy));
			foreach (Enemy e in enemies) {
				if (e.IsDead) {					
					shot = true;
					break;
				}
			}
			if (!shot) {
				GameCenterSingleton.Instance.ReportAchievementProgress ("com.quadelio.welsaria.grabbity.pacifist", 110.0f);
			}
		}

	}

	/// <summary>
	/// Sends the level-end design event and saves the level record outside the editor.
	/// StartCoroutine runs everything before the yield immediately, so the work happens in the
	/// calling frame and the yield only ends the coroutine a frame later.
	/// </summary>
	private IEnumerator SaveAnalytics (int totalTime, int grabbedCoins, int bigCoinValue)
	{
		if (!Application.isEditor) {			
			// Turns the Start timestamp into seconds since Start; this duration is saved beside
			// totalTime, which is measured from the StatsManager start mark plus extra time.
			completeTime = Time.time - completeTime;
			GA.API.Design.NewEvent ("EndLevel_" + Application.loadedLevelName);
			StatsManager.SaveLevelData (StatsManager.GetCurrentSessionNumber (),
			                            Application.loadedLevelName,
			                            StatsManager.GetCurrentLevel (),
			                            StatsManager.GetDeathsLevel (Application.loadedLevelName),
			                            Mathf.RoundToInt (completeTime),
			                            totalTime,
			                            grabbedCoins,
			                            bigCoinValue > 0,
			                            StatsManager.GetNumberOfMedalsLevel (Application.loadedLevelName),
			                            StatsManager.GetHasMedalCoinsLevel (Application.loadedLevelName),
			                            StatsManager.GetHasMedalTimeLevel (Application.loadedLevelName),
			                            0,
                                        useFlurry,
                                        useDataFileSaving);
			
		}
		yield return null;
	
	}
	/// <summary>
	/// Counts medals as SaveScores does and also sets the coins and time medal flags, but does not
	/// set the big-coin flag, store the count or report anything.
	/// </summary>
	public int GetTemporaryMedalsScore ()
	{
		int totalTime = Mathf.RoundToInt (StatsManager.GetTimeAmountLevel ());
		int grabbedCoins = StatsManager.GetCoinsAmountLevel ();
		int bigCoinValue = ((HighScores)FindObjectOfType (typeof(HighScores))).BigCoinBonus * (StatsManager.GetBigCoinFoundLevel () ? 1 : 0);
		
		int besttime = ((HighScores)FindObjectOfType (typeof(HighScores))).BestTime;
		int medalNumber = 1;
		if (grabbedCoins >= allCoins) {
			StatsManager.SetHasMedalCoins (Application.loadedLevelName, true);
			medalNumber++;
		}
		
		if (totalTime <= besttime) {
			StatsManager.SetHasMedalTime (Application.loadedLevelName, true);
			medalNumber++;			
		}
		
		if (bigCoinValue > 0) {
			medalNumber++;

		}

		return medalNumber;
	}

	#endregion

	#region Calculations

	/// <summary>
	/// Do the static number calculation for the win screen.
	/// </summary>
	public void DoStaticNumberCalculation ()
	{		
		// Stopping by name reaches the coroutine only because DoDynamicNumberCalculation started
		// it by the same string. Every readout and earned trophy is then shown at once without
		// sounds or punches; the medal total text stays as Start set it.
		StopCoroutine ("DynamicCalculationsCoroutine");
		int medalNumber = 1;
		int totalTime = Mathf.RoundToInt (StatsManager.GetTimeAmountLevel ());
		int grabbedCoins = StatsManager.GetCoinsAmountLevel ();
		int bigCoinValue = ((HighScores)FindObjectOfType (typeof(HighScores))).BigCoinBonus * (StatsManager.GetBigCoinFoundLevel () ? 1 : 0);
		int besttime = ((HighScores)FindObjectOfType (typeof(HighScores))).BestTime;


		foreach (Renderer rend in coinsAmount.transform.parent.GetComponentsInChildren<Renderer> ()) {
			rend.enabled = true;
		}
		timeAmount.renderer.enabled = true;
		// Bronze always unlocks, since finishing the level is the one medal every path grants.
		bronzeTrophy.renderer.material.mainTexture = unlockedBronzeTrophy;
		bronzeTrophy.renderer.material.color = Color.gray;
		bronzeTrophyScore.renderer.material.color = Color.white;
		bronzeTrophyBGK.renderer.material.color = Color.gray;

		if (grabbedCoins >= allCoins) {
			medalNumber++;
			silverTrophy.renderer.material.mainTexture = unlockedSilverTrophy;
			silverTrophy.renderer.material.color = Color.gray;
			silverTrophyScore.renderer.material.color = Color.white;
			silverTrophyBGK.renderer.material.color = Color.gray;
		}

		if (totalTime <= besttime) {
			medalNumber++;
			goldTrophy.renderer.material.mainTexture = unlockedGoldTrophy;
			goldTrophy.renderer.material.color = Color.gray;
			goldTrophyScore.renderer.material.color = Color.white;
			goldTrophyBGK.renderer.material.color = Color.gray;
		} 

		if (bigCoinValue > 0) {
			medalNumber++;



			foreach (Renderer rend in startGameObject.transform.parent.GetComponentsInChildren<Renderer> ()) {
				rend.enabled = true;
			}


		}

		// The coroutine sets this flag only after its own reports, so skipping the animation
		// midway still sends them here, while calling this after the animation finished does not
		// send them again.
		if (!isDynamicCalculationExecuted) {
			//Show Chartboost at optimum time
			if (AdsChartboostManager.Instance != null) {
				AdsChartboostManager.Instance.createInterstitialAd ();
			}
			

			        

			//Send score to Facebook
			FacebookManager.CurrentLevel = StatsManager.GetCurrentLevel ();
			FacebookManager.CurrentScore = grabbedCoins;
			FacebookManager.CurrentBestTime = besttime;
			FacebookManager.CurrentTotalTime = totalTime;

			//Send level data
			if (OnlineService.Instance != null) {
				// medalNumber is this run's count, while GetNumberOfMedalsLevel is the stored best
				// for the level.
				OnlineService.Instance.SetLevelResult (
				OnlineService.Instance.UserId,
				StatsManager.GetCurrentLevel (),
				StatsManager.GetCurrentSessionNumber (),
				Application.loadedLevelName,
				StatsManager.GetDeathsLevel (Application.loadedLevelName),
				grabbedCoins,
				totalTime,
				besttime,
				medalNumber,
				bigCoinValue > 0,
				StatsManager.GetNumberOfMedalsLevel (Application.loadedLevelName),
				StatsManager.GetHasMedalCoinsLevel (Application.loadedLevelName),
				StatsManager.GetHasMedalTimeLevel (Application.loadedLevelName),
				setLevelResultCallback);
			}

		}

	}

	public void PlayPopOutSound ()
	{
		// SoundON defaults to 1, so sound plays unless the preference holds another value; every
		// Play method here uses the same check.
		if (PlayerPrefs.GetInt ("SoundON", 1) == 1) {
			iTween.Stab (gameObject, iTween.Hash ("audioclip", popoutSound, "delay", 0.0f, "volume", AudioManager.Instance.VictoryPopOutSoundVolume));
		}
	}

	// Public function called for starting the dynamic number population
	public void DoDynamicNumberCalculation ()
	{
		// Started by string so DoStaticNumberCalculation can stop it by name.
		StartCoroutine ("DynamicCalculationsCoroutine");
	}

	/// <summary>
	/// Set only at the end of the coroutine and never cleared in this class, so after one full run
	/// a later static call skips its reports.
	/// </summary>
	private bool isDynamicCalculationExecuted;

	// DynamicCalculationsCoroutine coroutine.
    private IEnumerator DynamicCalculationsCoroutine()
    {
		// Reveals results in timed steps: coins, then time 0.65 s later, bronze after another 0.65
		// s, then silver and gold 0.5 s apart when earned, then the total. The total comes from
		// stored per-level counts, so it rises only if SaveScores has already stored this level's
		// count.
		int medalNumber = 1;
        int totalTime = Mathf.RoundToInt(StatsManager.GetTimeAmountLevel());
        int grabbedCoins = StatsManager.GetCoinsAmountLevel();
        int bigCoinValue = ((HighScores)FindObjectOfType(typeof(HighScores))).BigCoinBonus * (StatsManager.GetBigCoinFoundLevel() ? 1 : 0);
        int besttime = ((HighScores)FindObjectOfType(typeof(HighScores))).BestTime;

        PlayCoinsSound();
        foreach (Renderer rend in coinsAmount.transform.parent.GetComponentsInChildren<Renderer>())
        {
            rend.enabled = true;
        }
        iTween.PunchScale(coinsAmount.transform.parent.gameObject, Vector3.one * 0.25f, 1f);
		yield return new WaitForSeconds(0.65f);
		PlayTimeSound();
		timeAmount.renderer.enabled = true;
		iTween.PunchScale(timeAmount.gameObject, Vector3.one * 0.1f, 1f);
		yield return new WaitForSeconds(0.65f);
		PlayDingStarSound();
        bronzeTrophy.renderer.material.mainTexture = unlockedBronzeTrophy;
        bronzeTrophy.renderer.material.color = Color.gray;
        bronzeTrophyScore.renderer.material.color = Color.white;
        bronzeTrophyBGK.renderer.material.color = Color.gray;
        iTween.PunchScale(bronzeTrophy.gameObject, Vector3.one * 0.25f, 1f);
		yield return new WaitForSeconds(0.5f);
		// Same coins rule as SaveScores: reaching the count found at Start.
		if(grabbedCoins >= allCoins)
        {
			medalNumber++;
			PlayDingStarSound();
			silverTrophy.renderer.material.mainTexture = unlockedSilverTrophy;
			silverTrophy.renderer.material.color = Color.gray;
			silverTrophyScore.renderer.material.color = Color.white;
			silverTrophyBGK.renderer.material.color = Color.gray;
			iTween.PunchScale(silverTrophy.gameObject, Vector3.one * 0.25f, 1f);
			yield return new WaitForSeconds(0.5f);
        }


		if (totalTime <= besttime) {
			medalNumber++;
			PlayDingStarSound();
			goldTrophy.renderer.material.mainTexture = unlockedGoldTrophy;
			goldTrophy.renderer.material.color = Color.gray;
			goldTrophyScore.renderer.material.color = Color.white;
			goldTrophyBGK.renderer.material.color = Color.gray;
			iTween.PunchScale (goldTrophy.gameObject, Vector3.one * 0.25f, 1f);
			yield return new WaitForSeconds(0.5f);
		} 

		// Short pause before the total updates.
		yield return new WaitForSeconds(0.1f);
		int totalMedals = 0;
		foreach (string level in ((GameManager)FindObjectOfType (typeof(GameManager))).LinearLevelsList) {
			totalMedals += StatsManager.GetNumberOfMedalsLevel (level);
		}


		if (bigCoinValue > 0) {

			// With the big coin the total first counts up to one less, then the big-coin star
			// appears and the total reaches the full value. Example: Start showed 041 and the
			// stored total is now 43, so it shows 042, pops the star, then 043. Each step runs
			// only if the shown number is lower, so a replay that adds nothing leaves the total
			// unchanged.
			if (int.Parse (levelScoreText.text) < totalMedals - 1) {
				PlayTotalStarsSound ();
				levelScoreText.text = string.Empty + (totalMedals - 1).ToString ("D3");
				iTween.PunchScale (levelScoreText.transform.parent.gameObject, Vector3.one * 0.25f, 1f);
				yield return new WaitForSeconds (0.8f);
			}
			medalNumber++;
			foreach (Renderer rend in startGameObject.transform.parent.GetComponentsInChildren<Renderer>()) {
				rend.enabled = true;
			}
			PlayDingStarSound ();
			iTween.PunchScale (startGameObject.gameObject, Vector3.one * 0.25f, 0.75f);
			yield return new WaitForSeconds (1.2f);
			if (int.Parse (levelScoreText.text) < totalMedals) {
				PlayTotalStarsSound ();
				levelScoreText.text = string.Empty + (totalMedals).ToString ("D3");
				iTween.PunchScale (levelScoreText.gameObject, Vector3.one * 0.15f, 1f);
				iTween.PunchScale (levelScoreText.transform.parent.gameObject, Vector3.one * 0.25f, 1f);
				iTween.PunchScale (startGameObject.gameObject, Vector3.one * 0.25f, 1f);
			}
		} else {
			// Without the big coin the total jumps straight to the new value.
			if (int.Parse (levelScoreText.text) < totalMedals) {
				PlayTotalStarsSound ();
				levelScoreText.text = string.Empty + (totalMedals).ToString ("D3");
				iTween.PunchScale (levelScoreText.transform.parent.gameObject, Vector3.one * 0.25f, 1f);
			}
		}

		//Show Chartboost at optimum time
		if (AdsChartboostManager.Instance != null) {
			AdsChartboostManager.Instance.createInterstitialAd ();
		}
		//Send score to Facebook
		FacebookManager.CurrentLevel = StatsManager.GetCurrentLevel ();
		FacebookManager.CurrentScore = grabbedCoins;
		FacebookManager.CurrentBestTime = besttime;
		FacebookManager.CurrentTotalTime = totalTime;
		//Send level data
		if (OnlineService.Instance != null) {
			OnlineService.Instance.SetLevelResult (
			OnlineService.Instance.UserId,
			StatsManager.GetCurrentLevel (),
			StatsManager.GetCurrentSessionNumber (),
			Application.loadedLevelName,
			StatsManager.GetDeathsLevel (Application.loadedLevelName),
			grabbedCoins,
			totalTime,
			besttime,
			medalNumber,
			bigCoinValue > 0,
			StatsManager.GetNumberOfMedalsLevel (Application.loadedLevelName),
			StatsManager.GetHasMedalCoinsLevel (Application.loadedLevelName),
			StatsManager.GetHasMedalTimeLevel (Application.loadedLevelName),
			setLevelResultCallback);
		}
		// Marked last, so if DoStaticNumberCalculation stops the coroutine earlier, the static
		// path sends the reports instead.
		isDynamicCalculationExecuted = true;
	}

	void setLevelResultCallback(bool result, int errorCode) {
		
	}


	/// <summary>
	/// The index advances and clamps at the last clip, so with three clips four dings play clips 0,
	/// 1, 2, 2. It advances only when sound is on, and Start resets it.
	/// </summary>
	private void PlayDingStarSound ()
	{

		if (PlayerPrefs.GetInt ("SoundON", 1) == 1) {
			iTween.Stab (gameObject, iTween.Hash ("audioclip", dingStarSounds [dingStarSoundIndex], "delay", 0.0f, "volume", AudioManager.Instance.VictoryDingStarSoundVolume));
			dingStarSoundIndex ++;
			dingStarSoundIndex = Mathf.Clamp (dingStarSoundIndex, 0, dingStarSounds.Length - 1);
		}
	}

	private void PlayTimeSound ()
	{
		if (PlayerPrefs.GetInt ("SoundON", 1) == 1) {
			iTween.Stab (gameObject, iTween.Hash ("audioclip", timeSound, "delay", 0.0f, "volume", AudioManager.Instance.VictoryTimeSoundVolume));
		}
	}

	private void PlayCoinsSound ()
	{
		if (PlayerPrefs.GetInt ("SoundON", 1) == 1) {
			iTween.Stab (gameObject, iTween.Hash ("audioclip", coinsSound, "delay", 0.0f, "volume", AudioManager.Instance.VictoryCoinsSoundVolume));
		}
	}

	private void PlayTotalStarsSound ()
	{
		if (PlayerPrefs.GetInt ("SoundON", 1) == 1) {
			iTween.Stab (gameObject, iTween.Hash ("audioclip", totalStarsSound, "delay", 0.0f, "volume", AudioManager.Instance.VictoryTotalStarsSoundVolume));
		}
	}
	#endregion
}
