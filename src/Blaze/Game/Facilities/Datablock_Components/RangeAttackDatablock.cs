/*
 * Holds the tunable settings of one ranged attack as a component on a GameObject: the projectile
 * and how it is launched, burst timing, damage and hit figures, a frame window, behaviour flags,
 * animation names and sound clips. It has no methods of its own, and [ExecuteInEditMode] marks it
 * to run in the editor as well.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RangeAttackDatablock : MonoBehaviour {
    public string attackName;
    public GameObject projectile;
    public float shootAngle = 30;
    public float projectileSpeed = 90;
    public float BurstInterval = 0.1f;
    public int BurstCount = 3;
    public Transform GunPosition;

    public float damage;
    public float hitForce;
    public float hitAngle;

    public int attackStartFrame;
    public int attackEndFrame;

    public bool holdbuttonAttack;
    public bool fixedDirection;
    public bool grounded = true;
    public bool allowCameraShake = false;
    public bool overrideGravityLock = false;
    public bool overrideMovementLock = false;
    public bool flipActor = false;
    public bool stayInAir = false;
    public bool holdTillLand = false;

    public AttackStyleType attackStyle;

    /// <summary>
    /// References to further datablocks of this same type, one for each of two follow-up choices.
    /// </summary>
    public RangeAttackDatablock nextAttackLight, nextAttackHeavy;    

    /// <summary>
    /// Created inline so the field holds an instance from the start; because the nested class is
    /// [System.Serializable], Unity saves its fields as part of this component and shows them in
    /// the inspector.
    /// </summary>
    public RangeAttackDatablockHeavyAttackAttribute heavyAttackAttribute = new RangeAttackDatablockHeavyAttackAttribute();    

    [System.Serializable]
    public class RangeAttackDatablockHeavyAttackAttribute {
        public Vector3 center;
        public bool useDefault = true;
        public Vector3 size = Vector3.one;
    }

    /// <summary>
    /// Also created inline so it is never empty before Unity fills it from saved data.
    /// </summary>
    public RangeAttackDatablockShurikenAttackAttribute shurikenAttackAttribute = new RangeAttackDatablockShurikenAttackAttribute();  

    [System.Serializable]
    public class RangeAttackDatablockShurikenAttackAttribute {
        public float SpinSpeed;
        public bool returnToOwner = false;
        public bool useDefault = true;
        public float distance = 100.0f;
        public float timeToReach = 1.0f;
        public float timeToHold = 1.0f;
      
    }  

    public string animationName;
    public string recoveryAnimation;
    
    public AudioClip[] sfxList;
    public AudioClip[] sfxList2;
    public int audioStartFrame;    
}
