/*
 * Runs a two-portrait cutscene dialogue screen. Activating it lowers the music to a quarter of its
 * level, hides the HUD and resets the paging state. Accept and down inputs, and cancel or menu
 * releases, are broadcast as RPCs, so every peer runs the same step. An accept step pulls the next
 * DialogueInfo from the shared DialogueSource trigger, splits its text into pages sized to the
 * text mesh, and shows that speaker on the left or right, with an optional voice clip. Cancel, or
 * running out of dialogue, deactivates the screen: the music fades back up, the HUD returns and
 * the trigger is told it completed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

public class CutSceneDialogueScreen : ScreenBase
{
    public GameObject characterLeft;
    public GameObject characterLeftName;
    public GameObject characterLeftText;
    public GameObject characterLeftArrow;
    public GameObject characterRight;
    public GameObject characterRightName;
    public GameObject characterRightText;
    public GameObject characterRightArrow;

    /// <summary>
    /// When true, local accept and down presses are not broadcast; cancel and menu still are.
    /// Deactivation clears it.
    /// </summary>
    private bool autoMode = false;

    /// <summary>
    /// Music volume captured on activation; deactivation fades back up to this value.
    /// </summary>
    private float originalBgmVolume = 1.0f;

    private bool isActivated = false;

    private bool dialogueStarted = false;
    private bool dialogueEnded = false;
    private bool dialogueContentLoaded = false;

    private float timeSinceStart = 0.0f;
    private string dialogueFileName;

    private AudioSource dialogueSpeech = null;
    private float dialogueDelayedStartTime = 0.0f;

    private int dialogueIndex = 0;
    /// <summary>
    /// Index of the page shown on each side. PackMessage resets it to 0, and MoreDialogue advances
    /// it but clamps it to the last page.
    /// </summary>
    private int packmessageLeftIndex = 0;
    private int packmessageRightIndex = 0;
    /// <summary>
    /// Pages built by PackMessage, each at most the text mesh's maxChars characters long.
    /// </summary>
    private List<string> packmessagesLeft = null;
    private List<string> packmessagesRight = null;

    private DialogueContainer dialogueCollection = null;

    private CutsceneDialogueTrigger dialogueSource = null;

    public CutsceneDialogueTrigger DialogueSource
    {
        get { return dialogueSource; }
        set { dialogueSource = value; }
    }

    protected override void Awake() {
        base.Awake();

        // The lists are created here so they exist even if a dialogue method runs before
        // OnScreenActivate.
        if (packmessagesLeft == null) packmessagesLeft = new List<string>();
        else packmessagesLeft.Clear();

        if (packmessagesRight == null) packmessagesRight = new List<string>();
        else packmessagesRight.Clear();

    }

    protected override void Start()
    {
        base.Start();
    }

    protected override void OnScreenActivate() {
        ShowScreen(true);

        // Discards dialogues loaded for a previous run.
        if (dialogueCollection != null)
            dialogueCollection.dialogues.Clear();

        if (packmessagesLeft == null)
            packmessagesLeft = new List<string>();
        else
            packmessagesLeft.Clear();

        if (packmessagesRight == null)
            packmessagesRight = new List<string>();
        else
            packmessagesRight.Clear();

        packmessageLeftIndex = 0;
        packmessageRightIndex = 0;

        // Both portraits stay hidden until HandleDialogue shows the first speaker.
        DisplayPortrait(false, false);
        dialogueEnded = false;
        dialogueStarted = false;

        //record the original bgm level
        originalBgmVolume = SoundManager.GetMusicVolume();

        //the time to start the dialogue sequence
        dialogueDelayedStartTime = 0.0f;

        dialogueContentLoaded = false;

        dialogueIndex = 0;

        // Example: music at 0.8 fades to 0.2. ManageBGMVolume lowers it by Time.deltaTime each
        // frame, so the fade takes about 0.6 seconds.
        float adjustToVol = originalBgmVolume * 0.25f;
        StartCoroutine(ManageBGMVolume(adjustToVol, false));

        //hide the HUD
        InGameManager.GetInstance().HideHUDs();

        isActivated = true;
    }

    protected override void OnScreenDeactivate() {
        ShowScreen(false);
        isActivated = false;
        autoMode = false;

        StopDialogueSpeech();

        // Stops any fade-down still in progress, so it cannot work against the fade-up started on
        // the next line.
        StopAllCoroutines();
        StartCoroutine(ManageBGMVolume(originalBgmVolume, true));

        if (InGameManager.GetInstance()) {
            InGameManager.GetInstance().ShowHUDs();
        }

        DisplayPortrait(false, false);
        ResetPortraitOffset();

        if (packmessagesLeft != null) packmessagesLeft.Clear();
        if (packmessagesRight != null) packmessagesRight.Clear();

        packmessageLeftIndex = 0;
        packmessageRightIndex = 0;

        // The trigger is notified only after the screen state has been reset.
        if (DialogueSource) DialogueSource.Complete();
    }

    public override void OnScreenPause() {
        ShowScreen(false);
    }

    public override void OnScreenResume() {
        ShowScreen(true);
    }

    public override void HandleInputEvent(int playerID, ControlType device, int joystickID, ActorInputEnum inputID, bool keypressed) {
        // Accept and down act on press; cancel and menu act on release. Each is sent with
        // RPCMode.All, so this peer runs HandleSelected too. The ids are 0 for the next line, 1
        // for the next page and -1 to close.
        if (keypressed) {
            switch (inputID) {
                case ActorInputEnum.Input_Accept:
                    if(autoMode == false)
                        GetComponent<NetworkView>().RPC("HandleSelected", RPCMode.All, 0);
                    break;
                case ActorInputEnum.Input_Down:
                    if(autoMode == false)
                        GetComponent<NetworkView>().RPC("HandleSelected", RPCMode.All, 1);
                    break;
            }
        } else {
            switch (inputID) {
                case ActorInputEnum.Input_Menu:
                case ActorInputEnum.Input_Cancel:
                    GetComponent<NetworkView>().RPC("HandleSelected", RPCMode.All, -1);
                    break;
            }
        }
    }

    [RPC]
    private void HandleSelected(int id) {
        StartCoroutine(ProcessSelected(id));
    }

    private IEnumerator ProcessSelected(int id) {
        switch (id) {
            case 0:
                StartCoroutine(HandleDialogue());
                break;
            case 1:
                MoreDialogue();
                break;
            case -1:
                // Only the server or an offline game deactivates the screen; on a connected client
                // the -1 step does nothing.
                if (Network.isServer || Network.peerType == NetworkPeerType.Disconnected) {
                    ScreenManager.GetInstance().ScreenActivate(-1, "CutSceneDialogueScreen", false);
                }
                break;
        }

        yield break;
    }

    public void SetAutoMode(bool auto) {
        autoMode = auto;
    }

    /// <summary>
    /// Puts both portraits back at local y 0. This undoes SetPortraitOffset, which adds to y, so
    /// HandleDialogue calls this before each new offset.
    /// </summary>
    public void ResetPortraitOffset() {
        if(characterLeft) {
            Vector3 pos = characterLeft.transform.localPosition;
            pos.y = 0.0f;
            characterLeft.transform.localPosition = pos;
        }
        if(characterRight) {
            Vector3 pos = characterRight.transform.localPosition;
            pos.y = 0.0f;
            characterRight.transform.localPosition = pos;
        }
    }

    /// <summary>
    /// Adds to the current y rather than setting it, so offsets stack without a reset in between.
    /// Example: an offset of 0.5 applied twice from 0 gives 1.
    /// </summary>
    public void SetPortraitOffset(float oly, float ory) {
        if(characterLeft) {
            Vector3 pos = characterLeft.transform.localPosition;
            pos.y += oly;
            characterLeft.transform.localPosition = pos;
        }
        if(characterRight) {
            Vector3 pos = characterRight.transform.localPosition;
            pos.y += ory;
            characterRight.transform.localPosition = pos;
        }
    }

    public void DisplayPortrait(bool contextLeftVisibility, bool contextRightVisibility) {
        if(characterLeft) characterLeft.SetActive(contextLeftVisibility);
        if(characterRight) characterRight.SetActive(contextRightVisibility);
    }

    private void UpdateContextLeft(string characterName, string message) {
        if (characterLeftText) {
            tk2dTextMesh tm = characterLeftText.GetComponentInChildren<tk2dTextMesh>();
            if (tm) {
                tm.text = message;

                // update indication arrow
                bool arrowvisibility = false;
                // The arrow shows only while a later page exists. Example: with 3 pages, index 1
                // gives 1+1<3, so the arrow shows; at index 2 it hides.
                if (packmessagesLeft.Count > 0 &&
                    packmessageLeftIndex + 1 < packmessagesLeft.Count) {
                    arrowvisibility = true;
                }

                if (characterLeftArrow)
                {
                    characterLeftArrow.GetComponent<MeshRenderer>().enabled = arrowvisibility;
                }
            }

            // Sprites change only for a real character; None keeps the previous name plate and
            // portrait. The portrait sprite is the lower-cased character name, and the name plate
            // adds "_name".
            if (characterName != DialogueInfo.DialogueCharacter.None.ToString()) {
                tk2dSprite tk = characterLeftName.GetComponentInChildren<tk2dSprite>();
                if (tk) {
                    tk.SetSprite(characterName.ToLower() + "_name");
                }

                tk = characterLeft.GetComponent<tk2dSprite>();
                if (tk) {
                    tk.SetSprite(characterName.ToLower());
                }
            }
        }
    }

    /// <summary>
    /// Same steps as UpdateContextLeft, applied to the right-hand text, arrow, name plate and
    /// portrait.
    /// </summary>
    private void UpdateContextRight(string characterName, string message) {
        if (characterRightText) {
            tk2dTextMesh tm = characterRightText.GetComponentInChildren<tk2dTextMesh>();
            if (tm) {
                tm.text = message;

                // update indication arrow
                bool arrowvisibility = false;
                if (packmessagesRight.Count > 0 &&
                    packmessageRightIndex + 1 < packmessagesRight.Count) {
                    arrowvisibility = true;
                }

                if (characterRightArrow)
                {
                    characterRightArrow.GetComponent<MeshRenderer>().enabled = arrowvisibility;
                }
               
            }

            if (characterName != DialogueInfo.DialogueCharacter.None.ToString()) {
                tk2dSprite tk = characterRightName.GetComponentInChildren<tk2dSprite>();
                if (tk) {
                    tk.SetSprite(characterName.ToLower() + "_name");
                }

                tk = characterRight.GetComponent<tk2dSprite>();
                if (tk) {
                    tk.SetSprite(characterName.ToLower());
                }
            }
        }
    }

    /// <summary>
    /// Fills both sides at once from a Dialogue record, whereas HandleDialogue fills only the
    /// speaking side.
    /// </summary>
    private void UpdateDialogue(Dialogue dialogue) {
        UpdateContextLeft(dialogue.characterLeftName, dialogue.portraitLeftMessage);
        UpdateContextRight(dialogue.characterRightName, dialogue.portraitRightMessage);
    }

    public void LoadDialogueFile(string fileName) {
        dialogueFileName = fileName;
        StartCoroutine("LoadDialogueContent");
    }

    private IEnumerator LoadDialogueContent() {
        // The whole load runs in the coroutine's first step, before it finishes.
        dialogueCollection = DialogueContainer.Load(dialogueFileName);
        dialogueContentLoaded = true;
        yield break;
    }

    [RPC]
    public void SetDialogueSource(string triggerName) {
        GameObject go = GameObject.Find(triggerName);
        if (go) {
            DialogueSource = go.GetComponent<CutsceneDialogueTrigger>();
        }
    }

    public void SetDialogueSourceTrigger(CutsceneDialogueTrigger trigger) {
        // AllBuffered replays the trigger's name to peers that join later. Each peer then resolves
        // DialogueSource to the scene object of that name through GameObject.Find.
        GetComponent<NetworkView>().RPC("SetDialogueSource", RPCMode.AllBuffered, trigger.name);
    }

    public void StartDialogue() {
        // Buffered for all peers; each one runs HandleDialogue and shows the first line.
        GetComponent<NetworkView>().RPC("HandleDialogue", RPCMode.AllBuffered);
    }

    public void StopDialogueSpeech() {
    }

    /// <summary>
    /// Moves the music volume toward targetVolume by Time.deltaTime each frame, one full unit per
    /// second, in the direction set by increment. It stops within 0.01 of the target or once past
    /// it, then snaps to the exact target. If the volume already lies on the far side of the
    /// target, the loop is skipped and the volume just snaps.
    /// </summary>
    private IEnumerator ManageBGMVolume(float targetVolume, bool increment) {
        float bgmVolume = SoundManager.GetMusicVolume();

        float delta = Mathf.Abs(bgmVolume - targetVolume);

        while (delta > 0.01f && (increment ? bgmVolume < targetVolume : bgmVolume > targetVolume)) {
            if (increment)
                bgmVolume += Time.deltaTime;
            else
                bgmVolume -= Time.deltaTime;

            SoundManager.SetMusicVolume(bgmVolume);
            delta = Mathf.Abs(bgmVolume - targetVolume);
            yield return new WaitForEndOfFrame();
        }

        SoundManager.SetMusicVolume(targetVolume);
    }

    /// <summary>
    /// Moves both page indices forward, clamped to the last page, so repeated down presses stay on
    /// the final page. Only the current speaker's side is redrawn.
    /// </summary>
    private void MoreDialogue() {
        packmessageLeftIndex += 1;
        packmessageRightIndex += 1;
        if (packmessageLeftIndex >= packmessagesLeft.Count)
            packmessageLeftIndex = packmessagesLeft.Count - 1;
        if (packmessageRightIndex >= packmessagesRight.Count)
            packmessageRightIndex = packmessagesRight.Count - 1;

        // GetCurrentDialogue rereads the line HandleDialogue last fetched; it does not advance the
        // sequence.
        DialogueInfo dialogue = DialogueSource.GetCurrentDialogue();
        if (dialogue) {
            if (dialogue.PositionInScreen == DialogueInfo.DialoguePosition.Left) {
                UpdateContextLeft(dialogue.Character.ToString(), packmessagesLeft[packmessageLeftIndex]);
            } else {
                UpdateContextRight(dialogue.Character.ToString(), packmessagesRight[packmessageRightIndex]);
            }
        }
    }

    [RPC]
    private IEnumerator HandleDialogue() {
        // On the server a step runs only once DialogueSource is set; other peers always proceed.
        bool proceed = Network.isServer ? DialogueSource != null : true;

        if (proceed) {
            // Hiding both portraits and clearing offsets first stops the previous speaker's side
            // and position from carrying over.
            DisplayPortrait(false, false);
            ResetPortraitOffset();

            // A null result means the sequence is finished, and the screen closes through
            // DialogueEnd.
            DialogueInfo dialogue = DialogueSource.GetNextDialogue();
            if (dialogue) {
                if (dialogue.PositionInScreen == DialogueInfo.DialoguePosition.Left) {
                    SetPortraitOffset(dialogue.OffsetY, 0.0f);
                    DisplayPortrait(true, false);
                    // The empty string empties the silent side's pages, so only the speaker's side
                    // has text. The speaker's first page is shown, since PackMessage reset its
                    // index to 0.
                    PackMessage(dialogue.Text, string.Empty);

                    UpdateContextLeft(dialogue.Character.ToString(), packmessagesLeft[packmessageLeftIndex]);
                    PlaySpeech(dialogue.Audio);
                } else {
                    SetPortraitOffset(0.0f, dialogue.OffsetY);
                    DisplayPortrait(false, true);
                    PackMessage(string.Empty, dialogue.Text);

                    UpdateContextRight(dialogue.Character.ToString(), packmessagesRight[packmessageRightIndex]);
                    PlaySpeech(dialogue.Audio);
                }
            } else {
                DialogueEnd();
            }
        }

        yield return null;
    }

    private void PlaySpeech(AudioClip audioClip) {
        // Speech is played at the main camera's position.
        CameraController cc = InGameManager.GetInstance().GetCamController("main");
        Vector3 pos = cc.transform.position;

        // Any clip still playing is stopped, even when the new line has no audio.
        if (dialogueSpeech) {
            dialogueSpeech.Stop();
        }

        if (audioClip != null) {
            dialogueSpeech = SoundManager.PlayAudio(audioClip, pos, false);
        }
    }

    private IEnumerator ProcessSpeech(AudioSource audioSource, AudioClip audioClip) {
        yield return null;
    }

    /// <summary>
    /// Splits each string into consecutive chunks of its text mesh's maxChars characters and resets
    /// that side's page index. Example: maxChars 40 and a 95-character string give pages of 40, 40
    /// and 15 characters. An empty string yields no pages.
    /// </summary>
    private void PackMessage(string s1, string s2) {
        if (characterLeftText) {
            packmessageLeftIndex = 0;
            packmessagesLeft.Clear();

            tk2dTextMesh tm = characterLeftText.GetComponentInChildren<tk2dTextMesh>();

            int len = s1.Length;

            int i = 0;
            while (i < len) {
                int ln = (len - i > tm.maxChars) ? tm.maxChars : len - i;
                string s = s1.Substring(i, ln);
                packmessagesLeft.Add(s);
                i += tm.maxChars;
            }
        }

        if(characterRightText) {
            packmessageRightIndex = 0;
            packmessagesRight.Clear();

            tk2dTextMesh tm = characterRightText.GetComponentInChildren<tk2dTextMesh>();

            int len = s2.Length;

            int i = 0;
            while (i < len) {
                int ln = (len - i > tm.maxChars) ? tm.maxChars : len - i;
                string s = s2.Substring(i, ln);
                packmessagesRight.Add(s);
                i += tm.maxChars;
            }
        }
    }

    /// <summary>
    /// Closes through the local -1 path rather than an RPC, so each peer that reaches the end runs
    /// it itself. Only the server or an offline game then actually deactivates the screen.
    /// </summary>
    private void DialogueEnd() {
        if (dialogueSpeech) {
            dialogueSpeech.Stop();
        }

        HandleSelected(-1);
    }
}
