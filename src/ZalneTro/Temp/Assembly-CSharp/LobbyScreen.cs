/*
 * Shows game hosts from the master server in up to eight lobby slots and lets the player join or
 * leave a host, refresh the connection, or go back to the menu. A HostListReceived event fills
 * hostDataList and the slot labels. Key presses and button releases go through HandleSelected into
 * the ProcessSelected coroutine, which sends the slot id to connecting, refreshing or leaving. The
 * flag disableInput[0] is shared by these paths and blocks input while a selection is being
 * handled. While the screen is active, UpdateConnection runs on a repeating timer.
 */
using UnityEngine;
using System.Collections;

public class LobbyScreen : ScreenBase
{
    private HostData connectedHost;
    /// <summary>
    /// Slot index matches button ids 0 to 7 in ProcessSelected; a null entry marks an empty slot.
    /// </summary>
    private HostData[]  hostDataList = new HostData[0x8];

    protected override void Start()
    {
        base.Start();
        if (Time.timeScale != 1f)
        {
            Time.timeScale = 1f;
        }
        this.SelectItem(this.currentSelectedId, null);
        this.allowMouse = true;
    }

    private void OnMasterServerEvent(MasterServerEvent msEvent)
    {
        // Only a host list reply triggers a redraw; every other master server event is ignored.
        if (MasterServerEvent.HostListReceived == msEvent)
        {
            this.UpdateHostList();
        }
    }

    private void UpdateHostList()
    {
        tk2dTextMesh descriptionTextMesh;
        HostData[] hostDataArray = MasterServer.PollHostList();
        int index = 0;
        foreach (HostData hostsData in hostDataArray)
        {
            // NAT hosts are skipped and at most eight hosts are kept, so index only counts
            // accepted hosts and the filled slots stay contiguous from 0.
            if (!hostsData.useNat && index < this.hostDataList.Length)
            {
                descriptionTextMesh = (this.tk2dBtnList[index] as tk2dUIToggleControl).descriptionTextMesh;
                this.hostDataList[index] = hostsData;
                index++;
                // The label reads Full only when playerLimit is exactly 1, so a host with
                // playerLimit 4 shows Available.
                string str = (hostsData.playerLimit == 1) ? "Full" : "Available";
                descriptionTextMesh.text = hostsData.gameType + "\n";
                descriptionTextMesh.text = descriptionTextMesh.text + hostsData.gameName + "\n" + str;
                // A host counts as connected when only the first entry of its ip array matches the
                // connected host's first entry.
                if ((this.connectedHost != null) && (this.connectedHost.ip[0] == hostsData.ip[0]))
                {
                    descriptionTextMesh.text = descriptionTextMesh.text + "\n(Connected!)";
                }
                if (hostsData.useNat)
                {
                    descriptionTextMesh.text = descriptionTextMesh.text + "\nNAT";
                }
                descriptionTextMesh.Commit();
            }
        }
        // Slots after the last filled one are blanked and their data nulled, and the final two
        // buttons are left alone. For example, with ten buttons and three accepted hosts, slots 3
        // to 7 are cleared.
        for (int i = index; i < (this.tk2dBtnList.Length - 2); i++)
        {
            descriptionTextMesh = (this.tk2dBtnList[i] as tk2dUIToggleControl).descriptionTextMesh;
            descriptionTextMesh.text = "--Empty--";
            this.hostDataList[i] = null;
        }
    }

    private void UpdateConnection()
    {
        ConnectionManager.GetInstance().RefreshHost();
    }

    /// <summary>
    /// Returns false only for an empty slot. Otherwise it connects when nothing is connected,
    /// disconnects when the same host is chosen again, and disconnects before connecting when a
    /// different host is chosen.
    /// </summary>
    private bool HandleGameConnection(int id)
    {
        if (this.hostDataList[id] == null)
        {
            Debug.LogWarning("No connection for room " + id);
            return false;
        }
        HostData item = this.hostDataList[id];
        if (this.connectedHost == null)
        {
            this.connectedHost = item;
            Network.Connect(item);
            ConnectionManager.GetInstance().RefreshHost();
        }
        else if (this.connectedHost.ip[0] == item.ip[0])
        {
            this.connectedHost = null;
            ConnectionManager.GetInstance().Disconnect();
        }
        else
        {
            ConnectionManager.GetInstance().Disconnect();
            this.connectedHost = item;
            Network.Connect(item);
            ConnectionManager.GetInstance().RefreshHost();
        }
        return true;
    }

