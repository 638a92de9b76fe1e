/*
 * Starts the online service, then after half a second starts it again and verifies the player with
 * a device identifier, an OS code and a phone or tablet code. It also moves saved level progress
 * from old level names to new ones when the player has unlocked "Level000". That move runs
 * synchronously inside Start, before the verification coroutine resumes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class InitOnlineService : MonoBehaviour {
	[SerializeField]
	private TextAsset levelList;

	private void Start (){
		OnlineService.Instance.Initialize();
		StartCoroutine(LoadMainMenu());
		// The progress move runs only when "Level000" is unlocked, which the migration reads as
		// progress saved under the old level names.
		if (!StatsManager.IsLevelLocked("Level000")) {
			updateLevelResultsNewVersion();
		}
	}
	
	public IEnumerator LoadMainMenu() {
		yield return new WaitForSeconds(0.5f);
		OnlineService.Instance.Initialize();
		StartCoroutine(VerifySession());
	}
	
	public IEnumerator VerifySession() {
		String androidId = string.Empty;
		int device_os = 2; // 2 = android
		int device_type = 1; // 1 = phone / 2 = tablet
		double deviceAndroidInches = DisplayMetricsAndroid.DeviceInches;

		// A diagonal of 7 inches or more counts as a tablet, so 6.5 stays 1 and 7.0 becomes 2.
		if (deviceAndroidInches >= 7) {
			device_type = 2;
		}
		
		try {
			
			androidId = SystemInfo.deviceUniqueIdentifier;
			// The fallback gives VerifyPlayer a non-empty identifier in the editor.
			if(androidId == string.Empty || androidId == null) { 
				//In the editor SystemInfo.deviceUniqueIdentifier returns string.Empty 
				androidId = "USER-DEMO-ANDROID";
			}
			// The OS and device type are stored before VerifyPlayer runs, so they are saved even
			// if that call throws.
			StatsManager.SetDeviceOS(device_os);
			StatsManager.SetDeviceType(device_type);
			
			OnlineService.Instance.VerifyPlayer(androidId, device_os, device_type, verifyPlayerCallback);
		} catch (Exception e) {
			//In the editor SystemInfo.deviceUniqueIdentifier returns string.Empty.Call back method.
			if( androidId == string.Empty )
			{
				// The retry with the fallback identifier happens only if the exception came before
				// an identifier was read. Otherwise the exception is just logged.
				androidId = "USER-DEMO-ANDROID";
				StatsManager.SetDeviceOS(device_os);
				StatsManager.SetDeviceType(device_type);
				OnlineService.Instance.VerifyPlayer(androidId, device_os, device_type, verifyPlayerCallback);
			}
			
			Debug.LogException(e);
		}
		
		// UserId gets whatever identifier was reached, whether or not an exception was caught.
		OnlineService.Instance.UserId = androidId;
		
		yield return null;
	}
	
	private void verifyPlayerCallback(bool result, int errorCode) {}
	
	/// <summary>
	/// Each line is split into fields: field 0 is the old name and field 2 the new one. Stats for
	/// every unlocked old level go into parallel lists first, then the old keys are deleted and the
	/// stats are written under the new names.
	/// </summary>
	private void updateLevelResultsNewVersion() {
        List<string> levelsNameList = new List<string>();
        List<string> newLevelNamesList = new List<string>();
        List<bool> hasMedalCoinsList = new List<bool>();
        List<bool> hasMedalTimeList = new List<bool>();
        List<bool> hasMedalBigCoinList  = new List<bool>();
        List<int> deathsList  = new List<int>();
        List<int> numberOfMedalsList  = new List<int>();
		
        if (levelList != null)
        {
            StringReader r = new StringReader(levelList.text);
            string line = r.ReadLine();

            while (line != null)
            {
                if (line.Contains(";"))
                {
                    // Lines without ';' are skipped. Any used line needs at least three fields for
                    // field 2 to exist.
                    string[] levelData = line.Split(new char[] { ';' });
                    string _levelName = levelData[0];
					
                    if (StatsManager.IsLevelLocked(_levelName) == false) {
                        levelsNameList.Add(levelData[0]);
                        newLevelNamesList.Add(levelData[2]);
                        hasMedalCoinsList.Add(StatsManager.GetHasMedalCoinsLevel(_levelName));
                        hasMedalTimeList.Add(StatsManager.GetHasMedalTimeLevel(_levelName));
                        hasMedalBigCoinList.Add(StatsManager.GetHasMedalBigCoinLevel(_levelName));
                        deathsList.Add(StatsManager.GetDeathsLevel(_levelName));
                        numberOfMedalsList.Add(StatsManager.GetNumberOfMedalsLevel(_levelName));
                    }
                    line = r.ReadLine();
                }
                else
                {
                    //disregard actual line due to comment.
                    line = r.ReadLine();
                }
            }
        }

        //set old level PP up date with the new ones.
        if (levelsNameList != null && newLevelNamesList != null)
        {
            // Deleting the old keys is safe even when a new name equals an old one, because the
            // values were copied into the lists beforehand.
            foreach (String _levelName in levelsNameList)
            {
                PlayerPrefs.DeleteKey(_levelName + "Locked");
                PlayerPrefs.DeleteKey(_levelName + "MedalCoins");
                PlayerPrefs.DeleteKey(_levelName + "MedalTime");
                PlayerPrefs.DeleteKey(_levelName + "MedalBigCoin");
                PlayerPrefs.DeleteKey(_levelName + "Deaths");
                PlayerPrefs.DeleteKey(_levelName + "NumberOfMedals");
            }

            int index = 0;
            // Every list gained one entry per unlocked level in the same order, so index matches a
            // new name to its stats.
            foreach (String newLevelName in newLevelNamesList)
            {
				StatsManager.SetLevelLocked(newLevelName , false);
				StatsManager.SetHasMedalCoins(newLevelName , hasMedalCoinsList[index]);
				StatsManager.SetHasMedalTime(newLevelName , hasMedalTimeList[index]);
				StatsManager.SetHasMedalBigCoin(newLevelName , hasMedalBigCoinList[index]);
				StatsManager.SetDeathsLevel(newLevelName , deathsList[index]);
				StatsManager.SetNumberOfMedalsLevel(newLevelName , numberOfMedalsList[index]);

                index++;
            }
			// The flag is set whenever this block runs, even if no level qualified.
			StatsManager.SetWasUpdatedFromOldVersion(true);
        }
	}
}
