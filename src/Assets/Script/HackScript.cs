/*
 * Debug cheats driven by keys set in the inspector. Each frame, Update checks three KeyCodes and,
 * on a press, runs a method that finds objects by tag and changes their health. The enemy cheat
 * sets healthPoint to 1 on visible EnemyLite objects and spawns StuffToKillEnemy at each one. The
 * player cheats act on every Player-tagged object except the one named DustyPlayer: one sets
 * healthPoint to 99999, the other sets it to 1 and spawns StuffToKillDusty. The object arrays are
 * fetched again on every call, so objects created later are included.
 */
using UnityEngine;

public class HackScript : MonoBehaviour {
	
	private GameObject[] player;
    private GameObject[] enemies;
	
	public GameObject StuffToKillDusty;
    public GameObject StuffToKillEnemy;
	public KeyCode KillDusty;
    public KeyCode KillEnemies;
	public KeyCode DustyRecoverFullHP;
	
	void Start () {

	}

    public void EnemiesDiePls()
    {
        //Find and kill All enemies
        enemies = GameObject.FindGameObjectsWithTag("Enemy");

        foreach (GameObject enemyObject in enemies)
        {
            MeshRenderer enemyMesh = enemyObject.GetComponentInChildren<MeshRenderer>();

            // isVisible is true only while some camera renders this mesh, so off-screen enemies
            // are skipped.
            if (enemyMesh.GetComponent<Renderer>().isVisible)
            {
                EnemyLite enemy = enemyObject.GetComponent<EnemyLite>();
                if (enemy)
                {
                    Debug.Log(enemyObject.gameObject.name + " Die!");
                    enemy.healthPoint = 1;
                    Instantiate(StuffToKillEnemy, enemyObject.gameObject.transform.position, Quaternion.identity);
                }
            }
        }
    }

	public void HealthUp()
	{
		
		player = GameObject.FindGameObjectsWithTag("Player");
		
		foreach ( GameObject dustyCharacter in player )
		{
		 	Player dusty = dustyCharacter.GetComponent<Player>(); 
			if(dusty.name != "DustyPlayer")
			{
				dusty.healthPoint = 99999; //set all support's health = by a lot
				Debug.Log("Attempt to set player health to : " + dusty.healthPoint);
			}
		}
	}
	
	public void DiePls()
	{
		//Find and kill All player
		player = GameObject.FindGameObjectsWithTag("Player");
	
		foreach ( GameObject dustyCharacter in player )
		{
			Debug.Log(dustyCharacter.gameObject.name + " Die!");
			if(dustyCharacter.gameObject.name != "DustyPlayer")
			{
				Player dusty = dustyCharacter.GetComponent<Player>(); 
				dusty.healthPoint = 1;	
				Instantiate(StuffToKillDusty, dustyCharacter.gameObject.transform.position, Quaternion.identity);
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
        if (Input.GetKeyDown(KillDusty))
        {
            DiePls();
        }
        if (Input.GetKeyDown(KillEnemies))
        {
            EnemiesDiePls();
        }
        if (Input.GetKeyDown(DustyRecoverFullHP))
        {
            HealthUp();
        }
	}
}
