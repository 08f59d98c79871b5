/*
 * Manages pooled sprite-animation effects for each element type and plays them both locally and on
 * the other network peers. InitElement builds two pools for one element: a main pool sized by the
 * caller and a hit pool of five. On the server, that call is also buffered to the other peers so
 * they build matching pools. PlayEffect and PlayHitEffect run the effect here and send an RPC so
 * peers repeat it at the same position. Each picks the next instance round-robin through a
 * per-element index. SetTarget must come before PlayEffect, which does nothing without a target;
 * held effects wait in a list until StopEffect removes them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ElementEffectController : ElementEffectControllerBase
{
    /// <summary>
    /// If a prefab is left null, CreateElementPool returns null for it, and main effects of that
    /// element return early in ProcessEffect.
    /// </summary>
    public tk2dSpriteAnimator effectPrefabFire;
    public tk2dSpriteAnimator effectPrefabIce;
    public tk2dSpriteAnimator effectPrefabLightning;
    public tk2dSpriteAnimator effectPrefabQi;
    public tk2dSpriteAnimator effectPrefabWind;
    public tk2dSpriteAnimator effectPrefabEarth;
    public tk2dSpriteAnimator effectPrefabBlackhole;

    /// <summary>
    /// Main pools filled by InitElement; each stays null until its element is initialised.
    /// </summary>
    private tk2dSpriteAnimator[] effectFire;
    private tk2dSpriteAnimator[] effectIce;
    private tk2dSpriteAnimator[] effectLightning;
    private tk2dSpriteAnimator[] effectQi;
    private tk2dSpriteAnimator[] effectWind;
    private tk2dSpriteAnimator[] effectEarth;
    private tk2dSpriteAnimator[] effectBlackhole;

    /// <summary>
    /// Hit pools, five per element; each entry is the animator inside an instantiated copy of the
    /// prefab's parent.
    /// </summary>
    private tk2dSpriteAnimator[] effectHitFire;
    private tk2dSpriteAnimator[] effectHitIce;
    private tk2dSpriteAnimator[] effectHitLightning;
    private tk2dSpriteAnimator[] effectHitQi;
    private tk2dSpriteAnimator[] effectHitWind;
    private tk2dSpriteAnimator[] effectHitEarth;
    private tk2dSpriteAnimator[] effectHitBlackhole;

    /// <summary>
    /// Round-robin cursors, advanced before use: with a pool of 3 and index 0, plays use slots 1,
    /// 2, 0, 1 and so on.
    /// </summary>
    private int fireIndex = 0;
    private int iceIndex = 0;
    private int lightningIndex = 0;
    private int qiIndex = 0;
    private int windIndex = 0;
    private int earthIndex = 0;
    private int blackholeIndex = 0;

    private int fireHitIndex = 0;
    private int iceHitIndex = 0;
    private int lightningHitIndex = 0;
    private int qiHitIndex = 0;
    private int windHitIndex = 0;
    private int earthHitIndex = 0;
    private int blackholeHitIndex = 0;

    /// <summary>
    /// Supplies the position, rotation and (when unmounted) accumulated scale for PlayEffect.
    /// </summary>
    private Transform target;

    /// <summary>
    /// Each hit copy is shifted by a random amount within plus or minus this value on each axis.
    /// </summary>
    public Vector3 offsetRange = Vector3.one;
    /// <summary>
    /// Hit copies get a random z rotation between 0 and this many degrees, a uniform scale within
    /// scaleRange, and repeatCount copies spaced 0.1 s apart.
    /// </summary>
    public float rotationRange = 360f;
    public Vector2 scaleRange = new Vector2(0.5f, 1.5f);
    public int repeatCount = 1;

    /// <summary>
    /// Effects played with holdEffect that carry a SwfEffectAnimation; StopEffect deactivates and
    /// removes them once finished.
    /// </summary>
    private List<tk2dSpriteAnimator> onHoldEffect = new List<tk2dSpriteAnimator>();

    void Start()
    {
    }

    void Update()
    {
    }

    [RPC]
    public void NetworkInitElement(int type, int poolCount)
    {
        InitElement((ElementType)type, poolCount);
    }

    public override void InitElement(ElementType type, int poolCount)
    {
        // Only the server relays, so clients calling InitElement build pools just for themselves.
        if (Network.isServer)
        {
            GetComponent<NetworkView>().RPC("NetworkInitElement", RPCMode.OthersBuffered, (int)type, poolCount);
        }
        switch (type)
        {
            case ElementType.Fire:
                effectFire = CreateElementPool(effectPrefabFire, poolCount);
                // The hit pool size is fixed at 5 whatever poolCount is.
                effectHitFire = CreateElementHitPool(effectPrefabFire, 5);
                break;
            case ElementType.Ice:
                effectIce = CreateElementPool(effectPrefabIce, poolCount);
                effectHitIce = CreateElementHitPool(effectPrefabIce, 5);
                break;
            case ElementType.Lightning:
                effectLightning = CreateElementPool(effectPrefabLightning, poolCount);
                effectHitLightning = CreateElementHitPool(effectPrefabLightning, 5);
                break;
            case ElementType.Qi:
                effectQi = CreateElementPool(effectPrefabQi, poolCount);
                effectHitQi = CreateElementHitPool(effectPrefabQi, 5);
                break;
            case ElementType.Wind:
                effectWind = CreateElementPool(effectPrefabWind, poolCount);
                effectHitWind = CreateElementHitPool(effectPrefabWind, 5);
                break;
            case ElementType.Earth:
                effectEarth = CreateElementPool(effectPrefabEarth, poolCount);
                effectHitEarth = CreateElementHitPool(effectPrefabEarth, 5);
                break;
            case ElementType.Blackhole:
                effectBlackhole = CreateElementPool(effectPrefabBlackhole, poolCount);
                effectHitBlackhole = CreateElementHitPool(effectPrefabBlackhole, 5);
                break;
        }
    }

    private tk2dSpriteAnimator[] CreateElementPool(tk2dSpriteAnimator element, int poolCount)
    {
        if (element == null)
        {
            return null;
        }
        tk2dSpriteAnimator[] pool = new tk2dSpriteAnimator[poolCount];
        for (int i = 0; i < poolCount; i++)
        {
            // Instances are created at the origin and stay active until played and hidden.
            pool[i] = (Instantiate(element.gameObject, Vector3.zero, Quaternion.identity) as GameObject).GetComponent<tk2dSpriteAnimator>();
            pool[i].name += i;
        }
        return pool;
    }

    private tk2dSpriteAnimator[] CreateElementHitPool(tk2dSpriteAnimator element, int poolCount)
    {
        if (element == null)
        {
            return null;
        }
        tk2dSpriteAnimator[] pool = new tk2dSpriteAnimator[poolCount];
        for (int i = 0; i < poolCount; i++)
        {
            // Copies the prefab's parent rather than the prefab, so the prefab needs a parent;
            // ProcessHitEffect moves and scales that copied parent.
            Transform parent = (Instantiate(element.transform.parent, Vector3.zero, Quaternion.identity) as Transform);
            pool[i] = parent.GetComponentInChildren<tk2dSpriteAnimator>();
            pool[i].name += "Hit" + i;
            // Hit instances start hidden and are shown only when ProcessHitEffect picks them.
            pool[i].gameObject.SetActive(false);
        }
        return pool;
    }

    public override void SetTarget(Transform target)
    {
        this.target = target;
    }

    public override void PlayEffect(ElementType type, string label, string preLabel = "", string postLabel = "", bool mountEffect = false, bool holdEffect = false, bool cancelableEffect = false)
    {
        if (target == null)
        {
            return;
        }
        // Plays locally, then sends the target's current pose to the others; RPCMode.Others is
        // unbuffered, so peers joining later do not replay it.
        PlayEffect(type, label, target.position, target.rotation, preLabel, postLabel, mountEffect, holdEffect);
        GetComponent<NetworkView>().RPC("NetworkPlayEffect", RPCMode.Others, (int)type, label, target.position, target.rotation, preLabel, postLabel, mountEffect, holdEffect);
    }

    [RPC]
    public void NetworkPlayEffect(int type, string label, Vector3 position, Quaternion rotation, string preLabel, string postLabel, bool mount, bool holdEffect)
    {
        PlayEffect((ElementType)type, label, position, rotation, preLabel, postLabel, mount, holdEffect);
    }

    public void PlayEffect(ElementType type, string label, Vector3 position, Quaternion rotation, string preLabel = "", string postLabel = "", bool mount = false, bool holdEffect = false)
    {
        switch (type)
        {
            case ElementType.Fire:
                // The clip name is the three strings joined: "A", "B", "C" gives "ABC".
                ProcessEffect(effectFire, ref fireIndex, preLabel + label + postLabel, position, rotation, mount, holdEffect);
                break;
            case ElementType.Ice:
                ProcessEffect(effectIce, ref iceIndex, preLabel + label + postLabel, position, rotation, mount, holdEffect);
                break;
            case ElementType.Lightning:
                ProcessEffect(effectLightning, ref lightningIndex, preLabel + label + postLabel, position, rotation, mount, holdEffect);
                break;
            case ElementType.Qi:
                ProcessEffect(effectQi, ref qiIndex, preLabel + label + postLabel, position, rotation, mount, holdEffect);
                break;
            case ElementType.Wind:
                ProcessEffect(effectWind, ref windIndex, preLabel + label + postLabel, position, rotation, mount, holdEffect);
                break;
            case ElementType.Earth:
                ProcessEffect(effectEarth, ref earthIndex, preLabel + label + postLabel, position, rotation, mount, holdEffect);
                break;
            case ElementType.Blackhole:
                ProcessEffect(effectBlackhole, ref blackholeIndex, preLabel + label + postLabel, position, rotation, mount, holdEffect);
                break;
        }
    }

    private void ProcessEffect(tk2dSpriteAnimator[] swfPool, ref int poolIndex, string label, Vector3 position, Quaternion rotation, bool mount, bool holdEffect)
    {
        // The clip is checked on the current slot before advancing. All slots come from one
        // prefab, so any slot gives the same answer. With a missing clip, nothing plays and the
        // index stays put.
        if (swfPool == null || swfPool[poolIndex].GetClipByName(label) == null)
        {
            return;
        }
        poolIndex = (poolIndex + 1) % swfPool.Length;

        Vector3 scale = Vector3.one;
        if (mount && target != null)
        {
            // Mounted effects follow this controller's transform and keep a local scale of one
            // relative to it.
            swfPool[poolIndex].transform.parent = transform;
        }
        else
        {
            // Unmounted effects are freed from any parent and take the target's scale multiplied
            // through every ancestor: a target at 2 under a parent at 0.5 gives 1.
            swfPool[poolIndex].transform.parent = null;
            if (target != null)
            {
                scale = target.localScale;
                Transform parent = target.transform;
                while (parent.parent != null)
                {
                    parent = parent.parent;
                    scale.x *= parent.localScale.x;
                    scale.y *= parent.localScale.y;
                    scale.z *= parent.localScale.z;
                }
            }
        }

        // Moves the effect one unit toward negative z from the given point, which puts it in front
        // for a camera looking along +z.
        position.z -= 1;
        // Reactivation is needed because StopEffect or the animation component may have hidden
        // this instance.
        swfPool[poolIndex].gameObject.SetActive(true);
        swfPool[poolIndex].transform.localScale = scale;
        swfPool[poolIndex].transform.rotation = rotation;
        swfPool[poolIndex].transform.position = position;
        // Restarts the clip from time zero, so a reused slot cuts off whatever it was still
        // playing.
        swfPool[poolIndex].PlayFrom(label, 0f);
        SwfEffectAnimation effectAnimation = swfPool[poolIndex].GetComponent<SwfEffectAnimation>();
        if (effectAnimation != null)
        {
            // Held effects stay visible after the clip ends until StopEffect hides them; effects
            // without this component are never tracked.
            effectAnimation.hiddenUponAnimationEnd = !holdEffect;
            if (holdEffect)
            {
                onHoldEffect.Add(swfPool[poolIndex]);
            }
        }
    }

    public override void StopEffect()
    {
        // Walks backwards so RemoveAt does not skip the next entry; entries still playing stay for
        // a later call.
        for (int i = onHoldEffect.Count - 1; i >= 0; i--)
        {
            if (!onHoldEffect[i].Playing)
            {
                onHoldEffect[i].gameObject.SetActive(false);
				onHoldEffect.RemoveAt(i);
            }
        }
    }

    public override void PlayHitEffect(ElementType type, Transform hitTarget)
    {
        // Only the position is sent, and offset, angle and scale are rolled separately on each
        // peer, so the scatter differs between peers.
        NetworkPlayHitEffect((int)type, hitTarget.position);
        GetComponent<NetworkView>().RPC("NetworkPlayHitEffect", RPCMode.Others, (int)type, hitTarget.position);
    }

    [RPC]
    public void NetworkPlayHitEffect(int type, Vector3 position)
    {
        StartCoroutine(PlayHitEffect((ElementType)type, position));
    }

	/// <summary>
	/// Plays repeatCount copies 0.1 s apart; with 3 they start at 0, 0.1 and 0.2 s, and zero or
	/// fewer plays nothing.
	/// </summary>
	public IEnumerator PlayHitEffect(ElementType type, Vector3 position)
    {
        for (int i = 0; i < repeatCount; i++)
        {
            switch (type)
            {
                case ElementType.Fire:
                    ProcessHitEffect(effectHitFire, ref fireHitIndex, position);
                    break;
                case ElementType.Ice:
                    ProcessHitEffect(effectHitIce, ref iceHitIndex, position);
                    break;
                case ElementType.Lightning:
                    ProcessHitEffect(effectHitLightning, ref lightningHitIndex, position);
                    break;
                case ElementType.Qi:
                    ProcessHitEffect(effectHitQi, ref qiHitIndex, position);
                    break;
                case ElementType.Wind:
                    ProcessHitEffect(effectHitWind, ref windHitIndex, position);
                    break;
                case ElementType.Earth:
                    ProcessHitEffect(effectHitEarth, ref earthHitIndex, position);
                    break;
                case ElementType.Blackhole:
                    ProcessHitEffect(effectHitBlackhole, ref blackholeHitIndex, position);
                    break;
            }
            yield return new WaitForSeconds(0.1f);
        }
    }

    private void ProcessHitEffect(tk2dSpriteAnimator[] swfPool, ref int poolIndex, Vector3 position)
    {
        // With five slots, a sixth copy inside one burst reuses the first slot and restarts it.
        poolIndex = (poolIndex + 1) % swfPool.Length;
        float scale = Random.Range(scaleRange.x, scaleRange.y);
        float angle = Random.Range(0, rotationRange);
        Vector3 offset = new Vector3(Random.Range(-offsetRange.x, offsetRange.x), Random.Range(-offsetRange.y, offsetRange.y), Random.Range(-offsetRange.z, offsetRange.z));
        
        swfPool[poolIndex].gameObject.SetActive(true);
        // Scales and turns the copied parent rather than the animator, so the child's own
        // placement inside it is kept.
        swfPool[poolIndex].transform.parent.localScale = scale * Vector3.one;
        swfPool[poolIndex].transform.parent.rotation = Quaternion.Euler(0, 0, angle);
        swfPool[poolIndex].transform.parent.position = position + offset;
        // Every element plays the same clip name, so the look comes from each element's prefab
        // clips.
        swfPool[poolIndex].PlayFrom("HitEffect_1", 0f);
    }
}
