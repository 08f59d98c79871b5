/*
 * Drives a Player component straight from local keyboard state during menus and profile creation,
 * without going through the network. On a server the component removes itself in Awake. Otherwise
 * Awake disables network interpolation, gives the player a new SaveDataCharacter and registers it
 * with the lane camera, unless the object's name contains "spawn"; such objects are instead
 * removed from the camera targets in Start. Every frame, Update polls key transitions and
 * ProcessKeyboardInput forwards each one to Player.HandleInput.
 */
using UnityEngine;

// This component is used to control the player in the profile creation and the menus.
// It is based on Player component, which it substitutes.
public class StandAlonePlayer : MonoBehaviour
{
	// setup in editor
	public bool isSupporterLane = false; // used to listen to the correct keys
	/// <summary>
	/// Overwritten in Awake or Start whenever the tagged camera carries a CameraController; the
	/// editor value is kept otherwise.
	/// </summary>
	public CameraController cam; // controlling camera

	/// <summary>
	/// Taken from the same GameObject in Awake; every input transition is sent to it.
	/// </summary>
	private Player player; // archetype to control
	/// <summary>
	/// Key bindings come from a new SaveDataKeyboard created in Awake; none are loaded here.
	/// </summary>
	private SaveDataKeyboard keyboardInput;

	void Awake()
	{
		// Checked first so that a server runs none of the setup below.
		if(Network.isServer)
		{
			// Removes only this component, not the GameObject or its Player.
			Destroy(this);
			return;
		}
	
		player=GetComponent<Player>();
		// The object must carry both Player and NetworkInterpolatedTransform; if either is
		// missing, these lines dereference null.
		GetComponent<NetworkInterpolatedTransform>().enabled=false; // network controlled player, no interpolation needed
		player.testSdCharacter=new SaveDataCharacter();
		
		// The name check ignores case, so "PlayerSpawn" skips the camera setup here and is handled
		// in Start instead.
		if(!gameObject.name.ToLower().Contains("spawn"))
		{
			// The supporter lane follows the "SupportCamera" tag, and every other lane follows
			// "MainCamera".
			GameObject camObj=GameObject.FindGameObjectWithTag(isSupporterLane?"SupportCamera":"MainCamera");
			if(camObj)
			{
				cam=camObj.GetComponent<CameraController>();
				if(cam!=null)
				{
					// The start waypoint is reset to this position before the transform becomes a
					// camera target.
					cam.ResetStartCamWayPoint(transform.position);
					cam.lockPlayers=false;
					cam.AddTarget(transform);
				}
			}
		}
	
		keyboardInput=new SaveDataKeyboard();
	}
	
	void Start()
	{
		// Start runs after every Awake, so spawn objects are taken off the camera target list even
		// if another component added them.
		if(gameObject.name.ToLower().Contains("spawn"))
		{
			GameObject camObj=GameObject.FindGameObjectWithTag(isSupporterLane?"SupportCamera":"MainCamera");
			if(camObj)
			{
				cam=camObj.GetComponent<CameraController>();
				if(cam!=null)
				{
					cam.RemoveTarget(transform);
				}
			}
		}
	}
	
	/// <summary>
	/// Runs on both gaining and losing focus, and releases only the four directions; key-up events
	/// that happen while unfocused never reach Update.
	/// </summary>
	void OnApplicationFocus(bool focusStatus)  
	{
		// fix stuck keys
		ProcessKeyboardInput(ActorInputEnum.Input_Left,false);
		ProcessKeyboardInput(ActorInputEnum.Input_Right,false);
		ProcessKeyboardInput(ActorInputEnum.Input_Up,false);
		ProcessKeyboardInput(ActorInputEnum.Input_Down,false);
	}
	
