using UnityEngine;
using System.Collections;

public class AchievementManager : MonoBehaviour
{
	public bool resetAchievmeents = false;

	// Use this for initialization
	public IEnumerator Start( )
	{
		GameCenterSingleton.Instance.Initialize( );

		if( resetAchievmeents == true )
		{
			// Waits one frame at a time until sign-in; if that never succeeds, this coroutine
			// never finishes.
			while( GameCenterSingleton.Instance.IsUserAuthenticated( ) == false )
			{
				yield return new WaitForEndOfFrame( );
			}

			GameCenterSingleton.Instance.ResetAchievements( ); // set reset achievements to true to clear
		}

		yield return 0;

	}

}
