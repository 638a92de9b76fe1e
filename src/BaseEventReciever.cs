/*
 * Pairs a target object with an event type and a properties object. Execute turns the type into a
 * field name by reflection and sends a message built from that field's value.
 */
using UnityEngine;

[System.Serializable]
public class BaseEventReciever {
	public BaseEventProperties Properties = new BaseEventProperties();
	public BaseEventSystemType EventSystemType;
	public GameObject TargetObject;
	public string Name = null;
	public TutorialSlideshowsEventList TutorialSlideshowsEventList;
	
	public BaseEventReciever() {
	}
	
	public BaseEventReciever(GameObject newTarget, BaseEventSystemType newType) {
		EventSystemType = newType;
		TargetObject = newTarget;
		// newTarget must be non-null, because its name is read straight away.
		Name = TargetObject.name;
	}

	public void Execute() {
		if(TargetObject) {
			// For example, the TutorialSlideshows type reads the TutorialSlideshowsEventList
			// field. A value of X sends OnX to the target.
			string objectEvent = GetType().GetField(EventSystemType.ToString()+"EventList").GetValue(this).ToString();
			TargetObject.SendMessage("On" + objectEvent, Properties);
		}
	}
}
