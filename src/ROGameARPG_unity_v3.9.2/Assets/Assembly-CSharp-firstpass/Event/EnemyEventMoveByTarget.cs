/*
 * An EnemyEvent with an empty Start and no behavior of its own.
 */
using UnityEngine;

public class EnemyEventMoveByTarget : EnemyEvent 
{	
	public EnemyEventMoveByTarget()
	{
	}
	
	void Start()
	{
	}
}
