/*
 * Pauses the game for the player who opened it and lets that player move a highlight over the menu
 * entries with keyboard, controller or mouse, then resume, open options, or leave the stage after
 * a confirmation box. Activation freezes time and shows the activating player's selector, and
 * deactivation restores time and tells other peers to hide it. Highlight changes are mirrored to
 * other peers through NetworkView RPCs. A chosen entry runs through a coroutine that disables
 * input, waits for the selector's flicker, then acts; the resume and options switches are made
 * only on the server.
 */
using System.Collections;
using UnityEngine;

public class PauseScreen : ScreenBase {
    public tk2dUIToggleControl[]    menuItems;
    
    /// <summary>
    /// Set back to true on deactivation; the first key-release event after that is dropped, so a
    /// release straight after opening (such as of the Menu button) is not taken as a close request.
    /// </summary>
    private bool isFirstInput = true;
    
    protected override void Start() {
        base.Start();
        tk2dBtnList = menuItems;
        // One selector per player ID 0 to 2; each shares the menuItems list and starts hidden
        // until its player opens the screen.
        for (int i = 0; i<3; i++) {
            selector[i].SetList(menuItems);
            selector[i].gameObject.SetActive(false);
        }
    }
    
    protected override void OnScreenActivate() {
        ShowScreen(true);
        // An activaterID of -1 or 3 and above has no selector, so the screen is only shown; time
        // keeps running and no input flag is touched.
        if (activaterID == -1 || activaterID >= 3) return;
        
        selector[activaterID].gameObject.SetActive(true);    
        SelectItem(0, selector[activaterID]);
        
        PlayerData player = PlayerManager.GetInstance().GetPlayerData(activaterID);
        // Mouse use is allowed only when the activating player is on this machine and uses the
        // keyboard; otherwise mouse input on the UI is turned off.
        allowMouse = player.networkPlayer == Network.player && player.controlType == ControlType.Control_Keyboard;
        DisableUIMouse(!allowMouse);
        
        Time.timeScale = 0;
        disableInput[activaterID] = false;
    }
    
    protected override void OnScreenDeactivate() {
        ShowScreen(false);
        if (activaterID == -1 || activaterID >= 3) return;
        
        selector[activaterID].gameObject.SetActive(false);
        // Buffered, so peers that join later also receive the hide call.
        GetComponent<NetworkView>().RPC("NetworkShowSelector", RPCMode.OthersBuffered, false, activaterID);
        
        Time.timeScale = 1;
        isFirstInput = true;
    }
    
    public override void OnScreenPause() {
        disableInput[activaterID] = true;
        ShowScreen(false);
    }
    
    public override void OnScreenResume() {
        disableInput[activaterID] = false;
        ShowScreen(true);
    }
    
    public override void HandleInputEvent (int playerID, ControlType device, int joystickID, ActorInputEnum inputID, bool keypressed) {
        // Events from every player arrive here; while the activating player's input is disabled
        // (during a selection, or while another screen is paused on top) all of them are ignored.
        if (disableInput[activaterID]) return;
       
        
        // This release check runs before the player check, so a release from any player can
        // consume the first-input flag.
        if (isFirstInput && !keypressed) {
            isFirstInput = false;
            return;
        }
        
        if (activaterID != playerID) return;
        
        // Up, Down and Accept act on press; Menu and Cancel act on release.
        if (keypressed) {
            switch (inputID) {
            case ActorInputEnum.Input_Up:
                selector[activaterID].GoUp();
                Debug.Log("GO UP");
                GetComponent<NetworkView>().RPC("NetworkSelectorGoTo", RPCMode.Others, activaterID, selector[activaterID].GetSelectedID());
                break;
            case ActorInputEnum.Input_Down:
                selector[activaterID].GoDown();
                Debug.Log("GO DOWN");
                GetComponent<NetworkView>().RPC("NetworkSelectorGoTo", RPCMode.Others, activaterID, selector[activaterID].GetSelectedID());
                break;
            case ActorInputEnum.Input_Accept:
                HandleSelected(selector[activaterID].GetSelectedID());
                break;
            }
        }
        else {
            switch (inputID) {
            case ActorInputEnum.Input_Menu:
            case ActorInputEnum.Input_Cancel:
                // Menu or Cancel moves the highlight to entry 0 and selects it, which resumes the
                // game.
                selector[activaterID].GoTo(0);
                GetComponent<NetworkView>().RPC("NetworkSelectorGoTo", RPCMode.Others, activaterID, selector[activaterID].GetSelectedID());
                HandleSelected(0);
                break;
            }
        }
    }
    