	// Update is called once per frame
	void Update()
	{
		// Input Testing
		if(Input.GetKeyUp(keyboardInput.left))
		{
			// Direction releases are checked before direction presses, so a release and a new
			// press in one frame end up pressed.
			ProcessKeyboardInput(ActorInputEnum.Input_Left,false);
		}
		if(Input.GetKeyUp(keyboardInput.right))
		{
			ProcessKeyboardInput(ActorInputEnum.Input_Right,false);
		}
		if(Input.GetKeyUp(keyboardInput.up))
		{
			ProcessKeyboardInput(ActorInputEnum.Input_Up,false);
		}
		if(Input.GetKeyUp(keyboardInput.down))
		{
			ProcessKeyboardInput(ActorInputEnum.Input_Down,false);
		}

		if(Input.GetKeyDown(keyboardInput.left))
		{
			ProcessKeyboardInput(ActorInputEnum.Input_Left,true);
		}
		if(Input.GetKeyDown(keyboardInput.right))
		{
			ProcessKeyboardInput(ActorInputEnum.Input_Right,true);
		}
		if(Input.GetKeyDown(keyboardInput.up))
		{
			ProcessKeyboardInput(ActorInputEnum.Input_Up,true);
		}
		if(Input.GetKeyDown(keyboardInput.down))
		{
			ProcessKeyboardInput(ActorInputEnum.Input_Down,true);
		}
		// For the remaining keys, press comes before release, so a press and release in one frame
		// send true and then false.
		if(Input.GetKeyDown(keyboardInput.jump))
		{
			ProcessKeyboardInput(ActorInputEnum.Input_Jump,true);
		}
		if(Input.GetKeyUp(keyboardInput.jump))
		{
			ProcessKeyboardInput(ActorInputEnum.Input_Jump,false);
		}
		if(Input.GetKeyDown(keyboardInput.roll))
		{
			ProcessKeyboardInput(ActorInputEnum.Input_Roll,true);
		}
		if(Input.GetKeyUp(keyboardInput.roll))
		{
			ProcessKeyboardInput(ActorInputEnum.Input_Roll,false);
		}
		if(Input.GetKeyDown(keyboardInput.attack0))
		{
			ProcessKeyboardInput(ActorInputEnum.Input_Attack0,true);
		}
		if(Input.GetKeyUp(keyboardInput.attack0))
		{
			ProcessKeyboardInput(ActorInputEnum.Input_Attack0,false);
		}
		if(Input.GetKeyDown(keyboardInput.attack1))
		{
			ProcessKeyboardInput(ActorInputEnum.Input_Attack1,true);
		}
		if(Input.GetKeyUp(keyboardInput.attack1))
		{
			ProcessKeyboardInput(ActorInputEnum.Input_Attack1,false);
		}
		if(Input.GetKeyDown(keyboardInput.attack2))
		{
			ProcessKeyboardInput(ActorInputEnum.Input_Attack2,true);
		}
		if(Input.GetKeyUp(keyboardInput.attack2))
		{
			ProcessKeyboardInput(ActorInputEnum.Input_Attack2,false);
		}
		if(Input.GetKeyDown(keyboardInput.support1))
		{
			ProcessKeyboardInput(ActorInputEnum.Input_Support1,true);
		}
		if(Input.GetKeyUp(keyboardInput.support1))
		{
			ProcessKeyboardInput(ActorInputEnum.Input_Support1,false);
		}
		if(Input.GetKeyDown(keyboardInput.support2))
		{
			ProcessKeyboardInput(ActorInputEnum.Input_Support2,true);
		}
		if(Input.GetKeyUp(keyboardInput.support2))
		{
			ProcessKeyboardInput(ActorInputEnum.Input_Support2,false);
		}
		if(Input.GetKeyDown(keyboardInput.element1))
		{
			ProcessKeyboardInput(ActorInputEnum.Input_Element1,true);
		}
		if(Input.GetKeyUp(keyboardInput.element1))
		{
			ProcessKeyboardInput(ActorInputEnum.Input_Element1,false);
		}
		if(Input.GetKeyDown(keyboardInput.element2))
		{
			ProcessKeyboardInput(ActorInputEnum.Input_Element2,true);
		}
		if(Input.GetKeyUp(keyboardInput.element2))
		{
			ProcessKeyboardInput(ActorInputEnum.Input_Element2,false);
		}
		if(Input.GetKeyDown(keyboardInput.element3))
		{
			ProcessKeyboardInput(ActorInputEnum.Input_Element3,true);
		}
		if(Input.GetKeyUp(keyboardInput.element3))
		{
			ProcessKeyboardInput(ActorInputEnum.Input_Element3,false);
		}
		if(Input.GetKeyDown(keyboardInput.element4))
		{
			ProcessKeyboardInput(ActorInputEnum.Input_Element4,true);
		}
		if(Input.GetKeyUp(keyboardInput.element4))
		{
			ProcessKeyboardInput(ActorInputEnum.Input_Element4,false);
		}
		// Escape, Return, keypad Enter and F1 are fixed keys and do not come from keyboardInput.
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			ProcessKeyboardInput(ActorInputEnum.Input_Menu,true);
		}
		if(Input.GetKeyUp(KeyCode.Escape))
		{
			ProcessKeyboardInput(ActorInputEnum.Input_Menu,false);
		}
		if(Input.GetKeyDown(KeyCode.Return))
		{
			ProcessKeyboardInput(ActorInputEnum.Input_Accept,true);
		}
		if(Input.GetKeyUp(KeyCode.Return))
		{
			ProcessKeyboardInput(ActorInputEnum.Input_Accept,false);
		}
		// Both Enter keys map to Accept, so releasing one sends false even while the other is
		// still held.
		if(Input.GetKeyDown(KeyCode.KeypadEnter))
		{
			ProcessKeyboardInput(ActorInputEnum.Input_Accept,true);
		}
		if(Input.GetKeyUp(KeyCode.KeypadEnter))
		{
			ProcessKeyboardInput(ActorInputEnum.Input_Accept,false);
		}

		if(Input.GetKeyDown(KeyCode.F1))
		{
			ProcessKeyboardInput(ActorInputEnum.Input_Test,true);
		}
		if(Input.GetKeyUp(KeyCode.F1))
		{
			ProcessKeyboardInput(ActorInputEnum.Input_Test,false);
		}
	}
	
	
	/// <summary>
	/// Send key input to a Player. No need to use InputManager.
	/// </summary>
	/// <param name="inputID">Specifieds the ID of the key in enumeration ActorInputEnum.</param>
	/// <param name="keypressed">True if key is down, false if it is up.</param>
	void ProcessKeyboardInput(ActorInputEnum inputID,bool keypressed)
	{
		// Each call is tagged as keyboard control, whatever device was used.
		player.HandleInput(inputID,keypressed,ControlType.Control_Keyboard);
	}
}
