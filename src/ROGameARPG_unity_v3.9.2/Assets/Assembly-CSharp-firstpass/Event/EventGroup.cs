/*
 * Runs the other EventInterface components on its own GameObject one at a time, in the order
 * GetComponents returns them. OnEnable collects them, skipping groups, and points each one back to
 * this group. Activate waits delayEventSecond, then StartFirstEvent activates index 0. Each
 * Complete call moves to the next child. After the last one, the group reports to its EventManager
 * or, without one, re-enables player assignment and marks itself completed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EventGroup : EventInterface
{
	private List<EventInterface> attachedEvents;
	private int countLeft; 
    int index;
	
	public EventGroup()
	{
		
	}

	void OnEnable()
	{
		if(attachedEvents == null)
			attachedEvents = new List<EventInterface>();
		else
			attachedEvents.Clear();

		EventInterface[] _attachedEvents = GetComponents<EventInterface>();
		for(int i=0; i < _attachedEvents.Length; i++)
		{
			if(!(_attachedEvents[i] is EventGroup)){
				_attachedEvents[i].EventGroup = this;
				attachedEvents.Add( _attachedEvents[i] );
			}
		}

		// One count per child, decremented by each Complete call.
		countLeft = attachedEvents.Count;
	}

	public void AssignEnemyLite(GameObject refObj, GameObject networkObj)
	{
		EventInterface[] _attachedEvents = GetComponents<EventInterface>();
		for(int i=0; i < _attachedEvents.Length; i++)
		{
			if(_attachedEvents[i] is EnemyEvent)
			{
				(_attachedEvents[i] as EnemyEvent).AssignEnemyLite(refObj, networkObj);
			}
		}
	}
	
	public override void Activate()
	{		
		if(!Network.isServer)
			return;

		if(this.EventManager == null){
			// A group without a manager blocks player assignment until it completes.
			InGameManager.GetInstance().allowAssignPlayer = false;
		}
		
		Invoke("StartFirstEvent", delayEventSecond);
	}
	
	public void Complete()
	{
		countLeft--;
        index++;

        // The group finishes only when both the index and the remaining count show that every
        // child is done.
        if (index >= attachedEvents.Count)
        {
		    if(countLeft <= 0) // everything has been completed
		    {
		    	if(this.EventManager)
		    		this.EventManager.Complete();
		    	else
		    	{
		    	    InGameManager.GetInstance().allowAssignPlayer = true;
			        isCompleted = true;
		    	}
			}
        }
        else
        {
            StartCoroutine(ActivateNextDelayEvent());
        }
	}
	
	void StartFirstEvent()
	{
        isActivated = true;

        index = 0;
        StartCoroutine(ActivateNextDelayEvent());
	}

    IEnumerator ActivateNextDelayEvent()
    { 
        if (attachedEvents.Count > 0)
        {
            // A child that is null or already activated is completed at once, so the group moves
            // past it without waiting.
            if (attachedEvents[index])
            {
               
                if (!attachedEvents[index].isActivated)
                {
                    attachedEvents[index].Activate();                                       
                }
                else
                {
                    Complete();
                }
            }
            else
            {
                Complete();
            }
        }

        yield return null;
    }
}
