using UnityEngine;

[System.Serializable]
public class WorldName {
	public string sceneName;		//Scene name
	public string fullNameID;		//ID for FullWorld name (i.e. "World 1: Jack's Farm")
	public string levelName;		//ID for World subname (i.e. "Jack's Farm")
	public string levelNum;			//(i.e. "4-" + 20) "4 - 20" in GUI
	/// <summary>
	/// Also serves as a per-world settings entry; the comments on each field describe what it
	/// holds.
	/// </summary>
	public int unlockWorld;			//Amount of stars of previous world required to unlock this world
	public int unlockPlate;			//Name of plate that we should unlock when world is unlocked (i.e. with value = 12, unlocks 'plate12' plate)
	public float endlessTimeLimit = 300f;			//Time limit for Endless mode
	public string[] classicLevels;	//Levels number for Classic Mode selection
	public bool enabled;			//Enabled or not this World name 
}
