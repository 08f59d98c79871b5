/*
 * An Enemy subclass whose start and idle hooks defer to the base behaviour, with each idle tick
 * running a private attack step before the base idle logic.
 */
using UnityEngine;

public class BossGateGuardian : Enemy
{
    protected override void Start()
    {
        base.Start();
    }

    private void AttackTargetPlayer()
    {
    }

    protected override void OnIdleEnter()
    {
        base.OnIdleEnter();
    }

    protected override void OnIdleExecute()
    {
        AttackTargetPlayer();
        base.OnIdleExecute();
    }
}
