/*
 * Passes the DialogueInfo components on this object, in the order GetComponents returns them, to
 * the cutscene dialogue screen. This happens when a player enters or when Activate runs on the
 * server. The screen is handed this trigger and reads entries through GetNextDialogue and
 * GetCurrentDialogue. Complete restores player control if it was taken and activates the next
 * event.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CutsceneDialogueTrigger : EventInterface
{
	private List<DialogueInfo> dialogueList;
	
	int countLeft;
	public bool overrideControl = true;
	/// <summary>
	/// At -1 nothing has been read yet; GetNextDialogue moves it to 0 before reading.
	/// </summary>
	int index = -1;
	
	void Awake()
	{
		if (dialogueList == null)
		{
			dialogueList = new List<DialogueInfo>();
		}
		else
		{
			dialogueList.Clear();
		}
		
		DialogueInfo[] childList = GetComponents<DialogueInfo>();
		for (var i=0; i<childList.Length; i++)
		{
			dialogueList.Add(childList[i]);
		}
		
		countLeft = dialogueList.Count;
		
		index = -1;
	}
	
	// Use this for initialization
	void Start () {
	}
		
	protected void OnDrawGizmos()
	{
	}
	
	public override void Activate()
	{
		if (!Network.isServer) return;
		
		isActivated = true;
		StartCoroutine (HandleDialogue());	
	}
		
	void OnTriggerEnter (Collider other)
	{
		if (other.CompareTag("Player") && !isActivated)
		{
			isActivated = true;
			StartCoroutine (HandleDialogue());	
		}
	}
	
	public IEnumerator HandleDialogue()
	{
		// Players are frozen only when overrideControl is false.
		if (!overrideControl)
			PlayerManager.GetInstance().DisableAllPlayersControl(true);
		
		CutSceneDialogueScreen screen = ScreenManager.GetInstance().ScreenActivate(-1, "CutSceneDialogueScreen", true) as CutSceneDialogueScreen;
		screen.SetDialogueSourceTrigger(this);
		screen.StartDialogue();
		yield return null;
	}
	
	public DialogueInfo GetNextDialogue()
	{
		countLeft--;
		index++;
		
		// Gives null once past the last entry: with two dialogues, the third call returns null.
		return index<dialogueList.Count ? dialogueList[index] : null;
	}
	
	public DialogueInfo GetCurrentDialogue()
	{
		return index < dialogueList.Count? dialogueList[index] : null;
	}
	
	public void Complete()
	{
		if (!overrideControl)
			PlayerManager.GetInstance().DisableAllPlayersControl(false);
		
		ActivateNextEvent();
	}
}
