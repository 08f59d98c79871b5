/*
 * On the first Player-tagged collider that enters, disables its own collider and activates every
 * listed EventManager not already active; the flag and the disabled collider keep it from firing
 * again.
 */
using UnityEngine;
public class EventManagerTrigger : MonoBehaviour {

    public EventManager[] eventManagers;

    public bool isActivated = false;

    void OnTriggerEnter( Collider other ) {
        if ( other.CompareTag( "Player" ) && !isActivated ) {
            isActivated = true;
            GetComponent<Collider>().enabled = false;
            foreach ( EventManager em in eventManagers ) {
                if ( !em.isActivated )
                    em.Activate();
            }
        }
    }

    protected void OnDrawGizmos() {

    }
}
