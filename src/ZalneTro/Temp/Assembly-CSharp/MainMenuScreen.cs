/*
 * Runs the main menu. On start it restores normal time scale, activates itself, and opens the
 * profile screen when slot 0 has no loaded profile. While the menu is shown, an idle countdown
 * opens the video screen once IdleTime seconds pass without a key press. Choices go through
 * HandleSelected ids: 0 start, 1 options, 2 profiles, 3 credits, 4 quit confirmation. Input stays
 * locked while a choice is handled. Starting a game starts a server, records which device chose
 * it, broadcasts player setup and loads the next level.
 */
using UnityEngine;
using System.Collections;

public class MainMenuScreen : ScreenBase
{
    /// <summary>
    /// Joystick that last pressed accept; it is bound to the player when a game starts from a
    /// joystick.
    /// </summary>
    private int currentJoyId = -1;
    /// <summary>
    /// Seconds without a key press before the video screen opens; a negative value turns the
    /// countdown off.
    /// </summary>
    public float IdleTime = 15f;
    private bool isKeyboardControlled;
    public tk2dTextMesh profileName;
    private float startTime;
    /// <summary>
    /// Set on a menu or cancel press, so the quit prompt opens only on a release whose press also
    /// reached this screen.
    /// </summary>
    private bool isQuitKeypressed = false;

    protected override void Start()
    {
        base.Start();

		// Normal time scale keeps the Time.time-based idle countdown in real seconds.
		if(Time.timeScale != 1)
		{
			Time.timeScale = 1;
		}

		StartFunc();
    }

    private void StartFunc ()
    {
        this.SelectItem(this.currentSelectedId, base.selector[0]);
        this.RefreshCurrentProfileName();
        ScreenManager.GetInstance().ScreenActivate(0, "MainMenuScreen", true);
        if (!GameSaveManager.GetInstance().IsProfileLoaded(0))
        {
            ScreenManager.GetInstance().ScreenActivate(0, "ProfileScreen", true);
        }
        this.allowMouse = true;
    }

    protected override void OnScreenActivate()
    {
        this.ShowScreen(true);
        this.disableInput[0] = false;
        // Each activation or resume restarts the idle clock, giving the full IdleTime again.
        this.startTime = Time.time;
        base.StartCoroutine("CountDownForVideo");
    }

    protected override void OnScreenDeactivate()
    {
        this.ShowScreen(false);
        base.StopCoroutine("CountDownForVideo");
    }

    public override void OnScreenPause()
    {
        this.disableInput[0] = true;
        this.ShowScreen(false);
        base.StopCoroutine("CountDownForVideo");
    }

    public override void OnScreenResume()
    {
        this.disableInput[0] = false;
        this.RefreshCurrentProfileName();
        this.ShowScreen(true);
        this.startTime = Time.time;
        base.StartCoroutine("CountDownForVideo");
    }

    public override void HandleInputEvent(int playerID, ControlType device, int joystickID, ActorInputEnum inputID, bool keypressed)
    {
        // disableInput[0] is set while paused and while a choice is being handled.
        if (this.disableInput[0])
        {
            return;
        }
        if (keypressed)
        {
            // Key presses reset the idle countdown; releases do not.
            this.startTime = Time.time;
            switch (inputID)
            {
                case ActorInputEnum.Input_Left:
                {
                    // Focus moves to the neighbour that the current toggle control links to on
                    // that side.
                    tk2dUIToggleControl currentSelectedBtn = this.currentSelectedBtn as tk2dUIToggleControl;
                    this.SelectItem(currentSelectedBtn.focusLeft);
                    break;
                }
                case ActorInputEnum.Input_Right:
                {
                    tk2dUIToggleControl control2 = this.currentSelectedBtn as tk2dUIToggleControl;
                    Debug.Log("TESTBTN: " + control2);
                    this.SelectItem(control2.focusRight);
                    break;
                }
                case ActorInputEnum.Input_Accept:
                    // Records whether the keyboard or a joystick accepted, so StartGame binds the
                    // player to that device.
                    this.isKeyboardControlled = (device != ControlType.Control_Joystick) ? true : false;
                    this.currentJoyId = joystickID;
                    this.HandleSelected(this.currentSelectedId);
                    break;
                    
                case ActorInputEnum.Input_Menu:
                case ActorInputEnum.Input_Cancel:
                    isQuitKeypressed = true;
                break;
            }
        }
        else
        {
            switch (inputID)
            {
                case ActorInputEnum.Input_Menu:
                case ActorInputEnum.Input_Cancel:
                    if(isQuitKeypressed == true)
                        this.HandleSelected(4);
                    break;
            }
        }
    }

