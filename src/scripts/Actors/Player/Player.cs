/*
 * Runs a networked player character whose game logic runs on the server or offline peer, since
 * Update, TakeDamage and most of Start return early on clients. Button events enter through
 * HandleInput. They update a held-button bitmask and a list of recent presses that expires, then
 * go to an active supporter, a ride, or this actor's state machine through SetNextState and the
 * state Enter/Execute/Exit callbacks. Init must run before most other calls: it loads save data
 * locally or over RPC from the owning peer and waits for it, and only then sets elements, chest
 * state and gauge caps. Health, special and support gauges live here, and every change is
 * broadcast to the HUD through RPCs on InGameManager's NetworkView.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Player : Actor
{
	/// <summary>
	/// Multiplies the roll direction (±1) in OnRollEnter, so 2.0 sets the horizontal input to ±2.
	/// </summary>
	public float rollSpeed = 2.0f;
	/// <summary>
	/// Multiplies the dash direction in OnDashEnter, the same way rollSpeed works for rolls.
	/// </summary>
	public float dashSpeed = 2.0f;
	/// <summary>
	/// Damage budget for light hits. TakeDamage subtracts each hit from the runtime copy, and only
	/// when the copy drops below zero does the player flinch. With 12, hits of 5, 5 and 5 leave 7,
	/// then 2, then -3, so only the third hit flinches.
	/// </summary>
	public float lightDamageEndurance = 12.0f;
	public float lightDamageEnduranceRecoveryTime = 0.5f;
	public float airdashHoldTime = 0.40f;
	/// <summary>
	/// Turned off together with the sprite renderer by SetHidden, so a hidden player casts no
	/// shadow.
	/// </summary>
	public Projector shadow;
	/// <summary>
	/// Layers searched by FixedUpdate's overlap sphere of radius 4 to find PlatformClamp edges.
	/// </summary>
	public LayerMask platformClamp;

	/// <summary>
	/// While isEventControlled is set, OnFall, OnLand and OnAnimationEnd pass their events to each
	/// entry here and skip their normal handling.
	/// </summary>
	[HideInInspector]
	public List<PlayerEvent> eventPlayerObjList;

	/// <summary>
	/// Movement direction per axis, each -1, 0 or 1. HandleInput rebuilds it on every press or
	/// release and passes it to OnMove.
	/// </summary>
	private Vector2 joystickDpad = new Vector2();
	private InGameManager inGameManager;
	private int playerID;
	private int charID;
	/// <summary>
	/// Special gauge, where one unit pays for one special attack. UpdateSpecialAttackGauge keeps it
	/// between 0 and specialAttackMax.
	/// </summary>
	public float specialAttackUnit = 0.0f;
	/// <summary>
	/// Cap used by UpdateHealth. It holds 50 only until UpdateHealthMax replaces it with
	/// maxHealthPoint times a level rate.
	/// </summary>
	private float healthMax = 50.0f;
	private float specialAttackMax = 1.0f;
	/// <summary>
	/// Support gauge. Update fills it over time and SupportEnter spends one whole unit.
	/// </summary>
	private float supportAttackUnit = 0.0f;
	private float supportAttackMax = 2.0f;

	private int healthLvl;
	private int specialLvl;
	private int supportLvl;

	/// <summary>
	/// Presses from the last inputStateStoreTime seconds, in order. GetInputState searches it for
	/// sequences such as double taps and removes what it matches.
	/// </summary>
	private List<ActorInputEnum> inputList = new List<ActorInputEnum>();
	private float inputStateStoreTime = 0.5f;
	/// <summary>
	/// Bitmask of buttons currently held. Each ActorInputEnum value is used as a bit flag, set on
	/// press and cleared on release.
	/// </summary>
	private uint actorInputState = 0;
	/// <summary>
	/// Input starts out rejected and is only accepted after OnLand sees the first landing.
	/// OnDieEnter and DisableInput can reject it again.
	/// </summary>
	private bool isFirstLanded = false;
	private bool rejectInput = true;
	private bool enableSupportArtilery = true;
	private bool enableSupportSniper = true;

	private bool isRolling = false;
	private bool isDashing = false;
	private bool isBlocking = false;
	private bool disableRoll = false;
	private bool isAirJump = false;
	private bool isAirJumpRun = false;
	public float airJumpForce = 50.0f;
	public float airDashForce = 100.0f;
	private bool isShooting = false;
	private bool isShootingUpDown = false;
	private Vector2 rollDirection;
	/// <summary>
	/// Air jumps used since the last landing. SetJump allows one only while this is below 1, and
	/// OnLand resets it.
	/// </summary>
	private float airJumpCount = 0.0f;
	/// <summary>
	/// A completed revival sets the reviver's health to 60% of its current value and gives the
	/// revived player that same new value.
	/// </summary>
	private float revivingHealthSharePercent = 0.6f;
	private int revivingMaxCount = 10;
	/// <summary>
	/// Counts attack presses while touching a dead player. Revival completes at revivingMaxCount
	/// presses.
	/// </summary>
	private int revivingCount = 0;
	private Player revivalTarget;
	private ConsumableItem consumableItem;
	private TreasureChest treasureChest;

	private bool isPause = false;
	
	private Ride ride;
	private bool disableRide = false;

	private Supporter supporter;
	private SupporterView supportMainCam;
	/// <summary>
	/// Budget for aerial melee attacks. OnAttack ignores air attacks at 0 or below. Air_L4 costs 1
	/// and Air_H1 costs 3, and jumping or some attack endings reset it to 2.
	/// </summary>
	private float airCombo = 2;

	public float testForce = 80.0f;
	public float testAngle = 45;

	/// <summary>
	/// Remaining light-damage budget for the current series of hits. ResetLightDamageEndurance
	/// refills it from lightDamageEndurance.
	/// </summary>
	private float _lightDamageEndurance;

	/// <summary>
	/// Set for 0.1 s after a light hit so OnLand returns early during that time.
	/// </summary>
	private bool disableLandCallback = false;

	/// <summary>
	/// False while a ResolveNormalDamage coroutine is still pending. OnAnimationEnd only moves the
	/// damage animation chain forward when this is true.
	/// </summary>
	private bool shakeandStunCompleted = true;

	/// <summary>
	/// Sprite colour captured at the end of Init. Revive fades back to it from the grey death tint.
	/// </summary>
	private Vector4 Originalcolortransform;

	private SaveDataCharacter sdCharacter;
	/// <summary>
	/// Exposes the same object that GetCharacterSaveData returns, and also lets it be replaced.
	/// </summary>
	public SaveDataCharacter testSdCharacter
	{
		get { return sdCharacter; }
		set { sdCharacter = value; }
	}
	private SaveDataStage sdStage;

	/// <summary>
	/// First horizontal tap seen while airborne. A second tap in the same direction triggers the
	/// air dash in DetectAirDash.
	/// </summary>
	private ActorInputEnum airDashDetected;
	/// <summary>
	/// Allows one air dash per airborne stretch. Jump, AirJump and some attack endings reset it.
	/// </summary>
	private int airDashCount = 0;
	/// <summary>
	/// Values saved by OnRangeAttackEnter before it scales the motor's gravity and fall speed, and
	/// put back by OnRangeAttackExit.
	/// </summary>
	private float originalGravity;
	private float originalFallSpeed;

	/// <summary>
	/// Registers the hit listener and pause events and sends the starting gauge maxima to every
	/// peer. Those maxima come from the level fields as they stand when Start runs.
	/// </summary>
	protected override void Start()
	{
		base.Start();
		
		// Clients stop here, so only the server counts melee hits toward the special gauge and
		// follows pause and resume.
		if (!Network.isServer) return;

		meleeBox[0].AddOnHitListener(OnHit);
		ScreenManager.GetInstance().OnPause += OnPause;
		ScreenManager.GetInstance().OnResume += OnResume;
        
		// With levels of 0 this gives a special maximum of 1 and a support maximum of 2.
		// UpdateSpecialAttackMax and UpdateSupportAttackMax later use 3 plus the level.
		specialAttackMax = 1 + specialLvl;
		supportAttackMax = 2 + supportLvl;
        
		if (inGameManager != null) inGameManager.GetComponent<NetworkView>().RPC("SetSpecialGaugeMax", RPCMode.All, playerID, (int)specialAttackMax);
		if (inGameManager != null) inGameManager.GetComponent<NetworkView>().RPC("SetSupportGaugeMax", RPCMode.All, playerID, (int)supportAttackMax);

		platformHit = false;
	}

	/// <summary>
	/// Runs on every peer. It connects melee setup and end, and range end, to the air-combo, roll
	/// and gravity handling below.
	/// </summary>
	protected override void OnEnable()
	{
		base.OnEnable();

		meleeBox[0].AddOnAttackSetupListener(OnMeleeAttackSetup);
		meleeBox[0].AddOnAttackEndListener(OnMeleeAttackEnd);
		rangeWeapon.AddOnAttackEndListener(OnRangeAttackEnd);
	}

	protected override void CleanUp()
	{
		base.CleanUp();

		meleeBox[0].RemoveOnAttackSetupListener(OnMeleeAttackSetup);
		meleeBox[0].RemoveOnAttackEndListener(OnMeleeAttackEnd);
	}

	/// <summary>
	/// Only clients interpolate the transform, because the server simulates the player and sends
	/// its position.
	/// </summary>
	private void OnNetworkInstantiate(NetworkMessageInfo info)
	{
		((NetworkInterpolatedTransform)GetComponent("NetworkInterpolatedTransform")).enabled = Network.isClient;
		// Adds a suffix to the object name so local and remote copies can be told apart in the
		// hierarchy.
		name += Network.isClient == false ? "Local" : "Remote";
	}

	/// <summary>
	/// Undoes the pause and resume subscriptions made in Start.
	/// </summary>
	public void OnNetworkDestroy()
	{
		ScreenManager.GetInstance().OnPause -= OnPause;
		ScreenManager.GetInstance().OnResume -= OnResume;
	}

	/// <summary>
	/// Coroutine setup sequence: camera target, save data, elements, chest state, caps, colour. It
	/// yields each frame until sdCharacter exists, and sdCharacter is set right away when this peer
	/// owns the player or later by the NetworkLoadPlayerData RPC. The wait has no timeout.
	/// </summary>
	public IEnumerator Init(InGameManager manager, int pID, bool isSupporter)
	{	
		inGameManager = manager;
		playerID = pID;
		isSupporterLane = isSupporter;

		string camStr = isSupporterLane == true ? "Support" : "Main";
		// Removes the player from the previous camera controller before moving it to the Main or
		// Support controller for its lane.
		if (Network.isServer && cam != null) cam.RemoveTarget(transform);
		cam = InGameManager.GetInstance().GetCamController(camStr);
		cam.AddTarget(transform);

		interactableType = InteractableObject.InteractableTypeEnum.Player;

		// Either fills sdCharacter and sdStage at once or asks the owning peer for them, which
		// ends the loop below when the reply arrives.
		LoadPlayerData();
		while (sdCharacter == null)
		{
			yield return new WaitForEndOfFrame();
		}
		string charName = string.Empty;
		charID = PlayerManager.GetInstance().GetPlayerData(playerID).charID;
		int elementUnlocked = sdCharacter.elementUnlocked;
		int lastElementUsed = sdCharacter.lastElementUsed;
		// Clears the element to None before the effects for unlocked elements are set up again.
		meleeBox[0].SetupElementEffect(ElementType.None);
		SetElement(ElementType.None);

		// Each character checks its own bit of elementUnlocked for one element effect. An unknown
		// charID gets only the shared bits checked below.
		switch (charID)
		{
			case (0):
				charName = "Dusty";
				if ((elementUnlocked & 0x00000001) == 0x00000001) meleeBox[0].SetupElementEffect(ElementType.Fire);
				break;
			case (1):
				charName = "Fox";
				if ((elementUnlocked & 0x00000001) == 0x00000001) meleeBox[0].SetupElementEffect(ElementType.Fire);
				break;
			case (2):
				charName = "Deer";
				if ((elementUnlocked & 0x00000020) == 0x00000020) meleeBox[0].SetupElementEffect(ElementType.Earth);
				break;
			default:
				break;
		}
		meleeBox[0].SetPreElementName(charName);

		// These bits are checked the same way for every character.
		if ((elementUnlocked & 0x00000002) == 0x00000002) meleeBox[0].SetupElementEffect(ElementType.Ice);
		if ((elementUnlocked & 0x00000004) == 0x00000004) meleeBox[0].SetupElementEffect(ElementType.Lightning);
		if ((elementUnlocked & 0x00000040) == 0x00000040) meleeBox[0].SetupElementEffect(ElementType.Blackhole);


		// Each ElementUnlock sets its bit, prepares the effect if it was missing, and selects that
		// element. The explicit SetElement that follows decides which element is active when Init
		// finishes.
		ElementUnlock(ElementType.Fire);
		ElementUnlock(ElementType.Ice);
		ElementUnlock(ElementType.Lightning);

		SetElement(ElementType.Ice);
	
		Debug.Log("Setting default elemental type to " + GetElement().ToString());


		// Gives the saved chest bitmask for this stage to TreasureChest together with the
		// character ID.
		TreasureChest.HandleOpenedChest(charID, sdStage.chestCollection);

		// A value of 0 recomputes the caps from the saved pickup counts without adding a pickup.
		// For example, healthCollectCount 4 takes the value == 0 branch, so the level is 1 and
		// healthMax becomes maxHealthPoint × 0.67.
		UpdateHealthMax(0);
		UpdateSpecialAttackMax(0);
		UpdateSupportAttackMax(0);

		// Read only after setup, so the later revive fade goes back to the colour the sprite had
		// after Init.
		Originalcolortransform = swfAnimation.GetColor();
	    
		yield break;
	}
    
	/// <summary>
	/// RPC run on each peer to copy the player ID and lane. On a client, a supporter-lane player
	/// registers with SupportManager and takes its SupporterView from the "support" camera
	/// controller. The server uses the view on its own cam.
	/// </summary>
	[RPC]
	public void NetworkInit(int pID, bool isSupporter)
	{
		playerID = pID;
		isSupporterLane = isSupporter;
		platformHit = false;
		if (isSupporterLane)
		{
			if (Network.isClient == true)
			{
				SupportManager.GetInstance().SetSupporterPlayer(this);
				supportMainCam = InGameManager.GetInstance().GetCamController("support").GetComponent<SupporterView>();
			}
			else
			{
				supportMainCam = cam.GetComponent<SupporterView>();
			}
		}
	}

	public SaveDataCharacter GetCharacterSaveData()
	{
		return sdCharacter;
	}

	public SaveDataStage GetStageSaveData()
	{
		return sdStage;
	}
	private float stucktimer = 0;
	/// <summary>
	/// Called each server Update. If the Dash state has lasted more than 2 seconds, movement stops
	/// and the state is set straight to Idle. OnIdleEnter also resets the timer.
	/// </summary>
	public void HandleStuckStates()
	{
		
		if (currentState == "Dash")
		{
			stucktimer += Time.deltaTime;
			if (stucktimer > 2.0f )
			{
				motor.inputMoveDirection = Vector3.zero;
				currentState = "Idle";
				stucktimer = 0;
			}
		}

	}
	public int GetPlayerLevel()
	{
		return sdCharacter.characterlevel;
	}
	
	/// <summary>
	/// The peer that owns the player writes sdCharacter and the merged stage fields into its
	/// profile and saves it. Any other peer sends both blocks as byte arrays to the owner, which
	/// merges them in NetworkSavePlayerData.
	/// </summary>
	public void SavePlayerData(int checkPtID, bool saveData = true)
	{
		if (PlayerManager.GetInstance().GetPlayerData(playerID).networkPlayer == Network.player)
		{
			int charID = PlayerManager.GetInstance().GetPlayerData(playerID).charID;
			SaveDataCharacter profile = GameSaveManager.GetInstance().GetProfile(playerID).character[charID];
			profile.FromByteArray(sdCharacter.ToByteArray());
			SaveDataStage profileStage = profile.stage[(int)inGameManager.currentLevel];
			// The checkpoint is stored in sdStage first, so the copy below reads the new value.
			sdStage.checkPtID = checkPtID;
			// Only player 0 writes the checkpoint IDs into the profile. The remote path never
			// writes them.
			if (playerID == 0)
			{
				profileStage.checkPtID = sdStage.checkPtID;
				profileStage.supportCheckPtID = sdStage.supportCheckPtID;
			}
			profileStage.bestTime = sdStage.bestTime;
			profileStage.bestCombo = sdStage.bestCombo;
			profileStage.chestCollection = sdStage.chestCollection;
			profile.stage[(int)inGameManager.currentLevel] = profileStage;
			GameSaveManager.GetInstance().SaveProfile(profile, playerID, charID, saveData);
		}
		else
		{
			// Sent only to the owning NetworkPlayer, together with the current level index so the
			// owner updates the right stage entry.
			GetComponent<NetworkView>().RPC(
					"NetworkSavePlayerData",
					PlayerManager.GetInstance().GetPlayerData(playerID).networkPlayer,
					playerID,
					sdCharacter.ToByteArray(),
					sdStage.ToByteArray(),
					(int)inGameManager.currentLevel,
					saveData
				);
		}
	}
	
	/// <summary>
	/// Runs on the owning peer. Best time, best combo and chest bitmask are merged into the stage
	/// entry given by stageID, and the whole character block is replaced by the received bytes.
	/// </summary>
	[RPC]
	private void NetworkSavePlayerData(int playerID, byte[] byteData, byte[] stageData, int stageID, bool saveData)
	{
		int charID = PlayerManager.GetInstance().GetPlayerData(playerID).charID;
		SaveDataCharacter profile = GameSaveManager.GetInstance().GetProfile(playerID).character[charID];
		profile.FromByteArray(byteData);
		SaveDataStage sdStage = new SaveDataStage();
		sdStage.FromByteArray(stageData);
		SaveDataStage profileStage = profile.stage[stageID];
		profileStage.bestTime = sdStage.bestTime;
		profileStage.bestCombo = sdStage.bestCombo;
		profileStage.chestCollection = sdStage.chestCollection;
		profile.stage[stageID] = profileStage;
		GameSaveManager.GetInstance().SaveProfile(profile, playerID, charID, saveData);
	}

	/// <summary>
	/// When this peer owns the player, data comes straight from its profile. Otherwise the owner is
	/// asked for it and answers with NetworkLoadPlayerData, sent to the server.
	/// </summary>
	private void LoadPlayerData()
	{
		if (PlayerManager.GetInstance().GetPlayerData(playerID).networkPlayer == Network.player)
		{
			int charID = PlayerManager.GetInstance().GetPlayerData(playerID).charID;
			SaveDataCharacter profile = GameSaveManager.GetInstance().GetProfile(playerID).character[charID];
			// sdCharacter is set from profile.Clone(). SavePlayerData later writes it back into
			// the profile through ToByteArray and FromByteArray.
			sdCharacter = profile.Clone();
			sdStage = profile.stage[(int)inGameManager.currentLevel];
			PlayerInputManager.GetInstance().LoadConfig();
		}
		else
		{
			GetComponent<NetworkView>().RPC(
					"RequestPlayerData",
					PlayerManager.GetInstance().GetPlayerData(playerID).networkPlayer,
					playerID,
					(int)inGameManager.currentLevel
				);
			// The owning peer is also told to load its own input configuration.
			PlayerInputManager.GetInstance().GetComponent<NetworkView>().RPC(
					"LoadConfig",
					PlayerManager.GetInstance().GetPlayerData(playerID).networkPlayer
				);
		}
	}

	/// <summary>
	/// Reply to RequestPlayerData. Setting sdCharacter here releases the wait loop in Init.
	/// </summary>
	[RPC]
	private void NetworkLoadPlayerData(byte[] byteData, byte[] stageData)
	{
		sdCharacter = new SaveDataCharacter();
		sdCharacter.FromByteArray(byteData);
		sdStage = new SaveDataStage();
		sdStage.FromByteArray(stageData);
	}

	/// <summary>
	/// Runs on the owning peer and answers the server with the character and stage bytes for the
	/// requested stage.
	/// </summary>
	[RPC]
	private void RequestPlayerData(int pID, int stageID)
	{
		int charID = PlayerManager.GetInstance().GetPlayerData(pID).charID;
		SaveDataCharacter profile = GameSaveManager.GetInstance().GetProfile(pID).character[charID];
		GetComponent<NetworkView>().RPC(
				"NetworkLoadPlayerData",
				RPCMode.Server,
				profile.ToByteArray(),
				profile.stage[stageID].ToByteArray()
			);
	}


	/// <summary>
	/// Runs only on the server or offline: stuck check, screen lock, base update, then passive
	/// support gauge gain.
	/// </summary>
	protected override void Update()
	{
		if (Network.isClient) return;
		
		HandleStuckStates();
		
		// lock players to screen except when event controlled
		if (cam != null && cam.lockPlayers && isDead == false)
		{
			bool isLocking = false;
			// The player's position in the camera viewport, where x from 0 to 1 spans the visible
			// width.
			Vector3 point = cam.GetComponent<Camera>().WorldToViewportPoint(transform.position);
			// Only x is clamped. For example, 1.2 becomes 1.0, and converting back to world space
			// puts the player on the right edge at the same depth.
			if (point.x < 0 || point.x > 1)
			{
				point.x = Mathf.Clamp01(point.x);
				isLocking = !isEventControlled;
			}

			if (isLocking == true)
			{
				transform.position = cam.GetComponent<Camera>().ViewportToWorldPoint(point);
			}
		}
		base.Update();
		// Adds 0.06 support units per second (0.2 × 0.3), so one unit takes about 16.7 seconds to
		// fill.
		UpdateSupportAttackGauge(0.200f * Time.deltaTime * 0.3f);
	}
	/// <summary>
	/// Set after the Lost_Balance animation has played at a PlatformClamp edge. After that, pushing
	/// toward the edge stops the player instead of playing the animation again.
	/// </summary>
	private bool platformHit = false;
	/// <summary>
	/// Handles PlatformClamp edges near the player. Every branch that returns does so from inside
	/// the loop, so only the first collider found is checked on those paths.
	/// </summary>
	void FixedUpdate()
	{

		Collider[] cols = Physics.OverlapSphere(transform.position, 4, platformClamp);

		if (cols.Length != 0)
		{
			foreach (Collider col in cols) {

				// In the air, the clamp is reset and the edge flag cleared.
				if (!IsGrounded())
				{
					col.GetComponent<PlatformClamp>().Reset();
					platformHit = false;
					return;
				}
				// During AirDash or Jump the clamp is reset, but platformHit is set so the player
				// stays stopped after returning to the edge.
				if (currentState == "AirDash" || nextState == "AirDash" ||
					currentState == "Jump")
				{
					col.GetComponent<PlatformClamp>().Reset();
					platformHit = true;
					return;
				}
				// Pushing right against a clamp rotated below 180° in y, or left against one above
				// 180°, counts as pushing over the edge.
				if ((motor.inputMoveDirection.x > 0 && col.transform.eulerAngles.y < 180) ||
					(motor.inputMoveDirection.x < 0 && col.transform.eulerAngles.y > 180))
				{
					if (swfAnimation.CheckIsPlaying("Lost_Balance") == false)
					{
						// The first push plays Lost_Balance. When that animation ends,
						// OnAnimationEnd sets platformHit, and later pushes clear the x input and
						// force Idle.
						if (platformHit)
						{
							joystickDpad.x = 0;
							SetNextState("Idle");
						}
						else
						{
							PlayAnimation("Lost_Balance", false, true, false);
						}
					}
				}
			}
		}
		else
		{
			// With no clamp in range, the edge state is forgotten.
			platformHit = false;
		}
	}

	/// <summary>
	/// The order matters. Guards come first, then the input record is updated before any routing,
	/// so a supporter or ride sees the same held state. Roll and dash detection can consume a press
	/// before the per-button switch runs, and the method ends by passing the rebuilt joystickDpad
	/// to OnMove.
	/// </summary>
	public void HandleInput(ActorInputEnum input, bool btnPressed, ControlType type)
	{

		// Both pause and rejection return before the bitmask is updated, so presses and releases
		// during those times are not recorded.
		if (isPause) return;
		if (rejectInput) return;

		if ((currentState == "Die") || (nextState == "Die") || healthPoint <= 0 || isDead)
			return;

		// Only presses go into the timed list, so sequence detection sees taps and never releases.
		if (btnPressed) 
		{
			actorInputState |= (uint)input;
			AddInputState(input);
		}
		else 
		{
			actorInputState &= ~(uint)input;
		}

		// An active supporter takes all input first, then a ride. Neither path reaches OnMove
		// here.
		if (supporter != null)
		{
			supporter.HandleInput(input, btnPressed, type);
			return;
		}

		if (ride != null)
		{
			ride.HandleInput(this, input, btnPressed, type);
			return;
		}
        
		if(btnPressed == true)
		{
			// While sniper mode is active, presses are dropped. Once it is ending, movement is
			// enabled again and the press goes on.
			if (supportMainCam != null && supportMainCam.IsActivated())
			{
				if (supportMainCam.IsEndingSniperMode() == false)
				{
					return;
				}
				else
				{
					disableMove = false;
				}
			}
			// CheckForRolling returns true when it starts a roll, and that press does nothing
			// else.
			if (CheckForRolling(input, type))
			{
				return;
			    
			}
			// CheckForDash returns true only for a double tap toward the facing side. A plain Dash
			// button press also continues to the switch below.
			if (CheckForDash(input, type))
			{
				return;
			}
			switch (input)
			{
				case (ActorInputEnum.Input_Up):
					joystickDpad.y = 1;
					break;
				case (ActorInputEnum.Input_Down):
					joystickDpad.y = -1;
					break;
				case (ActorInputEnum.Input_Left):
					joystickDpad.x = -1;
					break;
				case (ActorInputEnum.Input_Right):
					joystickDpad.x = 1;
					break;
				case (ActorInputEnum.Input_Jump):					
					SetJump(true);
					break;
				case (ActorInputEnum.Input_Attack2):
					break;
				case (ActorInputEnum.Input_Attack0):
					if (isDamaged == false && isDead == false)
					{
						OnAttack(0, true);
					}
					break;
				case (ActorInputEnum.Input_Attack1):
					if (isDamaged == false && isDead == false)
					{
						OnAttack(1, true);
					}
					break;
				case (ActorInputEnum.Input_Attack3):
					OnSpecialAttack(true);
					break;
				// Ground dash from the Dash button is refused while running, airborne, dashing,
				// rolling or blocking.
				case (ActorInputEnum.Input_Dash):
					if (disableRunning == false &&
						isRunning == false &&
						IsGrounded() &&
						isDashing == false &&
						isRolling == false &&
						isBlocking == false)
					{
						SetNextState("Dash");
					}
					break;
				case (ActorInputEnum.Input_Support1):
					break;
				// Support2 uses the sniper support. A main-lane player enters support 1 if nobody
				// is supporting yet, and otherwise a warning is sent. A supporter-lane player
				// starts snipe mode: by RPC to all peers on the server, directly when offline, and
				// not at all on a client.
				case (ActorInputEnum.Input_Support2):
					if (enableSupportSniper == false)
					{
						break;
					}

					if (isSupporterLane == false)
					{
						if (SupportManager.GetInstance().GetSupporterPlayer() == null)
						{
							SupportEnter(1);
						}
						else
						{
							SupportManager.GetInstance().SendSupporterWarning();
						}
					}
					else
					{
						if (Network.peerType == NetworkPeerType.Server)
						{
							supportMainCam.GetComponent<NetworkView>().RPC("ActivateSnipeMode", RPCMode.All);
						}
						else if (Network.peerType == NetworkPeerType.Disconnected)
						{
							supportMainCam.ActivateSnipeMode();
						}
					}
					break;
				case (ActorInputEnum.Input_Element1):
					SetElement(ElementType.Ice);
					break;
				case (ActorInputEnum.Input_Element2):
					SetElement(ElementType.Lightning);
					break;
				case (ActorInputEnum.Input_Element3):
					SetElement(ElementType.Fire);
					break;
				case (ActorInputEnum.Input_Element4):
					break;
				// Debug inputs. Test2 asks for 10000 health, which UpdateHealth limits to
				// healthMax.
				case (ActorInputEnum.Input_Test):
					BattleTrigger.CheatUnlockContainment();
                    break;
				case (ActorInputEnum.Input_Test2):
					Debug.Log(" update health");
					UpdateHealth(10000);

					break;
				default:
					break;
			}
		}
		// On release, an axis goes back to the opposite direction if that button is still held.
		// For example, hold Right, press Left (x = -1), release Left: x returns to 1.
		if(btnPressed == false)
		{
			switch (input)
			{
				case (ActorInputEnum.Input_Up):
					if (GetActorInputState(ActorInputEnum.Input_Down))
					{
						joystickDpad.y = -1;
					}
					else
					{
						joystickDpad.y = 0;
					}
					break;
				case (ActorInputEnum.Input_Down):
					if (GetActorInputState(ActorInputEnum.Input_Up))
					{
						joystickDpad.y = 1;
					}
					else
					{
						joystickDpad.y = 0;
					}
					break;
				case (ActorInputEnum.Input_Left):
					if (GetActorInputState(ActorInputEnum.Input_Right))
					{
						joystickDpad.x = 1;
					}
					else
					{
						joystickDpad.x = 0;
					}
					// Releasing a horizontal direction clears the platform-edge stop so the next
					// push is judged again.
					platformHit = false;
					break;
				case (ActorInputEnum.Input_Right):
					if (GetActorInputState(ActorInputEnum.Input_Left))
					{
						joystickDpad.x = -1;
					}
					else
					{
						joystickDpad.x = 0;
					}
					platformHit = false;
					break;
				case (ActorInputEnum.Input_Jump):
					SetJump(false);
					break;
				// Releasing Attack2 with at least one unit summons and empties the whole gauge,
				// not just one unit.
				case (ActorInputEnum.Input_Attack2):
					if (specialAttackUnit >= 1.0f)
					{
						specialAttackUnit = 0.0f;
						SummonManager.GetInstance().CallSummon(charID, this);
						inGameManager.GetComponent<NetworkView>().RPC("UpdateSpecialGauge", RPCMode.All, playerID, specialAttackUnit);
					}
					break;
				case (ActorInputEnum.Input_Attack0):
					OnAttack(0, false);
					break;
				case (ActorInputEnum.Input_Attack1):
					OnAttack(1, false);
					break;
				case (ActorInputEnum.Input_Attack3):
					break;
				case (ActorInputEnum.Input_Select):
					Debug.Log("SELECT");
					break;
				// The pause menu opens on release of the Menu button, not on press.
				case (ActorInputEnum.Input_Menu):
					PauseGame();
					break;
				default:
					break;
			}
		}
		
		// Reached on every path that did not return early, so movement always follows the latest
		// joystickDpad.
		OnMove(joystickDpad.x, joystickDpad.y);
	}

	/// <summary>
	/// Does nothing if already paused. Otherwise it marks the pause and opens the pause screen for
	/// this player. ScreenManager's OnPause and OnResume events keep isPause in step after that.
	/// </summary>
	public void PauseGame()
	{
		if (isPause)
		{
			return;
		}

		isPause = true;
		ScreenManager.GetInstance().ScreenActivate(playerID, "PauseScreen", true);
	}

	private void OnPause()
	{
		isPause = true;
	}

	/// <summary>
	/// On resume, a ride handles its own resume. Otherwise movement is rebuilt from the held
	/// bitmask, and jump or attacks whose bits are clear are released.
	/// </summary>
	private void OnResume()
	{
		isPause = false;
		if (ride != null)
		{
			ride.OnResume();
			return;
		}
		joystickDpad = GetDirectionKeyPressed();
		OnMove(joystickDpad.x, joystickDpad.y);

		if (GetActorInputState(ActorInputEnum.Input_Jump) == false)
		{
			SetJump(false);
		}

		if (GetActorInputState(ActorInputEnum.Input_Attack0) == false)
		{
			OnAttack(0, false);
		}

		if (GetActorInputState(ActorInputEnum.Input_Attack1) == false)
		{
			OnAttack(1, false);
		}
	}

	/// <summary>
	/// Returns false when a screen is open or the base move is refused. After the base move, a
	/// double tap in the same direction starts a ground dash.
	/// </summary>
	public override bool OnMoveX(float xAxis)
	{
		if (ScreenManager.GetInstance().IsInScreen() == true)
		{
			return false;
		}
		
		if (base.OnMoveX(xAxis) == false) return false;

		// Running, airborne or already dashing players keep the move but cannot start a dash.
		if (disableRunning || isRunning || !IsGrounded() || isDashing) return true;

		// GetInputState(Left, Left) needs two Left presses within the 0.5 s window. For example,
		// taps at 0 s and 0.3 s match, both entries are removed, and Dash starts.
		if ((xAxis < 0 && GetInputState(ActorInputEnum.Input_Left, ActorInputEnum.Input_Left)) ||
			(xAxis > 0 && GetInputState(ActorInputEnum.Input_Right, ActorInputEnum.Input_Right)))
		{
			SetNextState("Dash");
		}
		return true;
	}

	/// <summary>
	/// Vertical version of OnMoveX: a double tap of Up or Down starts a ground dash.
	/// </summary>
	public override bool OnMoveZ(float zAxis)
	{
		if (ScreenManager.GetInstance().IsInScreen() == true)
		{
			return false;
		}
		
		if (base.OnMoveZ(zAxis) == false) return false;
		
		if (disableRunning || isRunning || !IsGrounded() || isDashing) return true;

		if ((zAxis < 0 && GetInputState(ActorInputEnum.Input_Down, ActorInputEnum.Input_Down)) ||
			(zAxis > 0 && GetInputState(ActorInputEnum.Input_Up, ActorInputEnum.Input_Up)))
		{
			SetNextState("Dash");
		}

		return true;
	}

	/// <summary>
	/// Switches the body box to air collision, restores the air-attack budget, and sets horizontal
	/// speed from the held keys.
	/// </summary>
	protected override void OnJump()
	{
		base.OnJump();

		bodyBox.SetCollisionState("InAir");

		airCombo = 2;
		
		joystickDpad.x = GetDirectionKeyPressed().x;

		// Because * binds tighter than ?:, a running player gets exactly 2 per unit of input and a
		// walking one gets walkSpeedFactor. Holding Left while running gives -2.
		motor.inputMoveDirection.x = currentMoveDirection.x = GetDirectionKeyPressed().x * (isRunning ? 2 : 1 * walkSpeedFactor);
	}

	/// <summary>
	/// Base fall handling is skipped while an AirJump or AirDash is pending, so those states are
	/// not replaced by Fall.
	/// </summary>
	protected override void OnFall()
	{
		if (isEventControlled)
		{
			for (int i = 0; i < eventPlayerObjList.Count; i++)
			{
				eventPlayerObjList[i].OnFall(gameObject);
			}
			return;
		}

		if (nextState == "AirJump") return;
		if (nextState == "AirDash") return;

		base.OnFall();
	}

	/// <summary>
	/// Forwards to event objects when event controlled, and returns early while the post-hit window
	/// is active. Otherwise it resets ground state for collision, weapons, rides and air jumps
	/// before the base landing logic.
	/// </summary>
	protected override void OnLand()
	{
		if (isEventControlled)
		{
			for (int i = 0; i < eventPlayerObjList.Count; i++)
			{
				eventPlayerObjList[i].OnLand(gameObject);
			}
			return;
		}

		// This window comes from TakeDamage's light-hit branch and lasts 0.1 s.
		if (disableLandCallback) return;

		bodyBox.SetCollisionState("Ground");
        
		if (meleeBox[0].IsActivate())
		{
			meleeBox[0].OnLand();
		}
		if (rangeWeapon)
		{
			rangeWeapon.OnLand();
		}

		if (disableRide == true)
		{
			disableRide = false;
		}

		// Landing gives back the single air jump that SetJump allows.
		airJumpCount = 0;
        
		// The first landing after spawning is what turns input on.
		if (isFirstLanded == false)
		{
			isFirstLanded = true;
			rejectInput = false;
		}
        
		base.OnLand();
		// A player in support mode goes back to Block after any landing.
		if (supporter != null && currentState != "Block")
		{
			SetNextState("Block");
		}        
	}

	/// <summary>
	/// Clears old taps so a press from before Idle cannot finish a double tap later. It also resets
	/// the Dash stuck timer.
	/// </summary>
	protected override void OnIdleEnter()
	{
		base.OnIdleEnter();
		
		inputList.Clear();
		stucktimer = 0;
	}
	
	/// <summary>
	/// Any focus change stops movement and forgets recent taps.
	/// </summary>
	void OnApplicationFocus(bool focusStatus)
	{
		motor.StopMovement();
		currentMoveDirection = Vector3.zero;
		
		inputList.Clear();
	}

	/// <summary>
	/// OnIdleExecute and OnWalkExecute both keep a supporting player in Block.
	/// </summary>
	protected override void OnIdleExecute()
	{
		if (supporter != null && currentState != "Block")
		{
			SetNextState("Block");
		}
		base.OnIdleExecute();
	}

	/// <summary>
	/// Moves between states and chains animations when a clip ends. Event-controlled players only
	/// forward the event.
	/// </summary>
	protected override void OnAnimationEnd(string label, int frame)
	{
		if (isEventControlled)
		{
			for (int i = 0; i < eventPlayerObjList.Count; i++)
			{
				eventPlayerObjList[i].OnAnimationEnd(label, gameObject);
			}
			return;
		}
		// Roll, Dash and AirDash wait for their Exit clip if one exists. Otherwise the end of the
		// main clip returns to Default.
		if ((swfAnimation.GetAnimationData("RollExit") == null && label == "Roll") ||
			label == "RollExit")
		{
			SetNextState("Default");	
		}
		else if ((swfAnimation.GetAnimationData("DashExit") == null && label == "Dash") ||
			label == "DashExit")
		{
			SetNextState("Default");
		}
		else if ((swfAnimation.GetAnimationData("AirDashExit") == null && label == "AirDash") ||
			label == "AirDashExit")
		{
			SetNextState("Default");
		}
		else if (label == "Lost_Balance")
		{
			// Marks the edge so FixedUpdate stops the player instead of playing Lost_Balance
			// again.
			platformHit = true;
			SetNextState("Idle");
		}
		else if ((label == "HeavyDamageRecover" || label == "SuperCombo_Combine") && isDead == true)
		{
			// The revive animations from Revive finish the revival here, but only while the player
			// is still marked dead.
			RevivePart2();
		}
		else if (label == "HeavyDamageFreeze")
		{
			// Freeze, then main clip, then fall clip. Each step waits for the stun coroutine, and
			// ResolveStunShake advances the chain itself when it finishes.
			if (shakeandStunCompleted == true)
			{
				PlayAnimation("HeavyDamage");	
			}
		}
		else if (label == "HeavyDamage")
		{
			if (shakeandStunCompleted == true)
			{
				PlayAnimation("HeavyDamageFall");
			}
		}
		else if (label == "DamageFreeze")
		{
			if (shakeandStunCompleted == true)
			{
				PlayAnimation("Damage");
			}
		}
		else if (label == "Damage")
		{
			if (shakeandStunCompleted == true)
			{
				isDamaged = false;
			}
		}
		else if (GetCurrentState() == "SpecialAttack")
		{

		}
		else
		{
			base.OnAnimationEnd(label, frame);
		}
	}

	/// <summary>
	/// Each melee hit adds 0.02, so 50 hits fill one special unit.
	/// </summary>
	private void OnHit(Transform objTr)
	{
		UpdateSpecialAttackGauge(0.020f);
	}

	/// <summary>
	/// Reacts to the melee attack about to start, using substrings of its datablock name.
	/// </summary>
	private void OnMeleeAttackSetup(MeleeAttackDatablock datablock)
	{
		if (datablock.name.Contains("Roll"))
		{
			SetDisableRoll(true);
		}
		else if (datablock.name.Contains("Air_L4"))
		{
			// "Air_L4" also contains "Air_L", so it costs one air-combo point and also takes the
			// air-freeze branch below.
			airCombo -= 1;
		}
		// Light air attacks hold the player in place: gravity off, motion stopped, movement
		// disabled.
		if (datablock.name.Contains("Air_L"))
		{
			SetGravity(false);
			motor.StopMovement();
			SetDisableMove(true);
		}
		else if (datablock.name.Contains("Air_H1"))
		{
			// Air_H1 costs 3. From the starting 2 this leaves -1, so no more air attacks until a
			// reset.
			airCombo -= 3;
			SetDisableMove(false);
			motor.inputMoveDirection.x = currentMoveDirection.x = GetDirectionKeyPressed().x * (isRunning ? 2 : 1 * walkSpeedFactor);
		}
	}

	/// <summary>
	/// Undoes the effects set at attack setup, again chosen by substrings of the datablock name.
	/// </summary>
	private void OnMeleeAttackEnd(MeleeAttackDatablock datablock)
	{
		if (datablock.name.Contains("Roll"))
		{
			SetDisableRoll(false);
		}
		else if (datablock.name.Contains("Dash_H"))
		{
			// Finishing a Dash_H attack restores the air budget and the air dash, and resumes
			// movement at the held direction.
			airCombo = 2;
			airDashCount = 0;
			joystickDpad.x = GetDirectionKeyPressed().x;
			motor.inputMoveDirection.x = currentMoveDirection.x = GetDirectionKeyPressed().x * (isRunning ? 2 : 1 * walkSpeedFactor);
		}
		else if (datablock.name.Contains("Air_L"))
		{
			SetDisableMove(false);
			SetNextState("Default");	
			motor.inputMoveDirection.x = currentMoveDirection.x = GetDirectionKeyPressed().x * (isRunning ? 2 : 1 * walkSpeedFactor);
		}
		else if (datablock.name.Contains("Up_"))
		{
			// Finishing an "Up_" attack gives back the air budget and the air dash.
			airCombo = 2;
			airDashCount = 0;
		}
	}

	/// <summary>
	/// Returns to Default unless the range attack state is still running, and always turns gravity
	/// back on.
	/// </summary>
	private void OnRangeAttackEnd(RangeAttackDatablock datablock)
	{
		if (GetCurrentState() != "RangeAttack")
		{
			SetNextState("Default");
		}

		SetGravity(true);
	}

	/// <summary>
	/// Jump press or release. A press unequips any held weapon, then either jumps from the ground
	/// or starts the one allowed air jump.
	/// </summary>
	public override void SetJump(bool isKeyDown)
	{
		// The disable flag blocks only presses, so a release still reaches the base SetJump.
		if (isKeyDown && disableJump) return;
        
		if (ScreenManager.GetInstance().IsInScreen() == true)
		{
			return;
		}
		
		if (isKeyDown && weaponEquipped)
		{
			weaponEquipped.GetComponent<NetworkView>().RPC("NetworkUnequip", RPCMode.All);
		}

        if (isKeyDown && !isDamaged)
        {
            // The airJumpCount check makes the airborne branch usable once until OnLand resets it.
            if (isAirJump == false && airJumpCount < 1)
            {
				PlayAnimation("Jump");
                if (IsGrounded() == false)
                {
					if (!motor.GetGravityState())
					{
						SetGravity(true);
					}
					// Saved so OnAirJumpEnter can put the player back into running.
					isAirJumpRun = isRunning;
                    SetNextState("AirJump");
                }
                else
                {
                    SetNextState("Jump");
                }
            }
        }
        
		// During a dash, pressing jump picks up the currently held horizontal direction.
		if (isDashing)
		{
			motor.inputMoveDirection.x = joystickDpad.x = GetDirectionKeyPressed().x;
		}

        base.SetJump(isKeyDown);
	}

	/// <summary>
	/// Needs sdCharacter and inGameManager, so it only works after Init has loaded data. It selects
	/// the element, records it, and updates every peer's HUD.
	/// </summary>
	public void SetElement(ElementType type)
	{
		meleeBox[0].SetElement(type);
		sdCharacter.lastElementUsed = (int)type;
		inGameManager.GetComponent<NetworkView>().RPC("SetHUDElement", RPCMode.All, playerID, (int)type);
	}

	public int GetCharID()
	{
		return charID;
	}

	public int GetPlayerID()
	{
	    return playerID;
	}

	public ElementType GetElement()
	{
		return meleeBox[0].GetElement();
	}

	/// <summary>
	/// Builds a direction from held bits only. Opposite keys cancel: Left and Right held together
	/// give x = 0.
	/// </summary>
	public Vector2 GetDirectionKeyPressed()
	{
		int left = GetActorInputState(ActorInputEnum.Input_Left) == true ? 1 : 0;
		int right = GetActorInputState(ActorInputEnum.Input_Right) == true ? 1 : 0;
		int up = GetActorInputState(ActorInputEnum.Input_Up) == true ? 1 : 0;
		int down = GetActorInputState(ActorInputEnum.Input_Down) == true ? 1 : 0;

		int x = right - left;
		int y = up - down;
        
		Vector2 dir = new Vector2(x, y);
		return dir;
	}

	public void SetDisableRoll(bool disable)
	{
		disableRoll = disable;
	}
    
    /// <summary>
    /// Rolls only on the ground and when not rolling, dashing or blocked. The new input is combined
    /// with the held bits, so a direction pressed while Roll or Down is held counts.
    /// </summary>
    private bool CheckForRolling(ActorInputEnum input, ControlType type)
    {
		if (disableRoll) return false;
		if (isRolling) return false;
        
		if (!IsGrounded()) return false;
		if (isDashing) return false;

        uint inputState = actorInputState | (uint)input;

        int x, y, xdir = 0, down = 0;
        bool rollPressed = false;
        
        // With a joystick, a held Roll bit reads the main directions. Otherwise the Alt directions
        // are read, and any of them starts a roll.
        if (type == ControlType.Control_Joystick)
        {
			bool sticksInDefaultMode = (inputState & (uint)ActorInputEnum.Input_Roll) != 0;
			if (sticksInDefaultMode)
			{
				x = (inputState & (uint)ActorInputEnum.Input_Left) > 0 ? 1 : 0;
				y = (inputState & (uint)ActorInputEnum.Input_Right) > 0 ? 1 : 0;
				down = (inputState & (uint)ActorInputEnum.Input_Down) > 0 ? 1 : 0;
			}
			else
			{
				x = (inputState & (uint)ActorInputEnum.Input_AltLeft) > 0 ? 1 : 0;
				y = (inputState & (uint)ActorInputEnum.Input_AltRight) > 0 ? 1 : 0;
				down = (inputState & (uint)ActorInputEnum.Input_AltDown) > 0 ? 1 : 0;
			}

			xdir = (y - x);
			rollPressed = xdir != 0 || down == 1;
			// In the default stick mode this check is skipped, so holding Roll with no direction
			// still rolls toward the facing side.
			if (!sticksInDefaultMode && !rollPressed) return false;
        }
        else if (type == ControlType.Control_Keyboard)
        {
			// On a keyboard, Roll or Down must be held together with Left or Right. For example,
			// Down held and Right pressed gives xdir 1, a roll to the right.
			rollPressed = (inputState & (uint)ActorInputEnum.Input_Roll) != 0;

			if (!rollPressed)
			{
				down = (inputState & (uint)ActorInputEnum.Input_Down) > 0 ? 1 : 0;
                if (down == 0) return false;
			}

            x = (inputState & (uint)ActorInputEnum.Input_Left) > 0 ? 1 : 0;
            y = (inputState & (uint)ActorInputEnum.Input_Right) > 0 ? 1 : 0;
            if (x == 0 && y == 0) return false;

            xdir = (y - x);
        }

        // Clears the Roll bit so one press gives one roll.
        actorInputState &= ~(uint)ActorInputEnum.Input_Roll;

        // No horizontal choice means the roll goes the way the player faces.
        if (xdir == 0)
        {
            xdir = IsFlipped() ? -1 : 1;
        }

        rollDirection.x = xdir;

		SetNextState("Roll");
		
		return true;
    }

	/// <summary>
	/// Checks for a ground or air dash on each press. The return value is true only for a double
	/// tap toward the facing side. The Dash button starts a dash too but returns false.
	/// </summary>
	private bool CheckForDash(ActorInputEnum input, ControlType type)
	{
		if (isRolling == true)
		{
			return false;
		}
        
		uint inputState = actorInputState | (uint)input;
		
		bool dashPressed = false;
            
		bool dashButton = (inputState & (uint)ActorInputEnum.Input_Dash) != 0;
		// Both checks run on every call, and each removes a matching pair from inputList.
		bool leftPressed = GetInputState(ActorInputEnum.Input_Left, ActorInputEnum.Input_Left);
		bool rightPressed = GetInputState(ActorInputEnum.Input_Right, ActorInputEnum.Input_Right);
		if (leftPressed || rightPressed)
		{
			if ((IsFlipped() == true && leftPressed) ||
				(IsFlipped() == false && rightPressed))
			{
				dashPressed = true;
			}
		}
	
		// Clears the Dash bit so a held Dash button does not dash again on later presses.
		actorInputState &= ~(uint)ActorInputEnum.Input_Dash;

		if (dashPressed == true || dashButton == true)
		{
			if (IsGrounded())
			{
				if (leftPressed)
				{
					currentMoveDirection.x = -1;
				}
				else if (rightPressed)
				{
					currentMoveDirection.x = 1;
				}
				SetNextState("Dash");
			}
			else if (airDashCount == 0)
			{
				// In the air, only one dash is allowed until airDashCount is reset.
				airDashCount++;
				SetNextState("AirDash");
			}
		}		
		
		return dashPressed;
	}

	public override bool GetActorInputState(ActorInputEnum state)
	{
		return (actorInputState & (uint)state) != 0;
	}

	/// <summary>
	/// Each press is kept for inputStateStoreTime seconds and then removed by its own coroutine.
	/// </summary>
	private void AddInputState(ActorInputEnum state)
	{
		inputList.Add(state);
		StartCoroutine(RemoveInputState(state));
	}

	private IEnumerator RemoveInputState(ActorInputEnum state)
	{
		yield return new WaitForSeconds(inputStateStoreTime);
		// List.Remove drops the first equal entry still present. If GetInputState already took
		// this press, that can be a newer press of the same input.
		inputList.Remove(state);
	}

	/// <summary>
	/// Looks for the given inputs as an ordered, not necessarily adjacent, subsequence of recent
	/// presses, and removes the matched entries on success. For example, [Left, Jump, Left] with
	/// (Left, Left) matches and leaves [Jump]. Fewer entries than states returns false at once.
	/// </summary>
	private bool GetInputState(params ActorInputEnum[] states)
	{
		if (inputList.Count < states.Length) return false;

		List<ActorInputEnum> removeList = new List<ActorInputEnum>();

		int idx = 0, i = 0;
		
		foreach (ActorInputEnum input in inputList)
		{
			if (input == states[idx])
			{
				idx++;
				removeList.Add(input);

				if (idx == states.Length)
				{
					int cnt = removeList.Count;
					for (int k = 0; k < cnt; k++)
					{
						inputList.Remove(removeList[k]);
					}

					removeList.Clear();
					return true;
				}
			}
            
			i++;
		}
		
		removeList.Clear();
		return false;
	}

	/// <summary>
	/// Applies the disable flags now, clears input, and applies the same flags again one second
	/// later through DelayedDisableControls.
	/// </summary>
	public void DisableControls(bool disable)
	{
		SetNextState("Default");

		OnAttack(0, false);
		OnAttack(1, false);

		SetDisableMove(disable);
		SetDisableJump(disable);
		SetDisableAttack(disable);

		joystickDpad = Vector2.zero;
		actorInputState = 0;

		StartCoroutine(DelayedDisableControls(disable));
	}

	/// <summary>
	/// Air dash by double tap, run from the Fall, Jump and AirJump execute callbacks. The first tap
	/// is stored and the second tap in the same direction starts AirDash. Returning true makes the
	/// caller skip its base execute for that frame.
	/// </summary>
	private bool DetectAirDash()
	{
		bool leftAction = GetInputState(ActorInputEnum.Input_Left);
		bool rightAction = GetInputState(ActorInputEnum.Input_Right);

		// Each single-input GetInputState call removes one press. A tap in the other direction
		// returns false and keeps the stored direction.
		if (airDashCount == 0 && (leftAction || rightAction))
		{
			if ((airDashDetected == ActorInputEnum.Input_Left && leftAction) ||
				(airDashDetected == ActorInputEnum.Input_Right && rightAction))
			{
				airDashCount++;

				SetGravity(false);
				airDashDetected = ActorInputEnum.Input_None;
				SetNextState("AirDash");

				return true;
			}
			else if (airDashDetected == ActorInputEnum.Input_None)
			{
				airDashDetected = leftAction ? ActorInputEnum.Input_Left : ActorInputEnum.Input_Right;
				return true;
			}
            
			return false;
		}

		return false;
	}

	private IEnumerator DelayedDisableControls(bool disable)
	{
		yield return new WaitForSeconds(1.0f);
		SetDisableMove(disable);
		SetDisableJump(disable);
		SetDisableAttack(disable);
	}

	/// <summary>
	/// Rejecting input releases attacks and clears movement and held bits. Accepting it rebuilds
	/// movement from the held bits and releases jump and attacks that are not held.
	/// </summary>
	public void DisableInput(bool disable)
	{
		rejectInput = disable;
		if (rejectInput)
		{
			// To reset player's movement
			OnAttack(0, false);
			OnAttack(1, false);
			motor.inputMoveDirection.x = 0;
			motor.inputMoveDirection.z = 0;
			joystickDpad = Vector2.zero;
			actorInputState = 0;
		}
		else
		{
			joystickDpad = GetDirectionKeyPressed();
			OnMove(joystickDpad.x, joystickDpad.y);

			if (GetActorInputState(ActorInputEnum.Input_Jump) == false)
			{
				SetJump(false);
			}
			if (GetActorInputState(ActorInputEnum.Input_Attack0) == false)
			{
				OnAttack(0, false);
			}
			if (GetActorInputState(ActorInputEnum.Input_Attack1) == false)
			{
				OnAttack(1, false);
			}
		}
	}

	/// <summary>
	/// Server-side damage RPC. Health and the light budget drop, then the branch is chosen: lethal
	/// hit, knockdown, light hit that uses up the budget (flinch), or light hit within budget
	/// (short red tint only).
	/// </summary>
	[RPC]
	public override void TakeDamage(int damageSource, float damage, Vector3 sourcePos, float hitForce, float hitAngle, bool knockedDown = false, float shakeDuration = 0.0f, int elemType = 0, int styleType = 0, bool applyElementEffect = false, float stunTime = 0.0f, int skillLevel = 0)
	{
		if (Network.isClient || healthPoint <= 0 || isDead || isInvincible) return;
		if (isInvincible) return;

		float timeRecoverStun = 0f;

		healthPoint -= damage;
		_lightDamageEndurance -= damage;

		// Each hit queues another Invoke. The earliest one to run calls ResetLightDamageEndurance,
		// which cancels the rest, so the budget refills recovery time after the first hit of a
		// series.
		Invoke("ResetLightDamageEndurance", lightDamageEnduranceRecoveryTime);

		_damageSource = damageSource;
		_damageSkillLevel = skillLevel;

		if (weaponEquipped)
		{
			weaponEquipped.GetComponent<NetworkView>().RPC("NetworkUnequip", RPCMode.All);
		}

		PlayPlayerHitEffect(transform.position, styleType, false);

		string nextState = string.Empty;
		
		if (healthPoint <= 0)
		{
			PlayAnimation("HeavyDamage");
			nextState = "Die";
			if (knockedDown == true)
			{
				timeRecoverStun = stunTime;
				shakeandStunCompleted = false;
			}
		}
		else
		{
		    if (knockedDown == false)
			{
				// Budget exhausted: flinch with DamageFreeze, or Damage if that clip cannot play,
				// then refill the budget for the next series.
				if (_lightDamageEndurance < 0)
				{
					isDamaged = true;
					if (GetAnimation().GetCurrentLabel() != "DamageFreeze")
					{
						shakeandStunCompleted = false;
						if (PlayAnimation("DamageFreeze") == false) PlayAnimation("Damage");						
					}

					if (currentState != "Damaged") nextState = "Damaged";

					ResetLightDamageEndurance();
				}
				else
				{
					// A hit within budget only tints the sprite for 0.2 s and ignores landings for
					// 0.1 s.
					disableLandCallback = true;

					Invoke("EnableLandCallback", 0.1f);
					swfAnimation.GetComponent<NetworkView>().RPC("NetworkSetColor", RPCMode.All, 0f, -0.30f, -0.30f, 0f);
					Invoke("SetToDefaultColor", 0.2f);
				}
			}
			else
			{
				// Knockdown always makes the player invincible until the stun chain or the Damaged
				// state ends.
				isDamaged = true;
				isInvincible = true;
				shakeandStunCompleted = false;
				if (PlayAnimation("HeavyDamageFreeze") == false) PlayAnimation("HeavyDamage");
				nextState = "Damaged";
				timeRecoverStun = stunTime;
			}
		}

		if (nextState != string.Empty) SetNextState(nextState);

		// Only branches that cleared the flag start the shake, stun and bounce coroutine.
		if (shakeandStunCompleted == false)
		{
			// A hit from the left gives side 1 and keeps the angle; a hit from the right mirrors
			// it. With hitAngle 45, a source at x 2 and the player at x 5 give 45, and a source at
			// x 8 gives -45.
			int side = sourcePos.x < transform.position.x ? 1 : -1;
			StartCoroutine(ResolveNormalDamage(shakeDuration, timeRecoverStun, hitAngle * side, hitForce, nextState));
		}
		// Turns gravity back on so a player held in the air by an attack falls when hit.
		if (motor.GetGravityState() == false)
		{
            motor.SetGravity(true);
		}
		
		UpdateHealth(healthPoint);
	}

	/// <summary>
	/// Online, the effect is sent to all peers. Offline, it is played directly.
	/// </summary>
	private void PlayPlayerHitEffect(Vector3 position, int styleType, bool p)
	{
		if (Network.peerType != NetworkPeerType.Disconnected)
		{
			GetComponent<NetworkView>().RPC("NetworkPlayPlayerHitEffect", RPCMode.All, position, styleType, p);
		}
		else
		{
			NetworkPlayPlayerHitEffect(position, styleType, p);
		}
	}

	[RPC]
	public void NetworkPlayPlayerHitEffect(Vector3 position, int styleType, bool p)
	{
		GlobalFunction.PlayPlayerHitEffect(position, styleType, p);
	}

	/// <summary>
	/// Living players shake and stay stunned first. Players below zero health wait one frame.
	/// Either way the flag is set and the knockback applied.
	/// </summary>
	private IEnumerator ResolveNormalDamage(float shakeDuration, float stunTime, float hitAngleDirection, float hitForce, string nextState)
	{
		if (healthPoint >= 0)
		{
			yield return StartCoroutine(ResolveStunShake(shakeDuration, stunTime));
		}
		else
		{
			yield return null;
		}
		
		shakeandStunCompleted = true;
		Bounce(hitAngleDirection, hitForce);

	}

	private IEnumerator ResolveStunShake(float shakeDuration, float stunTime)
	{
		Shake(shakeDuration);
		
		// Waits for shake plus stun together. When both are zero it still waits until the end of
		// the frame.
		if (shakeDuration + stunTime > 0f)
	    {
	        yield return new WaitForSeconds(shakeDuration + stunTime);
	    }
	    else
	    {
	        yield return new WaitForEndOfFrame();
	    }

		if (isDead) yield break;

		// Moves the damage animation chain one step. If no damage clip is playing, it clears
		// invincibility instead.
		if (GetAnimation().GetCurrentLabel() == "HeavyDamageFreeze") PlayAnimation("HeavyDamage");
		else if (GetAnimation().GetCurrentLabel() == "HeavyDamage") PlayAnimation("HeavyDamageFall");
		else if (GetAnimation().GetCurrentLabel() == "DamageFreeze") PlayAnimation("Damage");
		else if (GetAnimation().GetCurrentLabel() == "Damage") isDamaged = false;
		else isInvincible = false;
	}

	/// <summary>
	/// Set when touching a dead player. Each grounded attack press then calls ProcessRevival.
	/// </summary>
	private void StartRevival(Player target)
	{
		revivalTarget = target;
		revivingCount = 0;
	}

	private void ProcessRevival()
	{
		revivingCount++;
		if (revivingCount >= revivingMaxCount)
		{
			// For example, a reviver at 40 health drops to 24 and the dead player comes back with
			// 24, limited by that player's own healthMax.
			UpdateHealth(healthPoint * revivingHealthSharePercent);
			revivalTarget.Revive(healthPoint);
			revivalTarget = null;
		}
	}

	private void StopRevival()
	{
		revivalTarget = null;
	}

	/// <summary>
	/// -1 means a full revive to healthMax with the SuperCombo_Combine animation. Any other value
	/// is used as the health. Control is only restored in RevivePart2 when the animation ends.
	/// </summary>
	public void Revive(float health)
	{
		if (health == -1.0f)
		{
			UpdateHealth(healthMax);
		}
		else
		{
			UpdateHealth(health);	
		}
		isDamaged = false;

		swfAnimation.GetComponent<NetworkView>().RPC("NetworkSetFadeColor", RPCMode.All, Originalcolortransform.x, Originalcolortransform.y, Originalcolortransform.z, Originalcolortransform.w, 2.0f);

		GetComponent<NetworkView>().RPC("HideIcon", RPCMode.All, true);
		PlayAnimation(health == -1f ? "SuperCombo_Combine" : "HeavyDamageRecover", false, true, false);
		inGameManager.UpdatePlayerDeathState(playerID, false);
		cam.AddTarget(transform);
	}

	/// <summary>
	/// Undoes the input and movement locks set in OnDieEnter.
	/// </summary>
	private void RevivePart2()
	{
		rejectInput = false;
		SetDisableMove(false);
		motor.canControl = true;
		isDead = false;
		PlayerManager.GetInstance().UpdateAlivePlayerList();
		SetNextState("Idle");
	}

	/// <summary>
	/// Uses the item touched in OnBodyBoxEnter. Experience goes straight into save data, and the
	/// item object is destroyed across the network.
	/// </summary>
	private void ConsumeItem()
	{
		swfAnimation.PlayAnimation("PickUp", false, true, false);
		switch (consumableItem.type)
		{
			case PickupType.Health:
				UpdateHealth(healthPoint + consumableItem.pickUpValue);
				break;
			case PickupType.Experience:
				sdCharacter.experiencePt += (int)consumableItem.pickUpValue;
				break;
			case PickupType.SpecialAttack:
				UpdateSpecialAttackGauge(consumableItem.pickUpValue);
                break;
		}
		Network.Destroy(consumableItem.gameObject);
		consumableItem = null;
	}



	/// <summary>
	/// Raises the cap matching the chest type and records the chest in the stage's chest bitmask.
	/// </summary>
	private void OpenTreasureChest()
	{
		treasureChest.Open(playerID, this);

		switch (treasureChest.type)
		{
			case PickupType.Health :
				UpdateHealthMax();
				break;
			case PickupType.SpecialAttack :
				UpdateSpecialAttackMax();
				break;
			case PickupType.Support :
				UpdateSupportAttackMax();
				break;
		}

		int chestID = treasureChest.GetChestID();
		// Masking with 0x1F keeps the shift between 0 and 31 so it fits in an int. For example,
		// chest 33 sets bit 1.
		sdStage.chestCollection |= (1 << (chestID & 0x1F));

		treasureChest = null;
	}

	public void AddExperience(int value)
	{
		sdCharacter.experiencePt += value;
	}

	/// <summary>
	/// Limits health to healthMax but reports it as a fraction of maxHealthPoint. With
	/// maxHealthPoint 100 and rate 0.67, a request of 80 becomes 67 and the bar shows 0.67.
	/// </summary>
	public void UpdateHealth(float health)
	{
		healthPoint = Mathf.Min(health, healthMax);
		if (inGameManager != null)
		{
			inGameManager.GetComponent<NetworkView>().RPC("UpdateHealthBar", RPCMode.All, playerID, healthPoint / maxHealthPoint);
		}
	}

	public void UpdateComboCounter()
	{
		if (inGameManager != null)
		{
			inGameManager.GetComponent<NetworkView>().RPC("UpdateComboCounter", RPCMode.All, playerID);
		}
	}

	/// <summary>
	/// Keeps the gauge between 0 and specialAttackMax. For example, 2.99 + 0.02 with a maximum of 3
	/// gives 3.0.
	/// </summary>
	public void UpdateSpecialAttackGauge(float increase)
	{
		specialAttackUnit += increase;
		if (specialAttackUnit < 0) specialAttackUnit = 0;
		specialAttackUnit = Mathf.Min(specialAttackUnit, specialAttackMax);
		inGameManager.GetComponent<NetworkView>().RPC("UpdateSpecialGauge", RPCMode.All, playerID, specialAttackUnit);
	}

	/// <summary>
	/// Only the upper limit is applied here, because SupportEnter spends only when at least one
	/// unit is present.
	/// </summary>
	public void UpdateSupportAttackGauge(float increase)
	{
		supportAttackUnit += increase;
		supportAttackUnit = Mathf.Min(supportAttackUnit, supportAttackMax);

		if (inGameManager != null)
		{
			inGameManager.GetComponent<NetworkView>().RPC("UpdateSupportGauge", RPCMode.All, playerID, supportAttackUnit);
		}
	}		

	/// <summary>
	/// Every third health pickup raises the level. Levels 0, 1 and 2 give rates 0.5, 0.67 and 0.83,
	/// and higher levels give 1.0. For example, count 5 + 1 = 6 gives level 2 and healthMax =
	/// maxHealthPoint × 0.83, then the HUD and current health are updated.
	/// </summary>
	private void UpdateHealthMax(int value = 1)
	{
		sdCharacter.healthCollectCount += value;
		
		if (sdCharacter.healthCollectCount % 3 == 0)
		{
			healthLvl = sdCharacter.healthCollectCount / 3;
			float healthRate = 1.0f;
			switch (healthLvl)
			{
				case (0) : healthRate = 0.5f; break;
				case (1) : healthRate = 0.67f; break;
				case (2) : healthRate = 0.83f; break;
			}
			healthMax = maxHealthPoint * healthRate;
			inGameManager.GetComponent<NetworkView>().RPC("UpdateMaxHealthBar", RPCMode.All, playerID, healthRate);
            UpdateHealth(healthPoint);
		}
		else if (value == 0)
		{
			// The Init call with 0 recomputes healthMax even when the count is not a multiple of
			// three, without updating the HUD.
			healthLvl = sdCharacter.healthCollectCount / 3;
			float healthRate = 1.0f;
			switch (healthLvl)
			{
				case (0): healthRate = 0.5f; break;
				case (1): healthRate = 0.67f; break;
				case (2): healthRate = 0.83f; break;
			}
			healthMax = maxHealthPoint * healthRate;
		}

		
	}

	/// <summary>
	/// Every third special pickup sets the maximum to 3 plus the level. For example, count 6 gives
	/// level 2 and a maximum of 5, sent to every peer.
	/// </summary>
	private void UpdateSpecialAttackMax(int value = 1)
	{
		sdCharacter.specialCollectCount += value;

		if (sdCharacter.specialCollectCount % 3 == 0)
		{
			specialLvl = sdCharacter.specialCollectCount / 3;
			// A cast to int sends the whole-unit maximum to the HUD.
			specialAttackMax = 3 + specialLvl;
			inGameManager.GetComponent<NetworkView>().RPC("SetSpecialGaugeMax", RPCMode.All, playerID, (int)specialAttackMax);
		}
	}

	/// <summary>
	/// Same rule as the special maximum, applied to the support gauge.
	/// </summary>
	private void UpdateSupportAttackMax(int value = 1)
	{
		sdCharacter.supportCollectCount += value;

		if (sdCharacter.supportCollectCount % 3 == 0)
		{
			supportLvl = sdCharacter.supportCollectCount / 3;
			supportAttackMax = 3 + supportLvl;

			inGameManager.GetComponent<NetworkView>().RPC("SetSupportGaugeMax", RPCMode.All, playerID, (int)supportAttackMax);
		}
	}

	

	[RPC]
	private void PlayIcon(string name, int loopCount = -1)
	{
	}

	[RPC]
	private void UpdateIconPosition()
	{
	}

	[RPC]
	private void HideIcon(bool hide = true)
	{
	}

	/// <summary>
	/// RPC used by RideEnter and RideExit to hide or show the sprite renderer and shadow on every
	/// peer.
	/// </summary>
	[RPC]
	public void SetHidden(bool hiding)
	{
		swfAnimation.GetComponent<Renderer>().enabled = !hiding;

		shadow.enabled = !hiding;
	}

	public void EnableSupportArtilery(bool enable)
	{
		enableSupportArtilery = enable;
	}

	/// <summary>
	/// When false, the Support2 button does nothing.
	/// </summary>
	public void EnableSupportSniper(bool enable)
	{
		enableSupportSniper = enable;
	}
	
	/// <summary>
	/// Cancels any queued refill so it cannot run twice, then refills the budget.
	/// </summary>
	public void ResetLightDamageEndurance()
	{
		CancelInvoke("ResetLightDamageEndurance");

		_lightDamageEndurance = lightDamageEndurance;
	}

	/// <summary>
	/// Runs from the 0.1 s Invoke in TakeDamage, and cancels any other queued call.
	/// </summary>
	public void EnableLandCallback()
	{
		CancelInvoke("EnableLandCallback");

		disableLandCallback = false;
	}

	/// <summary>
	/// Sets up the element effect only if its bit was not set yet. It always sets the bit and
	/// selects the element, so the last unlock becomes the active element.
	/// </summary>
	public void ElementUnlock(ElementType elem)
	{
		Debug.Log("element unlock " +  elem);
		if ((sdCharacter.elementUnlocked & (int)elem) != (int)elem)
		{
			Debug.Log(elem + " is not unlock. unlocking it now");
			meleeBox[0].SetupElementEffect(elem);
		}
		sdCharacter.elementUnlocked |= (int)elem;
		SetElement(elem);
	}

	/// <summary>
	/// Stores a skill level and experience per element. Ice uses slot 0, Blackhole 1, Lightning 2,
	/// and Fire, Earth and Wind share slot 3. Other elements are ignored.
	/// </summary>
	public void UpdateSkillLevelAndExp(ElementType elem, int skillLevel, int experience)
	{
		switch (elem)
		{
			case (ElementType.Ice):
				sdCharacter.elementLevel[0] = skillLevel;
				sdCharacter.elementExp[0] = experience;
				break;
			case (ElementType.Lightning):
				sdCharacter.elementLevel[2] = skillLevel;
				sdCharacter.elementExp[2] = experience;
				break;
			case (ElementType.Blackhole):
				sdCharacter.elementLevel[1] = skillLevel;
				sdCharacter.elementExp[1] = experience;
				break;
			case (ElementType.Fire):
				sdCharacter.elementLevel[3] = skillLevel;
				sdCharacter.elementExp[3] = experience;
				break;
			case (ElementType.Earth):
				sdCharacter.elementLevel[3] = skillLevel;
				sdCharacter.elementExp[3] = experience;
				break;
			case (ElementType.Wind):
				sdCharacter.elementLevel[3] = skillLevel;
				sdCharacter.elementExp[3] = experience;
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Mounting works only in the air, not while disableRide is set from a previous exit, and not
	/// if already on a different ride. The player is hidden, its controller and motor are turned
	/// off, and the camera follows the ride.
	/// </summary>
	public bool RideEnter(Ride ride)
	{
		if (disableRide) return false;
		if (this.ride != null && this.ride != ride) return false;
		if (IsGrounded()) return false;

		this.ride = ride;

		GetComponent<NetworkView>().RPC("SetHidden", RPCMode.All, true);

		SetDisableMove(true);
		actor.enabled = false;
		motor.enabled = false;
		cam.AddTarget(ride.transform);
		cam.RemoveTarget(transform);
		return true;
	}

	/// <summary>
	/// Gives the camera back to the player and stops following the ride only if this was its last
	/// rider. disableRide blocks riding again until OnLand clears it.
	/// </summary>
	public void RideExit()
	{
		cam.AddTarget(transform);

		if (ride.GetRiderCount() <= 1)
		{
			cam.RemoveTarget(ride.transform);
		}

		ride = null;
		disableRide = true;

		GetComponent<NetworkView>().RPC("SetHidden", RPCMode.All, false);

		SetDisableMove(false);
		actor.enabled = true;
		motor.enabled = true;

		// Pops the player up with force 50 at angle 0, then turns isBouncing off so the next
		// OnMove is not blocked.
		Bounce(0, 50.0f);
		joystickDpad = GetDirectionKeyPressed();
		isBouncing = false;
		OnMove(joystickDpad.x, joystickDpad.y);
	}

	/// <summary>
	/// Costs one support unit and returns false below that. For example, 1.5 becomes 0.5. After
	/// this, HandleInput sends all input to the supporter.
	/// </summary>
	public bool SupportEnter(int id)
	{
		if (supportAttackUnit < 1.0f) return false;
		supportAttackUnit -= 1;
		supporter = SupportManager.GetInstance().ActivateSupport(id, this);
		// In the air, Block waits until OnLand or OnIdleExecute sets it.
		if (IsGrounded()) SetNextState("Block");
		joystickDpad = GetDirectionKeyPressed();
		SetDisableMove(true);
		return true;
	}

	/// <summary>
	/// A supporter-lane player also leaves snipe mode. Movement comes back at the held direction.
	/// </summary>
	public void SupportExit()
	{
		if (isSupporterLane)
		{
			cam.GetComponent<SupporterView>().DeactivateSnipeMode();
		}
		supporter = null;
		SetDisableMove(false);
		SetNextState("Default");
		joystickDpad = GetDirectionKeyPressed();
		OnMove(joystickDpad.x, joystickDpad.y);
	}

	/// <summary>
	/// Remembers what was touched: a dead player to revive, an item, or an unopened chest usable by
	/// this character or by any (-1). The attack button in OnAttack then acts on it.
	/// </summary>
	public override void OnBodyBoxEnter(Collider collider)
	{
		if (collider.gameObject.tag == "Player")
		{
			if (collider.GetComponent<Player>().isDead == true)
			{
				StartRevival(collider.GetComponent<Player>());
			}
		}
		else if (collider.gameObject.tag == "Consumable")
		{
			ConsumableItem item = collider.GetComponent<ConsumableItem>();
			consumableItem = item;
		}
		else if (collider.GetComponent<TreasureChest>() != null)
		{
			TreasureChest chest = collider.GetComponent<TreasureChest>();
			if (chest.charId == -1 || chest.charId == charID)
			{
				if(chest.isOpened == false)
				{
					treasureChest = chest;
				}
			}
		}
		else
		{
			base.OnBodyBoxEnter(collider);
		}
	}

	/// <summary>
	/// Leaving any chest clears the remembered chest, even if it is a different chest from the one
	/// stored.
	/// </summary>
	public override void OnBodyBoxExit(Collider collider)
	{
		if (collider.gameObject.tag == "Player")
		{
			if (revivalTarget == collider.GetComponent<Player>())
			{
				StopRevival();
			}
		}
		else if (consumableItem != null && collider.gameObject.tag == "Consumable")
		{
			if (consumableItem == collider.GetComponent<ConsumableItem>())
			{
				consumableItem = null;
			}
		}
		else if (treasureChest != null && collider.GetComponent<TreasureChest>() != null)
		{
			treasureChest = null;
		}
		else
		{
			base.OnBodyBoxExit(collider);
		}
	}

	public bool GetDirectionInput()
	{
		return GetActorInputState(ActorInputEnum.Input_Left) || GetActorInputState(ActorInputEnum.Input_Right);
	}

    /// <summary>
    /// Landing while holding Left or Right goes straight to Walk if alive. Otherwise movement is
    /// locked until OnLandExit.
    /// </summary>
    protected override void OnLandEnter()
    {
        base.OnLandEnter();
		if (GetDirectionInput() == true)
		{
			if (IsDead() == false && healthPoint > 0)
			{
				SetNextState("Walk");
			}
		}
		else
		{
			SetDisableMove(true);
		}
    }
	protected override void OnLandExit()
	{
		base.OnLandExit();
		SetDisableMove(false);
	}
	#region in-house

	/// <summary>
	/// With a weapon equipped, the walk clip name is "Walk_" plus the weapon name. Without one, a
	/// player not on the ground plays Fall.
	/// </summary>
	protected override void OnWalkEnter()
	{
		if (weaponEquipped)
		{
			PlayAnimation("Walk_" + weaponEquipped.weaponName, true, false, false);
		}
		else
		{
			if (IsGrounded() == true)
			{
				PlayAnimation("Walk", true, true, false);
			}
			else
			{
				PlayAnimation("Fall");
			}
		}
	}

	protected override void OnWalkExecute()
	{
		if (supporter != null && currentState != "Block")
		{
			SetNextState("Block");
		}
		base.OnWalkExecute();
	}

	/// <summary>
	/// The base fall logic is skipped on frames where DetectAirDash handles a tap.
	/// </summary>
	protected override void OnFallExecute()
	{
		if (!DetectAirDash())
		{
			base.OnFallExecute();
		}
	}
	/// <summary>
	/// Entry for the AirJump state started by SetJump. Vertical speed is replaced by airJumpForce
	/// rather than added to, and the air dash becomes available again.
	/// </summary>
	private void OnAirJumpEnter()
	{
		isJumping = true;
		isAirJump = true;
		airJumpCount++;
		PlayAnimation("Somersault");
        
		PlayAudio(sfxJump);

		Vector3 vel = motor.GetVelocity();
		vel.y = airJumpForce;
        motor.SetVelocity(vel);

		// A jump started while running goes back to running in mid-air.
		if (isAirJumpRun)
		{
			previousState = "Run";
        	SetRunning(true);
		}

		airDashDetected = ActorInputEnum.Input_None;
		airDashCount = 0;
	}

	private void OnAirJumpExecute()
	{
		if (!DetectAirDash())
		{
			base.OnJumpExecute();
		}
	}

	private void OnAirJumpExit()
	{
		isAirJump = false;
		base.OnJumpExit();
	}

	/// <summary>
	/// Does nothing on the ground. Otherwise it makes sure gravity is on and keeps an air-jump
	/// Somersault playing instead of switching to Fall.
	/// </summary>
	protected override void OnFallEnter()
    {
        if (IsGrounded())
        {
            return;
        }

		if (!GetGravityState())
		{
			SetGravity(true);
		}
		if(swfAnimation.GetCurrentLabel() != "Somersault")
		{
			PlayAnimation("Fall");	
		}
    }

	protected override void OnRunFallEnter()
	{
		base.OnRunFallEnter();
		if(swfAnimation.GetCurrentLabel() != "Somersault")
		{
			PlayAnimation("Fall");	
		}
	}
	

	/// <summary>
	/// Invincible for the whole roll, with move and jump locked. The player turns to face the roll
	/// direction, and the speed is set to direction × rollSpeed, for example -1 × 2 = -2.
	/// </summary>
	private void OnRollEnter()
	{
		isRolling = true;
		isInvincible = true;
		PlayAnimation("Roll");
        
		PlayAudio(sfxRoll);
		
		SetDisableMove(true);
		SetDisableJump(true);

		// No stored direction means the sign of localScale.x decides.
		if (rollDirection.x == 0) rollDirection.x = transform.localScale.x > 0 ? 1 : -1;
		
		bool flipped = rollDirection.x < 0;
		// noTurning is set only around SetFlip so this forced turn is allowed.
		if (IsFlipped() != flipped)
		{
			noTurning = true;
			SetFlip(flipped);
			noTurning = false;
		}

		motor.StopMovement();
		motor.inputMoveDirection.x = rollDirection.x * rollSpeed;
	}

	private void OnRollExecute()
	{
	}

	/// <summary>
	/// Stops all motion and releases the locks from OnRollEnter.
	/// </summary>
	private void OnRollExit()
	{
		isRolling = false;
		isInvincible = false;

		motor.inputMoveDirection.x = 0;
		motor.inputMoveDirection.z = 0;
		motor.StopMovement();

		SetDisableMove(false);
		SetDisableJump(false);

		motor.SetGravity(true);
	}

	/// <summary>
	/// Invincible during the dash. Speed is the held direction, or the facing side if none is held,
	/// times dashSpeed.
	/// </summary>
	private void OnDashEnter()
	{
		isDashing = true;
		isInvincible = true;

		PlayAnimation("Dash");
		SetDisableMove(true);
        
		Vector2 dir = GetDirectionKeyPressed();
		if (dir.x == 0) dir.x = transform.localScale.x > 0 ? 1 : -1;

		motor.StopMovement();
		motor.inputMoveDirection.x = dir.x * dashSpeed;

		PlayAudio(sfxDash);
    }

    private void OnDashExecute()
    {
    }

    /// <summary>
    /// After the dash, walking resumes at the held direction.
    /// </summary>
    private void OnDashExit()
    {
		isDashing = false;
		isInvincible = false;

        motor.StopMovement();
		SetDisableMove(false);

		motor.inputMoveDirection.x = joystickDpad.x = GetDirectionKeyPressed().x;
    }

	/// <summary>
	/// Turns gravity off and sets horizontal velocity to ±airDashForce while keeping vertical
	/// velocity. With the default 100, holding Left gives -100.
	/// </summary>
	private void OnAirDashEnter()
	{
		isDashing = true;
		isInvincible = true;

		PlayAnimation("AirDash");
		SetDisableJump(true);
		SetGravity(false);
        
		Vector2 dir = GetDirectionKeyPressed();
		if (dir.x == 0) dir.x = transform.localScale.x > 0 ? 1 : -1;

		Vector3 vel = motor.GetVelocity();
		vel.x = dir.x * airDashForce;
		motor.SetVelocity(vel);

		PlayAudio(sfxAirDash);
	}

	private void OnAirDashExecute()
    {
    }

	private void OnAirDashExit()
	{
		isDashing = false;
		isInvincible = false;

		SetDisableJump(false);
	}

	/// <summary>
	/// A ground jump resets air dash tracking so one air dash is allowed.
	/// </summary>
	protected override void OnJumpEnter()
	{
		base.OnJumpEnter();

		airDashDetected = ActorInputEnum.Input_None;
		airDashCount = 0;
	}

	/// <summary>
	/// On the ground the base logic always runs. In the air, a handled double tap takes the frame
	/// instead.
	/// </summary>
	protected override void OnJumpExecute()
	{
		if (actor.isGrounded)
		{
			base.OnJumpExecute();
		}
		else if (!DetectAirDash())
		{
			base.OnJumpExecute();
		}
	}

    /// <summary>
    /// Slows the fall while aiming: gravity is scaled to 5% and fall speed to 10%, and walking runs
    /// at quarter speed. Exit puts the saved values back, so every Enter must be followed by Exit
    /// before the next Enter.
    /// </summary>
    protected virtual void OnRangeAttackEnter()
	{
		originalGravity = motor.movement.defaultGravity;
		motor.movement.defaultGravity *= 0.05f;

		originalFallSpeed = motor.movement.maxFallSpeed;
		motor.movement.maxFallSpeed *= 0.1f;

		SetGravity(true);
		SetDisableMove(true);

		SetWalkSpeedFactor(0.25f);
		
		PlayAnimation(rangeWeapon.GetCurrentAttackDatablock().animationName + "_Enter");
	}

	/// <summary>
	/// Leaves the state when the weapon stops, unless a Damaged state is already queued.
	/// </summary>
	protected virtual void OnRangeAttackExecute()
	{
		if (!rangeWeapon.IsActivate() && nextState != "Damaged")
		{
			SetNextState("Default");
		}
	}

	/// <summary>
	/// Puts the motor values back and resets the weapon. The exit clip is skipped when leaving for
	/// Damaged, so it does not replace the damage animation.
	/// </summary>
	protected virtual void OnRangeAttackExit()
	{
		motor.movement.defaultGravity = originalGravity;
		motor.movement.maxFallSpeed = originalFallSpeed;

		SetGravity(true);

		if (nextState != "Damaged")
		{
			PlayAnimation(rangeWeapon.GetCurrentAttackDatablock().animationName + "_Exit");
		}
		rangeWeapon.Reset();

		SetDisableMove(false);

		SetWalkSpeedFactor(1);
		OnMove(joystickDpad.x, joystickDpad.y);
	}

	/// <summary>
	/// Costs one special unit and locks every action with invincibility until OnSpecialAttackExit.
	/// It starts the character's special through InGameManager and plays SuperComboCharge, or
	/// SuperComboEnter if that clip cannot play.
	/// </summary>
	private void OnSpecialAttackEnter()
	{
		UpdateSpecialAttackGauge(-1.0f);
        
		isInvincible = true;
		SetDisableMove(true);
		SetDisableRunning(true);
		SetDisableJump(true);
		SetDisableAttack(true);
		SetDisableRoll(true);
        
		inGameManager.StartSpecial(PlayerManager.GetInstance().GetPlayerData(playerID).charID);
        
		if (weaponEquipped)
        {
			weaponEquipped.GetComponent<NetworkView>().RPC("NetworkUnequip", RPCMode.All);
        }
		
		if(PlayAnimation("SuperComboCharge") == false) PlayAnimation("SuperComboEnter");
	}

	private void OnSpecialAttackExecute()
	{
	}

	private void OnSpecialAttackExit()
	{
        
	    isInvincible = false;
	    SetDisableMove(false);
	    SetDisableRunning(false);
	    SetDisableJump(false);
	    SetDisableAttack(false);
	    SetDisableRoll(false);
        
        
	}

	/// <summary>
	/// Block is the stance used while supporting and makes the player invincible.
	/// </summary>
	private void OnBlockEnter()
	{
		PlayAnimation("Block", true, true, false);
		isInvincible = true;
		isBlocking = true;
	}

	private void OnBlockExecute()
	{
	}

	private void OnBlockExit()
	{
		isInvincible = false;
		isBlocking = false;
	}
	
	/// <summary>
	/// Gravity is always on while damaged. A queued HeavyDamage clip also switches the body box to
	/// its heavy collision state.
	/// </summary>
	protected override void OnDamagedEnter()
	{
		base.OnDamagedEnter();
		
		if (!GetGravityState())
		{
			SetGravity(true);
		}

		if(swfAnimation.GetNextLabel() == "HeavyDamage")
		{
			bodyBox.SetCollisionState("HeavyDamage");
		}
	}

	protected override void OnDamagedExecute()
	{
		base.OnDamagedExecute();
		// A living player whose HeavyDamageFall reaches the ground gets OnLand called directly,
		// unless Land is already queued.
		if (IsGrounded() && swfAnimation.GetCurrentLabel() == "HeavyDamageFall" && nextState != "Land" && healthPoint > 0)
		{
			OnLand();
		}
	}

	/// <summary>
	/// Clears the invincibility set by a knockdown in TakeDamage.
	/// </summary>
	protected override void OnDamagedExit()
	{
		base.OnDamagedExit();
		isInvincible = false;
	}

	/// <summary>
	/// Freezes the player, fades it grey, empties the health bar, rejects input and stops the
	/// camera following it. It also shows the revival icon and tells PlayerManager and
	/// InGameManager about the death. Revive and RevivePart2 undo these steps.
	/// </summary>
	protected override void OnDieEnter()
	{
		SetDisableMove(true);
		motor.canControl = false;
		isDead = true;

		swfAnimation.GetComponent<NetworkView>().RPC("NetworkSetFadeColor", RPCMode.All, 0.5f, 0.5f, 0.5f, 1f, 2.0f);

        if (inGameManager == null)
        {
            Debug.Log("ingame manager is null??");
        }
        
		inGameManager.GetComponent<NetworkView>().RPC("UpdateHealthBar", RPCMode.All, playerID, 0f);

		rejectInput = true;
		cam.RemoveTarget(transform);
		
		GetComponent<NetworkView>().RPC("PlayIcon", RPCMode.All, "revival", -1);

		PlayerManager.GetInstance().UpdateAlivePlayerList();
		
		inGameManager.UpdatePlayerDeathState(playerID, true);
	}
	
	/// <summary>
	/// Handles presses and releases of an attack button. Interactions take priority on the ground:
	/// grab attack, revival, item, chest, weapon pickup, equipped weapon, shooting, and finally
	/// melee. Only one of them runs for each press.
	/// </summary>
	public void OnAttack(int attackID, bool isKeyDown)
	{
		// The disable flag and the damaged check stop only presses, so releases always reach the
		// weapon.
		if (isKeyDown && disableAttack) return;
        
		if (ScreenManager.GetInstance().IsInScreen() == true)
		{
			return;
		}
		
		if (isKeyDown == true)
		{
			if (isDamaged == true) return;
            
			if (actor.isGrounded)
			{
				if (grabbedActor)
				{
					switch (attackID)
					{
						case (1) :
							if(!grabbedActor.CompareTag(this.tag)) SetNextState("GrabAttack1");
							break;
						case (2) :
							SetNextState("GrabAttack2");
							break;
					}
				}
				else if (currentState == "Grabbed")
				{
				}
				else if (revivalTarget)
				{
					// Every grounded attack press next to a dead player counts as one revival
					// step.
					ProcessRevival();
				}
				else if (consumableItem)
				{
					ConsumeItem();
				}
				else if (treasureChest)
				{
					OpenTreasureChest();
				}
				else if (weaponDetected)
				{
					PickupWeapon();
				}
				else if (weaponEquipped)
				{
					weaponEquipped.OnAttack(attackID, true);
				}
				else if (isShooting)
				{
					if (rangeWeapon)
					{
						// Holding up or down while shooting uses attack ID + 2. isShootingUpDown
						// remembers this so the release uses the same ID.
						if (joystickDpad.y > 0 || joystickDpad.y < 0 )
						{
							isShootingUpDown = true;
							rangeWeapon.OnAttack(attackID + 2, true);
						}
						else
						{
							rangeWeapon.OnAttack(attackID, true);
						}
					}
				}
				else
				{
					// On the ground, Up with attack 1 becomes heavy attack 2. In the air, Down
					// with attack 1 does the same.
					if (attackID == 1 && GetActorInputState(ActorInputEnum.Input_Up))
					{
						Debug.Log("ATTACK HEAVY");
						attackID = 2;
					}
					meleeBox[0].OnAttack(attackID, true);
				}
			}
			else
			{
				if (grabbedActor || currentState == "Grabbed")
				{
				}
				else if (isShooting)
				{
					if (rangeWeapon)
					{
						if (joystickDpad.y > 0 || joystickDpad.y < 0 )
						{
							isShootingUpDown = true;
							rangeWeapon.OnAttack(attackID + 2, true);
						}
						else
						{
							rangeWeapon.OnAttack(attackID, true);
						}
					}
				}
				else 
				{
					// Air melee is refused once the airCombo budget reaches zero or below.
					if (airCombo <= 0) return;

					if (attackID == 1 && GetActorInputState(ActorInputEnum.Input_Down))
					{
						attackID = 2;
					}
					meleeBox[0].OnAttack(attackID, true);
				}
			}
		}
		else
		{
			// Releases follow the same order as presses, but only weapons, shooting and melee
			// receive them.
			if (actor.isGrounded)
			{
				if (grabbedActor)
				{
				}
				else if (currentState == "Grabbed")
				{
				}
				else if(weaponEquipped)
	            {
	                weaponEquipped.OnAttack(attackID, false);
	            }
				else if (isShooting)
				{
					isShooting = false;
					if (rangeWeapon)
					{
						if (isShootingUpDown)
						{
							rangeWeapon.OnAttack(attackID + 2, false);
						}
						else
						{
							rangeWeapon.OnAttack(attackID, false);
						}
						isShootingUpDown = false;
					}
				}
				else
				{
					meleeBox[0].OnAttack(attackID, false);
				}
			}
			else
			{
				if (grabbedActor || currentState == "Grabbed")
				{
				}
				else if (isShooting)
				{
					isShooting = false;
					if (rangeWeapon)
					{
						if (isShootingUpDown)
						{
							rangeWeapon.OnAttack(attackID + 2, false);
						}
						else
						{
							rangeWeapon.OnAttack(attackID, false);
						}
						isShootingUpDown = false;
					}
				} 
				else
				{
					meleeBox[0].OnAttack(attackID, false);
				}
			}
		}
	}

	/// <summary>
	/// Starts a special only on a grounded press with at least one full unit. OnSpecialAttackEnter
	/// spends the unit.
	/// </summary>
	public void OnSpecialAttack(bool keypressed)
	{
		if (ScreenManager.GetInstance().IsInScreen() == true)
		{
			return;
		}
		
		if (IsGrounded() && keypressed && specialAttackUnit >= 1.0f)
		{
			SetNextState("SpecialAttack");
		}
	}
	#endregion
}
