/*
 * Runs a carousel of seven upgrade cards for the player who opened the screen. That player scrolls
 * with Left and Right and holds Accept to move points from the playerxp pool into the level and
 * experience save fields of the front card. Start records each slot's anchor position and scale,
 * so it must run before SetCards, which OnScreenActivate calls to place the character-specific
 * cards, apply the saved unlock count and load levels through InitXPBars. While Accept is held,
 * Update calls IncrementBar once per frame. Cancel or Menu goes through HandleSelected and
 * ProcessSelected, which close the screen on the server and mirror the selection to other peers by
 * RPC.
 */
using UnityEngine;
using System.Collections;

public class UpgradeScreen : ScreenBase {
	/// <summary>
	/// Given to the base list and to each selector in Start; OnUIButtonRelease turns a clicked item
	/// into its index in this array.
	/// </summary>
	public tk2dUIToggleControl[] menuItems;
	
	SaveDataCharacter charProfile;
	
	/// <summary>
	/// Toggled by FillUpSkillStart: selecting the same item a second time clears it instead of
	/// starting a fill.
	/// </summary>
	tk2dUIItem fillingItem;
	
	public tk2dTextMesh xptext;
	private int testExp = 10000000;

	/// <summary>
	/// Passed by reference to each card's UpdateXP, so the card can change the pool; xptext shows
	/// the value after each step.
	/// </summary>
	private int playerxp  = 10000;

	public GameObject[] charactercards;
	public GameObject[] elementalcards;

	/// <summary>
	/// Ordered like CARDTYPE, so it needs at least TOTALCARDS (7) entries; SetCards replaces
	/// entries 3 and 6.
	/// </summary>
	public UpgradeCard[] upgradecards;
	/// <summary>
	/// Filled once in Start by index; each card's currentslot picks its target anchor here.
	/// </summary>
	Vector3[] anchorpositions;
	Vector3[] anchorscales;

	/// <summary>
	/// Values 0 to 6 are indices into upgradecards, and TOTALCARDS is the card count used for array
	/// sizes and wrap-around.
	/// </summary>
	private enum CARDTYPE
	{
		DARKNESS,
		LIGHTNING,
		LEO,
		CHARACTERCARD,

		SNOW,
		ICE,
		CHARACTERELEMENT,

		TOTALCARDS
	};
	
	/// <summary>
	/// Card type at the front of the carousel; SetCards resets it to CHARACTERCARD (3) and
	/// ScrollCards moves it.
	/// </summary>
	private CARDTYPE upgradeselector;
	
	private int charID = -1;
	/// <summary>
	/// True while the scroll animation runs; HandleInputEvent ignores all input then.
	/// </summary>
	private bool updatingcards;
	/// <summary>
	/// Set when Accept is pressed and cleared when it is released, so XP flows only while the key
	/// is held.
	/// </summary>
	private bool updatingxp;	

	protected override void Awake() {
		base.Awake();
	}
	
	/// <summary>
	/// Rebuilds the carousel for the activating player's character and resets every card to its
	/// home slot.
	/// </summary>
	private void SetCards()
	{
		upgradeselector = CARDTYPE.CHARACTERCARD;
				
		//Setting up character and element cards
		charID = PlayerManager.GetInstance().GetPlayerData(activaterID).charID;

		// Swaps world position and local scale between the slot's current card and the chosen
		// card, then stores the chosen card's UpgradeCard so later loops act on it.
		SwapCard(upgradecards[3].gameObject, charactercards[charID]);
		SwapCard(upgradecards[6].gameObject, elementalcards[charID]);
		
		upgradecards[3] = charactercards[charID].GetComponent<UpgradeCard>();
		upgradecards[6] = elementalcards[charID].GetComponent<UpgradeCard>();

		// The fixed 7 matches TOTALCARDS; every card is unlocked here, and the switch below then
		// locks some of them.
		for(int i = 0; i < 7; i++)
		{
			upgradecards[i].transform.localPosition = anchorpositions[i];
			upgradecards[i].transform.localScale = anchorscales[i];
			upgradecards[i].SetLockStatus(false);
			upgradecards[i].currentslot = i;
		}

		int currentUnlock = GameSaveManager.GetInstance().GetProfile(0).character[charID].elementUnlocked;
		
		Debug.Log ("NumberOfUnlocks:" + currentUnlock);
		// For example, 1 unlocks only slot 5 (ICE), 2 adds slot 1 (LIGHTNING) and 3 adds slot 0
		// (DARKNESS); any other value keeps the all-unlocked state from the loop.
		switch(currentUnlock)
		{
		case 0:
			upgradecards[5].SetLockStatus(true);
			upgradecards[1].SetLockStatus(true);
			upgradecards[0].SetLockStatus(true);
			break;
		case 1:
			upgradecards[5].SetLockStatus(false);
			upgradecards[1].SetLockStatus(true);
			upgradecards[0].SetLockStatus(true);
			break;
		case 2:
			upgradecards[5].SetLockStatus(false);
			upgradecards[1].SetLockStatus(false);
			upgradecards[0].SetLockStatus(true);
			break;
		case 3:
			upgradecards[5].SetLockStatus(false);
			upgradecards[1].SetLockStatus(false);
			upgradecards[0].SetLockStatus(false);
			break;
		}

		InitXPBars();

	}

