/*
 * Spawns pooled SwfexPlayer animations for elemental effects and mirrors them to other peers over
 * Unity's legacy networking. InitElement registers one element's prefab with PoolManager and
 * records its pool keyword. Every later call maps an ElementType to that keyword through matching
 * switches, where ElementType.None selects the generic hit prefab. PlayEffect follows the
 * transform set by SetTarget, while PlayHitEffect scatters randomized copies around a point. Held
 * instances are tracked until StopEffect returns them to the pool, and CancelEffect can fade the
 * most recent cancelable one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ElementSwfexEffectController : ElementEffectControllerBase
{
  public SwfexPlayer effectPrefabFire;
  public SwfexPlayer effectPrefabIce;
  public SwfexPlayer effectPrefabLightning;
  public SwfexPlayer effectPrefabQi;
  public SwfexPlayer effectPrefabWind;
  public SwfexPlayer effectPrefabEarth;
  public SwfexPlayer effectPrefabBlackhole;
  public SwfexPlayer effectPrefabHit;
  public Vector3 offsetRange = Vector3.one;
  public float rotationRange = 360f;
  public Vector2 scaleRange = new Vector2(0.5f, 1.5f);
  public int repeatCount = 1;

  private string effectKeywordFire;
  private string effectKeywordIce;
  private string effectKeywordLightning;
  private string effectKeywordQi;
  private string effectKeywordWind;
  private string effectKeywordEarth;
  private string effectKeywordBlackhole;
  private string effectKeywordHit;

  private Transform target = null;
  private SwfexPlayer cancelableEffect = null;
  /// <summary>
  /// Instances spawned with holdEffect are not hidden when their animation ends; they stay listed
  /// here until StopEffect finds them no longer playing.
  /// </summary>
  private List<SwfexPlayer> onHoldEffect = new List<SwfexPlayer>();

  void Awake()
  {
  }

  [RPC]
  public void NetworkInitElement(int type, int poolCount)
  {
    InitElement((ElementType)type, poolCount);
  }

  // Effectors are intialized as a pool manager object
  // So effectors are neer destroyed unless pool manager reloads
  public override void InitElement(ElementType type, int poolCount)
  {
    // This will load pool base data for all effector
    if (Network.isServer)
      this.GetComponent<NetworkView>().RPC("NetworkInitElement", RPCMode.OthersBuffered, (int)type, poolCount);

    // Only the requested element is registered, so each element needs its own call; a missing
    // prefab leaves that element's keyword null.
    switch (type)
    {
      case ElementType.None: // used on hit
        if (effectPrefabHit) {
          effectKeywordHit = effectPrefabHit.GetComponent<SwfEffectAnimation>().poolKeyword;
          PoolManager.PoolObject(effectKeywordHit, effectPrefabHit.gameObject, 5);
        }
        break;
      case ElementType.Fire:
        if (effectPrefabFire) {
          effectKeywordFire = effectPrefabFire.GetComponent<SwfEffectAnimation>().poolKeyword;
          PoolManager.PoolObject(effectKeywordFire, effectPrefabFire.gameObject, 5);
        }
        break;
      case ElementType.Ice:
        if (effectPrefabIce) {
          effectKeywordIce = effectPrefabIce.GetComponent<SwfEffectAnimation>().poolKeyword;
          PoolManager.PoolObject(effectKeywordIce, effectPrefabIce.gameObject, 5);
        }
        break;
      case ElementType.Lightning:
        if (effectPrefabLightning) {
          effectKeywordLightning = effectPrefabLightning.GetComponent<SwfEffectAnimation>().poolKeyword;
          PoolManager.PoolObject(effectKeywordLightning, effectPrefabLightning.gameObject, 5);
        }
        break;
      case ElementType.Qi:
        if (effectPrefabQi) {
          effectKeywordQi = effectPrefabQi.GetComponent<SwfEffectAnimation>().poolKeyword;
          PoolManager.PoolObject(effectKeywordQi, effectPrefabQi.gameObject, 5);
        }
        break;
      case ElementType.Wind:
        if (effectPrefabWind) {
          effectKeywordWind = effectPrefabWind.GetComponent<SwfEffectAnimation>().poolKeyword;
          PoolManager.PoolObject(effectKeywordWind, effectPrefabWind.gameObject, 5);
        }
        break;
      case ElementType.Earth:
        if (effectPrefabEarth) {
          effectKeywordEarth = effectPrefabEarth.GetComponent<SwfEffectAnimation>().poolKeyword;
          PoolManager.PoolObject(effectKeywordEarth, effectPrefabEarth.gameObject, 5);
        }
        break;
      case ElementType.Blackhole:
        if (effectPrefabBlackhole) {
          effectKeywordBlackhole = effectPrefabBlackhole.GetComponent<SwfEffectAnimation>().poolKeyword;
          PoolManager.PoolObject(effectKeywordBlackhole, effectPrefabBlackhole.gameObject, 5);
        }
        break;
    }
  }

  public override string GetElementKeyword(ElementType type)
  {
    // Returns null for an element that was never initialized and string.Empty for a value outside
    // the switch.
    string keyword = string.Empty;
    switch (type)
    {
      case ElementType.None: // used on hit
        keyword = effectKeywordHit;
        break;
      case ElementType.Fire:
        keyword = effectKeywordFire;
        break;
      case ElementType.Ice:
        keyword = effectKeywordIce;
        break;
      case ElementType.Lightning:
        keyword = effectKeywordLightning;
        break;
      case ElementType.Qi:
        keyword = effectKeywordQi;
        break;
      case ElementType.Wind:
        keyword = effectKeywordWind;
        break;
      case ElementType.Earth:
        keyword = effectKeywordEarth;
        break;
      case ElementType.Blackhole:
        keyword = effectKeywordBlackhole;
        break;
    }
    return keyword;
  }

  public override void SetTarget(Transform target)
  {
    this.target = target;
  }

	// Play effect with label and scale factor from target
  public override void PlayEffect(ElementType type, string label, string preLabel = "", string postLabel = "", bool mountEffect = false, bool holdEffect = false, bool cancelable = false)
  {
    // Without a target there is no pose to use, so nothing plays either locally or remotely.
    if(target == null) 
      return;

    PlayEffect(type, label, target.position, target.rotation, preLabel, postLabel, mountEffect, holdEffect, cancelable);
    // Peers receive this side's target pose rather than using their own target, and RPCMode.Others
    // is not buffered, so peers that join later never see the effect.
    this.GetComponent<NetworkView>().RPC("NetworkPlayEffect", RPCMode.Others, (int)type, label, target.position, target.rotation, preLabel, postLabel, mountEffect, holdEffect, cancelable);
	}

  [RPC]
  public void NetworkPlayEffect(int type, string label, Vector3 position, Quaternion rotation, string preLabel, string postLabel, bool mount, bool holdEffect, bool cancelable)
  {
    PlayEffect((ElementType)type, label, position, rotation, preLabel, postLabel, mount, holdEffect, cancelable);
  }

  public void PlayEffect(ElementType type, string label, Vector3 position, Quaternion rotation, string preLabel = "", string postLabel = "", bool mount = false, bool holdEffect = false, bool cancelable = false)
  {
    switch (type)
    {
      case ElementType.None: // used on hit
        // The three label parts are joined with no separator, so preLabel "Big" with label "Hit"
        // looks up "BigHit".
        ProcessEffect(effectKeywordHit, preLabel + label + postLabel, position, rotation, mount, holdEffect, cancelable);
        break;
      case ElementType.Fire:
        ProcessEffect(effectKeywordFire, preLabel + label + postLabel, position, rotation, mount, holdEffect, cancelable);
        break;
      case ElementType.Ice:
        ProcessEffect(effectKeywordIce, preLabel + label + postLabel, position, rotation, mount, holdEffect, cancelable);
        break;
      case ElementType.Lightning:
        ProcessEffect(effectKeywordLightning, preLabel + label + postLabel, position, rotation, mount, holdEffect, cancelable);
        break;
      case ElementType.Qi:
        ProcessEffect(effectKeywordQi, preLabel + label + postLabel, position, rotation, mount, holdEffect, cancelable);
        break;
      case ElementType.Wind:
        ProcessEffect(effectKeywordWind, preLabel + label + postLabel, position, rotation, mount, holdEffect, cancelable);
        break;
      case ElementType.Earth:
        ProcessEffect(effectKeywordEarth, preLabel + label + postLabel, position, rotation, mount, holdEffect, cancelable);
        break;
      case ElementType.Blackhole:
        ProcessEffect(effectKeywordBlackhole, preLabel + label + postLabel, position, rotation, mount, holdEffect, cancelable);
        break;
    }
  }


  void ProcessEffect(string keyword, string label, Vector3 position, Quaternion rotation, bool mount, bool holdEffect, bool cancelable)
	{

    // The label is checked against the prefab before Retrieve, so an unknown label takes no
    // instance from the pool.
    SwfexPlayer defaultSwf = PoolManager.RetrievePrefab(keyword).GetComponent<SwfexPlayer>();
    if (defaultSwf == null)
      return;

    SwfexLabel swfLabel = defaultSwf.FindLabel(label);
    if (swfLabel == null)
      return;

    SwfexPlayer swf = PoolManager.Retrieve(keyword).GetComponent<SwfexPlayer>();

    Vector3 scale = Vector3.one;
    // A mounted effect inherits the target's scale through its parent, so its own local scale
    // stays one.
    if (mount && target != null) {
      swf.transform.parent = target.transform;
    } else {
      swf.transform.parent = null;
      Transform parent = target;
      if (parent != null)
        scale = parent.localScale;
      // Multiplies local scales up to the root to get the target's size in the world; a target at
      // 2 under a parent at 0.5 gives 1. Rotations are not taken into account.
      while(parent != null && parent.parent!=null){
        parent = parent.parent;
        scale.x *= parent.localScale.x;
        scale.y *= parent.localScale.y;
        scale.z *= parent.localScale.z;
      }
    }

    // Shifts the effect one unit toward negative z, away from the target's depth.
    position.z--;

    swf.transform.localScale = scale;
    swf.transform.rotation = rotation;
    swf.transform.position = position;
    // The instance is posed and started before SetActive makes it visible.
    swf.PlayFrom(label, 0f);
    swf.gameObject.SetActive(true);

    SwfEffectAnimation effectAnim = swf.GetComponent<SwfEffectAnimation>();
    if (effectAnim != null) {
      effectAnim.hiddenUponAnimationEnd = !holdEffect;
      // Without a SwfEffectAnimation, holdEffect is ignored and the instance is not tracked.
      if (holdEffect) {
        onHoldEffect.Add(swf);
      }
    }

    if (cancelable) {
      // Only the latest cancelable instance is kept; an earlier one can no longer be faded by
      // CancelEffect.
      cancelableEffect = swf;
    }
	}

  // Detach mounted effects from the target
  public override void Dismount()
  {
    // GetComponentsInChildren also returns the target's own component, and this call needs
    // SetTarget to have run first.
    SwfEffectAnimation[] swfs = target.GetComponentsInChildren<SwfEffectAnimation>();

    foreach (SwfEffectAnimation swf in swfs) {
      swf.transform.parent = null;
    }
  }

  public override void CancelEffect()
  {
    if (cancelableEffect == null)
      return;

    StartCoroutine(FadeoffEffect(cancelableEffect));
    // The field is cleared at once, so another cancelable effect can be stored while this one is
    // still fading.
    cancelableEffect = null;
  }

  IEnumerator FadeoffEffect(SwfexPlayer swf)
  {
    Color srcColor = swf.colorTransform;
    Color destColor = Color.clear;
    float time = 0f;
    while (time < 1f)
    {
      swf.colorTransform = Color.Lerp(srcColor, destColor, time);
      yield return new WaitForEndOfFrame();
      // Advancing by five times deltaTime makes the fade last about 0.2 seconds; the assignment
      // after the loop lands exactly on clear even when time overshoots 1.
      time += Time.deltaTime * 5f;
    }

    swf.colorTransform = destColor;
  }

  public override void StopEffect()
  {
    // Walks backwards so that RemoveAt does not shift entries not yet visited; instances still
    // playing remain for a later call.
    for (int i = onHoldEffect.Count-1; i >= 0; i--) {
      if (!onHoldEffect[i].playing) {
        onHoldEffect[i].gameObject.SetActive(false);
        PoolManager.Store(onHoldEffect[i].gameObject);
        onHoldEffect.RemoveAt(i);
      }
    }
  }

  public override void PlayHitEffect(ElementType type, Transform hitTarget)
  {
    NetworkPlayHitEffect((int)type, hitTarget.position);
    // Only the hit position crosses the network, so each peer rolls its own random offsets,
    // rotation and scale.
    this.GetComponent<NetworkView>().RPC("NetworkPlayHitEffect", RPCMode.Others, (int)type, hitTarget.position);
  }

  [RPC]
  public void NetworkPlayHitEffect(int type, Vector3 position)
  {
    StartCoroutine(PlayHitEffect((ElementType)type, position));
  }

	// Same as play effect, but random offset, rotation and scale
  public IEnumerator PlayHitEffect(ElementType type, Vector3 position)
	{
		// Spawns repeatCount instances 0.1 seconds apart; here ElementType.None spawns nothing,
		// while in PlayEffect it selects the hit prefab.
		for(int i = 0; i < repeatCount; i++)
    {
      switch (type)
      {
        case ElementType.None:
          break;
        case ElementType.Fire:
          ProcessHitEffect(effectKeywordFire, "Hit", position);
          break;
        case ElementType.Ice:
          ProcessHitEffect(effectKeywordIce, "Hit", position);
          break;
        case ElementType.Lightning:
          ProcessHitEffect(effectKeywordLightning, "Hit", position);
          break;
        case ElementType.Qi:
          ProcessHitEffect(effectKeywordQi, "Hit", position);
          break;
        case ElementType.Wind:
          ProcessHitEffect(effectKeywordWind, "Hit", position);
          break;
        case ElementType.Earth:
          ProcessHitEffect(effectKeywordEarth, "Hit", position);
          break;
        case ElementType.Blackhole:
          ProcessHitEffect(effectKeywordBlackhole, "Hit", position);
          break;
      }
			yield return new WaitForSeconds(0.1f);
		}
  }

  void ProcessHitEffect(string keyword, string label, Vector3 position)
  {
    // Unlike ProcessEffect, the label is not checked, and the instance is neither reparented nor
    // tracked for hold or cancel.
    SwfexPlayer swf = PoolManager.Retrieve(keyword).GetComponent<SwfexPlayer>();
    
    // With the default scaleRange, x and y share one factor between 0.5 and 1.5 while z stays 1.
    float scaleEffect = Random.Range(scaleRange.x, scaleRange.y);
    float rand = Random.Range(0, rotationRange);
    // The offset is drawn per axis within plus or minus offsetRange, and z is fixed half a unit
    // toward negative z.
    Vector3 randOffset = new Vector3(Random.Range(-offsetRange.x, offsetRange.x), Random.Range(-offsetRange.y, offsetRange.y), -0.5f);
    
    swf.gameObject.SetActive(true);
    swf.transform.localScale = new Vector3(scaleEffect, scaleEffect, 1f);
		swf.transform.rotation = Quaternion.Euler(0,0,rand);
		swf.transform.position = position + randOffset;
		swf.PlayFrom(label, 0f);
  }

  public override float GetAnimationDuration(ElementType type, string label)
  {
    string keyword = string.Empty;
    switch (type)
    {
      case ElementType.None:
        keyword = effectKeywordHit;
        break;
      case ElementType.Fire:
        keyword = effectKeywordFire;
        break;
      case ElementType.Ice:
        keyword = effectKeywordIce;
        break;
      case ElementType.Lightning:
        keyword = effectKeywordLightning;
        break;
      case ElementType.Qi:
        keyword = effectKeywordQi;
        break;
      case ElementType.Wind:
        keyword = effectKeywordWind;
        break;
      case ElementType.Earth:
        keyword = effectKeywordEarth;
        break;
      case ElementType.Blackhole:
        keyword = effectKeywordBlackhole;
        break;
    }
    // An element that was never initialized has a null keyword, so it reports zero duration
    // instead of querying the pool.
    if (!string.IsNullOrEmpty(keyword)) {
      SwfexPlayer swf = PoolManager.RetrievePrefab(keyword).GetComponent<SwfexPlayer>();
      return swf.getAnimationDuration(label);
    } else {
      return 0f;
    }
  }
}
