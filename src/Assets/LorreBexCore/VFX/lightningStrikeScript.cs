/*
 * Plays animLabel at start, then each time a label other than destroyLabel ends, detaches from its
 * parent and plays the next entry of cascadeAnimLabel. cascadeIndex starts at -1, so the first
 * finished animation moves it to 0, and once it passes the list's end nothing more is played.
 * Before each cascade step it waits delayDuration minus the length of animLabel, floored at 0: a
 * duration of 1.5 with a 0.4 animation waits 1.1.
 */
using System.Collections;

using System.Collections.Generic;

using UnityEngine;

public class lightningStrikeScript : EffectPlayer
{
    public string[] cascadeAnimLabel = new string[] {"END_OF_FRAME" };

    private int cascadeIndex = -1;

	// Use this for initialization
	void Start ()
    {
        base.Start();

        cascadeIndex = -1;

        // Play the initial strike first
        animationController.PlayAnimationLocal(animLabel, loop, true, !loop, false, 0, 0);
	}

    public void SetStrikeDuration(float duration)
    {
        delayDuration = duration;
    }

    public override void OnAnimationEnd(string label, int frame)
    {
        base.OnAnimationEnd(label, frame);

        if (destroyLabel != label)
        {
            AnimationEndFlag = false;        
            // Detaching keeps the strike at its world position however the former parent moves.
            transform.parent = null;

            cascadeIndex++;

            if (cascadeAnimLabel.Length > cascadeIndex)
            {
                StartCoroutine(CascadePlayAnimation());
            }
        }
    }

    IEnumerator CascadePlayAnimation()
    {
        if (delayDuration > 0)
        {
            float animtime = animationController.GetComponent<SwfexPlayer>().getAnimationDuration(animLabel, -1);
            float actualDelay = delayDuration - animtime;

            if (actualDelay < 0)
            {
                actualDelay = 0;
            }

            yield return new WaitForSeconds(actualDelay);
        }

        // Waits at least one frame even when no delay applies.
        yield return null;

        // Play the next strike
        AnimationEndFlag = false;        

        // playLocally picks a local-only play or the networked PlayAnimation.
        if (playLocally)
        {
            animationController.PlayAnimationLocal(cascadeAnimLabel[cascadeIndex], loop, true, !loop, false, 0, 0);
        }
        else
        {
            animationController.PlayAnimation(cascadeAnimLabel[cascadeIndex], loop, true, !loop, false, 0, 0);
        }
    }
}
