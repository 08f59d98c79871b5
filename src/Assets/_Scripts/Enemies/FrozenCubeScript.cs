/*
 * Loops the Frozen animation from Start; SetFreezeDuration stores the delay and runs the base
 * delayed playback, after which the cube detaches from its parent and plays a sound.
 */
using UnityEngine;
using System.Collections;

class IceCubeScript : EffectPlayer
{
	// Use this for initialization
	override protected void Start () {
		base.Start();
		animationController.PlayAnimationLocal("Frozen", true, true, false, false, 0, 0);
	}
	
	public void SetFreezeDuration(float duration){
		delayDuration = duration;
		StartCoroutine(DelayedPlayAnimation());
	}
	
	public override IEnumerator DelayedPlayAnimation(){
		
		yield return StartCoroutine(base.DelayedPlayAnimation());
		
		// Play success freeze effect
		transform.parent = null;
		if (audioList){ audioList.PlaySFX(AUDIO_ENUM.NO_AUDIO_ENUM); }
	}
}
