/*
 * Networked enemy actor whose decision logic runs only on the server, while client copies are
 * driven by setters that receive attack data, movement, animation frames and positions, and that
 * ease toward the server pose. SearchForPlayer refreshes the alive-player list and picks a target
 * by searchMode; if no target results, the enemy wanders to a random nearby spot. When it dies,
 * every registered callback transform is sent "OnEnemyDead". After a delay an RPC destroys the
 * object on all peers. Start records that the object started and turns interpolation on only for
 * remote copies.
 */
using System.Collections;

using System.Collections.Generic;

using UnityEngine;

public class Enemy : Actor {
    /// <summary>
    /// Chooses the rule SearchForPlayer uses among players whose GetAttackable() is true.
    /// </summary>
    public enum PlayerSearchMode {
        HighestHealth,
        LowestHealth,
        Nearest
    }

    [HideInInspector]
    public List<Player> 		playerList;

    public PlayerSearchMode 	searchMode;

    /// <summary>
    /// SearchForPlayer never clears this, so a search that finds no attackable player keeps the
    /// previous target.
    /// </summary>
    public Player 				targetPlayer;
    protected Vector3 			targetAttackOffset;
    /// <summary>
    /// MoveToRandomSpot writes only x and z; y keeps whatever it held before.
    /// </summary>
    protected Vector3 			targetDestination;

    /// <summary>
    /// The three currentAttack fields are written together by SetAttackData and AttackMethod, and
    /// GetAttackData reads them back.
    /// </summary>
    protected uint 				currentAttackMeleeBoxId;
    protected int 				currentAttackId;
    protected bool 				currentAttackActivate;

    /// <summary>
    /// lerpToTarget does nothing while this is false.
    /// </summary>
    protected bool				_isReady; // Used for lerp-ish

    /// <summary>
    /// Set by AttackMethod from the melee box's follow-up attacks and cleared by ComboHasEnded.
    /// </summary>
    protected bool 				isComboing;

	[HideInInspector]
	public List<Transform> 		onDeathCallbackList = new List<Transform>();

    /// <summary>
    /// Set at the very start of Start; RPCDestroy reads it to decide whether buffered RPCs must be
    /// removed.
    /// </summary>
    protected bool _started = false;

    protected override void Start() {
		_started = true;

		base.Start();

        // The owning peer moves its own transform, so interpolation is off there; remote copies
        // turn it on to follow network updates, and the name suffix tells the two apart.
        if (GetComponent<NetworkView>().isMine) {
            NetworkInterpolatedTransform netInterpolatedTransform = GetComponent("NetworkInterpolatedTransform") as NetworkInterpolatedTransform;
            if (netInterpolatedTransform) {
                netInterpolatedTransform.enabled = false;
            }
            name += "Local";
        }
        else {
            NetworkInterpolatedTransform netInterpolatedTransform = GetComponent("NetworkInterpolatedTransform") as NetworkInterpolatedTransform;
            if (netInterpolatedTransform) {
                netInterpolatedTransform.enabled = true;
            }
            name += "Remote";
        }

        // Clears the attack data so GetAttackData reports (0, 0, 0) until the first attack.
        currentAttackActivate = false;
        currentAttackId = 0;
        currentAttackMeleeBoxId = 0;
    }

