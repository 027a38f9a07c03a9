/*
 * An event that describes a room: its id, its goal objects, an optional looping narrative event
 * with its repetition time, and an objective hint, read through getters.
 */
using System.Collections.Generic;
using UnityEngine;
using FMOD.Studio;
using FMODUnity;

public class Room : Event 
{
	public GameObject _goal;
	public List<GameObject> _goals;
	public int _currentGoal;
	public int _roomID;
	public float _repetitionTime;
	[EventRef]
	public string _narrativeLoop;
    [EventRef]
    public string _objectiveHint;

	public int getRoom()
	{ return _roomID; }

	public string getNarrativeLoop()
	{ return _narrativeLoop; }

	public float getRepetitionTime()
	{ return _repetitionTime; }

    public string getObjectiveHint()
    { return _objectiveHint; }

	/// <summary>
	/// True only when a narrative event path is set.
	/// </summary>
	public bool hasNarrativeLoop()
	{ return !string.IsNullOrEmpty(_narrativeLoop); }
}
