/*
 * Makes this object follow another without parenting: each frame it adds the mount's position
 * change since the last frame, keeping its own offset but not following rotation.
 */
using UnityEngine;

public class MountSetting : MonoBehaviour {

    public Transform mountTo;

    protected Vector3 positionLastMount;
    protected Vector3 displacementFromMount;

    void Start() {
        if ( mountTo ) {
            positionLastMount = mountTo.transform.position;
        }
    }

    void Update() {
        if ( mountTo ) {
            displacementFromMount = mountTo.transform.position - positionLastMount;
            transform.position += displacementFromMount;
            positionLastMount = mountTo.transform.position;
        }
    }
}