    /// <summary>
    /// Picks targetPlayer from the attackable alive players by searchMode, then starts wandering if
    /// there is still no target.
    /// </summary>
    protected void SearchForPlayer() {

        playerList = PlayerManager.GetInstance().GetAlivePlayerList();

        // The nested ifs return only when exactly one player is alive and a target is already set,
        // so a single alive player with no target still goes through the search.
        if (playerList.Count == 1) // stay put since idea is that the host is the target player
            if (targetPlayer)
                return;

        int playerListSize = playerList.Count;

        switch (searchMode) {
            case PlayerSearchMode.HighestHealth: {
                    // Health starts at 0, so players with 0 or less are never picked; the strict >
                    // keeps the earlier of equal players. For example, healths 50, 80, 80 select
                    // the second player.
                    float health = 0;
                    for (int i = 0; i < playerListSize; ++i) {
                        Player p = playerList[i];
                        if (p.GetAttackable() == false)
                            continue;

                        if (p.healthPoint > health) {
                            health = p.healthPoint;
                            targetPlayer = p;
                        }
                    }
                }
                break;

            case PlayerSearchMode.LowestHealth: {
                    // Starts from a large sentinel, and the strict < keeps the first of several
                    // equally low players.
                    float health = 9999999;
                    for (int i = 0; i < playerListSize; ++i) {
                        Player p = playerList[i];
                        if (p.GetAttackable() == false)
                            continue;

                        if (p.healthPoint < health) {
                            health = p.healthPoint;
                            targetPlayer = p;
                        }
                    }
                }
                break;

            // Distance is measured on the XZ plane, ignoring height. A player at (3, 10, 4) and an
            // enemy at (0, 0, 0) are 5 apart.
            case PlayerSearchMode.Nearest: {
                    float dist = 9999999;
                    Vector2 playerVect = Vector2.zero;
                    Vector2 enemyTransform = Vector2.zero;
                    float tempDist = 0;

                    for (int i = 0; i < playerListSize; ++i) {
                        Player p = playerList[i];
                        if (p.GetAttackable() == false)
                            continue;

                        playerVect.x = p.transform.position.x;
                        playerVect.y = p.transform.position.z;

                        enemyTransform.x = transform.position.x;
                        enemyTransform.y = transform.position.z;

                        tempDist = (playerVect - enemyTransform).magnitude;

                        if (tempDist < dist) {
                            dist = tempDist;
                            targetPlayer = p;
                        }
                    }
                }
                break;
        }

        // Also runs when a previous target has been destroyed, since Unity's implicit bool is then
        // false.
        if (!targetPlayer) {
            MoveToRandomSpot();
        }
    }

    /// <summary>
    /// Sets a destination up to 10 units away on each of x and z around the current position, then
    /// switches to the "Walk" state.
    /// </summary>
    private void MoveToRandomSpot() {
        targetDestination.x = transform.position.x + Random.Range(-10f, 10f);
        targetDestination.z = transform.position.z + Random.Range(-10f, 10f);

        SetNextState("Walk");
    }

    /// <summary>
    /// Clients skip the base actor logic entirely; their enemies change only through the network
    /// setters below.
    /// </summary>
    protected override void Update() {
        // Only check for network host!
        if (!Network.isServer)
            return;

        base.Update();
    }

    /// <summary>
    /// Triggers the box only when it is not already active and attacks are enabled, so a repeated
    /// network message does not restart a running attack.
    /// </summary>
    protected virtual void ProcessClientAttack(uint meleeBoxId, int attackId, bool activate) {
        if (GetIsAttacking(meleeBoxId) == false && disableAttack == false) {
            MeleeBox currentBox = meleeBox[meleeBoxId];
            if (currentBox) {
                currentBox.OnAttack(attackId, activate);
            }
        }
    }

    public virtual void LogMessage(string msg) { }


    public bool IsReady() { return _isReady; }

    public CharacterController GetCharacterController() {
        return actor;
    }

    public BodyBox GetBodyBox() {
        return bodyBox;
    }

    public Vector3 GetMotorVector() {
        return motor.GetDirection();
    }

    public AnimationController GetCurrentAnimation() {
        return GetAnimation();
    }

    /// <summary>
    /// Packs the attack into x = melee box id, y = attack id, z = 1 if active else 0; box 2 with
    /// attack 5 active gives (2, 5, 1).
    /// </summary>
    public Vector3 GetAttackData() {
        return new Vector3(currentAttackMeleeBoxId, currentAttackId, currentAttackActivate ? 1.0f : 0.0f);
    }

    public bool GetIsAttacking(uint meleeBoxId) {
        // The id indexes meleeBox directly, so it must be a valid index.
        return meleeBox[meleeBoxId].IsActivate();
    }

    public void SetBounce(bool bounce) {
        isBouncing = bounce;
    }

