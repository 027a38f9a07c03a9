/*
 * If no narration is set, it takes the parent SoundObject's _nameEvent, so that parent must exist.
 */
using FMODUnity;
using UnityEngine;

public class ScanHelper : MonoBehaviour {

    [EventRef]
    public string _narration;
    [EventRef]
    public string _sfx;
	void Awake ()
	{
		if(string.IsNullOrEmpty(_narration))
			{ _narration = transform.parent.gameObject.GetComponent<SoundObject>()._nameEvent; }
	}
}
