using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class EnemyEvent : ActorEvent
{
	public EnemyLite referenceEnemy;
	
	protected EnemyLite enemy;

	public EnemyEvent()
	{
	}

	public void AssignEnemyLite(GameObject refObj, GameObject networkObj)
	{
		if( refObj.GetInstanceID() == referenceEnemy.gameObject.GetInstanceID() )
		{
			enemy = networkObj.GetComponentInChildren<EnemyLite>();
			actor = enemy;

			foreach(EventInterface _event in childEvents)
			{				
				if(_event is EnemyEvent)
				{
					(_event as EnemyEvent).AssignEnemyLite(refObj, networkObj);
				}
			}
		}
	}

	// Called when an enemy's animation is finish
	new public void OnAnimationEnd( string label, GameObject obj)
	{
		base.OnAnimationEnd( label, obj );
	}

	// Called when an actor is falling from the ground
	new public void OnFall( GameObject obj)
	{
		base.OnFall( obj );
	}

	// Called when an actor touch the ground
	new public void OnLand( GameObject obj)
	{
		base.OnLand( obj );
	}
	
	protected override IEnumerator EventSequence()
	{
		yield return StartCoroutine( InitializeEventEnemy(enemy) );
		yield return StartCoroutine( base.EventSequence() );
	}

	IEnumerator InitializeEventEnemy(EnemyLite enemyLite)
	{
		enemyLite.eventEnemyObjList.Add( this );
		yield return new WaitForEndOfFrame(); // wait until ai controller finish OnEnable() first
	}

	protected override void Release()
	{
		if(enemy)
			enemy.eventEnemyObjList.Remove( this );
	}
}