    /// <summary>
    /// Exposed as an RPC so a client can ask the server to run a selection; it also pushes the
    /// current highlight and a buffered flicker to the other peers.
    /// </summary>
    [RPC]
    private void HandleSelected (int id) {
        StartCoroutine(ProcessSelected(id));
        GetComponent<NetworkView>().RPC("NetworkSelectorGoTo", RPCMode.Others, activaterID, selector[activaterID].GetSelectedID());
        GetComponent<NetworkView>().RPC("WaitForFlicker", RPCMode.OthersBuffered, activaterID);
    }
    
    /// <summary>
    /// Entry 0 resumes, 1 opens options on top of this screen, 2 asks to confirm leaving the stage.
    /// Input is not turned back on here; OnScreenResume and OnScreenActivate do that.
    /// </summary>
    private IEnumerator ProcessSelected (int id) {
        disableInput[activaterID] = true;
        yield return StartCoroutine(selector[activaterID].WaitForFlicker());
        
        switch (id) {
        case 0:
            if (Network.isServer) ScreenManager.GetInstance().ScreenActivate(activaterID, "PauseScreen", false);
            break;
        case 1:
            if (Network.isServer) ScreenManager.GetInstance().ScreenActivate(activaterID, "OptionScreen", true);
            break;
        case 2:
            MessageBox mb = (MessageBox)ScreenManager.GetInstance().ScreenActivate(activaterID, "MessageBox", true);
            mb.SetMessageTitleExitStage();
            
            // Polls once per frame until the message box is gone, then reads the player's answer
            // from ScreenManager.
            while (ScreenManager.GetInstance().mbExist) {
                yield return new WaitForEndOfFrame();
            }
            
            if (ScreenManager.GetInstance().mbAccept) {
                ScreenManager.GetInstance().ScreenActivate(activaterID, "PauseScreen", false);
                // If the activating player is on this machine it disconnects locally; otherwise
                // that player's peer is told to disconnect through NetworkDisconnect.
                if (Network.player == PlayerManager.GetInstance().GetPlayerData(activaterID).networkPlayer) {
                    Network.Disconnect();
                }
                else {
                    GetComponent<NetworkView>().RPC("NetworkDisconnect", PlayerManager.GetInstance().GetPlayerData(activaterID).networkPlayer);
                }
            }
            break;
        }
    }
    
    [RPC]
    private void NetworkDisconnect() {
        Network.Disconnect();
    }
    
    private void OnUIButtonRelease (tk2dUIItem item) {
        if (!allowMouse) return;
        
        // A click on an entry that is not highlighted only moves the highlight; a click on the
        // highlighted entry selects it.
        if (selector[activaterID].GetSelectedObject().uiItem != item) {
            selector[activaterID].GoTo(item.GetComponent<tk2dUIToggleControl>());
            GetComponent<NetworkView>().RPC("NetworkSelectorGoTo", RPCMode.Others, activaterID, selector[activaterID].GetSelectedID());
        }
        else {
            int index = -1;
            for (int i=0; i<menuItems.Length; ++i) {
                if (menuItems[i].uiItem == item) {
                    index = i;
                    break;
                }
            }
            
            // A client sends both the highlight and the selection to the server, which runs the
            // selection; the server handles it directly.
            if (Network.isClient) {
                GetComponent<NetworkView>().RPC("NetworkSelectorGoTo", RPCMode.Server, activaterID, index);
                GetComponent<NetworkView>().RPC("HandleSelected", RPCMode.Server, index);
            }
            else HandleSelected(index);
        }
    }
}
