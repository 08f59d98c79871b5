using UnityEngine;
using System.Collections;

class TemplateBossEventTrigger : BossEventTrigger
{
    public BossFightBattleTrigger ReferenceBossBattleTrigger;
    public GameObject BossPrefab;
    public Transform SpawnPoint;
    public Transform[] CameraPoint;
    public bool showDebugLog = false;

    // Local Vars
    protected EnemyLite blueHyena;      // Sample NPC
    protected EnemyLite EnemyHyena;     // Event enemy
    protected int teleportIndex;

    protected override IEnumerator EventSequence()
    {
        yield return StartCoroutine(MoveAllPlayerForward());        

        yield return StartCoroutine(EnablePlayerControls());

        yield return StartCoroutine(LevelCompleteTrigger.HandleLevelComplete(1f, -1));
    }

    #region For Testing
    public override void OnAnimationEnd(string label, GameObject obj)
    {
        if (showDebugLog) { base.OnAnimationEnd(label, obj); }
    }

    public override void OnFall(GameObject obj)
    {
        if (showDebugLog) { base.OnFall(obj); }
    }

    public override void OnLand(GameObject obj)
    {
        if (showDebugLog) { base.OnLand(obj); }
    }

    // a listner that will wait until EnemyLite's HP percentage is no longer greater than the given percentage
    protected IEnumerator EnemyHPListener(EnemyLite enemy, float percent)
    {
        while (enemy.GetHealthPercent() > percent)
        {
            yield return new WaitForEndOfFrame();
        }
    }

    // commence the fight
    protected void CommenceBattle()
    {
        if (ReferenceBossBattleTrigger)
        {
            ReferenceBossBattleTrigger.SetCamera(cam);
            ReferenceBossBattleTrigger.ActivateBattle();
        }
        else
        {
            Debug.Log("Missing Battle Trigger reference. Unable to commence battle.");
        }
    }


    // Set the enemy to Event label (EnemyLite script will have some setup for "Event" logic)
    // and wait until EnemyLite actually started the event/s
    protected IEnumerator InitializeEventEnemy(EnemyLite enemy)
    {
        if (enemy.ZaxisMovement == false) // if enemy is X side scroller only... Avoid weird "in between zAxis lane" issue.
        {
            Vector3 pos = enemy.transform.position;
            CameraController camera;
            if (enemy.GetCamera()) { camera = enemy.GetCamera(); }
            else
            {
                if (enemy.isSupporterLane) { camera = InGameManager.GetInstance().GetCamController("support"); }
                else { camera = InGameManager.GetInstance().GetCamController("main"); }
            }
            pos.z = camera.zCenterPos + 1f;
            enemy.transform.position = pos;
        }

        enemy.eventObj = this;
        enemy.noTurning = true;
        while (enemy.currentState != "Event")
        {
            enemy.SetNextState("Event");
            yield return new WaitForEndOfFrame();
        }
    }

    // Set enemy back to control
    protected IEnumerator SetEventEnemyToCombat(EnemyLite enemy)
    {
        enemy.noTurning = false;
        enemy.SetNextState("Idle");
        yield return new WaitForEndOfFrame();
    }
    #endregion
}
