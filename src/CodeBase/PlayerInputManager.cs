/*
 * Turns keyboard, mouse, OUYA analog sticks and OUYA button events into one InputEvent stream of
 * ActorInputEnum presses and releases, each tagged with a player ID, a pad ID and a control type.
 * Update polls the keyboard and the stick axes every frame. Button events arrive through the
 * listener registered in OnEnable. LoadConfig fills per-player button and key bindings from save
 * profiles, ResetConfig clears them, and empty bindings fall back to fixed default layouts.
 * Attack1/Attack2 and L3/R3 presses are held for a short wait in per-pad keyCombine/comboWait
 * slots, so a partner press inside that wait becomes one combined input. The keyboard, axis and
 * button handlers all return early while no listener is subscribed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerInputManager : MonoBehaviour {
	/// <summary>
	/// Seconds a first attack button waits for its partner. If the partner arrives in time the pair
	/// is sent as Attack3; otherwise the first button is sent alone when the wait ends.
	/// </summary>
	private const float NumberOfSecsToWaitForNextComboKey = 0.1f;
	/// <summary>
	/// Wait used for the L3/R3 pair, which is longer than the attack-combo wait.
	/// </summary>
	private const float NumberOfSecsToWaitForTestKey = 0.5f;
	
	/// <summary>
	/// Assigned in Start rather than Awake, so GetInstance returns null until this component's
	/// first Start has run.
	/// </summary>
	private static PlayerInputManager instance;

    /// <summary>
    /// Shared by every player on this machine. While null, keyboard polling uses the fixed keys in
    /// SendKeyboardDefaultInput.
    /// </summary>
    private SaveDataKeyboard keyboardInput = null;
    // the public form is for 3 players.
	public SaveDataJoystick[] joystickInput = new SaveDataJoystick[3];
    /// <summary>
    /// Last dead-zoned value (-1, 0 or 1) of each stick axis, keyed by axis name, with one
    /// dictionary per pad at OUYA player number minus one. An event is raised only when this stored
    /// value changes.
    /// </summary>
    private Dictionary<string, float>[] axisIsPressed = new Dictionary<string, float>[11];
    /// <summary>
    /// Checked in HandleButtonEvent before joystickInput is read; false sends that player's buttons
    /// through the default layout.
    /// </summary>
    private bool[] joystickLoaded = new bool[3];
	
	/// <summary>
	/// Only HandleButtonEvent checks this flag. Keyboard and stick polling keep running while the
	/// application is unfocused.
	/// </summary>
	private bool isOnFocus = true;
	
	// the combo key and its wait, one each per pad (OuyaPlayer)
	private OuyaSDK.KeyEnum[] keyCombine = new OuyaSDK.KeyEnum[12];
	private Coroutine[] comboWait = new Coroutine[12];
	
    /// <summary>
    /// Returns whichever component ran Start last, or null before any has.
    /// </summary>
    public static PlayerInputManager GetInstance() {
        return instance;
    }
	
	/// <summary>
	/// Builds the per-pad axis dictionaries. Unity runs Start before the first Update, so
	/// HandleOuyaAxisInput never sees a null slot.
	/// </summary>
	void Start() {
        instance = this;
		for (int i = 0; i < 11; ++i) {
			axisIsPressed[i] = new Dictionary<string, float>();
		}
        isOnFocus = true;
	}
	
	/// <summary>
	/// Subscribing here and unsubscribing in OnDisable stops a disabled component from receiving
	/// button events.
	/// </summary>
	void OnEnable() {
        OuyaInputManager.OuyaButtonEvent.addButtonEventListener(HandleButtonEvent);
    }

    void OnDisable() {
		OuyaInputManager.OuyaButtonEvent.removeButtonEventListener(HandleButtonEvent);
    }
	
	/// <summary>
	/// When focus is lost the flag is cleared at once. When focus returns, the flag is set only
	/// after the GlobalFunction.DelayForSeconds(1f) coroutine finishes, so button events in that
	/// span are still dropped.
	/// </summary>
	IEnumerator OnApplicationFocus(bool focusStatus) {
		if(focusStatus)
			yield return StartCoroutine(GlobalFunction.DelayForSeconds(1f));
		isOnFocus = focusStatus;
		yield return null;
	}

    /// <summary>
    /// playerID is -1 when no player matches the device. joyID is -1 for keyboard and mouse, the
    /// OUYA player number for stick events, and the OuyaPlayer value cast to int for button events.
    /// </summary>
    public delegate void InputEventHandler(int playerID, int joyID, ActorInputEnum inputID, bool keypressed, ControlType type);

    public event InputEventHandler InputEvent;

    /// <summary>
    /// A null handler is ignored rather than subscribed.
    /// </summary>
    public void AddInputListener(InputEventHandler inputListener) {
        if (inputListener != null)
        {
            InputEvent += inputListener;
        }
    }

    public void RemoveInputListener(InputEventHandler inputListener) {
        if (inputListener != null)
        {
            InputEvent -= inputListener;
        }
    }
	
	/// <summary>
	/// Keyboard events are raised before stick events within a frame. Button events are not polled
	/// here; they come through HandleButtonEvent.
	/// </summary>
	void Update() {
        HandleKeyboardEvent();
        HandleOuyaAxisInput();
	}

	/// <summary>
	/// Marked as an RPC so it can be called over the legacy Unity network. It reads the first three
	/// entries of GetAllPlayerData and loads bindings only for players whose networkPlayer is this
	/// machine.
	/// </summary>
	[RPC]
	public void LoadConfig()  {
        PlayerData[] players = PlayerManager.GetInstance().GetAllPlayerData();

		for (int i = 0; i < 3; ++i)  {
            // if this PC controls the player
            if (players[i] == null)
            {
                continue;
            }
			// Players driven by another network peer are skipped, so their bindings never reach
			// this machine.
			if (players[i].networkPlayer != Network.player)  {
				continue;
			}
			SaveDataProfile dataProfile = GameSaveManager.GetInstance().GetProfile(i);
			// A profile with an empty name counts as no profile, and that player keeps the default
			// layouts.
			if (dataProfile == null || dataProfile.profileName == string.Empty)  {
                continue;
			}
            // load joystick config
			SaveDataJoystick joystick = dataProfile.system.joystick;
			if (joystick != null)  {
				joystickInput[i] = joystick;
                joystickLoaded[i] = true;
            }
            // if the controller is not use keyboard, finish the load
            if (players[i].controlType != ControlType.Control_Keyboard)
            {
                continue;
            }
            // load keyboard config
            SaveDataKeyboard keyboard = dataProfile.system.keyboard;
            if (keyboard != null)
            {
                keyboardInput = keyboard;
            }
		}
	}

    /// <summary>
    /// Returns every player to the default layouts: the keyboard goes back to
    /// SendKeyboardDefaultInput and pad buttons to SendDefaultJoystickInput.
    /// </summary>
    public void ResetConfig()
    {
        for (int i = 0; i < 3; ++i)
        {
            joystickInput[i] = null;
            joystickLoaded[i] = false;
        }
        keyboardInput = null;
    }

    /// <summary>
    /// Uses the profile bindings. Each key is tested for both KeyUp and KeyDown every frame.
    /// Escape, Return, keypad Enter, F1 and the mouse buttons are fixed and cannot be rebound.
    /// </summary>
    void HandleKeyboardEvent()
    {
        if (InputEvent == null)
        {
            return;
        }
        if (keyboardInput == null)
        {
            SendKeyboardDefaultInput();
            return;
        }
        // Direction releases are tested before direction presses. If one direction is released and
        // another pressed in the same frame, listeners see the release first.
        if (Input.GetKeyUp(keyboardInput.left))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Left, false);
        }
        if (Input.GetKeyUp(keyboardInput.right))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Right, false);
        }
        if (Input.GetKeyUp(keyboardInput.up))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Up, false);
        }
        if (Input.GetKeyUp(keyboardInput.down))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Down, false);
        }

        if (Input.GetKeyDown(keyboardInput.left))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Left, true);
        }
        if (Input.GetKeyDown(keyboardInput.right))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Right, true);
        }
        if (Input.GetKeyDown(keyboardInput.up))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Up, true);
        }
        if (Input.GetKeyDown(keyboardInput.down))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Down, true);
        }

        if (Input.GetKeyDown(keyboardInput.jump))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Jump, true);
        }
        if (Input.GetKeyUp(keyboardInput.jump))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Jump, false);
        }
        if (Input.GetKeyDown(keyboardInput.roll))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Roll, true);
        }
        if (Input.GetKeyUp(keyboardInput.roll))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Roll, false);
        }
        if (Input.GetKeyDown(keyboardInput.attack0))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Attack0, true);
        }
        if (Input.GetKeyUp(keyboardInput.attack0))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Attack0, false);
        }
        if (Input.GetKeyDown(keyboardInput.attack1))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Attack1, true);
        }
        if (Input.GetKeyUp(keyboardInput.attack1))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Attack1, false);
        }
        if (Input.GetKeyDown(keyboardInput.attack2))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Attack2, true);
        }
        if (Input.GetKeyUp(keyboardInput.attack2))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Attack2, false);
        }
		if (Input.GetKeyDown(keyboardInput.attack3))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Attack3, true);
        }
        if (Input.GetKeyUp(keyboardInput.attack3))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Attack3, false);
        }

        // mouse buttons are extra keys for attack0 attack1 attack2
        if (Input.GetKeyDown(KeyCode.Mouse0))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Attack0, true);
        }
        if (Input.GetKeyUp(KeyCode.Mouse0))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Attack0, false);
        }
        // Here the middle button (Mouse2) gives Attack1 and the right button (Mouse1) gives
        // Attack2, the reverse of the default layout. If a binding uses one of these mouse
        // buttons, two events fire for one click.
        if (Input.GetKeyDown(KeyCode.Mouse2))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Attack1, true);
        }
        if (Input.GetKeyUp(KeyCode.Mouse2))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Attack1, false);
        }
        if (Input.GetKeyDown(KeyCode.Mouse1))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Attack2, true);
        }
        if (Input.GetKeyUp(KeyCode.Mouse1))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Attack2, false);
        }
        
        if (Input.GetKeyDown(keyboardInput.support1))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Support1, true);
        }
        if (Input.GetKeyUp(keyboardInput.support1))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Support1, false);
        }
        if (Input.GetKeyDown(keyboardInput.support2))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Support2, true);
        }
        if (Input.GetKeyUp(keyboardInput.support2))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Support2, false);
        }

        if (Input.GetKeyDown(keyboardInput.element1))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Element1, true);
        }
        if (Input.GetKeyUp(keyboardInput.element1))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Element1, false);
        }
        if (Input.GetKeyDown(keyboardInput.element2))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Element2, true);
        }
        if (Input.GetKeyUp(keyboardInput.element2))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Element2, false);
        }
        if (Input.GetKeyDown(keyboardInput.element3))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Element3, true);
        }
        if (Input.GetKeyUp(keyboardInput.element3))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Element3, false);
        }
        if (Input.GetKeyDown(keyboardInput.element4))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Element4, true);
        }
        if (Input.GetKeyUp(keyboardInput.element4))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Element4, false);
        }

        // Menu, Accept and Test keys are the same with or without a profile, except that Test is
        // F1 here and Alpha0 in the default layout.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Menu, true);
        }
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Menu, false);
        }
        if (Input.GetKeyDown(KeyCode.Return))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Accept, true);
        }
        if (Input.GetKeyUp(KeyCode.Return))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Accept, false);
        }
        //keypad enter
        if (Input.GetKeyDown(KeyCode.KeypadEnter))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Accept, true);
        }
        if (Input.GetKeyUp(KeyCode.KeypadEnter))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Accept, false);
        }
        if (Input.GetKeyDown(KeyCode.F1))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Test, true);
        }
        if (Input.GetKeyUp(KeyCode.F1))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Test, false);
        }
    }
    /// <summary>
    /// Fixed layout used while keyboardInput is null: WASD to move, Space to jump, LeftShift to
    /// roll, Q/E for supports, 1 to 4 for elements and mouse buttons for Attack0 to Attack2. No key
    /// in this layout sends Attack3.
    /// </summary>
    void SendKeyboardDefaultInput()
    {
        if (Input.GetKeyUp(KeyCode.A))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Left, false);
        }
        if (Input.GetKeyUp(KeyCode.D))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Right, false);
        }
        if (Input.GetKeyUp(KeyCode.W))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Up, false);
        }
        if (Input.GetKeyUp(KeyCode.S))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Down, false);
        }

        if (Input.GetKeyDown(KeyCode.A))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Left, true);
        }
        if (Input.GetKeyDown(KeyCode.D))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Right, true);
        }
        if (Input.GetKeyDown(KeyCode.W))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Up, true);
        }
        if (Input.GetKeyDown(KeyCode.S))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Down, true);
        }

        if (Input.GetKeyDown(KeyCode.Space))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Jump, true);
        }
        if (Input.GetKeyUp(KeyCode.Space))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Jump, false);
        }
        // In this layout the right button (Mouse1) is Attack1 and the middle button (Mouse2) is
        // Attack2.
        if (Input.GetKeyDown(KeyCode.Mouse0))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Attack0, true);
        }
        if (Input.GetKeyUp(KeyCode.Mouse0))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Attack0, false);
        }
        if (Input.GetKeyDown(KeyCode.Mouse1))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Attack1, true);
        }
        if (Input.GetKeyUp(KeyCode.Mouse1))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Attack1, false);
        }
        if (Input.GetKeyDown(KeyCode.Mouse2))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Attack2, true);
        }
        if (Input.GetKeyUp(KeyCode.Mouse2))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Attack2, false);
        }
        if (Input.GetKeyDown(KeyCode.LeftShift))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Roll, true);
        }
        if (Input.GetKeyUp(KeyCode.LeftShift))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Roll, false);
        }

        if (Input.GetKeyDown(KeyCode.Q))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Support1, true);
        }
        if (Input.GetKeyUp(KeyCode.Q))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Support1, false);
        }
        if (Input.GetKeyDown(KeyCode.E))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Support2, true);
        }
        if (Input.GetKeyUp(KeyCode.E))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Support2, false);
        }

        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Element1, true);
        }
        if (Input.GetKeyUp(KeyCode.Alpha1))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Element1, false);
        }
        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Element2, true);
        }
        if (Input.GetKeyUp(KeyCode.Alpha2))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Element2, false);
        }
        if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Element3, true);
        }
        if (Input.GetKeyUp(KeyCode.Alpha3))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Element3, false);
        }
        if (Input.GetKeyDown(KeyCode.Alpha4))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Element4, true);
        }
        if (Input.GetKeyUp(KeyCode.Alpha4))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Element4, false);
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Menu, true);
        }
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Menu, false);
        }
        if (Input.GetKeyDown(KeyCode.Return))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Accept, true);
        }
        if (Input.GetKeyUp(KeyCode.Return))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Accept, false);
        }
        //keypad enter
        if (Input.GetKeyDown(KeyCode.KeypadEnter))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Accept, true);
        }
        if (Input.GetKeyUp(KeyCode.KeypadEnter))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Accept, false);
        }
        // The Test input is on Alpha0 here and on F1 in the profile layout.
        if (Input.GetKeyDown(KeyCode.Alpha0))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Test, true);
        }
        if (Input.GetKeyUp(KeyCode.Alpha0))
        {
            ProcessKeyboardInput(ActorInputEnum.Input_Test, false);
        }
    }

    /// <summary>
    /// Resolves the keyboard player on this machine each time it is called; playerID stays -1 when
    /// there is none. joyID is always -1 for keyboard and mouse events.
    /// </summary>
    void ProcessKeyboardInput(ActorInputEnum inputID, bool keypressed)
    {
        int playerID = -1;
        PlayerData player = PlayerManager.GetInstance().GetPlayerDataViaKeyboard(Network.player);
        if (player != null)
        {
            playerID = player.playerID;
        }
        InputEvent(playerID, -1, inputID, keypressed, ControlType.Control_Keyboard);
    }

    /// <summary>
    /// Polls both sticks of every connected device, turns each axis into -1, 0 or 1, and raises
    /// events only when that value changes. Example for LX: 0.3 stores 0; the next frame 0.8 gives
    /// 1 and sends Right pressed; a later 0.4 gives 0 and sends Left and Right released.
    /// </summary>
    void HandleOuyaAxisInput() {
        if (InputEvent == null)
        {
            return;
        }
		// iterator for each connected device
		for (int iPlayer = 1; iPlayer <= OuyaInputManager.GetDevices().Count; iPlayer++) {
            // iterator for the RX to LY
            for (int iAxis = 0; iAxis < 4; iAxis++) {
                // R is the right stick and L is the left stick. The names must match the keys
                // tested in ProcessAxisInput.
                string axis = "None";
                switch (iAxis) {
                case 0:
                    axis = "RX";
                    break;
                case 1:
                    axis = "RY";
                    break;
                case 2:
                    axis = "LX";
                    break;
                case 3:
                    axis = "LY";
                    break;
                }
                // The device loop counts from 1, so iPlayer is passed as the OUYA player number.
                float curAxisValue = OuyaInputManager.GetAxis(axis, (OuyaSDK.OuyaPlayer)iPlayer);
                //sign function cannot handle this smooth trans
                if (curAxisValue >= -0.5f && curAxisValue <= 0.5f)
                {
                    // Values from -0.5 to 0.5 inclusive are a dead zone; anything beyond becomes
                    // its sign. Example: 0.5 gives 0, 0.51 gives 1, -0.7 gives -1.
                    curAxisValue = 0.0f;
                }
                else
                {
                    curAxisValue = Mathf.Sign(curAxisValue);
                }
                // The dictionaries are zero-based while device numbers start at 1.
                int iPlayerArrayValue = iPlayer - 1;
                // The first reading of an axis always raises an event, even when it is 0; at rest
                // that event releases both directions of the axis.
                if (!axisIsPressed[iPlayerArrayValue].ContainsKey(axis)) {
                    axisIsPressed[iPlayerArrayValue].Add(axis, curAxisValue);
                    ProcessAxisInput(iPlayer, axis, curAxisValue, curAxisValue != 0);
                } else if (curAxisValue != axisIsPressed[iPlayerArrayValue][axis]) {
                    axisIsPressed[iPlayerArrayValue][axis] = curAxisValue;
                    ProcessAxisInput(iPlayer, axis, curAxisValue, curAxisValue != 0);
                }
            }
        }
    }

    /// <summary>
    /// Maps an axis and the sign of its value to an input. Left stick: LX negative is Left,
    /// positive is Right; LY negative is Down, positive is Up. Right stick: RX negative is
    /// RollLeft, positive is RollRight; RY negative is RollUp, positive is RollDown, the opposite
    /// vertical sense to LY.
    /// </summary>
    void ProcessAxisInput(int joyID, string axis, float axisValue, bool isPressed)
    {
        int playerID = -1;
        // joyID is the OUYA player number from HandleOuyaAxisInput; playerID stays -1 when no
        // player owns that pad.
        PlayerData player = PlayerManager.GetInstance().GetPlayerDataViaJoystick(joyID, Network.player);
        if (player != null)
        {
            playerID = player.playerID;
        }
        // Input_None stays set when axisValue is 0. That case always takes the release branch,
        // which does not read inputID.
        ActorInputEnum inputID = ActorInputEnum.Input_None;
        if (axis == "LX") {
            if (axisValue < 0)
            {
                inputID = ActorInputEnum.Input_Left;
            }
            else if (axisValue > 0)
            {
                inputID = ActorInputEnum.Input_Right;
            }
        } else if (axis == "LY") {
            if (axisValue < 0)
            {
                inputID = ActorInputEnum.Input_Down;
            }
            else if (axisValue > 0)
            {
                inputID = ActorInputEnum.Input_Up;
            }
        } else if (axis == "RX") {
            if (axisValue < 0)
            {
                inputID = ActorInputEnum.Input_RollLeft;
            }
            else if (axisValue > 0)
            {
                inputID = ActorInputEnum.Input_RollRight;
            }
        } else if (axis == "RY") {
            if (axisValue < 0)
            {
                inputID = ActorInputEnum.Input_RollUp;
            }
            else if (axisValue > 0)
            {
                inputID = ActorInputEnum.Input_RollDown;
            }
        }
        // A press carries the single direction picked above.
        if (isPressed)
        {
            InputEvent(playerID, joyID, inputID, isPressed, ControlType.Control_Joystick);
        }
        else
        {
            // The previous sign of the axis is not passed in, so a return to the dead zone
            // releases both directions of that axis.
            switch (axis)
            {
                case "LX":
                    InputEvent(playerID, joyID, ActorInputEnum.Input_Left, isPressed, ControlType.Control_Joystick);
                    InputEvent(playerID, joyID, ActorInputEnum.Input_Right, isPressed, ControlType.Control_Joystick);
                    break;
                case "LY":
                    InputEvent(playerID, joyID, ActorInputEnum.Input_Up, isPressed, ControlType.Control_Joystick);
                    InputEvent(playerID, joyID, ActorInputEnum.Input_Down, isPressed, ControlType.Control_Joystick);
                    break;
                case "RX":
                    InputEvent(playerID, joyID, ActorInputEnum.Input_RollLeft, isPressed, ControlType.Control_Joystick);
                    InputEvent(playerID, joyID, ActorInputEnum.Input_RollRight, isPressed, ControlType.Control_Joystick);
                    break;
                case "RY":
                    InputEvent(playerID, joyID, ActorInputEnum.Input_RollUp, isPressed, ControlType.Control_Joystick);
                    InputEvent(playerID, joyID, ActorInputEnum.Input_RollDown, isPressed, ControlType.Control_Joystick);
                     break;
            }
        }
    }

    /// <summary>
    /// Keeps only KeyDown and KeyUp events, and only while focused. Buttons bound in a profile are
    /// matched through an if-else chain, so when two actions share a button the earlier one wins.
    /// The switch that follows runs independently of that chain.
    /// </summary>
    void HandleButtonEvent(OuyaSDK.OuyaPlayer joyID, OuyaSDK.KeyEnum btn, OuyaSDK.InputAction btnState) {
		if(InputEvent == null || isOnFocus == false)
			return;
        if (btnState != OuyaSDK.InputAction.KeyDown && btnState != OuyaSDK.InputAction.KeyUp)
        {
            return;
        }
        bool btnPressed = btnState == OuyaSDK.InputAction.KeyDown;
        PlayerData player = PlayerManager.GetInstance().GetPlayerDataViaJoystick((int)joyID, Network.player);
        // Players with no loaded joystick profile, and pads that match no player, use the default
        // layout with playerID -1.
        if (player == null || !joystickLoaded[player.playerID])
        {
            //if we cannot find the player data, or we cannot find the joystick data
            //we will use some default setting. This will prevent bugs
            SendDefaultJoystickInput(-1, (int)joyID, btn, btnPressed);
            return;
        }
        if (btn == joystickInput[player.playerID].jump)
        {
            ProcessButtonInput(player.playerID, (int)joyID, ActorInputEnum.Input_Jump, btnPressed);
        }
		else if (btn == joystickInput[player.playerID].attack0)
		{
			ProcessButtonInput(player.playerID, (int)joyID, ActorInputEnum.Input_Attack0, btnPressed);
		}
		else if (btn == joystickInput[player.playerID].roll)
		{
			ProcessButtonInput(player.playerID, (int)joyID, ActorInputEnum.Input_Roll, btnPressed);
		}
        else if (btn == joystickInput[player.playerID].dash)
        {
            ProcessButtonInput(player.playerID, (int)joyID, ActorInputEnum.Input_Dash, btnPressed);
        }
        else if (btn == joystickInput[player.playerID].attack1)
        {
            // Example: attack1 goes down, the slot holds attack1, and a wait is started to send
            // Attack1 down after 0.1 s. If attack2 goes down inside that wait, the next branch
            // applies instead. Releases follow the same path, so releasing both within the wait
            // sends Attack3 up.
            if (keyCombine[(int)joyID] == OuyaSDK.KeyEnum.NONE)
            {
                keyCombine[(int)joyID] = joystickInput[player.playerID].attack1;

				object[] param = new object[]{ NumberOfSecsToWaitForNextComboKey, player.playerID, (int)joyID, ActorInputEnum.Input_Attack1, btnPressed };
                // The string overload passes the single object array to DelayProcessButton. The
                // returned Coroutine is kept so a partner press can cancel it.
                comboWait[(int)joyID] = StartCoroutine("DelayProcessButton", param);
            }
            else if (keyCombine[(int)joyID] == joystickInput[player.playerID].attack2)
            {
                // Cancels the pending single send so that only Attack3 goes out for the pair.
                StopCoroutine(comboWait[(int)joyID]);
                keyCombine[(int)joyID] = OuyaSDK.KeyEnum.NONE;
                ProcessButtonInput(player.playerID, (int)joyID, ActorInputEnum.Input_Attack3, btnPressed);
            }
            else if (keyCombine[(int)joyID] == btn)
            {
                keyCombine[(int)joyID] = OuyaSDK.KeyEnum.NONE;

				object[] param = new object[]{ NumberOfSecsToWaitForNextComboKey, player.playerID, (int)joyID, ActorInputEnum.Input_Attack1, btnPressed };
				comboWait[(int)joyID] = StartCoroutine("DelayProcessButton", param);
             }
         }
        else if (btn == joystickInput[player.playerID].attack2)
        {
            // Mirror of the attack1 case with the roles swapped. Either order of the pair produces
            // Attack3.
            if (keyCombine[(int)joyID] == OuyaSDK.KeyEnum.NONE)
            {
                keyCombine[(int)joyID] = joystickInput[player.playerID].attack2;

				object[] param = new object[]{ NumberOfSecsToWaitForNextComboKey, player.playerID, (int)joyID, ActorInputEnum.Input_Attack2, btnPressed };
                comboWait[(int)joyID] = StartCoroutine("DelayProcessButton", param);
            }
            else if (keyCombine[(int)joyID] == joystickInput[player.playerID].attack1)
            {
                StopCoroutine(comboWait[(int)joyID]);
                keyCombine[(int)joyID] = OuyaSDK.KeyEnum.NONE;
                ProcessButtonInput(player.playerID, (int)joyID, ActorInputEnum.Input_Attack3, btnPressed);
            }
            else if (keyCombine[(int)joyID] == btn)
            {
                keyCombine[(int)joyID] = OuyaSDK.KeyEnum.NONE;

				object[] param = new object[]{ NumberOfSecsToWaitForNextComboKey, player.playerID, (int)joyID, ActorInputEnum.Input_Attack2, btnPressed };
				comboWait[(int)joyID] = StartCoroutine("DelayProcessButton", param);
            }
        }
        else if (btn == joystickInput[player.playerID].support1)
        {
            ProcessButtonInput(player.playerID, (int)joyID, ActorInputEnum.Input_Support1, btnPressed);
        }
        else if (btn == joystickInput[player.playerID].support2)
        {
            ProcessButtonInput(player.playerID, (int)joyID, ActorInputEnum.Input_Support2, btnPressed);
        }
        else if (btn == joystickInput[player.playerID].element1)
        {
            ProcessButtonInput(player.playerID, (int)joyID, ActorInputEnum.Input_Element1, btnPressed);
        }
        else if (btn == joystickInput[player.playerID].element2)
        {
            ProcessButtonInput(player.playerID, (int)joyID, ActorInputEnum.Input_Element2, btnPressed);
        }
        else if (btn == joystickInput[player.playerID].element3)
        {
            ProcessButtonInput(player.playerID, (int)joyID, ActorInputEnum.Input_Element3, btnPressed);
        }
        else if (btn == joystickInput[player.playerID].element4)
        {
            ProcessButtonInput(player.playerID, (int)joyID, ActorInputEnum.Input_Element4, btnPressed);
        }
        // Start, Select, L3 and R3 are handled here even when a profile binding also matched them
        // above, so one press can raise two inputs.
        switch (btn)
        {
            // menu button
            case OuyaSDK.KeyEnum.BUTTON_START:
                ProcessButtonInput(player.playerID, (int)joyID, ActorInputEnum.Input_Menu, btnPressed);
                break;
            // guide button
            case OuyaSDK.KeyEnum.BUTTON_SELECT:
                ProcessButtonInput(player.playerID, (int)joyID, ActorInputEnum.Input_Select, btnPressed);
                break;
            // R3 alone sends Input_Test after 0.5 s. R3 while L3 is waiting sends Input_Test2. If
            // the slot holds a pending attack key, the R3 event is dropped.
            case OuyaSDK.KeyEnum.BUTTON_R3:
                if (keyCombine[(int)joyID] == OuyaSDK.KeyEnum.NONE)
                {
                    keyCombine[(int)joyID] = OuyaSDK.KeyEnum.BUTTON_R3;
					
					object[] param = new object[]{ NumberOfSecsToWaitForTestKey, player.playerID, (int)joyID, ActorInputEnum.Input_Test, btnPressed };
					comboWait[(int)joyID] = StartCoroutine("DelayProcessButton", param);
                }
                else if (keyCombine[(int)joyID] == OuyaSDK.KeyEnum.BUTTON_L3)
                {
                    StopCoroutine(comboWait[(int)joyID]);
                    keyCombine[(int)joyID] = OuyaSDK.KeyEnum.NONE;
                    ProcessButtonInput(player.playerID, (int)joyID, ActorInputEnum.Input_Test2, btnPressed);
                }
                break;
            // L3 alone sends Input_Test2 after 0.5 s, and L3 while R3 is waiting also sends
            // Input_Test2.
            case OuyaSDK.KeyEnum.BUTTON_L3:
                if (keyCombine[(int)joyID] == OuyaSDK.KeyEnum.NONE)
                {
                    keyCombine[(int)joyID] = OuyaSDK.KeyEnum.BUTTON_L3;
					
					object[] param = new object[]{ NumberOfSecsToWaitForTestKey, player.playerID, (int)joyID, ActorInputEnum.Input_Test2, btnPressed };
					comboWait[(int)joyID] = StartCoroutine("DelayProcessButton", param);
                }
                else if (keyCombine[(int)joyID] == OuyaSDK.KeyEnum.BUTTON_R3)
                {
                    StopCoroutine(comboWait[(int)joyID]);
                    keyCombine[(int)joyID] = OuyaSDK.KeyEnum.NONE;
                    ProcessButtonInput(player.playerID, (int)joyID, ActorInputEnum.Input_Test2, btnPressed);
                }
                break;
        }
    }

    /// <summary>
    /// Fixed pad layout for devices without a player or a loaded profile. The D-pad moves, O is
    /// Accept, A is Cancel, Start is Menu and Select is Select. L3 and R3 use the same per-pad
    /// combo slots as the bound path. Any other button is ignored.
    /// </summary>
    void SendDefaultJoystickInput(int playerID, int joyID, OuyaSDK.KeyEnum btn, bool btnPressed)
    {
        switch (btn)
        {
            // D-Pad
            case OuyaSDK.KeyEnum.BUTTON_DPAD_LEFT:
                ProcessButtonInput(playerID, joyID, ActorInputEnum.Input_Left, btnPressed);
                break;
            case OuyaSDK.KeyEnum.BUTTON_DPAD_UP:
                ProcessButtonInput(playerID, joyID, ActorInputEnum.Input_Up, btnPressed);
                break;
            case OuyaSDK.KeyEnum.BUTTON_DPAD_RIGHT:
                ProcessButtonInput(playerID, joyID, ActorInputEnum.Input_Right, btnPressed);
                break;
            case OuyaSDK.KeyEnum.BUTTON_DPAD_DOWN:
                ProcessButtonInput(playerID, joyID, ActorInputEnum.Input_Down, btnPressed);
                break;
            // menu buttons
            case OuyaSDK.KeyEnum.BUTTON_O:
                ProcessButtonInput(playerID, joyID, ActorInputEnum.Input_Accept, btnPressed);
                break;
            case OuyaSDK.KeyEnum.BUTTON_A:
                ProcessButtonInput(playerID, joyID, ActorInputEnum.Input_Cancel, btnPressed);
                break;
            case OuyaSDK.KeyEnum.BUTTON_START:
                ProcessButtonInput(playerID, joyID, ActorInputEnum.Input_Menu, btnPressed);
                break;
            case OuyaSDK.KeyEnum.BUTTON_SELECT:
                ProcessButtonInput(playerID, joyID, ActorInputEnum.Input_Select, btnPressed);
                break;
            case OuyaSDK.KeyEnum.BUTTON_R3:
                if (keyCombine[joyID] == OuyaSDK.KeyEnum.NONE)
                {
                    keyCombine[joyID] = OuyaSDK.KeyEnum.BUTTON_R3;
                    object[] param1 = new object[] { NumberOfSecsToWaitForTestKey, playerID, joyID, ActorInputEnum.Input_Test, btnPressed };
                    comboWait[joyID] = StartCoroutine("DelayProcessButton", param1);
                }
                else if (keyCombine[joyID] == OuyaSDK.KeyEnum.BUTTON_L3)
                {
                    StopCoroutine(comboWait[joyID]);
                    keyCombine[joyID] = OuyaSDK.KeyEnum.NONE;
                    // On this path, R3 arriving while L3 is waiting sends Input_Test, whereas the
                    // bound path sends Input_Test2 for the same pair.
                    ProcessButtonInput(playerID, joyID, ActorInputEnum.Input_Test, btnPressed);
                }
                break;
            case OuyaSDK.KeyEnum.BUTTON_L3:
                if (keyCombine[joyID] == OuyaSDK.KeyEnum.NONE)
                {
                    keyCombine[joyID] = OuyaSDK.KeyEnum.BUTTON_L3;
                    object[] param1 = new object[] { NumberOfSecsToWaitForTestKey, playerID, joyID, ActorInputEnum.Input_Test2, btnPressed };
                    comboWait[joyID] = StartCoroutine("DelayProcessButton", param1);
                }
                else if (keyCombine[joyID] == OuyaSDK.KeyEnum.BUTTON_R3)
                {
                    StopCoroutine(comboWait[joyID]);
                    keyCombine[joyID] = OuyaSDK.KeyEnum.NONE;
                    ProcessButtonInput(playerID, joyID, ActorInputEnum.Input_Test2, btnPressed);
                }
                break;
        }
    }

    /// <summary>
    /// Every pad button route, immediate or delayed, ends here, and every event it raises is tagged
    /// Control_Joystick.
    /// </summary>
    void ProcessButtonInput(int playerID, int joyID, ActorInputEnum inputID, bool btnPressed)
    {
        InputEvent(playerID, joyID, inputID, btnPressed, ControlType.Control_Joystick);
    }

	/// <summary>
	/// Expects five boxed values in this order: float wait seconds, int playerID, int joyID,
	/// ActorInputEnum input and bool pressed. The unboxing casts need those exact types. The combo
	/// slot is cleared before the event is sent, so a press after the timeout starts a fresh wait.
	/// </summary>
	IEnumerator DelayProcessButton(object[] parms) {
		float numberOfSecondsToWait = (float)parms[0];
		yield return new WaitForSeconds(numberOfSecondsToWait);
		keyCombine[(int)parms[2]] = OuyaSDK.KeyEnum.NONE;

		int playerID = (int)parms[1];
		int joyID = (int)parms[2];
		ActorInputEnum inputID = (ActorInputEnum)parms[3];
		bool btnPressed = (bool)parms[4];
		
		ProcessButtonInput(playerID, joyID, inputID, btnPressed);
	}
}