	/// <summary>
	/// Records anchors by index before any card moves; SetCards and ScrollCards rely on these
	/// arrays.
	/// </summary>
	protected override void Start() {
		base.Start();
		
		int upgradeCount = (int)CARDTYPE.TOTALCARDS;
		anchorpositions = new Vector3[upgradeCount];
		anchorscales = new Vector3[upgradeCount];
		
		for(int i=0;i < upgradeCount  ; ++i)
		{
			anchorpositions[i] = upgradecards[i].transform.localPosition;
			anchorscales[i] = upgradecards[i].transform.localScale;
			upgradecards[i].currentslot = i;


		}
		tk2dBtnList = menuItems;
		
		// Hides the selectors for the three player slots, the same bound that the activaterID
		// checks use.
		for (int i=0; i< 3; i++) {
			selector[i].SetList(menuItems);
			selector[i].gameObject.SetActive(false);
		}
	}
	
	protected override void OnScreenActivate() {
		ShowScreen(true);
		SetCards();
		
		if (activaterID == -1 || activaterID >= 3) {
			return;
		}

		PlayerData playerData = PlayerManager.GetInstance().GetPlayerData(activaterID);
		// The mouse is allowed only when this machine owns the player and that player uses the
		// keyboard.
		allowMouse = playerData.networkPlayer == Network.player && playerData.controlType == ControlType.Control_Keyboard;
		DisableUIMouse(!allowMouse);
		disableInput[activaterID] = false;
		UpdateStat();
	}
	
	protected override void OnScreenDeactivate() {
		ShowScreen(false);
		
		if (activaterID == -1 || activaterID >= 3) {
			return;
		}
		
		// Buffered so that peers joining later also hide this player's selector.
		GetComponent<NetworkView>().RPC("NetworkShowSelector", RPCMode.OthersBuffered, false, activaterID);
	}
	
	public override void OnScreenPause() {		
		disableInput[activaterID] = true;
		ShowScreen(false);
	}
	
	public override void OnScreenResume() {				
		disableInput[activaterID] = false;
		ShowScreen(true);
	}
	
	void Update(){
		if(updatingxp == true)
		{
			IncrementBar();
		}
	}
	
	/// <summary>
	/// Checks in order: input disabled, wrong player, and scroll animation in progress; any of
	/// these drops the event.
	/// </summary>
	public override void HandleInputEvent(int playerID, ControlType device, int joystickID, ActorInputEnum inputID, bool keypressed) {
		if (disableInput[activaterID]) {
			return;
		}
		
		if (activaterID != playerID) {
			return;
		}
		
		if(updatingcards == true){
			return;
		}

		if(keypressed) {
			Debug.Log("Key pressed");
			switch(inputID) {
			case ActorInputEnum.Input_Left:
				// Left passes true, so each card's slot moves by +1 and the selector moves by −1.
				StartCoroutine(ScrollCards(true));
				break;
			case ActorInputEnum.Input_Right:
				StartCoroutine(ScrollCards(false));
				break;
			case ActorInputEnum.Input_Accept:
					updatingxp = true;
				break;
			}
		}
		else {
			Debug.Log("Key released");
			switch (inputID) {
			case ActorInputEnum.Input_Menu:
			case ActorInputEnum.Input_Cancel:
				updatingxp = false;
				// -1 reaches case -1 in ProcessSelected, which closes the screen on the server.
				HandleSelected(-1);
				
				break;
			case ActorInputEnum.Input_Accept:
					updatingxp = false;
				break;
			}			
		}
	}
	
	[RPC]
	void HandleSelected(int id) {
		StartCoroutine(ProcessSelected(id));
		GetComponent<NetworkView>().RPC("NetworkSelectorGoTo", RPCMode.Others, activaterID, selector[activaterID].GetSelectedID());
		GetComponent<NetworkView>().RPC("WaitForFlicker", RPCMode.OthersBuffered, activaterID);
	}
	
