using UnityEngine;
using Facebook;

/// <summary>
/// Shared Facebook state: the last level result to post, the sign-in flags and the profile picture.
/// </summary>
public class FacebookManager
{
	public static int CurrentLevel;
	public static int CurrentScore;
	public static int CurrentBestTime;
	public static int CurrentTotalTime;

	public static bool IsLogin = false;

	public static Texture2D TextureProfile;

	/// <summary>
	/// True once the SDK's init has completed.
	/// </summary>
	public static bool IsInit {
		get { return FB.IsInitialized; }
	}
}
