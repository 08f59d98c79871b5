/*
 * Base for scripted events: subclasses override Activate, and when they finish they call
 * ActivateNextEvent. After one frame it activates any child events not yet activated, calls
 * Release, then reports completion upward.
 */
using UnityEngine;
using System.Collections;
public class EventInterface : MonoBehaviour {

    private EventManager _eventManager;
    [HideInInspector]
    public EventManager EventManager { get { return _eventManager; } set { _eventManager = value; } }

    private EventGroup _eventGroup;
    [HideInInspector]
    public EventGroup EventGroup { get { return _eventGroup; } set { _eventGroup = value; } }

    public float delayEventSecond = 0f;

    public EventInterface[] childEvents = new EventInterface[0];

    public bool isActivated = false;

    protected bool isCompleted = false;

    /// <summary>
    /// Empty by default; subclasses set isActivated and start their work here.
    /// </summary>
    public virtual void Activate() {

    }

    public virtual void ActivateNextEvent() {
        StartCoroutine( ActivateNextDelayEvent() );
    }

    private IEnumerator ActivateNextDelayEvent() {
        yield return null;
        foreach ( EventInterface childEvent in childEvents ) {
            if ( childEvent != null && !childEvent.isActivated )
                childEvent.Activate();
        }
        Release();

        // Completion goes to the owning EventManager if one has assigned itself, otherwise to an
        // EventGroup; a standalone event only restores player assignment.
        if ( EventManager )
            EventManager.Complete();
        else if ( EventGroup )
            EventGroup.Complete();
        else //if event never used within a manager
            InGameManager.GetInstance().allowAssignPlayer = true;
    }

    protected virtual void Release() {

    }

    public virtual bool HasCompleted() {
        return isCompleted;
    }
}
