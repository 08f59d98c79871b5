/*
 * Passes a spawned enemy to each top-level event in the sequence. EnemyEvents and EventGroups
 * forward it to their nested events, and other events are ignored.
 */
using UnityEngine;
 
public class EnemyEventManager : EventManager 
{	
	public EnemyEventManager()
	{
	}

	public void AssignEnemyLite(GameObject refObj, GameObject networkObj)
	{
		foreach(EventInterface _event in eventsInSequence)
		{
			if(_event is EnemyEvent)
			{
				(_event as EnemyEvent).AssignEnemyLite(refObj, networkObj);
			}
			else if(_event is EventGroup)
			{
				(_event as EventGroup).AssignEnemyLite(refObj, networkObj);
			}
		}
	}
}
