/*
 * Computes one named value by the rule in _type each time Calculate runs and stores it in _value.
 * DISTANCE needs origin and _object, and CONDITION needs an Event on _object. The increment rules
 * build on the previous _value.
 */
using UnityEngine;

[System.Serializable]   
public class EventParameter
{
	public enum calculationType
	{
		DISTANCE,
		INCREMENT_LOOP,
		INCREMENT_CLAMP,
		RANDOM,
		CONDITION
	};

	public override string ToString()
	{
		return _name + "|" + _value + "|" + _min + "|" + _max + "|" + System.Enum.GetName(typeof(calculationType), _type); 
	}
	
	public void Calculate(GameObject origin = null)
	{
		if(_type == calculationType.DISTANCE)
			{ _value = Mathf.Clamp(Vector3.Distance(origin.transform.position, _object.transform.position), _min, _max); }
		else if(_type == calculationType.INCREMENT_CLAMP)
			{ _value = Mathf.Clamp(_value + 1, _min, _max); }
		else if(_type == calculationType.INCREMENT_LOOP) 
			{ _value = Mathf.Clamp(((_value + 1) % (_max + 1)), _min, _max); }
		else if(_type == calculationType.RANDOM) 
			{ _value = UnityEngine.Random.Range(_min, _max); }
		else if(_type == calculationType.CONDITION) 	
		  { _value = (_object.GetComponent<Event>()._interactedQnt >= _min) ? 1 : 0 ;	}
	}

	public string _name;
	public calculationType _type;
	public float _value;
	public float _min;
	public float _max;
	public GameObject _object;
}
