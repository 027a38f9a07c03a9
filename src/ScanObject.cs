using UnityEngine;

/// <summary>
/// Carries only a room id for other scripts to read.
/// </summary>
public class ScanObject : MonoBehaviour {

	public int _roomID;

	// Use this for initialization
	void Start () {		
	}
	
}
