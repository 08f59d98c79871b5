/*
 * Runs its events one after another on the server. Activate blocks player assignment, optionally
 * takes over the main and support cameras, and starts slot 0. Each event reports back through
 * Complete, which advances index and starts the next slot. After the last slot, Complete restores
 * player assignment and releases the cameras with players locked. The index field is the shared
 * cursor between Complete and ActivateNextDelayEvent.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class EventManager : MonoBehaviour {

    public float delayNextEvent = 0f;

    public Transform cameraTarget;
    public bool overrideCamera = false;

    public EventInterface[] eventsInSequence = new EventInterface[0];

    public bool isActivated = false;
    private bool isCompleted = false;

    private CameraController mainCam;
    private CameraController supportCam;

    private int index;

    /// <summary>
    /// Registers this manager on each event, so that event's ActivateNextEvent reports to Complete
    /// here.
    /// </summary>
    private void OnEnable() {
        foreach ( EventInterface eventInterface in eventsInSequence ) {
            if ( eventInterface )
                eventInterface.EventManager = this;
        }
    }

    /// <summary>
    /// Forwards only to EnemyEvent and EventGroup entries; other event types are skipped.
    /// </summary>
    public void AssignEnemyLite( GameObject refObj, GameObject networkObj ) {
        foreach ( EventInterface o in eventsInSequence ) {
            if ( o is EnemyEvent )
                ( o as EnemyEvent ).AssignEnemyLite( refObj, networkObj );
            else if ( o is EventGroup )
                ( o as EventGroup ).AssignEnemyLite( refObj, networkObj );
        }
    }

    public void Activate() {
        if ( !Network.isServer ) {
            return;
        }
        InGameManager.GetInstance().allowAssignPlayer = false;
        if ( overrideCamera ) {
            mainCam = InGameManager.GetInstance().GetCamController( "main" );
            mainCam.SetEventControl( true );
            supportCam = InGameManager.GetInstance().GetCamController( "support" );
            if ( supportCam != null )
                supportCam.SetEventControl( true );
            if ( cameraTarget )
                mainCam.SetPosition( cameraTarget.transform.position, false );
        }

        isActivated = true;
        isCompleted = false;

        index = 0;
        StartCoroutine( ActivateNextDelayEvent() );
    }

    public void Complete() {
        index++;
        // For example, with three events the third completion makes index 3, which ends the
        // sequence.
        if ( index >= eventsInSequence.Length ) {
            isCompleted = true;
            InGameManager.GetInstance().allowAssignPlayer = true;
            if ( overrideCamera ) {
                mainCam = InGameManager.GetInstance().GetCamController( "main" );
                mainCam.SetEventControl( false );
                supportCam = InGameManager.GetInstance().GetCamController( "support" );
                if ( supportCam != null )
                    supportCam.SetEventControl( false );

                mainCam.lockPlayers = true;
                if ( supportCam != null )
                    supportCam.lockPlayers = true;
            }
        } else {
            StartCoroutine( ActivateNextDelayEvent() );
        }
    }

    private IEnumerator ActivateNextDelayEvent() {
        if ( eventsInSequence.Length > 0 && eventsInSequence[index] != null ) {
            // The delayNextEvent pause applies only before a real event; a null slot moves on
            // after a single frame.
            yield return StartCoroutine( GlobalFunction.DelayForSeconds( delayNextEvent ) );
        } else {
            yield return null;
        }

        if ( eventsInSequence.Length > 0 ) {
            if ( eventsInSequence[index] ) {
                // An event already activated elsewhere is not restarted, and the sequence then
                // waits for it to call Complete.
                if ( !eventsInSequence[index].isActivated )
                    eventsInSequence[index].Activate();
            } else {
                // A null slot counts as finished at once and advances to the next slot.
                Complete();
            }
        }
    }
}