    /// <summary>
    /// Does not set v: it adds a unit vector pointing from the current velocity toward v. Velocity
    /// (0,0,0) with v = (5,0,0) becomes (1,0,0); if v equals the current velocity, the normalized
    /// zero vector adds nothing.
    /// </summary>
    public void SetCharacterControllerVelocity(Vector3 v) {
        Vector3 direction = (v - motor.movement.velocity).normalized;
        motor.movement.velocity += direction;
    }

    public void SetCharacterControllerPosition(Vector3 pos) {
        actor.transform.position = pos;

        // On clients the CharacterController is disabled after placement, so it no longer moves or
        // collides by itself there.
        if (Network.isClient)
            actor.enabled = false;
    }

    public void SetBodyBoxPosition(Vector3 pos) {
        bodyBox.transform.position = pos;
    }

    public void SetAttackData(uint meleeBoxId, int attackId, bool activate) {

        // LogMessage is empty in this class, but the message is still built, and it indexes
        // meleeBox, so an invalid id throws before any state changes.
        LogMessage(gameObject + " network call attack; activate? " +
            meleeBox[meleeBoxId].IsActivate() +
            " : " +
            meleeBoxId + " " + attackId + " " + activate +
            " canattack? " + !disableAttack +
            " anim? " + GetAnimation().GetCurrentLabel().Trim() +
            " time " + Time.timeSinceLevelLoad);

        // Stores the same data as AttackMethod, but then goes through ProcessClientAttack's guard
        // instead of triggering the box directly.
        SetCurrentMeleeBoxId(meleeBoxId);
        currentAttackActivate = activate;
        currentAttackId = attackId;
        currentAttackMeleeBoxId = meleeBoxId;

        ProcessClientAttack(meleeBoxId, attackId, activate);
    }

    public void SetCurrentMovementVector(Vector3 vec) {
        LogMessage(gameObject + " network call move " + vec +
            " can move? " + !disableMove);

        // Only x and z are forwarded; y is ignored.
        if (disableMove == false)
            OnMove(vec.x, vec.z);
    }

    /// <summary>
    /// On a client, looks up the label by index and plays it if it differs from the current one. If
    /// the label is the same, not looping, and the server frame is ahead, it jumps forward. The
    /// server gets an empty string and changes nothing.
    /// </summary>
    public string SetCurrentAnimation(int frameIndex, int index, bool loop = false, bool forcePlay = false, bool pauseEnd = false, bool flipActor = false, float bounceForce = 0, float bounceAngle = 0) {
        if (Network.isServer)
            return string.Empty;

        AnimationController animCntrl = GetAnimation();

        string label = animCntrl.GetAnimationLabelFromList(index);
        LogMessage(gameObject + " network playanimation " + label + " loop: " + loop + " current: " +
            animCntrl.GetCurrentLabel().Trim() + " curIndex: " + animCntrl.GetCurrentFrame() + " serverIndex: " + frameIndex);

        // An empty label leaves the current animation untouched, and the empty label is still
        // returned.
        if (label.Length > 0) {
            if (animCntrl.GetCurrentLabel().Trim().Length == 0 ||
                 animCntrl.GetCurrentLabel().Trim() != label) {
                animCntrl.PlayAnimation(label, loop, forcePlay, pauseEnd, flipActor, bounceForce, bounceAngle);
            }
            else if (animCntrl.GetCurrentLabel().Trim() == label && 
                        frameIndex > animCntrl.GetCurrentFrame() && 
                        !loop) {
                // Jumps one frame past the server, clamped to the last frame. Server frame 7 with
                // lastFrame 10 gives 8; server frame 10 gives 11, clamped to 10.
                int newFrame = ((frameIndex + 1) > animCntrl.GetAnimationData(label).lastFrame ? animCntrl.GetAnimationData(label).lastFrame : (frameIndex + 1));
                animCntrl.SetCurrentFrame(newFrame);
            }
        }
        return label;
    }

