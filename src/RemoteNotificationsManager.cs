/*
 * SendToken yields for one frame and then ends.
 */
using UnityEngine;
using System.Collections;

public class RemoteNotificationsManager : MonoBehaviour
{
	public IEnumerator SendToken(string token)
	{
		yield return null;	
	}
}
