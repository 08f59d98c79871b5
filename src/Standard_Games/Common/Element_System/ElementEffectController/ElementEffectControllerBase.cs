/*
 * A Unity component whose methods are all virtual no-op hooks, letting callers drive any element
 * effect controller through this type while subclasses override only what they use.
 */
using UnityEngine;

public class ElementEffectControllerBase : MonoBehaviour
{
    public virtual void SetTarget(Transform target)
    {
    }

	public virtual void InitElement(ElementType type, int poolCount)
	{
	}

    public virtual void Dismount()
    {

    }

    public virtual void CancelEffect()
    {
    }

    public virtual void StopEffect()
    {
    }

	public virtual void PlayEffect(ElementType type, string label, string preLabel = "", string postLabel = "", bool mountEffect = false, bool holdEffect = false, bool cancelable = false)
	{
	}
	
    public virtual void PlayHitEffect(ElementType type, Transform hitTarget)
    {
    }

    /// <summary>
    /// Gives an empty keyword unless a subclass overrides it.
    /// </summary>
    public virtual string GetElementKeyword(ElementType type)
	{
		return string.Empty;
	}

	/// <summary>
	/// Reports zero seconds unless overridden.
	/// </summary>
	public virtual float GetAnimationDuration(ElementType type, string label)
	{
		return 0;
	}
}
