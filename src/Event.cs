/*
 * Holds an event's FMOD paths, its interaction record and its prerequisites, and counts how many
 * prerequisites currently hold. updateState tests each prerequisite against this GameObject and
 * totals the true results in _state. getState and meetsRequirements both recount before they
 * answer, so _state is only current right after one of them runs.
 */
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

public class Event : MonoBehaviour 
{
	[EventRef]
	public string _event;
	[EventRef]
	public string _hint;
	[EventRef]
	public string _nameEvent;

	public bool _interacted;
	public float _interactedTime;
	public int _interactedQnt;
    public int _state;
	public string _conditionalParameter;
	public List<EventPrerequisite> _prerequisites = new List<EventPrerequisite>();
	
	public virtual void Add()
	{ 
		_prerequisites.Add(new EventPrerequisite()); 
	}
	
	public virtual void Remove(int index)
	{ 
		_prerequisites.RemoveAt(index); 
	}
	
	public virtual void Print()
	{ 
		foreach( EventPrerequisite x in _prerequisites)
		{
			print (x.ToString()); 
		}
    }

    public void updateState()
    { 
        _state = 0; 
        foreach(EventPrerequisite __e in _prerequisites)
         {  _state += (__e.Process(gameObject)) ? 1 : 0 ; } 
    }

    public int getState() 
    { 
        updateState();
        return _state; 
    }

    /// <summary>
    /// With no prerequisites the count is 0 of 0, so this returns true.
    /// </summary>
    public bool meetsRequirements()
    { 
        // update my state first 
        updateState();
        // every prerequisite must be met
        return (_state == _prerequisites.Count);
    }
}
