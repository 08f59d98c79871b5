/*
 * Holds three in-memory player profile slots and moves them to and from disk through the
 * PreviewLabs PlayerPrefs, which keeps each profile as a named set of flat keys. Awake publishes
 * the instance and runs ProfileInit. When Unity's own PlayerPrefs remembers a last used profile
 * that still loads, ProfileInit fills slot 0 and starts GameInit to apply its sound and screen
 * settings. SaveProfile writes every character and system field under generated keys and flushes
 * them under the profile name. LoadProfile reads the same keys back, or reuses a slot already
 * holding that profile. Slot 0 doubles as the remembered last used profile.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PreviewLabs;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class GameSaveManager : MonoBehaviour
{
	/// <summary>
	/// Loop bounds shared by the copy, save and load code; each character's supporter, element and
	/// stage arrays must hold at least this many entries, and changing one changes which keys are
	/// written and read.
	/// </summary>
	public const int SupporterMaxCount = 2;
	public const int ElementalMaxCount = 4;
	public const int StageMaxCount = 12;

	/// <summary>
	/// Set in Awake, so GetInstance returns null before any Awake has run and the most recently
	/// awakened object afterwards.
	/// </summary>
	private static GameSaveManager instance;

	/// <summary>
	/// Three in-memory player slots, indices 0 to 2; slot 0 is the one remembered as last used. A
	/// slot may be null, or hold a profile whose name was blanked by DeleteProfile.
	/// </summary>
	private SaveDataProfile[] profileList = new SaveDataProfile[3];
	/// <summary>
	/// Cached list of stored profile names; LoadProfile(id) indexes the copy as last refreshed, so
	/// call a getter such as GetProfileCount first if profiles were added or removed since.
	/// </summary>
	private string[] profileNames;
	private bool isInitialized = false;

	public static GameSaveManager GetInstance ()
	{
        return instance;
	} 

	void Awake ()
	{
		instance = this;

		// ProfileInit never yields before its end, so StartCoroutine runs it to completion here
		// and IsInitalized already returns true once Awake returns.
		StartCoroutine (ProfileInit ());
	}

	IEnumerator ProfileInit ()
	{
		profileNames = PlayerPrefs.GetProfileNames ();

		//auto login
		if (UnityEngine.PlayerPrefs.HasKey ("lastUsedProfileName")) {
			// The remembered name lives in Unity's own PlayerPrefs, while the unqualified
			// PlayerPrefs is the PreviewLabs one aliased above.
			Hashtable ht = PlayerPrefs.LoadProfile (UnityEngine.PlayerPrefs.GetString ("lastUsedProfileName"));
			if (ht != null) {
				// With no id, LoadProfile reads whatever keys PlayerPrefs holds at this point,
				// which follows the LoadProfile call above; assigning slot 0 rewrites
				// lastUsedProfileName with the loaded profileName.
				AssignProfile (0, LoadProfile ()); //if it is local PC, load from PlayerPrefs
				StartCoroutine (GameInit ());
			} else {
				// A remembered name that no longer loads is forgotten, so the next start skips
				// auto login.
				UnityEngine.PlayerPrefs.DeleteKey ("lastUsedProfileName");
			}

		}
		isInitialized = true;
		yield break;
	}

	IEnumerator GameInit ()
	{
		// Waits 0.2 seconds before applying slot 0's volumes and screen mode; the resolution
		// floats are truncated to int, so 1280.0 by 720.0 becomes 1280 by 720.
		yield return new WaitForSeconds (0.2f);
		SaveDataProfile temp = GetProfile (0);
		SoundManager.SetOtherVolume (temp.system.sfxVol);
		SoundManager.SetMusicVolume (temp.system.musicVol);
		Screen.SetResolution ((int)temp.system.resolution.x, (int)temp.system.resolution.y, temp.system.fullScreen);
	}

	#region Profile

	public bool IsInitalized () //just to check if it has been given the neccessary calls
	{
		return isInitialized;
	}

	public bool IsProfileLoaded (int profileListID)
	{
		// A slot counts as loaded only when it is non-null and its name is non-empty;
		// DeleteProfile blanks names rather than nulling slots, so deleted slots report false.
		// Indices outside 0 to 2 throw.
		if (profileList [profileListID] == null) {
			return false;
		} else {
			return profileList [profileListID].profileName != string.Empty;
		}
	}

	public int GetProfileCount ()
	{
		profileNames = PlayerPrefs.GetProfileNames ();
		return profileNames.Length;
	}

	/// <summary>
	/// Linear search of the freshly read name list: returns the position of the first match, so
	/// with names a, b, c asking for c gives 2; no match logs a warning and returns -1.
	/// </summary>
	public int GetProfileNameID (string name)
	{
		profileNames = PlayerPrefs.GetProfileNames ();
		int result = 0;
		bool found = false;
		foreach (string p in profileNames) {
			if (p == name) {
				found = true;
				break;
			}
			result++;
		}

		if (!found) {
			Debug.LogWarning ("Profile (" + name + ") not found!");
			return -1;
		}

		return result;
	}

	public string GetProfileName (int index)
	{
		profileNames = PlayerPrefs.GetProfileNames ();
		return profileNames [index];
	}



	public void AssignProfile (int profileListID, SaveDataProfile profile) // assign a slot to a loaded profile
	{
		// Only slot 0 updates lastUsedProfileName in Unity's PlayerPrefs, which ProfileInit reads
		// for auto login.
		if (profileListID == 0) {
			UnityEngine.PlayerPrefs.SetString ("lastUsedProfileName", profile.profileName);
		}
		profileList [profileListID] = profile;
	}

	public string GetAssignedProfileName (int index)
	{
		// Out-of-range indices return an empty string instead of throwing, as do unloaded slots.
		if (index < 0 || index >= 3) {
			return string.Empty;
		} else {
			if (IsProfileLoaded (index)) {
				return profileList [index].profileName;
			} else {					
				return string.Empty;
			}
		}
	}

	public void CreateProfile (string profileName)
	{	
		Debug.Log ("gamesavemanager creating profile");
		Debug.Log ("profilename : " + profileName);
		SaveDataProfile temp = new SaveDataProfile (); 
		temp.profileName = profileName; 
		// Writes the new profile with its default values right away, then places it in slot 0,
		// which also makes it the last used profile.
		SaveProfile (temp); 
		AssignProfile (0, temp); 
		 
	}

	public void CopyProfile (int fromProfile, int toProfile)
	{
		// Both slots then refer to the same SaveDataProfile object, so later edits through either
		// slot show in both; lastUsedProfileName is not updated here even when toProfile is 0.
		profileList [toProfile] = profileList [fromProfile];
	}

	public void DeleteProfile (int profileID)
	{
		profileNames = PlayerPrefs.GetProfileNames ();
		// profileID is a position in the freshly read name list, not a slot index.
		PlayerPrefs.DeleteProfile (profileNames [profileID]);
		for (int i = 0; i < 3; i++) //a slot holding it has no profile any more
			if (profileList [i] != null && profileList [i].profileName == profileNames [profileID])
				profileList [i].profileName = string.Empty;
	}

	public SaveDataProfile GetProfile (int playerID)
	{
		return profileList [playerID];
	}
	#endregion

	#region Save
	/// <summary>
	/// Copies a character's progress field by field into the existing profile in slot playerId, so
	/// that slot must be loaded. Arrays are copied element by element up to the MaxCount constants,
	/// leaving the slot's own array objects in place. With saveData false the change stays in
	/// memory until a later SaveProfile call writes it.
	/// </summary>
	public void SaveProfile (SaveDataCharacter c, int playerId, int charId, bool saveData = true)
	{
		profileList [playerId].character [charId].characterlevel = c.characterlevel;
		profileList [playerId].character [charId].experiencePt = c.experiencePt;

		profileList [playerId].character [charId].healthCollectCount = c.healthCollectCount;
		profileList [playerId].character [charId].supportCollectCount = c.supportCollectCount;
		profileList [playerId].character [charId].specialCollectCount = c.specialCollectCount;
		profileList [playerId].character [charId].lastElementUsed = c.lastElementUsed;
		profileList [playerId].character [charId].elementUnlocked = c.elementUnlocked;

		for (int i = 0; i < SupporterMaxCount; i++) {
			profileList [playerId].character [charId].supporterExp [i] = c.supporterExp [i];
			profileList [playerId].character [charId].supporterLevel [i] = c.supporterLevel [i];
		}

		for (int i = 0; i < ElementalMaxCount; i++) {
			profileList [playerId].character [charId].elementLevel [i] = c.elementLevel [i];
			profileList [playerId].character [charId].elementExp [i] = c.elementExp [i];
		}
                
		for (int i = 0; i < StageMaxCount; i++) {
			profileList [playerId].character [charId].stage [i].checkPtID = c.stage [i].checkPtID;
			profileList [playerId].character [charId].stage [i].supportCheckPtID = c.stage [i].supportCheckPtID;
			profileList [playerId].character [charId].stage [i].bestTime = c.stage [i].bestTime;
			profileList [playerId].character [charId].stage [i].bestCombo = c.stage [i].bestCombo;
			profileList [playerId].character [charId].stage [i].chestCollection = c.stage [i].chestCollection;
		}

		if (saveData) {
			SaveProfile (profileList [playerId]);
		}
	}

	public void SaveProfile (int id)
	{
		// Silently skips out-of-range ids and slots that are null or were blanked by
		// DeleteProfile.
		if (id < 0 || id >= 3) {
			return;
		}

		if (profileList [id] == null || profileList [id].profileName == string.Empty) {
			return;
		}

		SaveProfile (profileList [id]);
	}

	public void SaveProfile (SaveDataProfile profile)
	{
		Hashtable files = new Hashtable ();

		// PlayerPrefs is handed a new empty Hashtable before any key is set, and Flush at the end
		// stores everything under profile.profileName.
		PlayerPrefs.SetHashTable (files);
		PlayerPrefs.SetString ("profileName", profile.profileName);

		//all character dependencies
		for (int i = 0; i < 3; i++) {
			PlayerPrefs.SetInt ("characterlevel" + i, profile.character [i].characterlevel);
			PlayerPrefs.SetInt ("experiencePt" + i, profile.character [i].experiencePt);

			//collection
			PlayerPrefs.SetInt ("healthCollectCount" + i, profile.character [i].healthCollectCount);
			PlayerPrefs.SetInt ("supportCollectCount" + i, profile.character [i].supportCollectCount);
			PlayerPrefs.SetInt ("specialCollectCount" + i, profile.character [i].specialCollectCount);
			PlayerPrefs.SetInt ("lastElementUsed" + i, profile.character [i].lastElementUsed);
			PlayerPrefs.SetInt ("elementUnlocked" + i, profile.character [i].elementUnlocked);

			for (int j = 0; j < SupporterMaxCount; j++) {
				PlayerPrefs.SetInt ("supporterLevel" + i + "_" + j, profile.character [i].supporterLevel [j]);
				PlayerPrefs.SetInt ("supporterExp" + i + "_" + j, profile.character [i].supporterExp [j]);
			}

			for (int j = 0; j < ElementalMaxCount; j++) {
				PlayerPrefs.SetInt ("elementLevel" + i + "_" + j, profile.character [i].elementLevel [j]);
				PlayerPrefs.SetInt ("elementExp" + i + "_" + j, profile.character [i].elementExp [j]);
			}

			for (int j = 0; j < StageMaxCount; j++) {
				PlayerPrefs.SetInt ("checkPtID" + i + "_" + j, profile.character [i].stage [j].checkPtID);
				PlayerPrefs.SetInt ("supportCheckPtID" + i + "_" + j, profile.character [i].stage [j].supportCheckPtID);
				PlayerPrefs.SetInt ("bestTime" + i + "_" + j, profile.character [i].stage [j].bestTime);
				PlayerPrefs.SetInt ("bestCombo" + i + "_" + j, profile.character [i].stage [j].bestCombo);
				PlayerPrefs.SetInt ("chestCollection" + i + "_" + j, profile.character [i].stage [j].chestCollection);
			}
		}

		//for system 
		//sounds
		PlayerPrefs.SetFloat ("musicVol", profile.system.musicVol);
		PlayerPrefs.SetFloat ("sfxVol", profile.system.sfxVol);

		//graphics 
		PlayerPrefs.SetVector2 ("resolution", profile.system.resolution);
		PlayerPrefs.SetBool ("fullScreen", profile.system.fullScreen);
		PlayerPrefs.SetInt ("graphicQuality", profile.system.graphicQuality);
		//keyboard
		PlayerPrefs.SetInt ("keyLeft", (int)profile.system.keyboard.left);
		PlayerPrefs.SetInt ("keyRight", (int)profile.system.keyboard.right);
		PlayerPrefs.SetInt ("keyUp", (int)profile.system.keyboard.up);
		PlayerPrefs.SetInt ("keyDown", (int)profile.system.keyboard.down);
		PlayerPrefs.SetInt ("keyJump", (int)profile.system.keyboard.jump);
		PlayerPrefs.SetInt ("keyRoll", (int)profile.system.keyboard.roll);

		PlayerPrefs.SetInt ("keyAttack0", (int)profile.system.keyboard.attack0);
		PlayerPrefs.SetInt ("keyAttack1", (int)profile.system.keyboard.attack1);
		PlayerPrefs.SetInt ("keyAttack2", (int)profile.system.keyboard.attack2);
		PlayerPrefs.SetInt ("keyAttack3", (int)profile.system.keyboard.attack3);

		PlayerPrefs.SetInt ("keySupport1", (int)profile.system.keyboard.support1);
		PlayerPrefs.SetInt ("keySupport2", (int)profile.system.keyboard.support2);

		PlayerPrefs.SetInt ("keyElement1", (int)profile.system.keyboard.element1);  
		PlayerPrefs.SetInt ("keyElement2", (int)profile.system.keyboard.element2);
		PlayerPrefs.SetInt ("keyElement3", (int)profile.system.keyboard.element3);
		PlayerPrefs.SetInt ("keyElement4", (int)profile.system.keyboard.element4);

		//joystick 
		//cannot assign dpad
		//OUYA Controller button mapping
		//http://www.ouya.tv/developers/docs/unity/input/
		PlayerPrefs.SetInt ("joyJump", (int)profile.system.joystick.jump);

		PlayerPrefs.SetInt ("joyAttack0", (int)profile.system.joystick.attack0);
		PlayerPrefs.SetInt ("joyAttack1", (int)profile.system.joystick.attack1);
		PlayerPrefs.SetInt ("joyAttack2", (int)profile.system.joystick.attack2);
		PlayerPrefs.SetInt ("joyRoll", (int)profile.system.joystick.roll);
		PlayerPrefs.SetInt ("joyDash", (int)profile.system.joystick.dash);

		PlayerPrefs.SetInt ("joySupport1", (int)profile.system.joystick.support1);
		PlayerPrefs.SetInt ("joySupport2", (int)profile.system.joystick.support2);

		PlayerPrefs.SetInt ("joyElement1", (int)profile.system.joystick.element1);  
		PlayerPrefs.SetInt ("joyElement2", (int)profile.system.joystick.element2);
		PlayerPrefs.SetInt ("joyElement3", (int)profile.system.joystick.element3);
		PlayerPrefs.SetInt ("joyElement4", (int)profile.system.joystick.element4);
		PlayerPrefs.Flush (profile.profileName);
	}
	#endregion

	#region Load
	public SaveDataProfile LoadProfile (int id = -1, int profileListID = -1)
	{ 

		if (id != -1) { //id should be every slot that you select, can be player 1 player 2 or player 3
			// id indexes the cached profileNames list; if the stored profile cannot be loaded,
			// null is returned and no slot changes.
			Hashtable table = PlayerPrefs.LoadProfile (profileNames [id]);

			if (table == null) {
				return null;
			}

			// When a slot already holds a profile with this name, that same object is returned
			// without reading any keys, so unsaved in-memory changes are kept and the target slot
			// shares the object with the existing one.
			for (int i = 0; i < 3; i++) { 
				if (profileList [i] != null && profileList [i].profileName == profileNames [id]) { // if id matches the one in the already established profilelist from another index
					if (profileListID >= 0 && profileListID < 3) { //player 1 to 3
						AssignProfile (profileListID, profileList [i]);  //matching profile found;
					}
					return profileList [i];
				}
			}
		}

		// Reached with id -1, or when no slot holds the profile: builds a fresh object from the
		// keys PlayerPrefs currently holds, mirroring the keys SaveProfile writes.
		SaveDataProfile result = new SaveDataProfile ();
		result.profileName = PlayerPrefs.GetString ("profileName");

		for (int i = 0; i < 3; i++) {
			result.character [i].characterlevel = PlayerPrefs.GetInt ("characterlevel" + i);
			result.character [i].experiencePt = PlayerPrefs.GetInt ("experiencePt" + i);

			//collection
			result.character [i].healthCollectCount = PlayerPrefs.GetInt ("healthCollectCount" + i);
			result.character [i].supportCollectCount = PlayerPrefs.GetInt ("supportCollectCount" + i);
			result.character [i].specialCollectCount = PlayerPrefs.GetInt ("specialCollectCount" + i);
			result.character [i].lastElementUsed = PlayerPrefs.GetInt ("lastElementUsed" + i);
			result.character [i].elementUnlocked = PlayerPrefs.GetInt ("elementUnlocked" + i);

			for (int j = 0; j < SupporterMaxCount; j++) {
				result.character [i].supporterLevel [j] = PlayerPrefs.GetInt ("supporterLevel" + i + "_" + j);
				result.character [i].supporterExp [j] = PlayerPrefs.GetInt ("supporterExp" + i + "_" + j);
			}

			for (int j = 0; j < ElementalMaxCount; j++) {
				result.character [i].elementLevel [j] = PlayerPrefs.GetInt ("elementLevel" + i + "_" + j);
				result.character [i].elementExp [j] = PlayerPrefs.GetInt ("elementExp" + i + "_" + j);
			}

			for (int j = 0; j < StageMaxCount; j++) {
				result.character [i].stage [j].checkPtID = PlayerPrefs.GetInt ("checkPtID" + i + "_" + j);
				result.character [i].stage [j].supportCheckPtID = PlayerPrefs.GetInt ("supportCheckPtID" + i + "_" + j);
				result.character [i].stage [j].bestTime = PlayerPrefs.GetInt ("bestTime" + i + "_" + j);
				result.character [i].stage [j].bestCombo = PlayerPrefs.GetInt ("bestCombo" + i + "_" + j);
				result.character [i].stage [j].chestCollection = PlayerPrefs.GetInt ("chestCollection" + i + "_" + j);
			}
		}

		//for system 
		//sounds
		result.system.musicVol = PlayerPrefs.GetFloat ("musicVol");
		result.system.sfxVol = PlayerPrefs.GetFloat ("sfxVol");

		//graphics 
		result.system.resolution = PlayerPrefs.GetVector2 ("resolution");
		result.system.fullScreen = PlayerPrefs.GetBool ("fullScreen");
		result.system.graphicQuality = PlayerPrefs.GetInt ("graphicQuality");

		//keyboard
		result.system.keyboard.left = (KeyCode)PlayerPrefs.GetInt ("keyLeft");
		result.system.keyboard.right = (KeyCode)PlayerPrefs.GetInt ("keyRight");
		result.system.keyboard.up = (KeyCode)PlayerPrefs.GetInt ("keyUp");
		result.system.keyboard.down = (KeyCode)PlayerPrefs.GetInt ("keyDown");
		result.system.keyboard.jump = (KeyCode)PlayerPrefs.GetInt ("keyJump");
		result.system.keyboard.roll = (KeyCode)PlayerPrefs.GetInt ("keyRoll");

		result.system.keyboard.attack0 = (KeyCode)PlayerPrefs.GetInt ("keyAttack0");
		result.system.keyboard.attack1 = (KeyCode)PlayerPrefs.GetInt ("keyAttack1");
		result.system.keyboard.attack2 = (KeyCode)PlayerPrefs.GetInt ("keyAttack2");
		result.system.keyboard.attack3 = (KeyCode)PlayerPrefs.GetInt ("keyAttack3");

		result.system.keyboard.support1 = (KeyCode)PlayerPrefs.GetInt ("keySupport1");
		result.system.keyboard.support2 = (KeyCode)PlayerPrefs.GetInt ("keySupport2");

		result.system.keyboard.element1 = (KeyCode)PlayerPrefs.GetInt ("keyElement1");
		result.system.keyboard.element2 = (KeyCode)PlayerPrefs.GetInt ("keyElement2");
		result.system.keyboard.element3 = (KeyCode)PlayerPrefs.GetInt ("keyElement3");
		result.system.keyboard.element4 = (KeyCode)PlayerPrefs.GetInt ("keyElement4");

		//joystick 
		//cannot assign dpad
		//OUYA Controller button mapping
		//http://www.ouya.tv/developers/docs/unity/input/
		result.system.joystick.jump = (OuyaSDK.KeyEnum)PlayerPrefs.GetInt ("joyJump");

		result.system.joystick.attack0 = (OuyaSDK.KeyEnum)PlayerPrefs.GetInt ("joyAttack0");
		result.system.joystick.attack1 = (OuyaSDK.KeyEnum)PlayerPrefs.GetInt ("joyAttack1");
		result.system.joystick.attack2 = (OuyaSDK.KeyEnum)PlayerPrefs.GetInt ("joyAttack2");
		result.system.joystick.roll = (OuyaSDK.KeyEnum)PlayerPrefs.GetInt ("joyRoll");
		result.system.joystick.dash = (OuyaSDK.KeyEnum)PlayerPrefs.GetInt ("joyDash");

		result.system.joystick.support1 = (OuyaSDK.KeyEnum)PlayerPrefs.GetInt ("joySupport1");
		result.system.joystick.support2 = (OuyaSDK.KeyEnum)PlayerPrefs.GetInt ("joySupport2");

		result.system.joystick.element1 = (OuyaSDK.KeyEnum)PlayerPrefs.GetInt ("joyElement1");
		result.system.joystick.element2 = (OuyaSDK.KeyEnum)PlayerPrefs.GetInt ("joyElement2");
		result.system.joystick.element3 = (OuyaSDK.KeyEnum)PlayerPrefs.GetInt ("joyElement3");
		result.system.joystick.element4 = (OuyaSDK.KeyEnum)PlayerPrefs.GetInt ("joyElement4");

		// Slot numbers outside 0 to 2, including the default -1, leave every slot untouched and
		// only return the profile.
		if (profileListID >= 0 && profileListID < 3) { //player 1 to 3
			AssignProfile (profileListID, result);
		}

		return result;
	}
	#endregion
}
