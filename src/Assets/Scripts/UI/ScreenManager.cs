/*
 * Keeps a stack of UI screens over gameplay and routes keyboard, Ouya button and Ouya analog-stick
 * input to whichever screen is on top. The game pauses when the first screen is pushed and resumes
 * when the last one is removed. On the server, screen changes are mirrored to other peers by
 * screen index over RPC, except for VideoScreen. Input read on a client goes to the server, except
 * while VideoScreen is on top, where it is applied locally. The server maps each sender to a
 * player through PlayerManager and drops senders it does not know, unless checkForNewPlayer lets a
 * join press start new-player setup. Held directions auto-repeat through a coroutine that is
 * cancelled by a per-player serial number.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ScreenManager : MonoBehaviour
{
    /// <summary>
    /// Set by Awake, so the most recently awakened instance wins; GetInstance returns null before
    /// any Awake has run.
    /// </summary>
    static ScreenManager instance;
    /// <summary>
    /// Looked up by GameObject name in FindScreenID. The resulting index is what travels over RPC,
    /// so this array must have the same order on every peer.
    /// </summary>
    public ScreenBase[] screens;

    /// <summary>
    /// The last element is the top screen and receives all input. An empty list means no screen is
    /// open and the game is not paused by this class.
    /// </summary>
    List<ScreenBase> screenStack = new List<ScreenBase>();

    /// <summary>
    /// Invoked only when the stack goes from empty to one screen; OnResume is invoked only when the
    /// last screen is removed.
    /// </summary>
    [NonSerialized]
    public System.Action OnPause;
    [NonSerialized]    
    public System.Action OnResume;
    // General variables
    [NonSerialized]
    public bool mbExist = false;
    [NonSerialized]
    public bool mbAccept = false;
    [NonSerialized]
    public bool checkForNewPlayer = false;

    public GameObject treasureinfo;

    /// <summary>
    /// Gates Update, so no keyboard or axis polling happens while no screen is open. The server
    /// pushes its value to clients with a buffered RPC.
    /// </summary>
    bool enableKeyboardUpdate = false;

    static Dictionary<string, int> qj;

    /// <summary>
    /// Static, so the value is shared by every instance and starts at -1; it is only read and
    /// written through CurrentJoyId.
    /// </summary>
    [SerializeField]
    static int _currentJoyId = -1;
    [SerializeField]
    static bool _isKeyboardControlled = true;

    /// <summary>
    /// One dictionary per Ouya device, indexed by device number minus one. Each maps an axis name
    /// to its last quantised value (-1, 0 or 1), so events fire only on changes.
    /// </summary>
    Dictionary<string, float>[] axisIsPressed = new Dictionary<string, float>[11];
    /// <summary>
    /// The last direction each player pushed the left stick to, indexed by playerID. When the stick
    /// returns to centre, the release is reported for this direction.
    /// </summary>
    ActorInputEnum[] previousAxisH = new ActorInputEnum[3];
    ActorInputEnum[] previousAxisV = new ActorInputEnum[3];

    /// <summary>
    /// A repeat coroutine keeps running only while its player's flag is true and the serial it
    /// captured is still current. Bumping the serial cancels any older coroutine for that player.
    /// </summary>
    bool[] repeatControl = new bool[3];
    int[] repeatSerial = new int[3];

    public static ScreenManager GetInstance()
    {
        return instance;
    }

    void Awake()
    {
        instance = this;
        
        // Re-enable the gameObject
        if (!gameObject.activeSelf) gameObject.SetActive(true);
        // Re-enables an attached Camera that was left disabled, alongside the GameObject
        // reactivation above.
        if (GetComponent<Camera>() != null && !GetComponent<Camera>().enabled) GetComponent<Camera>().enabled = true;

        // These dictionaries must exist before ProcessOuyaAxisInput first runs in Update.
        for (int i = 0; i < 11; ++i)
            axisIsPressed[i] = new Dictionary<string, float>();
    }


    void Start()
    {
        // The subscription is paired with the removal in OnDisable, so button events stop arriving
        // while the component is disabled.
        OuyaInputManager.OuyaButtonEvent.addButtonEventListener(HandleButtonEvent);
    }

    void OnDisable()
    {
        OuyaInputManager.OuyaButtonEvent.removeButtonEventListener(HandleButtonEvent);
        // Calls each stacked screen's ScreenActivate with false; the stack list itself is left
        // unchanged here.
        DeactivateAllScreens();
    }

    /// <summary>
    /// Returns null and logs a warning when no screen has that name. Otherwise the change is
    /// applied locally first, and then the server repeats it on the other peers.
    /// </summary>
    public ScreenBase ScreenActivate(int playerID, string screenName, bool activate)
    {
        int screenID = FindScreenID(screenName);
        if (screenID == -1)
        {
            Debug.LogWarning(screenName + " not found!");
            return null;
        }

        Debug.Log("Network ? " + Network.isServer + " " + Network.peerType + " " + screenName +" activate? "+ activate);
        ScreenBase screen = NetworkScreenActivate(playerID, screenID, activate);

        if (Network.peerType != NetworkPeerType.Disconnected && Network.isServer && screenName != "VideoScreen")
            GetComponent<NetworkView>().RPC("NetworkScreenActivate", RPCMode.Others, playerID, screenID, activate);

        return screen;
    }


    // Activates/Deactivates a specific screen...
    [RPC]
    private ScreenBase NetworkScreenActivate(int playerID, int screenID, bool activate)
    {
        // If the screen is already stacked, activating it again still calls ScreenActivate on it
        // but does not push it a second time. Deactivating a screen that is not stacked likewise
        // leaves the stack alone.
        ScreenBase screen = screens[screenID];
        screen.ScreenActivate(playerID, activate);

        if (activate && !screenStack.Contains(screen))
        {
            // The check runs before the Add below, so an empty stack means this is the first
            // screen: the game is paused and input polling is switched on for every peer.
            if (!IsInScreen())
            {
                // Force
                enableKeyboardUpdate = true;
                if (Network.isServer)
                    GetComponent<NetworkView>().RPC("EnableKeyboardUpdate", RPCMode.OthersBuffered, true);

                // Pause the game
                if (OnPause != null)
                    OnPause();
            }
            else
            {
                // If not first push
                // Pause current screen
                screenStack[screenStack.Count - 1].OnScreenPause();
            }

            // Activate on top of stack
            screenStack.Add(screen);
        }
        else if (!activate && screenStack.Contains(screen))
        {
            // Removes the screen wherever it sits in the list, not only from the top. Whatever is
            // then last receives OnScreenResume.
            screenStack.Remove(screen);

            if (!IsInScreen())
            {
                // Force
                enableKeyboardUpdate = false;
                // Clearing every flag makes each running RepeatDirectionInput coroutine exit on
                // its next frame check.
                for (int i = 0; i < 3; ++i)
                    repeatControl[i] = false;

                if (Network.isServer)
                    GetComponent<NetworkView>().RPC("EnableKeyboardUpdate", RPCMode.OthersBuffered, false);

                // Resume the game
                if (OnResume != null)
                    OnResume();
            }
            else
            {
                // Resume screen behind
                screenStack[screenStack.Count - 1].OnScreenResume();
            }
        }

        return screen;
    }

    public ScreenBase GetCurrentScreen()
    {
        // Returns null when no screen is open.
        return (screenStack.Count == 0) ? null : screenStack[screenStack.Count - 1];
    }

    public bool CheckScreenIsActivate(string screenName)
    {
        if (screenStack.Count == 0)
            return false;
        // Compares only the top screen's name, so a VideoScreen buried under another screen does
        // not count.
        return screenStack[screenStack.Count - 1].name == screenName;
    }

    public bool IsInScreen()
    {
        return screenStack.Count > 0;
    }

    // Find the screen based on the string
    public int FindScreenID(string screenName)
    {
        // Linear scan that returns the first match, so if two screens share a name, the lower
        // index always wins.
        int count = 0;
        foreach (ScreenBase screen in screens)
        {
            if (screen.name == screenName)
            {
                return count;
            }
            ++count;
        }

        return -1;
    }

    void DeactivateAllScreens()
    {
        foreach (ScreenBase screen in screenStack)
        {
            screen.ScreenActivate(-1, false);
        }
    }

    void Update()
    {
        // Runs only while a screen is open (see enableKeyboardUpdate); otherwise keyboard and
        // stick input are not read here at all.
        if (!enableKeyboardUpdate)
            return;

        HandleKeyboardEvent();
        ProcessOuyaAxisInput();
    }

    [RPC]
    private void EnableKeyboardUpdate(bool enable)
    {
        enableKeyboardUpdate = enable;
    }

    /// <summary>
    /// Key releases are handled before key presses. For a direction released and pressed again in
    /// the same frame, the release cancels the old repeat first and the new press then starts a
    /// fresh one.
    /// </summary>
    void HandleKeyboardEvent()
    {
        // Left
        if (Input.GetKeyUp(KeyCode.A) || Input.GetKeyUp(KeyCode.LeftArrow))
            KeyboardEvent(ActorInputEnum.Input_Left, false);

        // Right
        if (Input.GetKeyUp(KeyCode.D) || Input.GetKeyUp(KeyCode.RightArrow))
            KeyboardEvent(ActorInputEnum.Input_Right, false);

        // Up
        if (Input.GetKeyUp(KeyCode.W) || Input.GetKeyUp(KeyCode.UpArrow))
            KeyboardEvent(ActorInputEnum.Input_Up, false);

        // Down
        if (Input.GetKeyUp(KeyCode.S) || Input.GetKeyUp(KeyCode.DownArrow))
            KeyboardEvent(ActorInputEnum.Input_Down, false);

        // Left
        if (Input.GetKeyDown(KeyCode.A) || Input.GetKeyDown(KeyCode.LeftArrow))
            KeyboardEvent(ActorInputEnum.Input_Left, true);

        // Right
        if (Input.GetKeyDown(KeyCode.D) || Input.GetKeyDown(KeyCode.RightArrow))
            KeyboardEvent(ActorInputEnum.Input_Right, true);

        // Up
        if (Input.GetKeyDown(KeyCode.W) || Input.GetKeyDown(KeyCode.UpArrow))
            KeyboardEvent(ActorInputEnum.Input_Up, true);

        // Down
        if (Input.GetKeyDown(KeyCode.S) || Input.GetKeyDown(KeyCode.DownArrow))
            KeyboardEvent(ActorInputEnum.Input_Down, true);

        // Menu
        if (Input.GetKeyDown(KeyCode.Escape))
            KeyboardEvent(ActorInputEnum.Input_Menu, true);

        // Menu
        if (Input.GetKeyUp(KeyCode.Escape))
            KeyboardEvent(ActorInputEnum.Input_Menu, false);

        // Accept
        if (Input.GetKeyDown(KeyCode.Return))
            KeyboardEvent(ActorInputEnum.Input_Accept, true);

        if (Input.GetKeyUp(KeyCode.Return))
            KeyboardEvent(ActorInputEnum.Input_Accept, false);

        // Delete
        if (Input.GetKeyDown(KeyCode.Delete))
            KeyboardEvent(ActorInputEnum.Input_Delete, true);

        if (Input.GetKeyUp(KeyCode.Delete))
            KeyboardEvent(ActorInputEnum.Input_Delete, false);

        // Refresh
        if (Input.GetKeyDown(KeyCode.F5))
            KeyboardEvent(ActorInputEnum.Input_Refresh, true);

        if (Input.GetKeyUp(KeyCode.F5))
            KeyboardEvent(ActorInputEnum.Input_Refresh, false);

        // Support CHAR
        bool ctrlKey = Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.Alpha1);
        if (ctrlKey)
            KeyboardEvent(ActorInputEnum.CHAR_Support, true);
    }

    /// <summary>
    /// On a client, the event is sent to the server, which decides the player, unless VideoScreen
    /// is on top, in which case it is applied locally. A server or offline peer always applies it
    /// locally.
    /// </summary>
    void KeyboardEvent(ActorInputEnum inputID, bool keypressed)
    {
        if (Network.isClient)
        {
            if (CheckScreenIsActivate("VideoScreen"))
                ApplyKeyboardEvent((int)inputID, keypressed, Network.player);
            else
                GetComponent<NetworkView>().RPC("ApplyKeyboardEvent", RPCMode.Server, (int)inputID, keypressed, Network.player);
        }
        else
        {
            ApplyKeyboardEvent((int)inputID, keypressed, Network.player);
        }
    }

    [RPC]
    private void ApplyKeyboardEvent(int inputID, bool keypressed, NetworkPlayer nwPlayer)
    {
        // Offline, keyboard input always belongs to player 0. When networked, the sender must
        // already be registered, or the event is dropped after the optional new-player check.
        int playerID = -1;
        // On Server
        if (Network.peerType != NetworkPeerType.Disconnected)
        {
            PlayerData player = PlayerManager.GetInstance().GetPlayerDataViaKeyboard(nwPlayer);
            // Don't let anyone else have access to the network
            if (player != null) playerID = player.playerID;
            else
            {
                if (checkForNewPlayer)
                {
                    if (keypressed && inputID == (int)ActorInputEnum.CHAR_Support)
                    {
                        // Route to screen to setup values for new player
                        int slot = PlayerManager.GetInstance().GetNextAvailableSlot();
                        // GetNextAvailableSlot returns -1 when no slot is free, and then the join
                        // press is silently ignored.
                        if (slot != -1)
                        {
                            screenStack[screenStack.Count - 1].OnSetupNewPlayer(slot, ControlType.Control_Keyboard, -1, nwPlayer);
                        }
                    }
                }

                return;
            }
        }
        else
        {
            playerID = 0;
        }

        // Send keyboard input to screen
        HandleInput(playerID, ControlType.Control_Keyboard, -1, (ActorInputEnum)inputID, keypressed);
    }


    void ProcessOuyaAxisInput()
    {

        // Device numbers start at 1 because they are cast straight to OuyaSDK.OuyaPlayer. The
        // dictionary index is the device number minus one.
        for (int i = 1; i <= OuyaInputManager.GetDevices().Count; ++i)
        {
            for (int j = 0; j < 6; ++j)
            {
                string axis = "None";
                switch (j)
                {
                    case 0: axis = "RX"; break;
                    case 1: axis = "RY"; break;
                    case 2: axis = "LX"; break;
                    case 3: axis = "LY"; break;
                    case 4: axis = "LT"; break;
                    case 5: axis = "RT"; break;
                }


                float axisValue = OuyaInputManager.GetAxis(axis, (OuyaSDK.OuyaPlayer)i);
                // Quantises each axis with a 0.5 dead zone. For example, 0.7 gives 1, -0.3 gives 0
                // and -0.9 gives -1.
                if (axisValue >= -0.5f && axisValue <= 0.5f)
                    axisValue = 0f;
                else
                    axisValue = Mathf.Sign(axisValue);


                    // These lines run for every axis regardless of the dead-zone branch. The first
                    // reading of an axis always raises an event, even at 0. After that, only
                    // changes do: moving the stick from 0.8 to 0.9 stays at 1 and raises nothing.
                    int pID = i - 1;
                    if (!axisIsPressed[pID].ContainsKey(axis))
                    {
                        axisIsPressed[pID].Add(axis, axisValue);
                        HandleAxisEvent(i, axis, axisValue);
                    }
                    else if (axisValue != axisIsPressed[pID][axis])
                    {
                        axisIsPressed[pID][axis] = axisValue;
                        HandleAxisEvent(i, axis, axisValue);
                    }
            }
        }
    }

    void HandleAxisEvent(int playerID, string axis, float axisValue)
    {
        // Same routing as KeyboardEvent: the device number becomes the joystickID argument of
        // ApplyAxesEvent.
        if (Network.isClient)
        {
            if (CheckScreenIsActivate("VideoScreen"))
                ApplyAxesEvent(playerID, axis, axisValue, Network.player);
            else
                GetComponent<NetworkView>().RPC("ApplyAxesEvent", RPCMode.Server, playerID, axis, axisValue, Network.player);
        }
        else
        {
            ApplyAxesEvent(playerID, axis, axisValue, Network.player);
        }
    }

    [RPC]
    private void ApplyAxesEvent(int joystickID, string axis, float axisValue, NetworkPlayer nwPlayer)
    {
        // Stick input is discarded while no screen is open.
        if (!IsInScreen())
            return;

        int playerID = 0;
        // On Server
        if (Network.peerType != NetworkPeerType.Disconnected)
        {
            PlayerData player = PlayerManager.GetInstance().GetPlayerDataViaJoystick(joystickID, nwPlayer);
            // Don't let anyone else have access to the network
            if (player != null) playerID = player.playerID;
            else return;
        }

        // Send to screen joystick input
        ActorInputEnum inputID = ActorInputEnum.Input_None;
        bool keyPressed = false;

        // Only LX and LY produce directions. RX, RY, LT and RT fall through as Input_None with
        // keyPressed false and still reach HandleInput.
        switch (axis)
        {
            case "LX":
                if (axisValue != 0)
                {
                    if (axisValue < 0) inputID = ActorInputEnum.Input_Left;
                    else if (axisValue > 0) inputID = ActorInputEnum.Input_Right;
                    previousAxisH[playerID] = inputID;
                    keyPressed = true;
                }
                else
                {
                    // A centred stick reports a release of the last direction. For example, LX at
                    // -1 sends an Input_Left press, and LX back at 0 then sends an Input_Left
                    // release.
                    inputID = previousAxisH[playerID];
                    keyPressed = false;
                }
                break;
            case "LY":
                if (axisValue != 0)
                {
                    // For LY, negative values map to Down and positive values map to Up.
                    if (axisValue < 0) inputID = ActorInputEnum.Input_Down;
                    else if (axisValue > 0) inputID = ActorInputEnum.Input_Up;
                     previousAxisV[playerID] = inputID;
                    keyPressed = true;
                }
                else
                {
                    inputID = previousAxisV[playerID];
                    keyPressed = false;
                }
                break;
        }

        HandleInput(playerID, ControlType.Control_Joystick, joystickID, inputID, keyPressed);
    }

    void HandleButtonEvent(OuyaSDK.OuyaPlayer joyID, OuyaSDK.KeyEnum btn, OuyaSDK.InputAction btnState)
    {
        // Button actions other than KeyDown and KeyUp are ignored.
        if (btnState != OuyaSDK.InputAction.KeyDown &&
            btnState != OuyaSDK.InputAction.KeyUp) return;
        bool btnPressed = (btnState == OuyaSDK.InputAction.KeyDown);
        // Buttons without a mapping arrive as Input_None.
        int inputID = (int)OuyaKeyToActorInput(btn);

        if (Network.isClient)
        {
            if (CheckScreenIsActivate("VideoScreen"))
                ApplyButtonsEvent((int)joyID, inputID, btnPressed, Network.player);
            else
                GetComponent<NetworkView>().RPC("ApplyButtonsEvent", RPCMode.Server, (int)joyID, inputID, btnPressed, Network.player);
        }
        else
        {
            ApplyButtonsEvent((int)joyID, inputID, btnPressed, Network.player);
        }
    }

    [RPC]
    private void ApplyButtonsEvent(int joystickID, int inputID, bool btnPressed, NetworkPlayer nwPlayer)
    {
        // Button input is discarded while no screen is open, so it never indexes an empty stack.
        if (!IsInScreen())
            return;

        int playerID = 0;
        // On Server
        if (Network.peerType != NetworkPeerType.Disconnected)
        {
            PlayerData player = PlayerManager.GetInstance().GetPlayerDataViaJoystick(joystickID, nwPlayer);
            // Don't let anyone else have access to the network
            if (player != null) playerID = player.playerID;
            else
            {
                if (checkForNewPlayer)
                {
                    // Either an O press or a Y press can register a new joystick player.
                    if ((btnPressed && inputID == (int)ActorInputEnum.Input_Accept) ||// O
                        (btnPressed && inputID == (int)ActorInputEnum.CHAR_Support))  // Y
                    {
                        // Route to screen to setup values for new player
                        int slot = PlayerManager.GetInstance().GetNextAvailableSlot();
                        if (slot != -1)
                        {
                            screenStack[screenStack.Count - 1].OnSetupNewPlayer(slot, ControlType.Control_Joystick, joystickID, nwPlayer);
                        }
                    }
                }
                return;
            }
        }
        HandleInput(playerID, ControlType.Control_Joystick, joystickID, (ActorInputEnum)inputID, btnPressed);
    }

    /// <summary>
    /// Maps Ouya buttons to screen inputs. Any button not listed returns Input_None.
    /// </summary>
    ActorInputEnum OuyaKeyToActorInput(OuyaSDK.KeyEnum btn)
    {
        ActorInputEnum inputID = ActorInputEnum.Input_None;
        switch (btn)
        {
            case OuyaSDK.KeyEnum.BUTTON_DPAD_LEFT:
                inputID = ActorInputEnum.Input_Left;
                break;

            case OuyaSDK.KeyEnum.BUTTON_DPAD_RIGHT:
                inputID = ActorInputEnum.Input_Right;
                break;

            case OuyaSDK.KeyEnum.BUTTON_DPAD_UP:
                inputID = ActorInputEnum.Input_Up;
                break;

            case OuyaSDK.KeyEnum.BUTTON_DPAD_DOWN:
                inputID = ActorInputEnum.Input_Down;
                break;

            case OuyaSDK.KeyEnum.BUTTON_U:
                inputID = ActorInputEnum.Input_Delete;
                break;

            case OuyaSDK.KeyEnum.BUTTON_O:
                inputID = ActorInputEnum.Input_Accept;
                break;

            case OuyaSDK.KeyEnum.BUTTON_A:
                inputID = ActorInputEnum.Input_Cancel;
                break;

            case OuyaSDK.KeyEnum.BUTTON_SELECT:
                inputID = ActorInputEnum.Input_Select;
                break;

            case OuyaSDK.KeyEnum.BUTTON_START:
                inputID = ActorInputEnum.Input_Start;
                break;

            case OuyaSDK.KeyEnum.BUTTON_Y:
                inputID = ActorInputEnum.CHAR_Support;
                break;
        }

        return inputID;
    }

    /// <summary>
    /// Any direction event, whether press or release, cancels that player's current repeat by
    /// clearing its flag and bumping its serial. A press then starts a new repeat. Non-direction
    /// inputs leave an active repeat running. playerID indexes three-element arrays, so it is
    /// expected to be 0, 1 or 2.
    /// </summary>
    void HandleInput(int playerID, ControlType device, int joystickID, ActorInputEnum inputID, bool keypressed)
    {
        if (inputID == ActorInputEnum.Input_Left ||
            inputID == ActorInputEnum.Input_Right ||
            inputID == ActorInputEnum.Input_Up ||
            inputID == ActorInputEnum.Input_Down)
        {
            repeatControl[playerID] = false;
            ++repeatSerial[playerID];

            if (keypressed)
                StartCoroutine(RepeatDirectionInput(playerID, device, joystickID, inputID));
        }

        screenStack[screenStack.Count - 1].HandleInputEvent(playerID, device, joystickID, inputID, keypressed);
    }

    /// <summary>
    /// Sends extra presses to the top screen while a direction is held: the first after 0.5 s, the
    /// next 0.2 s later, then every 0.1 s. A one-second hold fires at about 0.5, 0.7, 0.8, 0.9 and
    /// 1.0 s, rounded to frame ends. Timing uses realtimeSinceStartup, so it is unaffected by
    /// Time.timeScale.
    /// </summary>
    IEnumerator RepeatDirectionInput(int playerID, ControlType device, int joystickID, ActorInputEnum inputID)
    {
        int repeatCount = 0;
        int serial = repeatSerial[playerID];
        repeatControl[playerID] = true;
        while (repeatControl[playerID] && serial == repeatSerial[playerID])
        {
            // Determine buffer time
            float bufferTime = 0.1f;
            switch (repeatCount)
            {
                case 0: bufferTime = 0.5f; break;
                case 1: bufferTime = 0.2f; break;
            }

            // Wait for a certain amt of time..
            float endTime = Time.realtimeSinceStartup + bufferTime;
            while (endTime > Time.realtimeSinceStartup)
            {
                yield return new WaitForEndOfFrame();
                // Checked every frame, so a release or a newer press mid-wait ends the coroutine
                // without sending a stale repeat.
                if (!repeatControl[playerID] || serial != repeatSerial[playerID])
                    yield break;
            }

            // Execute
            screenStack[screenStack.Count - 1].HandleInputEvent(playerID, device, joystickID, inputID, true);

            // Increment repeat count
            ++repeatCount;
        }
    }

    // Get joy id that is currently using Ouya controller
    public int CurrentJoyId
    {
        // Backed by a static field, so all instances read and write the same value.
        get { return _currentJoyId; }
        set { _currentJoyId = value; }
    }

    public bool IsKeyboardControlled
    {
        // Backed by a static field that defaults to true and is shared by all instances.
        get { return _isKeyboardControlled; }
        set { _isKeyboardControlled = value; }
    }
}