    protected override void OnScreenActivate()
    {
        this.ShowScreen(true);
        this.disableInput[0] = false;
        // Starts after one second and repeats every two seconds until OnScreenDeactivate cancels
        // it.
        base.InvokeRepeating("UpdateConnection", 1f, 2f);
    }

    protected override void OnScreenDeactivate()
    {
        this.ShowScreen(false);
        base.CancelInvoke("UpdateConnection");
    }

    public override void OnScreenPause()
    {
        this.disableInput[0] = true;
        this.ShowScreen(false);
    }

    public override void OnScreenResume()
    {
        this.disableInput[0] = false;
        this.ShowScreen(true);
    }

    public override void HandleInputEvent(int playerID, ControlType device, int joystickID, ActorInputEnum inputID, bool keypressed)
    {
        // Input is dropped while a selection is processing or the screen is paused.
        if (this.disableInput[0])
        {
            return;
        }
        // Navigation and accept act on key press, while Menu and Cancel act only on release.
        if (keypressed)
        {
            switch (inputID)
            {
                case ActorInputEnum.Input_Left:
                {
                    // Focus moves along the neighbour links of the currently selected toggle
                    // control.
                    tk2dUIToggleControl currentSelectedBtn = this.currentSelectedBtn as tk2dUIToggleControl;
                    this.SelectItem(currentSelectedBtn.focusLeft);
                    break;
                }
                case ActorInputEnum.Input_Right:
                {
                    tk2dUIToggleControl control = this.currentSelectedBtn as tk2dUIToggleControl;
                    this.SelectItem(control.focusRight);
                    break;
                }
                case ActorInputEnum.Input_Up:
                {
                    tk2dUIToggleControl control3 = this.currentSelectedBtn as tk2dUIToggleControl;
                    this.SelectItem(control3.focusUp);
                    break;
                }
                case ActorInputEnum.Input_Down:
                {
                    tk2dUIToggleControl control4 = this.currentSelectedBtn as tk2dUIToggleControl;
                    this.SelectItem(control4.focusDown);
                    break;
                }
                case ActorInputEnum.Input_Accept:
                    Debug.Log("lobby screen accepted");
                    this.HandleSelected(this.currentSelectedId);
                    break;
            }
        }
        else
        {
            switch (inputID)
            {
                case ActorInputEnum.Input_Menu:
                case ActorInputEnum.Input_Cancel:
                    // Id 9 is the back-to-menu case in ProcessSelected.
                    this.HandleSelected(9);
                    break;
            }
        }
    }

    [RPC]
    private void HandleSelected(int id)
    {
        // Work is deferred to a coroutine so input is locked before the choice is acted on.
        base.StartCoroutine(this.ProcessSelected(id));
    }

    private IEnumerator ProcessSelected(int id)
    {
        // Input stays locked after a successful join or leave and after going back, and is
        // unlocked only for an empty slot or a refresh, until resume or activation clears it.
        this.disableInput[0] = true;
        yield return new WaitForEndOfFrame();
        switch (id)
        {
            case 0:
            case 1:
            case 2:
            case 3:
            case 4:
            case 5:
            case 6:
            case 7:
                if (!this.HandleGameConnection(id))
                {
                    this.disableInput[0] = false;
                }
                break;

            case 8:
                this.UpdateConnection();
                this.disableInput[0] = false;
                break;

            case 9:
                this.BackToMenu();
                break;
        }
    }

    private void BackToMenu()
    {
        // The connection is dropped before switching to screen 0.
        ConnectionManager.GetInstance().Disconnect();
        ScreenManager.GetInstance().ScreenActivate(0, "LobbyScreen", false);
    }

    private void OnUIButtonRelease(tk2dUIItem item)
    {
        // Releases on any button other than the current selection are ignored.
        if (this.currentSelectedBtn != item.GetComponent<tk2dUIToggleButton>())
        {
            return;
        }
        this.HandleSelected(this.currentSelectedId);
    }
}
