/*
 * A cutscene event that keeps a list of effects next to the inherited prerequisites. Adding or
 * removing an entry changes both lists at the same index, so the two stay aligned.
 */
using System.Collections.Generic;
using UnityEngine;
using FMOD.Studio;
using FMODUnity;

public class Cutscene : Event
{
	public int _postRoomID;
	public List<EventEffect> _effects = new List<EventEffect>();
	
	public override void Add()
	{ 
		base.Add();
		_effects.Add(new EventEffect()); 
	}
	
	public override void Remove(int index)
	{ 
		// Both lists need at least index + 1 entries. The prerequisite is removed before the
		// effect.
		base.Remove(index);
		_effects.RemoveAt(index);
	}

	public override void Print()
	{ 
		foreach( EventEffect x in _effects)
		{
			print (x.ToString()); 
		}
    }

    void OnDestroy()
    {
        _effects.Clear();
        _prerequisites.Clear();
        _event = "";
        _hint = "";
    }
}
