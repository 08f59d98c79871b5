/*
 * Plays one animation label on an AnimationController, either when the object starts or later
 * through DelayedPlayAnimation. It removes the object when the controller reports the end of
 * destroyLabel. The end listener is registered only while the object is enabled; it sets
 * AnimationEndFlag, which WaitForAnimationEnd polls each frame. If the controller has not
 * initialised yet, playback retries every frame until it has. A playLocally effect is removed with
 * a local Destroy; any other is removed with Network.Destroy, and only by the server or a game
 * without network.
 */
using UnityEngine;
using System.Collections;

public class EffectPlayer : MonoBehaviour
{
	public AnimationController animationController;
	public string animLabel;
	public bool loop = false;
	public float delayDuration = 0f;
	public string destroyLabel;
	public bool playLocally = false;
	public bool AnimationEndFlag = false;
	public AudioListPlayer audioList;

	/// <summary>
	/// Set by DelayedPlayAnimation so that Start does not start the same label a second time.
	/// </summary>
	private bool delayedPlayRequested = false;

	void Awake()
	{
		if (!animationController)
			animationController = GetComponentInChildren<AnimationController>();
	}

	protected virtual void Start()
	{
		if (!audioList)
			audioList = GetComponent<AudioListPlayer>();

		// an effect asked to play later (DelayedPlayAnimation) does not start on its own
		if (delayedPlayRequested)
			return;

		AnimationEndFlag = false;
		PlayEffectAnimation(animLabel);
	}

	protected virtual void OnEnable()
	{
		if (!animationController)
			return;
		if (!animationController.movieClip)
			animationController.movieClip = animationController.GetComponent<SwfexPlayer>();
		animationController.AddOnLabelEndListener(OnAnimationEnd);
	}

	protected virtual void OnDisable()
	{
		if (animationController)
			animationController.RemoveOnLabelEndListener(OnAnimationEnd);
	}

	public virtual void OnAnimationEnd(string label, int frame)
	{
		AnimationEndFlag = true;

		if (!string.IsNullOrEmpty(destroyLabel) && label == destroyLabel)
			DestroyEffect();
	}

	public virtual IEnumerator DelayedPlayAnimation()
	{
		// This blocks Start's own play only if the coroutine begins before Start runs, for example
		// right after instantiation.
		delayedPlayRequested = true;
		AnimationEndFlag = false;

		if (delayDuration > 0)
			yield return new WaitForSeconds(delayDuration);

		AnimationEndFlag = false;
		PlayEffectAnimation(animLabel);
	}

	public IEnumerator WaitForAnimationEnd()
	{
		while (!AnimationEndFlag)
			yield return null;
	}

	protected void PlayEffectAnimation(string label)
	{
		if (!animationController || string.IsNullOrEmpty(label))
			return;

		// a controller on a child may not have read its labels yet
		if (!animationController._initialised)
		{
			// Retries every frame while the controller exists; if the controller is destroyed, the
			// retry runs once more and returns.
			StartCoroutine(PlayWhenReady(label));
			return;
		}

		if (playLocally)
			animationController.PlayAnimationLocal(label, loop, true, !loop, false, 0, 0);
		else
			animationController.PlayAnimation(label, loop, true, !loop, false, 0, 0);
	}

	private IEnumerator PlayWhenReady(string label)
	{
		while (animationController && !animationController._initialised)
			yield return null;
		PlayEffectAnimation(label);
	}

	protected void DestroyEffect()
	{
		// A client never removes a networked effect; the server's Network.Destroy removes it on
		// every peer.
		if (playLocally)
			Destroy(gameObject);
		else if (!Network.isClient)
			Network.Destroy(gameObject);
	}
}
