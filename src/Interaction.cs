/*
 * An event that also holds a list of parameters, kept at the same indexes as the prerequisites.
 * Print lists the parameters and then the event path, but not the prerequisites.
 */
using System.Collections.Generic;
using UnityEngine;

public class Interaction : Event 
{
	public List<EventParameter> _params = new List<EventParameter>();
	
	public override void Add()
	{ 
		base.Add();
		_params.Add(new EventParameter()); 
	}
	
	public override void Remove(int index)
	{ 
		base.Remove(index);
		_params.RemoveAt(index);
	}

	public override void Print()
	{ 
		foreach(EventParameter x in _params)
		{
			print (x.ToString()); 
		}
		print (_event); 
	}
	
}
