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
	    string aux = reader.ReadLine();

        while (aux != null)
        {
			if(aux.StartsWith("//")){
				aux = reader.ReadLine();
				continue;
			}
			
            Credit tmp = new Credit();
			
			if(aux.StartsWith("-"))
			{
				tmp.Type = CreditType.Title;
				tmp.Text = aux.Substring(1);
			}
			else
			{
				tmp.Type = CreditType.Normal;
				tmp.Text = aux;
			}
			
			tmp.Time = 0.6f;
			
			creditsList.Add(tmp);
			
            aux = reader.ReadLine();
        }
		
		// A blank closing entry spawns nothing but adds a 5 s pause before the list loops again.
		Credit emptyCredit = new Credit();
		emptyCredit.Type = CreditType.Normal;
		emptyCredit.Time = 5f;
		emptyCredit.Text = string.Empty;
		
		creditsList.Add(emptyCredit);
		
		// Started by name so StopCredits can stop it with StopCoroutine by name.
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
		
		// Loops forever through the list until StopCredits stops it; each shown line waits 0.6 s
		// before the next.
		while(true)
		{
			for(int i = 0; i < creditsList.Count; i++)
			{
				if(creditsList[i].Text != string.Empty)
				{
					GameObject tmp = (GameObject)Instantiate(creditPrefab);
					tmp.GetComponent<CreditGUI>().Type = creditsList[i].Type;
					tmp.GetComponent<TextMesh>().text = creditsList[i].Text;
					tmp.transform.parent = transform;
					tmp.transform.localPosition = new Vector3(0, -180, 0);
					tmp.GetComponent<CreditGUI>().StartMoving();
				}
				
				yield return new WaitForSeconds(creditsList[i].Time);
			}
		}
	}
	
	IEnumerator StopCreditsCoroutine()
	{
		// Clears spawned lines tagged SingleCreditGUI after one second.
		yield return new WaitForSeconds(1);
		
		GameObject[] credits;
		credits = GameObject.FindGameObjectsWithTag("SingleCreditGUI");
		foreach(GameObject go in credits)
			Destroy(go);
	}
}