    [RPC]
    private void HandleSelected(int id)
    {
        base.StartCoroutine(this.ProcessSelected(id));
    }

    private IEnumerator ProcessSelected(int id)
    {
        // Input is locked on entry. It is unlocked here only for credits; otherwise
        // OnScreenActivate or OnScreenResume unlocks it.
        this.disableInput[0] = true;
        switch (id)
        {
            case 0:
                this.StartGame();
                break;

            case 1:
                ScreenManager.GetInstance().ScreenActivate(0, "OptionScreen", true);
                break;

            case 2:
                ScreenManager.GetInstance().ScreenActivate(0, "ProfileScreen", true);
                break;

            case 3:
                Debug.Log("Credit Selected");
                ScreenManager.GetInstance().ScreenActivate(0, "CreditsScreen", true);
                this.disableInput[0] = false;
                break;

            case 4:
                isQuitKeypressed = false;
                MessageBox mb = ScreenManager.GetInstance().ScreenActivate(0, "MessageBox", true) as MessageBox;
                mb.SetMessageTitleExitGame();
                mb.SetModeYesNo();

                // Checks once per frame until the message box closes, then reads whether the
                // player accepted.
                while (ScreenManager.GetInstance().mbExist)
                {
                    yield return new WaitForEndOfFrame();
                }

                if (ScreenManager.GetInstance().mbAccept)
                {
                    ScreenManager.GetInstance().ScreenActivate(0, "MainMenuScreen", false);
                    Application.Quit();
                }
                break;
        }
    }

	public void ForceStart()
	{
		// Starts a server and a game for a keyboard player with no joystick, without going through
		// menu input.
		ConnectionManager.GetInstance().StartServer();
		int selectedBy = 0;
		int joyID = -1;
		selectedBy = 1;
		print("select by: "+((ControlType)selectedBy)+"::"+joyID);
		ScreenManager.GetInstance().CurrentJoyId = joyID;
		ScreenManager.GetInstance().IsKeyboardControlled = isKeyboardControlled;
		PlayerManager.GetInstance().GetComponent<NetworkView>().RPC("SetupPlayerData", RPCMode.AllBuffered, new object[] { 0, -1, Network.player, selectedBy, joyID, true });
		NetworkLevelLoad levelLoad = ConnectionManager.GetInstance().GetComponent<NetworkLevelLoad>();
		levelLoad.StartLevel(levelLoad.menuLevels[1], false);
	}

    private void StartGame()
    {
		ConnectionManager.GetInstance().RetestConnection();
        ConnectionManager.GetInstance().StartServer();
        int selectedBy = 0;
        int joyID = -1;
        // The device code is cast to ControlType: 1 for keyboard and 3 for joystick. joyID is set
        // only in the joystick case.
        if (this.isKeyboardControlled)
        {
            selectedBy = 1;
        }
        else
        {
            selectedBy = 3;
            joyID = this.currentJoyId;
        }
        print("select by: " + ((ControlType)selectedBy) + "::" + joyID);
        ScreenManager.GetInstance().CurrentJoyId = joyID;
        ScreenManager.GetInstance().IsKeyboardControlled = this.isKeyboardControlled;
        // AllBuffered also delivers player 0's setup to peers that join later. The arguments are
        // slot 0, -1, this network player, the device code, the joystick id and true.
        PlayerManager.GetInstance().GetComponent<NetworkView>().RPC("SetupPlayerData", RPCMode.AllBuffered, new object[] { 0, -1, Network.player, selectedBy, joyID, true });
        NetworkLevelLoad levelLoad = ConnectionManager.GetInstance().GetComponent<NetworkLevelLoad>();
        // Loads the second entry of menuLevels.
        levelLoad.StartLevel(levelLoad.menuLevels[1], false);
    }

