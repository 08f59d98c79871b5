/// <summary>
/// An EnemyEvent with an empty Start and no behavior of its own.
/// </summary>
public class EnemyEventMoveByDistance : EnemyEvent 
{
	public EnemyEventMoveByDistance()
	{
	}
	
	void Start()
	{
	}
}
