/*
 * On the first Player-tagged entry, activates each listed event not yet activated; only
 * isActivated blocks re-firing, since the collider stays enabled.
 */
using UnityEngine;
public class EventTrigger : MonoBehaviour {

    public EventInterface[] events;

    public bool isActivated = false;

    void OnTriggerEnter( Collider other ) {
        if ( other.CompareTag( "Player" ) && !isActivated ) {
            isActivated = true;
            foreach ( EventInterface eventInterface in events ) {
                if ( !eventInterface.isActivated )
                    eventInterface.Activate();
            }
        }
    }
}