	/// <summary>
	/// Input is blocked only for the -1 branch and enabled again before the flicker wait. After the
	/// flicker, ids 0 to 5 start a fill on the selected item and id 6 closes the screen on the
	/// server.
	/// </summary>
	IEnumerator ProcessSelected(int id) {
		disableInput[activaterID] = true;

		switch(id) {
		case -1:
			if (Network.isServer)
			{
				Debug.Log("Deactivate Screen");
				ScreenManager.GetInstance().ScreenActivate(activaterID, "UpgradeScreen", false);
			}
			break;
		}
		
		disableInput[activaterID] = false;

		
		yield return StartCoroutine( selector[activaterID].WaitForFlicker() );
		
		switch(id) {
		case 0:
		case 1:
		case 2:
		case 3:
		case 4:
		case 5:
			FillUpSkillStart(selector[activaterID].GetSelectedObject().uiItem);
			disableInput[activaterID] = false;

			break;
			
		case 6:				
			if (Network.isServer)
				ScreenManager.GetInstance().ScreenActivate(activaterID, "UpgradeScreen", false);
			break;
		default:
			disableInput[activaterID] = false;
			break;
		}
	
		yield return null;
	}
	
	[RPC]
	void NetworkDisconnect() {
		Network.Disconnect();
	}
	
	/// <summary>
	/// Reloads charProfile from the player's save data.
	/// </summary>
	void UpdateStat() {
		int charID = PlayerManager.GetInstance().GetPlayerData(activaterID).charID;
		charProfile = PlayerManager.GetInstance().GetPlayerData(activaterID).playerObject.GetCharacterSaveData();
		int[] tempExp = {charProfile.healthCollectCount, charProfile.supportCollectCount, charProfile.specialCollectCount};
	}
	
	void UpdateSkillValue(int id, int currentExp, int currentLvl) {
	}
	
	/// <summary>
	/// For example, statExp 90, increment 20 and skillExp[statLvl] 100 give 110, which rolls over
	/// to 10 at statLvl+1. At most one level is gained per call, and the extra carries over.
	/// </summary>
	void UpdateSkillProgressBar(int increment, int[] skillExp, ref int statExp, ref int statLvl, out int currentExp, out int currentLvl) {
		currentExp = statExp = statExp + increment;
		if (currentExp >= skillExp[statLvl]) {
			currentExp = statExp = statExp - skillExp[statLvl];
			statLvl = statLvl + 1;
		}
		currentLvl = statLvl;
	}
	
	/// <summary>
	/// Sets the item before OnUIButtonRelease runs, and a second call with the same item clears it.
	/// </summary>
	void FillUpSkillStart(tk2dUIItem item) {		
		if (fillingItem == item) {
			fillingItem = null;
			return;
		}
		fillingItem = item;
		OnUIButtonRelease(item);
		StartCoroutine(FillUpSkillProcess());			
	}
	
	IEnumerator FillUpSkillProcess() {
			yield return null;
	}
	
	void FillUpSkillEnd(tk2dUIItem item) {
		fillingItem = null;
	}
	
	// --- Mouse control --- //
	
	void OnUIButtonRelease(tk2dUIItem item) {
		if (!allowMouse) return;
		
		int selectionID = -1;
		for (int i=0; i<menuItems.Length; i++) {
			if (menuItems[i].uiItem == item) {
				selectionID = i;
				break;
			}
		}
		if (Network.isClient) {
			GetComponent<NetworkView>().RPC("NetworkSelectorGoTo", RPCMode.Server, activaterID, selectionID);
			GetComponent<NetworkView>().RPC("HandleSelected", RPCMode.Server, selectionID);
		}
		else {
			HandleSelected(selectionID);
		}
	}
	
	/// <summary>
	/// Exchanges world positions but local scales between the two objects.
	/// </summary>
	void SwapCard(GameObject from, GameObject to)
	{
		Vector3 temppos = from.transform.position;
		
		from.transform.position = to.transform.position;
		to.transform.position = temppos;
		
		Vector3 tempscale = from.transform.localScale;
		
		from.transform.localScale = to.transform.localScale;
		to.transform.localScale = tempscale;
	}

