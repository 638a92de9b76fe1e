/*
 * Wraps native analytics functions linked into the iOS player. Each public method forwards its
 * call only when the platform is the iPhone player and does nothing otherwise. StartSession,
 * LogEvent and LogEventWithParameters check only the platform, while the other methods also skip
 * the editor. SessionStarted is a shared flag that no method in this class reads or writes.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

public static class FlurryAnalyticsBinding
{
	
	/// <summary>
	/// "__Internal" resolves the function from the statically linked app binary rather than from a
	/// separate library.
	/// </summary>
	[DllImport("__Internal")]
	extern static private void _StartSession( string apiKey );

	[DllImport("__Internal")]
	extern static private void _LogEvent( string eventName, bool timed );

	[DllImport("__Internal")]
	extern static private void _LogEventWithParameters( string eventName, int paramsSize, string[] paramKeys, string[] paramValues, bool timed );

	[DllImport("__Internal")]
	extern static private void _EndTimedEvent( string eventName);

	[DllImport("__Internal")]
	extern static private void _SetUserID( string userID );

	[DllImport("__Internal")]
	extern static private void _SetAge( int age );

	[DllImport("__Internal")]
	extern static private void _SetGender( string gender );
	
	public static bool SessionStarted = false;

	public static void StartSession( string apiKey )
	{

		if (Application.platform == RuntimePlatform.IPhonePlayer) 
		{
			Debug.Log("Start Session from Unity");
			_StartSession( apiKey );
		}
	}

	/// <summary>
	/// timed defaults to false, so the event is logged untimed unless a caller asks otherwise.
	/// </summary>
	public static void LogEvent( string eventName, bool timed = false){
		if (Application.platform == RuntimePlatform.IPhonePlayer) 
		{
			Debug.Log("Setting event: " + eventName);
			_LogEvent( eventName, timed );
		}
	}
	
	public static void LogEventWithParameters( string eventName, int paramsSize, Dictionary<string,string> parameters, bool timed = false )
	{
		
		if (Application.platform == RuntimePlatform.IPhonePlayer) 
		{
			Debug.Log("Setting event with params from unity: " + eventName);
			// Keys and values are copied into parallel arrays. A Dictionary lists Keys and Values
			// in matching order, so index i pairs them, for example {"level":"3"} gives ["level"]
			// and ["3"].
			string[] keys = new string[parameters.Keys.Count];
			string[] values = new string[parameters.Values.Count];
			
			parameters.Keys.CopyTo(keys,0);
			parameters.Values.CopyTo(values,0);
			
			// paramsSize is passed through exactly as the caller gave it and is not taken from the
			// dictionary's count.
			_LogEventWithParameters( eventName, paramsSize, keys, values, timed );
		}
	}

	public static void EndTimedEvent( string eventName )
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer && !(Application.isEditor))
		{
			_EndTimedEvent( eventName );
		}
	}

	public static void SetUserID( string userID ){
		if (Application.platform == RuntimePlatform.IPhonePlayer && !(Application.isEditor))
		{
			_SetUserID( userID );
		}
	}

	public static void SetAge( int age ){
		if (Application.platform == RuntimePlatform.IPhonePlayer && !(Application.isEditor))
		{
			_SetAge( age );
		}
	}

	public static void SetGender( string gender ){
		if (Application.platform == RuntimePlatform.IPhonePlayer && !(Application.isEditor))
		{
			_SetGender( gender );
		}
	}
}
