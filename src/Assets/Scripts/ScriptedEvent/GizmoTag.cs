/*
 * Removes this component as soon as the scene starts.
 */
using UnityEngine;
public class GizmoTag : MonoBehaviour {

    void Start() {
        Destroy( this );
    }

    protected void OnDrawGizmos() {

    }

}
