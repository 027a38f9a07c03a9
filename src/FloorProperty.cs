/*
 * Holds one integer on a GameObject, which ToString prints with a label.
 */
using UnityEngine;

public class FloorProperty : MonoBehaviour 
{

	public int _value;

	public override string ToString()
	{
		return "Feet event value: " + _value; 
	}
}