    private void RefreshCurrentProfileName()
    {
        this.profileName.text = "Current Profile: " + GameSaveManager.GetInstance().GetAssignedProfileName(0);
        this.profileName.Commit();
    }

    private IEnumerator CountDownForVideo()
    {
        // Waits forever while IdleTime is negative; otherwise waits until IdleTime seconds have
        // passed since startTime was last reset. Example: IdleTime 15 and a last key press at 100
        // s open the video screen at 115 s.
        while (((Time.time - this.startTime) < this.IdleTime) || (this.IdleTime < 0f))
        {
            yield return new WaitForEndOfFrame();
        }
        ScreenManager.GetInstance().ScreenActivate(0, "VideoScreen", true);
    }

    /// <summary>
    /// Unity network callback. On a client it copies the device choice into ScreenManager the same
    /// way StartGame does, but starts no server and loads no level.
    /// </summary>
    private void OnConnectedToServer()
    {
        Debug.Log("MainMenu  : Connected to server! " + Network.peerType + " " + (this.isKeyboardControlled ? ControlType.Control_Keyboard.ToString() : ControlType.Control_Joystick.ToString()));
        if (Network.peerType == NetworkPeerType.Client)
        {
            int selectedBy = 0;
            int joyID = -1;
            if (this.isKeyboardControlled)
            {
                selectedBy = 1;
            }
            else
            {
                selectedBy = 3;
                joyID = this.currentJoyId;
            }
            ScreenManager.GetInstance().CurrentJoyId = joyID;
            ScreenManager.GetInstance().IsKeyboardControlled = this.isKeyboardControlled;
            Debug.Log("Network peer type: " + Network.peerType);
        }
    }

    private void OnSocialMediaLink(tk2dUIItem item)
    {
        // The page to open is chosen by whether the clicked item's object name contains a service
        // name, compared in lower case.
        if (item.gameObject.name.ToLower().Contains("twitter"))
        {
            Application.OpenURL("https://twitter.com/");
        }
        else if (item.gameObject.name.ToLower().Contains("facebook"))
        {
            Application.OpenURL("https://www.facebook.com/examplegamespage");
        }
        else if (item.gameObject.name.ToLower().Contains("instagram"))
        {
            Application.OpenURL("https://instagram.com/");
        }
    }

    private void OnUIButtonRelease(tk2dUIItem item)
    {
        // UI button clicks count as keyboard control and activate the currently selected item.
        this.isKeyboardControlled = true;
        this.HandleSelected(this.currentSelectedId);
    }

    protected void OnUIToggleItem(tk2dUIToggleButtonGroup grp)
    {
        // After the base handling, selector 0 moves to the chosen button, with its x offset set to
        // minus half the button's collider width plus half the selector's own width. Example: a
        // button 4 units wide and a selector 1 unit wide give an offset of -2.5.
        base.OnUIToggleItem(grp);
        tk2dUIToggleControl selectedToggleButton = grp.SelectedToggleButton.GetComponent<tk2dUIToggleControl>();
        BoxCollider component = selectedToggleButton.uiItem.GetComponent<BoxCollider>();
        Collider collider = component.GetComponent<Collider>();
        float x = collider.bounds.size.x;
        float num2 = base.selector[0].GetComponent<Renderer>().bounds.size.x;
        base.selector[0].offset.x = ((x * 0.5f) + (num2 * 0.5f)) * -1f;
        base.selector[0].GoTo(grp.SelectedToggleButton.GetComponent<tk2dUIToggleControl>());
    }
}
