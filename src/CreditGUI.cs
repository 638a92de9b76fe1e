/*
 * Animates one credit line: it rises 360 units over five seconds, fading in over the first second
 * and out over the last, then destroys itself. Titles first switch to matTitle.
 */
using UnityEngine;
using System.Collections;

[RequireComponent (typeof (TextMesh))]
public class CreditGUI : MonoBehaviour {
	public Material matTitle;
	public CreditType Type = CreditType.Normal;
	
	
	public void StartMoving()
	{
		StartCoroutine(MoveCoroutine());
	}
	
	IEnumerator MoveCoroutine()
	{
		if(Type == CreditType.Title)
		{
			renderer.material = matTitle;
		}
		
		iTween.MoveBy(gameObject, iTween.Hash("y", 360f, "time", 5f, "easetype", iTween.EaseType.linear));
		
		iTween.FadeFrom(gameObject, 0, 1);
		iTween.FadeTo(gameObject, iTween.Hash("alpha", 0f, "time", 1f, "delay", 4f));
		
		yield return new WaitForSeconds(5f);
		
		Destroy(gameObject);
	}
}
