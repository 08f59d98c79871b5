/*
 * When a player enters, plays a labelled animation on the linked swf player across the network. It
 * freezes every alive player for the length of the animation, then sets each one back to Idle and
 * activates the next event. Awake stops and hides the swf player so it only shows on activation.
 */
using UnityEngine;
using System.Collections;

public class SwfexPlayerTrigger : EventInterface
{
	public SwfexPlayer swf;
	public string swfLabel;
	public int eventEndFrameNo = -1; /// will be played till the eventEndFrameNo, -1 means playing until the last frame
	public Vector3 offset = Vector3.zero;
	
	void Awake()
	{
		swf.Stop();
		swf.gameObject.SetActive(false);
	}
	
	// Use this for initialization
	void Start () {
	}
	
	void OnTriggerEnter (Collider other)
	{
		if (isActivated || Network.isClient)
			return;
		
		if (other.CompareTag("Player"))
		{
			Activate();
		}
	}
	
	public override void Activate()
	{
		isActivated = true;
		StartCoroutine(ActivateRoutine());
	}
	
	IEnumerator ActivateRoutine()
	{
		// The player list is copied once, so the same players that were frozen here are later
		// re-enabled.
		Player[] players = PlayerManager.GetInstance().GetAlivePlayerList().ToArray();
		foreach (Player p in players)
		{
			p.DisableControls(true);
		}
		
		swf.gameObject.SetActive(true);
		
		SwfEffectAnimation sea = swf.GetComponent<SwfEffectAnimation>();
		// With an empty poolKeyword, the effect is set to destroy itself, rather than hide, when
		// its animation ends.
		if (sea && sea.poolKeyword.Length == 0)
		{
			sea.destroyUponAnimationEnd = true;
			sea.hiddenUponAnimationEnd = false;
		}
		
		swf.GetComponent<NetworkView>().RPC("PlayAnimationOnce", RPCMode.All, swfLabel);
		
		float waitInSeconds = this.swf.getAnimationDuration(swfLabel, eventEndFrameNo);
		
		yield return new WaitForSeconds(waitInSeconds);
		isCompleted = true;
		
		foreach (Player p in players)
		{
			p.DisableControls(false);
			p.SetNextState("Idle");
		}
		
		ActivateNextEvent();
	}
}
