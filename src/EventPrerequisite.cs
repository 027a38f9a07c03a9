/*
 * Tests one condition against the Event on _object. Event.updateState counts how many of these
 * return true.
 */
using UnityEngine;

[System.Serializable]
public class EventPrerequisite
{
	public enum conditionType
	{
		DISTANCE,
		EVENT_HAPPENED,
		EVENT_NOT_HAPPENED,
		TIMER
	};

	public override string ToString()
	{
		return _value + "|" + System.Enum.GetName(typeof(conditionType), _type);
	}
	
	public bool Process(GameObject origin = null)
	{
		Event e = _object.GetComponent<Event>();

		if(_type == conditionType.EVENT_HAPPENED){ 
			return e._interacted; 
		} else if(_type == conditionType.EVENT_NOT_HAPPENED){ 
			return !e._interacted; 
		} else if(_type == conditionType.DISTANCE) { 
			// Holds while origin is farther than _value from _object.
			return Vector3.Distance(origin.transform.position, _object.transform.position) > _value;
		} else if(_type == conditionType.TIMER) { 
			// Holds once the event has been interacted with and more than _value seconds of fixed
			// time have passed since then.
			return (e._interacted && Time.fixedTime - e._interactedTime > _value);
		} else { return false; }

	}

	public conditionType _type;
	public GameObject _object;
	public float _value;
}
