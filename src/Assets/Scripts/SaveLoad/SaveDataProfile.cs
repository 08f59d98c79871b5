using UnityEngine;
using PreviewLabs;

[System.Serializable]
public class SaveDataProfile
{
	public string profileName = string.Empty;
	//contains player character information, can be as much as we want as long as array is increased
	public SaveDataCharacter[] character = new SaveDataCharacter[3];
	public SaveDataSystem system = new SaveDataSystem ();

	public SaveDataProfile ()
	{
		for (int i = 0; i < 3; i++) {
			character [i] = new SaveDataCharacter ();
		}
	}
}
