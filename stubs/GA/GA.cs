// Stand-in for GameAnalytics: design events are kept in a list and logged, nothing is sent.
using System.Collections.Generic;
using UnityEngine;

public static class GA
{
	public class DesignEvent
	{
		public string Name;
	}

	public static class API
	{
		public static class Design
		{
			// Every event since the program started, oldest first.
			public static readonly List<DesignEvent> Events = new List<DesignEvent>();

			public static void NewEvent(string eventName)
			{
				Events.Add(new DesignEvent { Name = eventName });
				Debug.Log("GA design event: " + eventName);
			}

			public static void NewEvent(string eventName, Vector3 position)
			{
				Events.Add(new DesignEvent { Name = eventName });
				Debug.Log("GA design event: " + eventName + " at " + position);
			}
		}
	}
}
