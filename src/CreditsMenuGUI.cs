/*
 * Plays a looping credits roll from a text asset. StartCredits parses each line into a Credit. A
 * coroutine then spawns one CreditGUI line per non-empty entry at a fixed start point, waits each
 * entry's Time, and repeats the whole list until StopCredits is called. Stopping ends spawning
 * and, one second later, destroys every object tagged SingleCreditGUI.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class CreditsMenuGUI : MonoBehaviour {
	private List<Credit> creditsList = new List<Credit>();
	public TextAsset credits;
	public GameObject creditPrefab;
	
	/// <summary>
	/// Lines starting with // are skipped; a line starting with - becomes a title with that mark
	/// dropped.
	/// </summary>
	public void StartCredits()
	{
		StringReader reader = new StringReader(credits.text);
	    string line = reader.ReadLine();

        while (line != null)
        {
			if(line.StartsWith("//")){
				line = reader.ReadLine();
				continue;
			}
			
            Credit credit = new Credit();
			
			if(line.StartsWith("-"))
			{
				credit.Type = CreditType.Title;
				credit.Text = line.Substring(1);
			}
			else
			{
				credit.Type = CreditType.Normal;
				credit.Text = line;
			}
			
			// Each line starts 0.6 seconds after the previous one.
			credit.Time = 0.6f;
			
			creditsList.Add(credit);
			
            line = reader.ReadLine();
        }
		
		// This blank entry spawns nothing but adds a 5-second gap before the list starts over.
		Credit emptyCredit = new Credit();
		emptyCredit.Type = CreditType.Normal;
		emptyCredit.Time = 5f;
		emptyCredit.Text = string.Empty;
		
		creditsList.Add(emptyCredit);
		
		// The coroutine is started by name so that StopCoroutine(string) in StopCredits can stop
		// it; that overload only stops coroutines started by name.
		StartCoroutine("StartCreditsCoroutine");
	}
	
	public void StopCredits()
	{
		StopCoroutine("StartCreditsCoroutine");
		StartCoroutine("StopCreditsCoroutine");
	}
	
	IEnumerator StartCreditsCoroutine()
	{
		yield return new WaitForSeconds(1.5f);	
		
		while(true)
		{
			for(int i = 0; i < creditsList.Count; i++)
			{
				if(creditsList[i].Text != string.Empty)
				{
					GameObject creditLine = (GameObject)Instantiate(creditPrefab);
					creditLine.GetComponent<CreditGUI>().Type = creditsList[i].Type;
					creditLine.GetComponent<TextMesh>().text = creditsList[i].Text;
					creditLine.transform.parent = transform;
					creditLine.transform.localPosition = new Vector3(0, -180, 0);
					creditLine.GetComponent<CreditGUI>().StartMoving();
				}
				
				yield return new WaitForSeconds(creditsList[i].Time);
			}
		}
	}
	
	IEnumerator StopCreditsCoroutine()
	{
		yield return new WaitForSeconds(1);
		
		GameObject[] creditLines;
		creditLines = GameObject.FindGameObjectsWithTag("SingleCreditGUI");
		foreach(GameObject go in creditLines)
			Destroy(go);
	}
}
