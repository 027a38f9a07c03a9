using System.IO;
using UnityEngine;
 
public static class SaveLoad 
{
	public static Game save = new Game();
	
	public static void Save() 
	{
		// Writes whatever Game.current holds and replaces the save reference with it.
		save = Game.current;
		
		Debug.Log("Save Directory: " + Application.persistentDataPath);
		File.WriteAllText(Application.persistentDataPath + "/savegame.tz", JsonUtility.ToJson(save));
	}
	
	public static void Load()
	{
		if (File.Exists(Application.persistentDataPath + "/savegame.tz"))
		{
			// Fills save and Game.current. If no file exists, both are left unchanged.
			Game.current = save = JsonUtility.FromJson<Game>(File.ReadAllText(Application.persistentDataPath + "/savegame.tz"));
		}
	}
}
