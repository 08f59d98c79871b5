/*
 * Runs a one-time element-unlock cutscene when a Player-tagged collider enters the trigger. The
 * server freezes all alive players, unlocks elements and sets their skill level and experience,
 * then plays the unlock effects. Effects reach every peer through two chained RPCs: first the
 * sparkle and logo, then the on-screen notice. When the wait ends, the server restores player
 * control and starts the next event.
 */
using UnityEngine;
using System.Collections;

public class ElementUnlockTrigger : EventInterface
{
	public SwfexPlayer sparkle;
	public SwfexPlayer logo;
	public string sparkleLabel;
	public string logoLabel;
	public tk2dSprite noticeImage;
	public int elementExperience;
	/// <summary>
	/// Scale the notice pops up from and shrinks back to; noticeShowSize is its full size while
	/// shown.
	/// </summary>
	public Vector3 noticeStartSize = new Vector3(0.1f, 0.1f, 1f);
	public Vector3 noticeShowSize = new Vector3(2f, 2f, 1f);
	public float noticeScaleDuration = 0.5f;
	public float noticeDuration = 1f;

	public bool unlockIce = true;
	public bool unlockLightning = true;
	public bool unlockBlackHole = true;
	public bool unlockSelfElement = true;
	public int elementSkillLevel = 1;

	void Awake()
	{
		if(sparkle != null)
		{
			sparkle.Stop();
			sparkle.gameObject.SetActive(false);
		}
		if(logo != null)
		{
			logo.Stop();
			logo.gameObject.SetActive(false);
		}
		// The notice stays hidden until a NetworkDisplayNotice RPC shows it.
		noticeImage.transform.position = Vector3.zero;
		noticeImage.gameObject.SetActive(false);
	}

	void OnTriggerEnter(Collider other)
	{
		if(other.CompareTag("Player"))
		{
			// The flag is set after the first entry even on a client, where Activate returns at
			// once, so later entries never run the cutscene again.
			if(isActivated == false)
				Activate();

			isActivated = true;
		}
	}

	public override void Activate()
	{
		if(Network.isClient)
			return;

		StartCoroutine(ActivateRoutine());
	}

	IEnumerator ActivateRoutine()
	{
		// Snapshot of the players alive at the start; the same array is used to unfreeze them at
		// the end.
		Player[] players = PlayerManager.GetInstance().GetAlivePlayerList().ToArray();
		foreach(Player p in players)
		{
			p.isInvincible = true;
			p.DisableInput(true);
			p.DisableControls(true);
		}

		// Converts the 1-based inspector level to a 0-based index: 5 clamps to 3 and gives 2, and
		// 0 clamps to 1 and gives 0.
		int skillLevel = Mathf.Clamp(elementSkillLevel, 1, 3) - 1;

		foreach(Player p in players)
		{
			if(unlockSelfElement)
			{
				// Character IDs 0, 1 and 2 get Fire, Wind and Earth; any other ID gets no own
				// element.
				if(p.GetCharID() == 0)
				{
					p.ElementUnlock(ElementType.Fire);
					p.UpdateSkillLevelAndExp(ElementType.Fire, skillLevel, elementExperience);	
				}
				else if(p.GetCharID() == 1)
				{
					p.ElementUnlock(ElementType.Wind);
					p.UpdateSkillLevelAndExp(ElementType.Wind, skillLevel, elementExperience);	
				}
				else if(p.GetCharID() == 2)
				{
					p.ElementUnlock(ElementType.Earth);
					p.UpdateSkillLevelAndExp(ElementType.Earth, skillLevel, elementExperience);	
				}			
			}

			if(unlockLightning)
			{
				p.ElementUnlock(ElementType.Lightning);
				p.UpdateSkillLevelAndExp(ElementType.Lightning, skillLevel, elementExperience);	
			}

			if(unlockBlackHole)
			{
				p.ElementUnlock(ElementType.Blackhole);
				p.UpdateSkillLevelAndExp(ElementType.Blackhole, skillLevel, elementExperience);	
			}			

		
			if(unlockIce)
			{
				p.ElementUnlock(ElementType.Ice);
				p.UpdateSkillLevelAndExp(ElementType.Ice, skillLevel, elementExperience);	
			}			
		}

		if(sparkle != null && logo != null)
		{
			Debug.Log("Should call RPC function");			
			GetComponent<NetworkView>().RPC("NetworkDisplayUnlockEffect", RPCMode.All, sparkleLabel, logoLabel);		
			// Waits for the sparkle, then the logo, then the first player's combine animation.
			// This matches the order in which DisplayUnlockEffect plays them, one after another.
			yield return new WaitForSeconds(sparkle.getAnimationTotalDuration(sparkleLabel) + logo.getAnimationTotalDuration(logoLabel) + players[0].GetAnimation().movieClip.getAnimationTotalDuration("SuperCombo_Combine"));
		}
		else
		{
			foreach(Player p in players)
			{
				SwfexPlayer efx = PoolManager.Retrieve("SuperComboEffect").GetComponent<SwfexPlayer>();
				efx.transform.position = p.GetAnimation().transform.position + Vector3.forward;
				efx.PlayFrom("Element_Obtain", 0.0f);
				p.GetAnimation().PlayAnimation("SuperCombo_Combine", false, true, false, false, 0f, 0f);
			}
			// Without sparkle or logo, only the combine animation's length is waited.
			yield return new WaitForSeconds(players[0].GetAnimation().movieClip.getAnimationTotalDuration("SuperCombo_Combine"));
		}


		foreach(Player p in players)
		{
			p.isInvincible = false;
			p.DisableInput(false);
			p.DisableControls(false);
			// Input and controls come back here, and each player returns to Idle from the combine
			// animation.
			p.SetNextState("Idle");
		}
		
		ActivateNextEvent();
	}

