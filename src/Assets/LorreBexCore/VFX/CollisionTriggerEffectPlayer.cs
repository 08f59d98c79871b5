using UnityEngine;
using System.Collections;

// Effect that reacts once when its trigger touches one of the given collider tags (e.g. "Ground"):
// it then plays destroyLabel and is removed at its end
public class CollisionTriggerEffectPlayer : EffectPlayer
{
	public string[] colliderType = new string[] { "Ground" };

	protected bool hasCollided = false;

	protected override void Start()
	{
		hasCollided = false;
		base.Start();
	}

	public override void OnAnimationEnd(string label, int frame)
	{
		// the end effect only counts once something has been hit
		if (!hasCollided && label == destroyLabel)
		{
			AnimationEndFlag = true;
			return;
		}
		base.OnAnimationEnd(label, frame);
	}

	protected void OnTriggerEnter(Collider collider)
	{
		if (Network.isClient || hasCollided)
			return;
		if (collider.transform.IsChildOf(transform))
			return;

		if (colliderType != null && colliderType.Length > 0)
		{
			bool match = false;
			for (int i = 0; i < colliderType.Length; i++)
			{
				if (collider.CompareTag(colliderType[i]))
				{
					match = true;
					break;
				}
			}
			if (!match)
				return;
		}
		else if (collider.isTrigger)
		{
			return;
		}

		hasCollided = true;
		CollisionResponse(collider);
	}

	protected virtual void CollisionResponse(Collider collider)
	{
		hasCollided = true;
		AnimationEndFlag = false;

		if (!string.IsNullOrEmpty(destroyLabel) && animationController)
		{
			if (playLocally)
				animationController.PlayAnimationLocal(destroyLabel, false, true, true, false, 0, 0);
			else
				animationController.PlayAnimation(destroyLabel, false, true, true, false, 0, 0);
		}
		else
		{
			DestroyEffect();
		}
	}
}
