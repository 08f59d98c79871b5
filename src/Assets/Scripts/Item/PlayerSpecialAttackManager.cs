/*
 * Runs team special attacks that up to three characters can trigger together in a networked Unity
 * scene. The first StartSpecial call opens a window of waitingTime seconds. Each call records its
 * character ID in executers, in the order the characters joined. ExecuteSpecial then turns that
 * order into a case number, finds the matching players and starts one coroutine per case. The
 * coroutines place pooled SwfexPlayer effects, networked darts and rocks and the shared areaDamage
 * trigger, and they end by calling Reset to reopen the manager. Effects are shown on other peers
 * through RPCs that reuse the same NetworkViewID.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

[Serializable]
public class PlayerSpecialAttackManager : MonoBehaviour
{
	/// <summary>
	/// Seconds between the first StartSpecial call and ExecuteSpecial. Characters that call
	/// StartSpecial within this window join the combo.
	/// </summary>
	public float waitingTime = 1;

    public SwfexPlayer specialEffectPrefab;
	/// <summary>
	/// Pool key read from the prefab in Start. PlayEffectAnimation and the client RPC use it to
	/// fetch effects, and the coroutines send it back to effects whose key was cleared.
	/// </summary>
	private string specialEffectKeyword;
	private Dictionary<string, SwfexPlayer> specialEffect = new Dictionary<string, SwfexPlayer>();

	public AreaDamageTrigger areaDamage;
	public GameObject dustyQiEffect;
	public GameObject foxDart;
	public GameObject deerRock;
	public GameObject dustyQiEffectSmall;
	/// <summary>
	/// Radius, damage, force and angle used only by the Dusty-only case through SendDamage.
	/// </summary>
	public float dustySpecialRange = 30;
	public float dustySpecialDamage = 20;
	public float dustySpecialForce = 50;
	public float dustySpecialAngle = 45;
	public float foxSpecialDamage = 20;
	public float deerSpecialDamage = 20;
	/// <summary>
	/// Dart and rock layout constants: dartCount darts at dartRadius, with dartSet reset rounds of
	/// 0.5 s in HandleCase2. The loops that destroy darts and rocks use dartCount and rockCount, so
	/// those counts must match the arrays being destroyed.
	/// </summary>
	const int dartSet = 4;
	const int dartCount = 8;
	const int rockCount = 4;
	const float dartRadius = 10;
	const float rockRadius = 5;

	/// <summary>
	/// True from the first StartSpecial call until Reset. While it is set, later calls only add
	/// their ID and do not schedule a second ExecuteSpecial.
	/// </summary>
	private bool isActivate = false;
	/// <summary>
	/// Character IDs in joining order, with -1 marking an empty slot. Slot 0 picks the leading
	/// character and slot 1 picks the partner.
	/// </summary>
	int[] executers = new int[3];


    // Use this for initialization
    public void Start ()
	{
		// The prefab must carry a SwfEffectAnimation, because its poolKeyword becomes the key for
		// every special effect this component spawns.
		specialEffectKeyword = specialEffectPrefab.GetComponent<SwfEffectAnimation>().poolKeyword;
		PoolManager.PoolObject(specialEffectKeyword, specialEffectPrefab.gameObject, 1);


		// Clears executers to -1 so that ExecuteSpecial can tell empty slots from character IDs.
		Reset();
    }

	public void OnDestroy()
	{

	}

	/// <summary>
	/// Returns the manager to idle. Every coroutine calls this at its end, so a new special cannot
	/// start until the running one finishes.
	/// </summary>
	void Reset ()
	{
		for (int i = 0; i < 3; i++)
			executers [i] = -1;

		
		isActivate = false;
	}

	public bool IsActivate ()
	{
		return isActivate;
	}

	private void OnSpecialEffectAnimationEnd(string label, int frame)
	{
		switch(label)
		{
		case "DustySuperComboEnter":
			
			break;
		}
	}

	/// <summary>
	/// Only the first call in a window schedules ExecuteSpecial and plays the entry effects. Every
	/// call, the first included, then tries to record charID.
	/// </summary>
	public void StartSpecial (int charID)
	{
		if (!isActivate)
		{
			isActivate = true;
			Invoke("ExecuteSpecial", waitingTime);

			// start effects
			PlayerData[] pc = PlayerManager.GetInstance().GetAllPlayerData();
			// The loops index pc[0] to pc[2], so GetAllPlayerData must return at least three
			// entries.
			for (int i = 0; i < 3; i++)
			{
				if (pc[i].charID == charID)
				{
					Player player = pc[i].playerObject;
                    // Top and bottom entry effects are parented to the animation transform of the
                    // character that opened the window.
                    PlayEffectAnimation("SuperComboTopEnter", player.GetAnimation().transform,
						new Vector3(0, 0, -1));
					PlayEffectAnimation("EFX_SuperComboBtmEnter", player.GetAnimation().transform,
                        new Vector3(0, -2.5f, 0));
				}
			}

		}

		// Puts charID in the first free slot unless it already sits in an earlier slot, so
		// repeated presses by one character are ignored. For example, calls 2, 2, 0 leave {2, 0,
		// -1}.
		for (int i = 0; i < 3; i++)
		{
			if (executers[i] == charID) break;
			else if (executers[i] == -1) {
				executers[i] = charID;
				break;
			}
		}
	}
    /// <summary>
    /// Invoked by name after waitingTime. It maps the join order to a case number: slot 0 alone
    /// gives 1 to 3, a partner in slot 1 gives 4 to 9, and a third entry gives 10 to 12, which only
    /// resets.
    /// </summary>
    public void ExecuteSpecial()
    {
		int caseID = 0;

		// If slot 0 is not 0, 1 or 2, caseID stays 0 and no branch of the final switch runs. If
		// slot 1 is empty or repeats no partner, the solo case number stays.
		switch (executers [0]) {
		case 0:
			caseID = 1;

			switch (executers [1]) {
			case 1:
				caseID = 4;
				// For example, {0, 2, 1} first sets 5 here, and the filled third slot turns it
				// into 10.
				if (executers [2] != -1) caseID = 10;
				break;
			case 2:
				caseID = 5;
				if (executers [2] != -1) caseID = 10;
				break;
			}

			break;
		case 1:
			caseID = 2;

			switch (executers [1]) {
			case 0:
				caseID = 6;
				if (executers [2] != -1) caseID = 11;
				break;
			case 2:
				caseID = 7;
				if (executers [2] != -1) caseID = 11;
				break;
			}
			break;

		case 2:
			caseID = 3;

			switch (executers [1]) {
			case 0:
				caseID = 8;
				if (executers [2] != -1) caseID = 12;
				break;
			case 1:
				caseID = 9;
				if (executers [2] != -1) caseID = 12;
				break;
			}
			break;

		}
		
		Debug.Log ("executing special attack: " + caseID);

		Player dusty = null;
		Player fox = null;
		Player deer = null;
		
		PlayerData[] pc = PlayerManager.GetInstance().GetAllPlayerData();
		// Matches each recorded ID against the player list. ID 0 fills dusty, 1 fills fox and 2
		// fills deer, and the inner break stops at the first matching PlayerData. Characters not
		// in executers stay null.
		for (int i = 0; i < 3; i++)
		{
			for (int j = 0; j < 3; j++)
			{
				if (pc[j].charID == executers[i])
				{
					switch (executers[i])
					{
					case 0: dusty = pc[j].playerObject; break;
					case 1: fox = pc[j].playerObject; break;
					case 2: deer = pc[j].playerObject; break;
					}
					break;
				}
			}
		}

		switch (caseID) {
			case 1: StartCoroutine(HandleCase1(dusty)); break;
			case 2: StartCoroutine(HandleCase2(fox)); break;
			case 3: StartCoroutine(HandleCase3(deer)); break;
			case 4: StartCoroutine(HandleCase4(dusty, fox)); break;
			case 5: StartCoroutine(HandleCase5(dusty, deer)); break;
			case 6: StartCoroutine(HandleCase6(fox, dusty)); break;
			case 7: StartCoroutine(HandleCase7(fox, deer)); break;
			case 8: StartCoroutine(HandleCase8(deer, dusty)); break;
			case 9: StartCoroutine(HandleCase9(deer, fox)); break;

			// With all three characters the combo does nothing but reset.
			case 10: case 11: case 12: Reset(); break;
		}

    }

    // 1. Dusty
    private IEnumerator HandleCase1(Player char1)
    {
		SwfexPlayer efxBack;
        SwfEffectAnimation efxBackEfxAnim;
		// Waits exactly as long as the back intro clip, so the mid loop starts when the intro
		// ends.
		yield return new WaitForSeconds(PlayDustyIntro(char1, out efxBack, out efxBackEfxAnim));
        SwfexPlayer efxFront;
        SwfEffectAnimation efxFrontEfxAnim;
        PlayDustyMid(char1, efxBackEfxAnim, out efxFront, out efxFrontEfxAnim);
        yield return new WaitForSeconds(2);
        // executers[0] is still Dusty's ID here because Reset runs only after the exit clip.
        // Damage is applied from Dusty's position 2 s into the looping phase.
        SendDamage(executers[0], dustySpecialDamage, char1.transform.position, dustySpecialRange, dustySpecialForce, dustySpecialAngle);
        char1.SetNextState("Default");
        // PlayDustyEnd starts the exit clips and returns the back exit duration, so Reset waits
        // until those clips finish.
        yield return new WaitForSeconds(PlayDustyEnd(efxBack, efxBackEfxAnim, efxFrontEfxAnim));
		Reset();
    }

    // 2. Fox
    private IEnumerator HandleCase2(Player char1)
	{
		// Fox special: eight darts spread in the XY plane, are pulled back to Fox four times, and
		// every area hit spawns an explosion.
		char1.PlayAnimation("SuperCombo", true, true, false, false, 0, 0);
		SwfexPlayer efx = PlayEffectAnimation("FoxSuperCombo", char1.GetAnimation().transform,
			new Vector3(0, -2.5f, -1), false, true, true);

		areaDamage.transform.position = char1.transform.position;
		areaDamage.gameObject.SetActive(true);
		areaDamage.Activate();

		// Each hit reported by the area trigger spawns an exploding dart at the target. The
		// listener is removed before deactivation so that later users of areaDamage do not inherit
		// it.
		areaDamage.AddOnHitListener(OnCase2HitEvent);

		float angle = 45;
		List<GameObject> darts = new List<GameObject>();
		for (int i = 0; i < dartCount; i++)
        {
			// The angle steps by 45°, so the 8 darts cover a full circle at radius 10. The Z
			// rotation -i·45+90 turns each dart's local right axis toward its slot, and
			// AddRelativeForce then pushes it along that axis.
			Vector2 vec = GlobalFunction.AngleToVector2(i * angle) * dartRadius;
			Vector3 offset = new Vector3(vec.x, vec.y, 0);
			Quaternion rot = Quaternion.Euler(new Vector3(0, 0, i * -angle + 90));
			GameObject dart = (GameObject)Network.Instantiate(foxDart, char1.transform.position + offset, rot, 0);
			// Interpolation is turned off on the server, where the Rigidbody moves the dart
			// directly.
			if (Network.isServer) dart.GetComponent<NetworkInterpolatedTransform>().enabled = false;
			darts.Add(dart);
			dart.GetComponent<Rigidbody>().AddRelativeForce(Vector3.right * 5000);
			SwfEffectAnimation swfEffect = dart.GetComponentInChildren<SwfEffectAnimation>();
			swfEffect.PlayAnimation("Fox_Dart");
			swfEffect.GetComponent<NetworkView>().RPC("PlayAnimation", RPCMode.Others, "Fox_Dart");
		}

		// Four rounds of 0.5 s each. Every round moves all darts back to Fox while they keep their
		// velocity, so they fly out again, for about 2 s in total.
		for (int i = 0; i < dartSet; i++)
        {
			for (int j = 0; j < dartCount; j++)
				darts[j].transform.position = char1.transform.position;
			yield return new WaitForSeconds(0.5f);
		}

		areaDamage.RemoveOnHitListener(OnCase2HitEvent);
		areaDamage.Deactivate();
		areaDamage.gameObject.SetActive(false);
		for (int i = 0; i < dartCount; i++)
			Network.Destroy(darts[i]);
		darts.Clear();

		SwfEffectAnimation swfEA = efx.GetComponent<SwfEffectAnimation>();
		// PlayEffectAnimation cleared this effect's pool key to keep it looping. The key is
		// restored on all peers before StopAnimation.
		swfEA.GetComponent<NetworkView>().RPC("SetPoolKeyword", RPCMode.All, specialEffectKeyword);
		swfEA.GetComponent<NetworkView>().RPC("StopAnimation", RPCMode.All);
		
		char1.SetNextState("Default");
		Reset();

		yield break;
	}

	private void OnCase2HitEvent(Transform hitTr, DamageData data)
	{
		// With int arguments Random.Range excludes the maximum, so each axis is offset by -1 or 0.
		Vector3 offset = new Vector3(UnityEngine.Random.Range(-1, 1), UnityEngine.Random.Range(-1, 1), UnityEngine.Random.Range(-1, 1));
		GameObject dart = (GameObject)Network.Instantiate(foxDart, hitTr.position + offset, Quaternion.identity, 0);
		if (Network.isServer) dart.GetComponent<NetworkInterpolatedTransform>().enabled = false;
		SwfEffectAnimation swfEffect = dart.GetComponentInChildren<SwfEffectAnimation>();
		swfEffect.PlayAnimation("FoxDart_Explode");
		// The explosion dart removes itself and its parent when its animation ends. The last RPC
		// sends the matching setup to the other peers.
		swfEffect.destroyUponAnimationEnd = true;
        swfEffect.destroyParent = true;
		swfEffect.GetComponent<NetworkView>().RPC("PlayAnimation", RPCMode.Others, "FoxDart_Explode");
		swfEffect.GetComponent<NetworkView>().RPC("NetworkSetupAnim", RPCMode.Others, false, true, true);
	}

    // 3. Deer
    private IEnumerator HandleCase3(Player char1)
    {
		// Deer special: four rock effects around Deer, a camera shake on all peers and 2 s of area
		// damage.
		char1.PlayAnimation("SuperCombo", false, true, false, false, 0, 0);
		yield return new WaitForSeconds(0.3f);

		float angle = 90;
		for (int i = 0; i < 4; i++)
        {
			// The angle steps by 90° at radius 5 in the XZ plane. A rock is mirrored when its
			// offset has x or z below -0.1, that is, the slots on the negative side.
			Vector2 vec = GlobalFunction.AngleToVector2(i * angle) * 5;
			Vector3 offset = new Vector3(vec.x, -2.5f, vec.y);
			PlayEffectAnimation("EFX_Deer_Rock", char1.GetAnimation().transform,
				offset, offset.x < -0.1f || offset.z < -0.1f, false, false);
		}

		char1.GetCamera().GetComponent<NetworkView>().RPC("NetworkCameraShake", RPCMode.All, Vector3.up * 5, 0.5f);
		areaDamage.transform.position = char1.transform.position;
		areaDamage.gameObject.SetActive(true);
		areaDamage.Activate();

		yield return new WaitForSeconds(2);

		
		areaDamage.Deactivate();
		areaDamage.gameObject.SetActive(false);
		char1.SetNextState("Default");
		Reset();
    }

    // 4. Dusty, Fox
    private IEnumerator HandleCase4(Player char1, Player char2)
    {
        SwfexPlayer efxBack;
        SwfEffectAnimation efxBackEfxAnim;
        // Dusty and Fox: Dusty's intro, then Fox joins while Dusty's looping phase runs alongside
        // eight outward darts for 2 s. There is no pull-back rounds here.
        yield return new WaitForSeconds(PlayDustyIntro(char1, out efxBack, out efxBackEfxAnim));
        char2.PlayAnimation("SuperCombo_Combine", true, true, false, false, 0, 0);
        SwfexPlayer efxFront;
        SwfEffectAnimation efxFrontEfxAnim;
        PlayDustyMid(char1, efxBackEfxAnim, out efxFront, out efxFrontEfxAnim);



        areaDamage.transform.position = char1.transform.position;
        areaDamage.gameObject.SetActive(true);
        areaDamage.Activate();

		areaDamage.AddOnHitListener(OnCase2HitEvent);

        float angle = 45;
        List<GameObject> darts = new List<GameObject>();
        for (int i = 0; i < dartCount; i++)
        {
            Vector2 vec = GlobalFunction.AngleToVector2(i * angle) * dartRadius;
            Vector3 offset = new Vector3(vec.x, vec.y, 0);
            Quaternion rot = Quaternion.Euler(new Vector3(0, 0, i * -angle + 90));
            GameObject dart = (GameObject)Network.Instantiate(foxDart, char1.transform.position + offset, rot, 0);
            if (Network.isServer) dart.GetComponent<NetworkInterpolatedTransform>().enabled = false;
            darts.Add(dart);
            dart.GetComponent<Rigidbody>().AddRelativeForce(Vector3.right * 5000);
            SwfEffectAnimation swfEffect = dart.GetComponentInChildren<SwfEffectAnimation>();
            swfEffect.PlayAnimation("DustyFox_Dart");
            swfEffect.GetComponent<NetworkView>().RPC("PlayAnimation", RPCMode.Others, "DustyFox_Dart");
        }
        yield return new WaitForSeconds(2);

		areaDamage.RemoveOnHitListener(OnCase2HitEvent);
		areaDamage.Deactivate();
		areaDamage.gameObject.SetActive(false);
        for (int i = 0; i < dartCount; i++)
            Network.Destroy(darts[i]);

        char1.SetNextState("Default");
        char2.SetNextState("Default");
        // Both characters are released before the exit clip. Reset waits for the clip to finish.
        yield return new WaitForSeconds(PlayDustyEnd(efxBack, efxBackEfxAnim, efxFrontEfxAnim));
		Reset();
	}

    // 5. Dusty, Deer
    private IEnumerator HandleCase5(Player char1, Player char2)
    {
        SwfexPlayer efxBack;
        SwfEffectAnimation efxBackEfxAnim;
        yield return new WaitForSeconds(PlayDustyIntro(char1, out efxBack, out efxBackEfxAnim));
        char2.PlayAnimation("SuperCombo_Combine", true, true, false, false, 0, 0);
        SwfexPlayer efxFront;
        SwfEffectAnimation efxFrontEfxAnim;
        PlayDustyMid(char1, efxBackEfxAnim, out efxFront, out efxFrontEfxAnim);

        // Dusty and Deer: two looping Qi effects start 5 units to each side of Dusty. One is
        // mirrored, and a velocity change sends each outward at 100 units per second.
        SwfexPlayer efxLeft = PlayEffectAnimation("EFX_DustyDeerQi", char1.GetAnimation().transform,
			new Vector3(-5, -2.5f, -1), true, true, true);
        SwfexPlayer efxRight = PlayEffectAnimation("EFX_DustyDeerQi", char1.GetAnimation().transform,
			new Vector3(5, -2.5f, -1), false, true, true);
        efxLeft.GetComponent<Rigidbody>().AddForce(Vector3.left * 100, ForceMode.VelocityChange);
        efxRight.GetComponent<Rigidbody>().AddForce(Vector3.right * 100, ForceMode.VelocityChange);

        areaDamage.transform.position = char1.transform.position;
        areaDamage.gameObject.SetActive(true);
        areaDamage.Activate();

		yield return new WaitForSeconds(0.3f);
		// After 0.3 s, three rock spawns appear on each side at x = ±15, ±30 and ±45, and the left
		// ones are mirrored.
		for (int i = 0; i < 3; i++)
        {
            PlayEffectAnimation("FoxDear_RockSpawn", char1.GetAnimation().transform,
                new Vector3(15 + i * 15, -2.5f, 0));
            PlayEffectAnimation("FoxDear_RockSpawn", char1.GetAnimation().transform,
                new Vector3(-15 + i * -15, -2.5f, 0), true);
		}

        yield return new WaitForSeconds(1);
        
        areaDamage.Deactivate();
		areaDamage.gameObject.SetActive(false);
        char1.SetNextState("Default");
        char2.SetNextState("Default");

		// The Qi effects are stopped in place before the exit clip. Their pool key is then
		// restored and they are stopped on all peers.
		efxLeft.GetComponent<Rigidbody>().velocity = Vector3.zero;
		efxRight.GetComponent<Rigidbody>().velocity = Vector3.zero;
        yield return new WaitForSeconds(PlayDustyEnd(efxBack, efxBackEfxAnim, efxFrontEfxAnim));
        SwfEffectAnimation swfLeft = efxLeft.GetComponent<SwfEffectAnimation>();
        swfLeft.GetComponent<NetworkView>().RPC("SetPoolKeyword", RPCMode.All, specialEffectKeyword);
        swfLeft.GetComponent<NetworkView>().RPC("StopAnimation", RPCMode.All);
        SwfEffectAnimation swfRight = efxRight.GetComponent<SwfEffectAnimation>();
        swfRight.GetComponent<NetworkView>().RPC("SetPoolKeyword", RPCMode.All, specialEffectKeyword);
        swfRight.GetComponent<NetworkView>().RPC("StopAnimation", RPCMode.All);
        Reset();
    }

    // 6. Fox, Dusty
    private IEnumerator HandleCase6(Player char1, Player char2)
    {
        // Fox and Dusty: Fox's animation loops while 32 darts launch one every 0.1 s.
        char1.PlayAnimation("SuperCombo", true, true, false, false, 0, 0);
        char2.PlayAnimation("SuperCombo_Combine", false, true, false, false, 0, 0);

		areaDamage.transform.position = char1.transform.position;
		areaDamage.gameObject.SetActive(true);
		areaDamage.Activate();

		areaDamage.AddOnHitListener(OnCase2HitEvent);

		float angle = 45;
		GameObject[] darts = new GameObject[32];
		for (int i = 0; i < 32; i++)
		{
			// i·45 wraps around, so the 32 darts take the 8 XZ directions four times each. Each
			// dart gets a ground-hit listener that fires once.
			Vector2 vec = GlobalFunction.AngleToVector2(i * angle) * dartRadius;
			Vector3 offset = new Vector3(vec.x, 0, vec.y);
			Quaternion rot = Quaternion.Euler(0, 0, 90);
            darts[i] = (GameObject)Network.Instantiate(foxDart, char1.transform.position + offset, rot, 0);
			if (Network.isServer) darts[i].GetComponent<NetworkInterpolatedTransform>().enabled = false;

			darts[i].GetComponent<Rigidbody>().AddRelativeForce(Vector3.right * 10000);
			SwfEffectAnimation swfEffect = darts[i].GetComponentInChildren<SwfEffectAnimation>();
			swfEffect.PlayAnimation("Fox_Dusty_Dart");
			swfEffect.GetComponent<NetworkView>().RPC("PlayAnimation", RPCMode.Others, "Fox_Dusty_Dart");

			RaycastDetector detector = darts[i].GetComponentInChildren<RaycastDetector>();
			detector.AddDetectionListener(OnDartHitGround);
			detector.ActivateDetection();

			yield return new WaitForSeconds(0.1f);
		}

		// Second pass: each dart is lifted to 20 above Fox, turned to Z -90 and pushed again along
		// its local right at 20000, one every 0.1 s.
		for (int i = 0; i < 32; i++)
        {
			Vector3 pos = darts[i].transform.position;
			pos.y = char1.transform.position.y + 20;
			darts[i].transform.position = pos;

			darts[i].transform.rotation = Quaternion.Euler(0, 0, -90);
			darts[i].GetComponent<Rigidbody>().AddRelativeForce(Vector3.right * 20000);
			yield return new WaitForSeconds(0.1f);
		}

        yield return new WaitForSeconds(1);

		areaDamage.RemoveOnHitListener(OnCase2HitEvent);
		areaDamage.Deactivate();
		areaDamage.gameObject.SetActive(false);

		for (int i = 0; i < 32; i++)
			Network.Destroy(darts[i]);

        char1.SetNextState("Default");
        char2.SetNextState("Default");
        Reset();
    }

	/// <summary>
	/// Removes itself first, so a dart explodes only on its first ground hit. The dart's parent is
	/// straightened, put to sleep and placed 6 above the hit point for the explosion animation.
	/// </summary>
	private void OnDartHitGround(RaycastDetector detector, RaycastHit hitInfo)
	{
		detector.RemoveDetectionListener(OnDartHitGround);
		detector.transform.parent.rotation = Quaternion.identity;
		detector.transform.parent.GetComponent<Rigidbody>().Sleep();

		Vector3 pos = detector.transform.parent.position;
		pos.y = hitInfo.point.y + 6;
		detector.transform.parent.position = pos;

		SwfEffectAnimation swfEffect = detector.transform.parent.GetComponentInChildren<SwfEffectAnimation>();
		swfEffect.PlayAnimation("FoxDustyDart_Explode");
		swfEffect.GetComponent<NetworkView>().RPC("PlayAnimation", RPCMode.Others, "FoxDustyDart_Explode");
	}

    // 7. Fox, Deer
    private IEnumerator HandleCase7(Player char1, Player char2)
    {
		// Fox and Deer: Fox's solo routine runs in parallel and handles Fox's state and its own
		// Reset after about 2 s. This coroutine handles Deer and the rocks.
		StartCoroutine(HandleCase2(char1));
		char2.PlayAnimation("SuperCombo_Combine", false, true, false, false, 0, 0);

		Vector3[] offset;
        // Four rocks at radius 5 with doubled damage, using the offsets as move directions.
        GameObject[] rocks = CreateObjects(deerRock, char1.transform, 5, 4, out offset, 2);

		yield return new WaitForSeconds(1);
        
		float time = 0;
        // For about 1 s every frame moves each rock by its offset × 0.1, that is 0.5 units
        // outward. The total distance depends on how many frames that second holds.
        while (time < 1)
        {
			MoveObjects(rocks, offset, 0.1f);
            yield return new WaitForEndOfFrame();
            time += Time.deltaTime;
        }
        
		for (int i = 0; i < rockCount; i++)
			Network.Destroy(rocks[i]);

        char2.SetNextState("Default");
		Reset();
    }

    // 8. Deer, Dusty
    private IEnumerator HandleCase8(Player char1, Player char2)
    {
        char1.PlayAnimation("SuperCombo", true, true, false, false, 0, 0);
        char2.PlayAnimation("SuperCombo_Combine", false, true, false, false, 0, 0);
        Vector3[] offset;
        GameObject[] rocks = CreateObjects(deerRock, char1.transform, 5, 4, out offset, 2);

        yield return new WaitForSeconds(1);
        // Deer and Dusty: after 1 s a Qi effect attached to Deer appears. Rocks then move outward
        // at offset × 0.05 per frame for about 1 s.
        var effect = CreateDustyQi(dustyQiEffect, char1.transform);
        yield return new WaitForSeconds(1);

        float time = 0;
        while (time < 1)
        {
            MoveObjects(rocks, offset, 0.05f);
            yield return new WaitForEndOfFrame();
            time += Time.deltaTime;
        }

        for (int i = 0; i < rockCount; i++)
            Network.Destroy(rocks[i]);
        
        Network.Destroy(effect);
        
		char1.SetNextState("Default");
        char2.SetNextState("Default");
        Reset();
    }
    
    // 9. Deer, Fox
	private IEnumerator HandleCase9(Player char1, Player char2)
    {
        char1.PlayAnimation("SuperCombo", true, true, false, false, 0, 0);
        char2.PlayAnimation("SuperCombo_Combine", false, true, false, false, 0, 0);
		Vector3[] offset;
        // Deer and Fox: 8 darts at radius 10 and 4 rocks at radius 5, all with doubled damage.
        // Only the darts move, 1 unit up per frame for about 1 s.
        GameObject[] darts = CreateObjects(foxDart, char1.transform, dartRadius, 8, out offset, 2);
		Vector3[] offset2;
		GameObject[] rocks = CreateObjects(deerRock, char1.transform, 5, 4, out offset2, 2);

		yield return new WaitForSeconds(1);
		Vector3 offset3 = new Vector3(0, 1, 0);
		float time = 0;
        while (time < 1)
        {
			MoveObjects(darts, offset3, 1);
            yield return new WaitForEndOfFrame();
            time += Time.deltaTime;
        }
        
		for (int i = 0; i < dartCount; i++)
			Network.Destroy(darts[i]);
		for (int i = 0; i < rockCount; i++)
			Network.Destroy(rocks[i]);

        char1.SetNextState("Default");
        char2.SetNextState("Default");
        Reset();
    }

    /// <summary>
    /// Starts Dusty's animation and the back intro effect. The effect is kept out of the pool so
    /// that it can change clips later. Returns the intro clip length, which callers wait on.
    /// </summary>
    private float PlayDustyIntro(Player dusty, out SwfexPlayer efxBack, out SwfEffectAnimation efxBackEfxAnim)
    {
        dusty.PlayAnimation("SuperCombo", true, true, false, false, 0, 0);
		efxBack = PlayEffectAnimation("DustySuperComboBackEnter", dusty.GetAnimation().transform,
			new Vector3(0, -2.5f, 0), false, false, true);
        efxBackEfxAnim = efxBack.GetComponent<SwfEffectAnimation>();
		return efxBack.getAnimationTotalDuration("DustySuperComboBackEnter");
    }

    /// <summary>
    /// Switches the back effect to its loop on all peers and adds a looping front effect. Callers
    /// must run PlayDustyEnd with these effects afterwards to end them.
    /// </summary>
    private void PlayDustyMid(Player dusty, SwfEffectAnimation efxBackEfxAnim, out SwfexPlayer efxFront, out SwfEffectAnimation efxFrontEfxAnim)
    {
        efxBackEfxAnim.GetComponent<NetworkView>().RPC("PlayAnimation", RPCMode.All, "DustySuperComboBack");
        efxFront = PlayEffectAnimation("EFX_DustySuperComboFront", dusty.GetAnimation().transform,
            new Vector3(0, -2.5f, -1), false, true, true);
        efxFrontEfxAnim = efxFront.GetComponent<SwfEffectAnimation>();

    }

    /// <summary>
    /// Plays both exit clips once and restores their pool key on all peers. Returns the back exit
    /// length so the caller can wait before Reset.
    /// </summary>
    private float PlayDustyEnd(SwfexPlayer efxBack, SwfEffectAnimation efxBackEfxAnim, SwfEffectAnimation efxFrontEfxAnim)
    {
        efxBackEfxAnim.GetComponent<NetworkView>().RPC("PlayAnimationOnce", RPCMode.All, "DustySuperComboBackExit");
        efxBackEfxAnim.GetComponent<NetworkView>().RPC("SetPoolKeyword", RPCMode.All, specialEffectKeyword);
        efxFrontEfxAnim.GetComponent<NetworkView>().RPC("PlayAnimationOnce", RPCMode.All, "EFX_DustySuperComboFrontEnd");
        efxFrontEfxAnim.GetComponent<NetworkView>().RPC("SetPoolKeyword", RPCMode.All, specialEffectKeyword);
        return efxBack.getAnimationTotalDuration("DustySuperComboBackExit");
    }

    private GameObject CreateDustyQi(GameObject prefab, Transform target)
    {
        // Spawned offset (0, 1, 1) from the target and parented to it, so it follows that
        // character.
        GameObject effect = (GameObject)Network.Instantiate(prefab, target.position + new Vector3(0, 1, 1), prefab.transform.rotation, 0);
        effect.transform.parent = target;
        return effect;
    }

    /// <summary>
    /// Spreads count instances evenly on a circle in the XZ plane and returns their offsets, which
    /// callers also use as move directions. 360 / count is integer division: count 8 gives 45°, and
    /// count 7 gives 51°. Any damageScale other than 1 multiplies each instance's DamagingObject
    /// damage, which then requires that component.
    /// </summary>
    private GameObject[] CreateObjects(GameObject prefab, Transform target, float radius, int count, out Vector3[] offset, float damageScale = 1, bool rotate = false)
    {
        float angle = 360 / count;
        GameObject[] instances = new GameObject[count];
        offset = new Vector3[count];

        for (int i = 0; i < count; i++)
        {
            Vector2 vec = GlobalFunction.AngleToVector2(i * angle) * radius;
            offset[i] = new Vector3(vec.x, 0, vec.y);
            Quaternion rot = prefab.transform.rotation;
            if (rotate)
                rot = Quaternion.Euler(rot.eulerAngles + new Vector3(0, 0, i * -angle + 90));
            instances[i] = (GameObject)Network.Instantiate(prefab, target.position + offset[i], rot, 0);
            if (Network.isServer) instances[i].GetComponent<NetworkInterpolatedTransform>().enabled = false;
            if (damageScale != 1)
                instances[i].GetComponent<DamagingObject>().damageData.damage *= damageScale;
        }
        return instances;
    }

    /// <summary>
    /// Same as CreateObjects, but the circle lies in the XY plane.
    /// </summary>
    private GameObject[] CreateObjects2(GameObject prefab, Transform target, float radius, int count, out Vector3[] offset, float damageScale = 1, bool rotate = false)
    {
        float angle = 360 / count;
        GameObject[] instances = new GameObject[count];
        offset = new Vector3[count];

        for (int i = 0; i < count; i++)
        {
            Vector2 vec = GlobalFunction.AngleToVector2(i * angle) * radius;
            offset[i] = new Vector3(vec.x, vec.y, 0);
            Quaternion rot = prefab.transform.rotation;
            if (rotate)
                rot = Quaternion.Euler(rot.eulerAngles + new Vector3(0, 0, i * -angle + 90));
            instances[i] = (GameObject)Network.Instantiate(prefab, target.position + offset[i], rot, 0);
            if (Network.isServer) instances[i].GetComponent<NetworkInterpolatedTransform>().enabled = false;
            if (damageScale != 1)
                instances[i].GetComponent<DamagingObject>().damageData.damage *= damageScale;
        }
        return instances;
    }

    /// <summary>
    /// One step per call. Callers run it once per frame, and objects and direction must have the
    /// same length.
    /// </summary>
    private void MoveObjects(GameObject[] objects, Vector3[] direction, float speed)
    {
        for (int i = 0, objectSize = objects.Length; i < objectSize; i++)
        {
            objects[i].transform.position += direction[i] * speed;
        }
    }

    private void MoveObjects(GameObject[] objects, Vector3 direction, float speed)
	{
		for (int i = 0, objectSize = objects.Length; i < objectSize; i++)
		{
			objects[i].transform.position += direction * speed;
		}
	}

	private void SendDamage(int pID, float damage, Vector3 sourcePos, float range, float force, float angle)
	{
		Collider[] cols = Physics.OverlapSphere(sourcePos, range);
		// A single DamageData is shared by every target in range. Only targets tagged EnemyBodyBox
		// or Attackable get the TakeDamage message.
		DamageData data = new DamageData(sourcePos, damage, force, angle);

		for (int i = 0, size = cols.Length; i < size; i++)
		{
			Collider col = cols[i];
			if (col.CompareTag("EnemyBodyBox") || col.CompareTag("Attackable"))
			{
				data.playerID = pID;
				col.SendMessage("TakeDamage", data);
			}
		}
	}

    /// <summary>
    /// Fetches a pooled effect under a fresh NetworkViewID, places it locally and starts the clip:
    /// looping from frame 0, or jumping to the label and stopping there. The same ID goes to the
    /// other peers so that they fetch the matching object.
    /// </summary>
    private SwfexPlayer PlayEffectAnimation(string label, Transform parent, Vector3 offset, bool flip = false, bool loop = false, bool disableReturnToPool = false)
    {
		NetworkViewID viewId = Network.AllocateViewID();

        SwfexPlayer efx = PoolManager.Retrieve(specialEffectKeyword, viewId).GetComponent<SwfexPlayer>();
		if (disableReturnToPool)
			efx.GetComponent<SwfEffectAnimation>().poolKeyword = String.Empty;

		
		if (parent != null)
			efx.transform.parent = parent;

		efx.transform.localPosition = offset;
		efx.transform.localRotation = Quaternion.identity;

		Vector3 localScale = efx.transform.localScale;
		// Only the sign of the X scale changes, so the effect's size is kept while it is mirrored.
		localScale.x = flip ? -Mathf.Abs(localScale.x) : Mathf.Abs(localScale.x);
		efx.transform.localScale = localScale;

        if (loop)
			efx.PlayFrom(label, 0);
		else
			efx.gotoAndStop(label);

		// Clients place the effect by world position without a parent, so every ancestor with a
		// negative X scale toggles flip. The result is the net mirroring. For example, flip false
		// under one mirrored ancestor sends true.
		while (parent != null)
        {
			if (parent.localScale.x < -0.1f)
				flip = !flip;
			parent = parent.parent;
        }
		GetComponent<NetworkView>().RPC("PlayEffectAnimationClient", RPCMode.Others, label, efx.transform.position, viewId, flip, loop, disableReturnToPool);
		return efx;
    }

	/// <summary>
	/// Client side of PlayEffectAnimation. It uses the same pool key and view ID and the sender's
	/// world position and net flip, and does no parenting.
	/// </summary>
	[RPC]
    private void PlayEffectAnimationClient(string label, Vector3 pos, NetworkViewID viewId, bool flip, bool loop, bool disableReturnToPool)
    {
		SwfexPlayer efx = PoolManager.Retrieve(specialEffectKeyword, viewId).GetComponent<SwfexPlayer>();
		if (disableReturnToPool)
			efx.GetComponent<SwfEffectAnimation>().poolKeyword = String.Empty;
        
        efx.transform.position = pos;
		efx.transform.localRotation = Quaternion.identity;

		Vector3 localScale = efx.transform.localScale;
		localScale.x = flip ? -Mathf.Abs(localScale.x) : Mathf.Abs(localScale.x);
		efx.transform.localScale = localScale;

		if (loop)
			efx.PlayFrom(label, 0);
		else
			efx.gotoAndStop(label);
	}

}
