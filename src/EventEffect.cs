/*
 * A serializable effect that Process applies to _object by branching on _type. Most branches fetch
 * a component from _object (SoundObject, GameManager, PlayerController or Rigidbody) and pass it
 * _name, _value, _position or _time. The room branches set the object's active state directly.
 * Which fields are read depends on the type.
 */
using UnityEngine;

[System.Serializable]   
public class EventEffect
{
	public enum effectType
	{
		POSITION_CHANGE,
		ROTATION_CHANGE,
		EMITTER_CHANGE_LOOP,
		EMITTER_CHANGE_CLAMP,
        EMITTER_CHANGE_AFTER_SECONDS,
        EMITTER_NEED_INTERACTION,
        EMITTER_NO_NEED_INTERACTION,
        TOOGLE_ROOM,
        ACTIVATE_ROOM,
        DEACTIVATE_ROOM,
        KILL_GAME,
        INCREMENT_PATH,
        MUTE_BG,
        RESET_ROOM,
        POSITION_CHANGE_DELAYED,
        CHANGE_LEVEL_AFTER_SECONDS
	};

	public override string ToString()
	{
		// Joins name, value, position and the type's name with bars. _min, _max and _time are left
		// out.
		return _name + "|" + _value + "|" + _position + "|" + System.Enum.GetName(typeof(effectType), _type);
	}
	
	public void Process()
	{
		if(_type == effectType.POSITION_CHANGE) 
		{ 
            _object.transform.position = _position;
            // Zeroing the velocity stops the body from carrying its old momentum past the
            // teleport.
            if (_object.GetComponent<Rigidbody>() != null) { 
                _object.GetComponent<Rigidbody>().velocity = Vector3.zero; 
            }
        }
        else if(_type == effectType.POSITION_CHANGE_DELAYED)
        {
            _object.GetComponent<SoundObject>().ChangePositionDelayed(_position, _time); 
        }
	    else if(_type == effectType.ROTATION_CHANGE) 
			{ _object.transform.rotation = Quaternion.AngleAxis(_position.magnitude, Vector3.up); }
		else if(_type == effectType.EMITTER_CHANGE_LOOP) 
		{
			_value = _object.GetComponent<SoundObject>().getParameter(_name);
			// _value was just read back from the emitter. With _min 0 and _max 3, a value of 3
			// gives 4 % 4 = 0, so it wraps back to 0.
			_object.GetComponent<SoundObject>().setParameter(_name, Mathf.Clamp(((_value + 1) % (_max + 1)), _min, _max));
		}
		else if(_type == effectType.EMITTER_CHANGE_CLAMP) 
		{
			_value = _object.GetComponent<SoundObject>().getParameter(_name);
			// Steps up by one and stops at _max; with _max 3, a value of 3 stays 3.
			_object.GetComponent<SoundObject>().setParameter(_name, Mathf.Clamp(_value + 1 , _min, _max));
		}
        else if (_type == effectType.EMITTER_CHANGE_AFTER_SECONDS)
        {
           // Here _value is the target value, not read from the emitter, and _time is the delay.
           _object.GetComponent<SoundObject>().changeParameterDelayed(_name, _value, _time);
        }
        else if (_type == effectType.EMITTER_NEED_INTERACTION)
        {
           _object.GetComponent<SoundObject>().NeedInteraction(true);
        }
        else if (_type == effectType.EMITTER_NO_NEED_INTERACTION)
        {
           _object.GetComponent<SoundObject>().NeedInteraction(false);
        }
        else if (_type == effectType.TOOGLE_ROOM)
        {
            _object.SetActive (!_object.activeSelf); 
        }
        else if (_type == effectType.ACTIVATE_ROOM)
        {
            _object.SetActive (true);
        }
        else if (_type == effectType.DEACTIVATE_ROOM)
        {
            _object.SetActive (false);
        }
        else if (_type == effectType.KILL_GAME)
        { 
            // _value is the delay in seconds before GameManager runs KillGame.
            _object.GetComponent<GameManager>().KillOrder(_value);
        }
        else if(_type == effectType.INCREMENT_PATH)
        { 
            _object.GetComponent<PlayerController>().IncrementPath(); 
        }
        else if(_type == effectType.MUTE_BG)
        { 
            _object.GetComponent<SoundObject>().MuteBG(); 
        }
        else if (_type == effectType.RESET_ROOM)
        {
            _object.GetComponent<PlayerController>().ResetRoom(); 
        }
        else if (_type == effectType.CHANGE_LEVEL_AFTER_SECONDS)
        { 
            // _name is the scene that GameManager loads after _time seconds.
            _object.GetComponent<GameManager>().InvokeLoadLevel(_name, _time);
        }
    }

	public effectType _type;
	public GameObject _object;
	public Vector3 _position;
	public string _name;
	public float _value;
	public float _min;
	public float _max;
	public float _time;
    public float _value2;
}
