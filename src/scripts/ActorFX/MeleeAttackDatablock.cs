/*
 * Holds one attack's settings as Inspector-editable fields, with no logic of its own.
 * ExecuteInEditMode lets the component run in the editor as well.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MeleeAttackDatablock : MonoBehaviour
{
    public string attackName;
    public Vector3 offset;
    public Vector3 size = Vector3.one;
    public float damage;
    /// <summary>
    /// Start, end and shake points are stored as integer frame counts, not seconds.
    /// </summary>
    public int attackStartFrame;
    public int attackEndFrame;
    public int attackShakeFrame;
    public float hitForce;
    public float hitAngle;
    public float endDelayDuration;
    /// <summary>
    /// Defaults to -1 rather than zero.
    /// </summary>
    public float hitInterval = -1f;
    public bool flipActor;
    public bool stayInAir;
    public bool grounded;
    public bool allowCameraShake;
    public bool overrideGravityLock;
    public bool overrideMovementLock;
    public bool fixedDirection;
    public bool disableDashForceReset;
    public bool holdTillLand;
    public bool enableMovementControl;
    public bool mountEffect;
    public bool holdEffect;
    public bool cancelableEffect;
    public AttackStyleType attackStyle;
    /// <summary>
    /// Starts with room for one entry.
    /// </summary>
    public DashSetting[] dashSetting = new DashSetting[1];
    /// <summary>
    /// The next-attack fields reference other datablocks, so attacks can link into chains.
    /// </summary>
    public MeleeAttackDatablock nextAttackLight;
    public MeleeAttackDatablock nextAttackHeavy;
    /// <summary>
    /// Optional component whose Execute and End add behaviour to this attack.
    /// </summary>
    public MeleeAttackExtend extendAttack;
    public bool KnockedDown;
    public float ShakeDuration = 0.1f;
    public float StunDuration = 0.1f;
    public string animationName;
    public string recoveryAnimation;
    public AudioClip[] sfxList;
    public AudioClip[] sfxList2;
    public int audioStartFrame;
    public int movelevel; 
}
