/*
 * An ice effect that plays its first clip on Start. Each time a label other than destroyLabel
 * ends, it detaches from its parent and plays the next entry of cascadeAnimLabel, after a delay
 * shortened by the first clip's length.
 */
using UnityEngine;
using System.Collections;

public class IceFreezeScript : EffectPlayer
{
	public string[] cascadeAnimLabel = {"END_OF_FRAME"};
	private int cascadeIndex = -1;
	
	// Use this for initialization
	override protected void Start () {
		base.Start();
		cascadeIndex = -1;
		animationController.PlayAnimationLocal(animLabel, loop, true, !loop, false, 0, 0);
	}
	
	public void SetFreezeDuration(float duration){
		delayDuration = duration;
	}
	
	// Callback function for detect animation label end//
	public override void OnAnimationEnd(string label, int frame){
		base.OnAnimationEnd(label, frame);
		
		if (destroyLabel != label){
			AnimationEndFlag = false;
			transform.parent = null;
			// cascadeIndex starts at -1, so the first end moves it to entry 0; once it passes the
			// last entry, no more clips start.
			cascadeIndex++;
			if (cascadeAnimLabel.Length > cascadeIndex){
				StartCoroutine(CascadePlayAnimation());
			}
		}
	}
	
	private IEnumerator CascadePlayAnimation(){
		// Delay the cacade animation play for a while
		if (delayDuration > 0){
			float animtime = animationController.GetComponent<SwfexPlayer>().getAnimationDuration(animLabel, -1);
			// For example, a 3 s freeze with a 1 s first clip waits 2 s, while a clip longer than
			// the freeze waits 0.
			float actualDelay = delayDuration - animtime;
			if(actualDelay < 0.0f){ actualDelay = 0.0f; }
			yield return new WaitForSeconds(actualDelay);
		}
			
		yield return null;
		
		AnimationEndFlag = false;
		
		if (playLocally){
			animationController.PlayAnimationLocal(cascadeAnimLabel[cascadeIndex], loop, true, !loop, false, 0, 0);
		}
		else
		{
			animationController.PlayAnimation(cascadeAnimLabel[cascadeIndex], loop, true, !loop, false, 0, 0);
		}
	}

}