	[RPC]
	public void NetworkDisplayUnlockEffect(string sparkleLabel, string logoLabel)
	{
		StartCoroutine(DisplayUnlockEffect(sparkleLabel, logoLabel));
	}

	IEnumerator DisplayUnlockEffect(string sparkleLabel, string logoLabel)
	{
		Debug.Log("Display unlock Effects");
		sparkle.gameObject.SetActive(true);
		logo.gameObject.SetActive(true);

		sparkle.GetComponent<SwfEffectAnimation>().PlayAnimationOnce(sparkleLabel);
		yield return new WaitForSeconds(sparkle.getAnimationTotalDuration(sparkleLabel));
		logo.GetComponent<SwfEffectAnimation>().PlayAnimationOnce(logoLabel);
		yield return new WaitForSeconds(logo.getAnimationTotalDuration(logoLabel));

		// Only the server spawns the effects and sends the notice RPC, so each peer shows the
		// notice once.
		if(Network.isClient == false)
		{
			Player[] players = PlayerManager.GetInstance().GetAlivePlayerList().ToArray();
			foreach(Player p in players)
			{
				SwfexPlayer efx = PoolManager.Retrieve("SuperComboEffect").GetComponent<SwfexPlayer>();
				efx.transform.position = p.GetAnimation().transform.position + Vector3.forward;
				efx.PlayFrom("Element_Obtain", 0.0f);
				p.GetAnimation().PlayAnimation("SuperCombo_Combine", false, true, false, false, 0f, 0f);
			}
			
			GetComponent<NetworkView>().RPC("NetworkDisplayNotice", RPCMode.All);			
		}
	}


	[RPC]
	public void NetworkDisplayNotice()
	{
		StartCoroutine(DisplayNotice());
	}

	IEnumerator DisplayNotice()
	{
		noticeImage.scale = noticeStartSize;
		noticeImage.gameObject.SetActive(true);
		// Yielding the nested coroutine holds the notice until the scale-up finishes.
		yield return StartCoroutine(GlobalFunction.ScaleTo(noticeImage, noticeShowSize, noticeScaleDuration));

		yield return new WaitForSeconds(noticeDuration);

		yield return StartCoroutine(GlobalFunction.ScaleTo(noticeImage, noticeStartSize, noticeScaleDuration));
		// The notice shrinks back to its start size before it is hidden again.
		noticeImage.gameObject.SetActive(false);
	}
}
