/*
 * Runs a scripted summon sequence for a player. CallSummon starts the SummonMateria coroutine only
 * when none is running, and isSummonActive stays set for the whole sequence. The coroutine
 * switches on this object's camera and freezes game time. It then plays the player's enter
 * animation and the chosen summon's animation, timing both in unscaled time. After that it
 * restores time, damages and stuns nearby enemies, waits out the exit animation, and returns
 * input, visuals and the camera to normal. Start publishes the instance, so GetInstance returns
 * null until Start has run.
 */
using UnityEngine;
using System.Collections;

public class SummonManager : MonoBehaviour {

	private bool isSummonActive;

	/// <summary>
	/// Filled from the first two SummonPrefabs in Start; charid indexes this array and clip, so it
	/// must be 0 or 1.
	/// </summary>
	private AnimationController[] summons = new AnimationController[2];
	public AnimationController[] SummonPrefabs;
	public AudioClip[] clip;

	private static SummonManager instance;
	
	public static SummonManager GetInstance(){
		return instance;
	}
	// Use this for initialization
	void Start () {
		instance = this;
		summons[0] = SummonPrefabs[0];
		summons[1] = SummonPrefabs[1];

	}
	
	public bool CallSummon(int charid, Player player){
		if (isSummonActive == false) {
			StartCoroutine(SummonMateria(charid, player));
			return true;
		} else {
			return false;
		}
	}
	
	IEnumerator SummonMateria(int charid, Player player){
		isSummonActive = true;
		// Requires a Camera component on the same GameObject; it is enabled only for the sequence.
		GetComponent<Camera>().enabled = true;
		player.PlayAnimation("SummonEnterA",false,true,true);
		float framelen = player.swfAnimation.FrameLength("SummonEnterA");
		player.DisableInput(true);
		
		// timeScale 0 freezes scaled gameplay while the summon plays.
		Time.timeScale = 0;
		float timer = 0;
		while(timer < framelen){
			// Unscaled time is needed here because Time.deltaTime stays 0 while timeScale is 0, so
			// a scaled timer would never reach framelen.
			timer += Time.unscaledDeltaTime;
			yield return new WaitForEndOfFrame();
		}
		player.PlayAnimation("Summon", true, true, true);
		summons[charid].gameObject.GetComponent<MeshRenderer>().enabled = true;
		summons[charid].PlayAnimation("Summon", false, true, true);
		framelen = summons[charid].FrameLength("Summon");
		timer = 0;
		SoundManager.PlayAudio(clip[charid],transform.position);
		while(timer < framelen){
			timer += Time.unscaledDeltaTime;
			yield return new WaitForEndOfFrame();
		}
		Time.timeScale = 1;
		
		framelen = player.swfAnimation.FrameLength("SummonExitA");
		player.PlayAnimation("SummonExitA",false,true,true);
		int elementtype;
		// charid 0 maps to element type 1; any other charid maps to 2.
		if(charid == 0){
			elementtype = 1;
		}
		else
		{
			elementtype = 2;
		}
		
		foreach (GameObject enemyObj in GameObject.FindGameObjectsWithTag("Enemy")) {
			// Only enemies within 100 units of the player along x are hit, regardless of y or z;
			// tagged enemies without EnemyLite are skipped.
			if(Mathf.Abs(enemyObj.transform.position.x - player.transform.position.x)<100)
			{
				EnemyLite enemytypes = enemyObj.GetComponent<EnemyLite>();
				if (enemytypes != null) {
					enemytypes.TakeDamage(-1, 120.0f, enemytypes.transform.position, 30.0f, 90.0f, true,0,elementtype,1,false,4,0);
					enemytypes.forcedstun=true;
				}
			}
		}
		framelen = player.swfAnimation.FrameLength("SummonExitA");
		
		// WaitForSeconds uses scaled time, which is why timeScale is restored to 1 before this
		// wait.
		yield return new WaitForSeconds(framelen);
		
		

		player.DisableInput(false);
		player.PlayAnimation("Idle", true, true, true);
		summons[charid].gameObject.GetComponent<MeshRenderer>().enabled = false;
		GetComponent<Camera>().enabled = false;
		isSummonActive = false;

		yield return null;

	}
	

}