    /// <summary>
    /// Eases position and rotation toward the server pose only when the gap is at least
    /// distanceMargin. Position is applied to the CharacterController's transform, and rotation to
    /// this transform.
    /// </summary>
    public void lerpToTarget(Vector3 serverPos, Quaternion serverRot, float distanceMargin) {
        if (!IsReady())
            return;

        Vector3 currentPos = actor.transform.position;
        Vector3 targetPos = serverPos;

        float distance = Vector3.Distance(currentPos, targetPos);
        if (distance >= distanceMargin) {
            // The factor grows with distance: smoothDeltaTime 0.02, distance 5 and maxForwardSpeed
            // 10 give 0.01, or 1% of the gap this frame. Lerp and Slerp clamp the factor to 1, so
            // a very large gap snaps fully.
            float lerp = (Time.smoothDeltaTime * distance / motor.movement.maxForwardSpeed);
            LogMessage(gameObject + " Lerp time: " + lerp + " distance: " + distance);

            actor.transform.position = Vector3.Lerp(currentPos, serverPos, lerp);
            transform.rotation = Quaternion.Slerp(transform.rotation, serverRot, lerp);
        }
    }

    /// <summary>
    /// Server-side attack that triggers the box without checking whether it is already active.
    /// </summary>
    protected virtual void AttackMethod(uint meleeBoxId, int attackId, bool activate) {
        SetCurrentMeleeBoxId(meleeBoxId);
        currentAttackActivate = activate;
        currentAttackId = attackId;
        currentAttackMeleeBoxId = meleeBoxId;

        MeleeBox currentBox = meleeBox[meleeBoxId];
        if (currentBox) {
            currentBox.OnAttack(attackId, activate);

            // The heavy check runs after the light one, so when a box has both, the heavy attack's
            // follow-ups decide isComboing.
            if (currentBox.groundAttackLight) {
                isComboing = currentBox.groundAttackLight.nextAttackLight || currentBox.groundAttackLight.nextAttackHeavy ? true : false;
            }

            if (currentBox.groundAttackHeavy) {
                isComboing = currentBox.groundAttackHeavy.nextAttackLight || currentBox.groundAttackHeavy.nextAttackHeavy ? true : false;
            }
        }
    }


    protected bool ComboHasEnded() {
        // Uses the inherited meleeBoxId field, not the currentAttackMeleeBoxId field stored above.
        if (meleeBox[meleeBoxId].EndOfCombo()) {
            isComboing = false;
            return true;
        }
        
        return false;
    }

    public void OnPlayerEnter(Player player) {

    }

    public void OnPlayerLeft(Player player) {

    }

	public void AddDeathCallback(Transform cbObject) {
		// Ignores a duplicate so a spawner is not notified twice.
		if (onDeathCallbackList.Contains (cbObject))
			return;

		onDeathCallbackList.Add (cbObject);
	}

	protected override void OnDamagedEnter() {
		base.OnDamagedEnter();			
	}

	protected override void OnDieEnter() {
		base.OnDieEnter();

		// Notify enemy spawner
		int count = onDeathCallbackList.Count;
		for (int i = 0; i < count; ++i) {
			// DontRequireReceiver skips targets without an OnEnemyDead handler silently; this
			// enemy is passed as the argument.
			onDeathCallbackList[i].SendMessage("OnEnemyDead", this, SendMessageOptions.DontRequireReceiver);
		}
	}

	protected override IEnumerator OnDeath(float waitTime) {

		LogMessage(gameObject.ToString () + "---------------------------- onDeath " + waitTime);

		yield return new WaitForSeconds (waitTime);

		// RPCMode.All also runs RPCDestroy on this peer.
		GetComponent<NetworkView>().RPC("RPCDestroy", RPCMode.All);
    }

    [RPC]
	public void RPCDestroy() {

		LogMessage(gameObject.ToString () + "---------------------------- RPCDestroy: " + _started + " " + GetComponent<NetworkView>().isMine);

		// An object that never ran Start is destroyed directly, with no buffered-RPC cleanup.
		if (_started == false) {
			Destroy(gameObject);
		}
		else {
			// If server, remove RPC
			// Function calls will still be executed since
			//	dead client has been assigned ownership
			if (Network.isServer)
				Network.RemoveRPCs(gameObject.GetComponent<NetworkView>().viewID);

			// Destroy object
			Destroy (gameObject);
		}
	}
}
