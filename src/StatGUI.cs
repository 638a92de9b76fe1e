using UnityEngine;

public class StatGUI : MonoBehaviour
{
	//attaches to the text mesh object of the medals icon to lift its stat

	//the key of the stat to lift for the object	
	public string StatToLift = string.Empty;
	
	public bool IsTimeStat = false;
	
	void Start()
	{
		//check whether the stat to lift is already set
		if(StatToLift != string.Empty)
		{
			if(!IsTimeStat)
			{
				TextMesh theText = this.transform.Find("Text").GetComponent<TextMesh>();
				int statNumber = PlayerPrefs.GetInt(StatToLift, 0);
				// Clamped to 999 so the count fits the three-digit medal label.
				if(statNumber > 999)
					statNumber = 999;
				theText.text = "" + statNumber;
				
			}
			else
			{
				TextMesh theText = this.transform.Find("Text").GetComponent<TextMesh>();
				// Play time is saved as float seconds and rounded to whole seconds before
				// formatting.
				int timeSeconds = Mathf.RoundToInt(PlayerPrefs.GetFloat(StatToLift, 0.0f));
				theText.text = "" + timeSeconds;
				
				// Overwrites the plain seconds text; TimeSpan formats as hh:mm:ss, so 3725 seconds
				// shows "01:02:05".
				theText.text = "" + System.TimeSpan.FromSeconds(timeSeconds);
			}			
		}
		
		return;
	}	
}
