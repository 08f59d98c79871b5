/*
 * Base type for extra behaviour that melee attacks start and end.
 */
using UnityEngine;

public abstract class MeleeAttackExtend : MonoBehaviour
{
    public abstract void Execute(MeleeBox meleeBox, DamageData damageData, int charID, float delayDuration);
    public abstract void End();
}
