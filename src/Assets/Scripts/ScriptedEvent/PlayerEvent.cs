/*
 * A scripted event that takes control of one player character on the server. Activate finds the
 * player by name, switches it into the Event state and event control over RPC, and registers on
 * its eventPlayerObjList. It then schedules InvokeEvent after delayEventSecond. ActorScriptedEvent
 * does the action-specific work before running the base routine. ActivateNextEvent decides whether
 * control is handed back, and Release unregisters from the player.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerEvent : ActorEvent {
    public PLAYERENUM referencePlayer;

    protected Player player;

    List<Player> alivePlayer;
    PlayerData[] pd;
    public override void Activate() {
        if ( !Network.isServer )
            return;
        isActivated = true;
        if ( _target )
            _targetPosition = new Vector3( _target.transform.position.x, 0f, _target.transform.position.z );
        player = GetPlayer( referencePlayer );
        // Hands the found player to the base class as its actor.
        actor = player;
        if ( player ) {
            player.GetComponent<NetworkView>().RPC( "NetworkSetNextState", RPCMode.All, "Event" );
            player.GetComponent<NetworkView>().RPC( "SetEventControlled", RPCMode.All, true );
            player.eventPlayerObjList.Add( this );
            Invoke( "InvokeEvent", delayEventSecond );
        } else {
            // If no player is found, only Spawn goes ahead; other actions are not scheduled.
            if ( Action == ACTIONEVENTENUM.Spawn ) {
                Invoke( "InvokeEvent", delayEventSecond );
            }
        }
        
    }
    /// <summary>
    /// Searches three sources in turn: alive players, then all player data, then objects tagged
    /// SpawnPlayer. Names are compared lowercased by substring, and the loops don't break, so the
    /// last match wins. For example, if the enum value lowercases to p1, both Player_P1 and
    /// Player_P10 match, and whichever comes later is used.
    /// </summary>
    Player GetPlayer( PLAYERENUM _referencePlayer ) {
        Player p = null;
        string targetPlayer = _referencePlayer.ToString().ToLower();
        alivePlayer = PlayerManager.GetInstance().GetAlivePlayerList();
        for ( int i = 0; i < alivePlayer.Count; i++ ) {
            if ( alivePlayer[i] ) {
                Debug.Log( "------------- assiged alive player to event " + targetPlayer + " " + alivePlayer[i].gameObject.name + " for " + Action.ToString() );
                if ( alivePlayer[i].gameObject.name.ToLower().Contains( targetPlayer ) ) {
                    p = alivePlayer[i];
                }
            }
        }
        if ( p == null ) {
            pd = PlayerManager.GetInstance().GetAllPlayerData();
            for ( int i = 0; i < pd.Length; i++ ) {
                if ( pd[i] != null && pd[i].playerObject ) {
                    Debug.Log( "------------- assiged player to event " + targetPlayer + " " + pd[i].playerObject.gameObject.name + " for " + Action.ToString() );
                    if ( pd[i].playerObject.gameObject.name.ToLower().Contains( targetPlayer ) ) {
                        p = pd[i].playerObject;
                    }
                }
            }
        }
        if ( p == null ) {//for race mode
            GameObject[] spawningPlayers = GameObject.FindGameObjectsWithTag( "SpawnPlayer" );
            foreach ( GameObject go in spawningPlayers ) {
                if ( go.name.ToLower().Contains( targetPlayer ) ) {
                    p = go.GetComponent<Player>();
                }
            }
        }

        return p;
    }

    public override void ActivateNextEvent() {
        if ( player ) {
            // Only EnableControl and Destroy end event control; every other action leaves the
            // player event-controlled for the next step.
            if ( Action == ACTIONEVENTENUM.EnableControl || Action == ACTIONEVENTENUM.Destroy ) {
                player.GetComponent<NetworkView>().RPC( "SetEventControlled", RPCMode.All, false );
            } else {
                player.GetComponent<NetworkView>().RPC( "SetEventControlled", RPCMode.All, true );
            }
        }

        base.ActivateNextEvent();
    }

    public override void OnAnimationEnd( string label, GameObject obj ) {
        base.OnAnimationEnd( label, obj );
    }

    public override void OnFall( GameObject obj ) {
        if ( player ) {
            // Puts the player back into the Event state on all peers before playing the fall
            // animation.
            player.GetComponent<NetworkView>().RPC( "NetworkSetNextState", RPCMode.All, "Event" );
            player.PlayAnimation( "Fall", false, true, true, false, 0f, 0f );
        }

        base.OnFall( obj );
    }

    public override void OnLand( GameObject obj ) {
        if ( player ) {
            player.GetComponent<NetworkView>().RPC( "NetworkSetNextState", RPCMode.All, "Event" );
            player.PlayAnimation( "Land", false, true, false, false, 0f, 0f );
            // On landing, plays the animation, the land effect and the land sound at the player's
            // current position.
            player.PlayLandEffect( player.transform.position, "EFX_JUMP" );
            player.PlayAudio( player.sfxLand );
        }

        base.OnLand( obj );
    }


    protected override IEnumerator ActorScriptedEvent() {
        switch ( Action ) {
            case ACTIONEVENTENUM.DisableControl:
                // Disables input for every player with an object, not just the referenced one, and
                // hides the HUDs.
                pd = PlayerManager.GetInstance().GetAllPlayerData();
                for ( int i = 0; i < pd.Length; i++ ) {
                    if ( pd[i] != null && pd[i].playerObject != null ) {
                        pd[i].playerObject.DisableInput( true );
                    }
                }
                InGameManager.GetInstance().HideHUDs();
                break;
            case ACTIONEVENTENUM.EnableControl:
                pd = PlayerManager.GetInstance().GetAllPlayerData();
                for ( int i = 0; i < pd.Length; i++ ) {
                    if ( pd[i] != null && pd[i].playerObject != null ) {
                        pd[i].playerObject.DisableInput( false );
                        // Supporter-lane players go back to the support camera and others to the
                        // main one; targets are re-added only on the server.
                        string cameraName = pd[i].playerObject.isSupporterLane ? "support" : "main";
                        CameraController cam = InGameManager.GetInstance().GetCamController( cameraName );
                        if ( cam && Network.isServer )
                            cam.AddTarget( pd[i].playerObject.transform );
                    }
                }
                InGameManager.GetInstance().ShowHUDs();
                break;
            case ACTIONEVENTENUM.Destroy:
                if ( player )
                    player.OnNetworkDestroy();
                break;
            case ACTIONEVENTENUM.Spawn:
                // Only objects tagged Player are moved, so a match found through the SpawnPlayer
                // fallback stays where it is.
                if ( player && player.CompareTag( "Player" ) ) {
                    player.gameObject.transform.position = SpawnPosition.transform.position;
                    SpawnActor = null;
                }
                break;
            case ACTIONEVENTENUM.Action:
                // None of these cases adds work here; every action continues into the base routine
                // below.
                switch ( ActionAnimation ) {
                    //player action only
                    case "Turn":
                        break;
                    case "TalkIdle":
                    case "Idle":
                        break;
                    case "Walk2":
                    case "Walk":
                        break;
                    case "Dash":
                        break;
                    case "Run":
                        break;
                    case "Jump":
                        break;
                }
                break;
        }

        yield return StartCoroutine( base.ActorScriptedEvent() );
    }

    /// <summary>
    /// Removes this event from the player list that Activate added it to.
    /// </summary>
    protected override void Release() {
        if ( player ) {
            player.eventPlayerObjList.Remove( this );
        }
    }
}
/// <summary>
/// Declares only an empty Start; otherwise it is the same as PlayerEvent.
/// </summary>
public class PlayerEventMoveByDistance : PlayerEvent {
    void Start() {

    }
}
public class PlayerEventMoveByTarget : PlayerEvent {
    void Start() {

    }
}