	/// <summary>
	/// One step per frame for the front card; the save fields used for each card type match those
	/// loaded in InitXPBars.
	/// </summary>
	void IncrementBar(){
		int temp = (int)upgradeselector;
		switch (temp){
			case (int)CARDTYPE.DARKNESS:
				upgradecards[temp].UpdateXP(ref playerxp, 
				                            ref charProfile.elementLevel[1], 
				                            ref charProfile.elementExp[1]);

				break;

			case (int)CARDTYPE.LIGHTNING:
				upgradecards[temp].UpdateXP(ref playerxp, 
				                            ref charProfile.elementLevel[2], 
				                            ref charProfile.elementExp[2]);
				break;

			case (int)CARDTYPE.LEO:
				upgradecards[temp].UpdateXP(ref playerxp, 
				                            ref charProfile.supporterLevel[0], 
				                            ref charProfile.supporterExp[0]);
				break;
			
			
			case (int)CARDTYPE.CHARACTERCARD:
				upgradecards[temp].UpdateXP(ref playerxp, 
				                            ref charProfile.characterlevel, 
				                            ref charProfile.experiencePt);
				break;

			case (int)CARDTYPE.SNOW:
				upgradecards[temp].UpdateXP(ref playerxp, 
				                            ref charProfile.supporterLevel[1], 
				                            ref charProfile.supporterExp[1]);
				break;

			case (int)CARDTYPE.ICE:
				upgradecards[temp].UpdateXP(ref playerxp, 
				                            ref charProfile.elementLevel[3], 
				                            ref charProfile.elementExp[3]);
				break;

			case (int)CARDTYPE.CHARACTERELEMENT:
				upgradecards[temp].UpdateXP(ref playerxp, 
				                            ref charProfile.elementLevel[0], 
				                            ref charProfile.elementExp[0]);

				break;
		}
		xptext.text = "Current Level " + playerxp;
	}

	/// <summary>
	/// Loads each card's level and experience from the same save fields that IncrementBar later
	/// changes.
	/// </summary>
	void InitXPBars()
	{
		charProfile = PlayerManager.GetInstance().GetPlayerData(activaterID).playerObject.GetCharacterSaveData();
		
		upgradecards[0].SetLevelInfo(charProfile.elementLevel[1], charProfile.elementExp[1]);
		upgradecards[1].SetLevelInfo(charProfile.elementLevel[2], charProfile.elementExp[2]);
		upgradecards[5].SetLevelInfo(charProfile.elementLevel[3], charProfile.elementExp[3]);
		
		upgradecards[2].SetLevelInfo(charProfile.supporterLevel[0], charProfile.supporterExp[0]);
		upgradecards[4].SetLevelInfo(charProfile.supporterLevel[1], charProfile.supporterExp[1]);
		
		upgradecards[3].SetLevelInfo(charProfile.characterlevel, charProfile.experiencePt);
		upgradecards[6].SetLevelInfo(charProfile.elementLevel[0], charProfile.elementExp[0]);
		
		xptext.text = "Current Level " + playerxp;
	}

	/// <summary>
	/// Moves every card one slot over, updates the selector with wrap-around, and animates the
	/// cards toward their new anchors.
	/// </summary>
	IEnumerator ScrollCards(bool leftinput)
	{
		if(!updatingcards)
		{
			updatingcards = true;
			
			int tempslot = leftinput ? 1 : -1;
			
			for(int i = 0; i < (int)CARDTYPE.TOTALCARDS; i++)
			{
				upgradecards[i].ScrollCards(tempslot);
			}
			
			// For example, Left from DARKNESS (0) gives -1, which wraps to CHARACTERELEMENT (6);
			// Right from 6 gives 7, which wraps to DARKNESS.
			upgradeselector -= (tempslot);
			upgradeselector  = ((CARDTYPE)((int)upgradeselector) >= CARDTYPE.TOTALCARDS) ? 0 : upgradeselector;
			upgradeselector = ((CARDTYPE)((int)upgradeselector) < 0 ) ? CARDTYPE.TOTALCARDS-1 : upgradeselector;
			
			float lerptime = 1f;
			float timeelapsed = 0f;
			while(timeelapsed < lerptime)
			{
				// Steps by fixedDeltaTime, not frame time, so the animation always takes the same
				// number of frames; with 0.02 that is 10. At percent 1 the last Lerp lands exactly
				// on the anchor.
				timeelapsed += Time.fixedDeltaTime * 5f;
				
				float percent = timeelapsed / lerptime;  
				
				for(int i = 0; i < (int)CARDTYPE.TOTALCARDS; i++)
				{
					upgradecards[i].transform.localPosition = Vector3.Lerp(upgradecards[i].transform.localPosition, anchorpositions[upgradecards[i].currentslot], percent);
					upgradecards[i].transform.localScale = Vector3.Lerp(upgradecards[i].transform.localScale, anchorscales[upgradecards[i].currentslot], percent);
				}
				
				yield return new WaitForEndOfFrame();
			}
			
			updatingcards = false;
		}
		
		yield return null;
}

}
