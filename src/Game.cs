/*
 * Serializable save state: a stage string, plus a static current instance.
 */
using UnityEngine;

[System.Serializable]
public class Game {
	public static Game current;
	public string stage;

	public Game ()
	{
		stage = string.Empty;
	}
}
