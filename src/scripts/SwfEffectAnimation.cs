/*
 * Drives a visual effect through a SwfexPlayer or, when none is assigned, through a
 * tk2dSpriteAnimator, and reacts when an animation finishes. Both end callbacks funnel into
 * OnAnimationEnd, which first notifies listeners and then returns the object to the pool, hides it
 * or destroys it over the network. The RPCs let peers play, stop and configure the effect.
 */
using UnityEngine;

public class SwfEffectAnimation : MonoBehaviour
{
	public SwfexPlayer swfex;
	public tk2dSpriteAnimator swf;

	public bool hiddenUponAnimationEnd = false;
	public bool destroyUponAnimationEnd = false;
	public bool destroyParent = false;

	public string poolKeyword;

	public delegate void OnLabelEndDelegate(string label, int frame);
	public event OnLabelEndDelegate OnLabelEndEvent;

	void Start()
	{
		if (swfex != null)
		{
			// Exactly one backend is subscribed, and OnDestroy unsubscribes the same one.
			swfex.AddOnLabelEndListener(OnAnimationEnd);
		}
		else
		{
			swf.AnimationCompleted += OnAnimationEndTk2d;
		}
	}

		void OnDestroy() 
		{
			if (swfex != null)
			{
				swfex.RemoveOnLabelEndListener(OnAnimationEnd);
			}
			else
			{
				swf.AnimationCompleted -= OnAnimationEndTk2d;
			}
		}

	public void AddOnLabelEndListener(OnLabelEndDelegate listener)
	{
		if(listener != null)
		{
			OnLabelEndEvent += listener;
		}
	}

	public void RemoveOnLabelEndListener(OnLabelEndDelegate listener)
	{
		if (listener != null)
		{
			OnLabelEndEvent -= listener;
		}
	}

	private void OnAnimationEndTk2d(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
	{
		// tk2d reports no frame number here, so -1 is passed on.
		OnAnimationEnd(clip.name, -1);
	}

	private void OnAnimationEnd(string label, int frame)
	{
		if (OnLabelEndEvent != null)
		{
			OnLabelEndEvent(label, frame);
		}

		// When PoolManager.Store accepts the object, the colour tint is reset and listeners are
		// cleared so the pooled object starts fresh; the hide and destroy flags are skipped in
		// that case.
		if (poolKeyword != string.Empty && PoolManager.Store(poolKeyword, gameObject))
		{
			SwfexPlayer player = gameObject.GetComponent<SwfexPlayer>();
			if (player != null) { player.colorTransform = Color.white; }
			OnLabelEndEvent = null; // Since it's deleted from delegate, it's safe to just "null" it in this context.
		}
		else
		{
			if (hiddenUponAnimationEnd) { gameObject.SetActive(false); }
			if (destroyUponAnimationEnd)
			{
				OnLabelEndEvent = null;
				// Destroys over the network, taking the parent object instead when destroyParent
				// is set.
				if (destroyParent) { Network.Destroy(gameObject.transform.parent.gameObject); }
				else { Network.Destroy(gameObject); }
			}
		}
		
		
	}

	#region RPCs
	[RPC]
	public void PlayAnimation(string label)
	{
		if (swfex != null)
		{
			swfex.PlayFrom(label);
		}
		else
		{
			swf.PlayFrom(label);
		}
	}

	[RPC]
	public void PlayAnimationOnce(string label)
	{
		if (swfex != null)
		{
			swfex.gotoAndStop(label);
		}
		else
		{
			swf.PlayFrom(label);
		}
	}

	[RPC]
	public void NetworkSetupAnim(bool hideUponEnd, bool destroyUponEnd, bool destroyParent)
	{
		hiddenUponAnimationEnd = hideUponEnd;
		destroyUponAnimationEnd = destroyUponEnd;
		this.destroyParent = destroyParent;
	}

	[RPC]
	public void StopAnimation()
	{
		if (swfex != null)
		{
			swfex.Stop();
			// Stopping runs the same end handling as a natural finish, including pooling or
			// destruction.
			OnAnimationEnd(swfex.currentLabel ,swfex.currentFrame);
		}
		else
		{
			swf.Stop();
			OnAnimationEnd(swf.name, swf.CurrentFrame);
		}
	}

	[RPC]
	public void SetPoolKeyword(string keyword)
	{
		poolKeyword = keyword;
	}

	#endregion
}
