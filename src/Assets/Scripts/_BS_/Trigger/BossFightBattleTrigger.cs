/*
 * Boss-fight battle trigger that keeps replacing fallen enemies until TerminateBattle is called.
 * Each dead enemy is removed from enemyList and, while spawning is allowed, is replaced from its
 * own spawner five seconds later if the wave number still matches. TriggerNextWave raises
 * currentWave, spawns a wave through SpawnEnemies after five seconds, then lowers it back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

internal class BossFightBattleTrigger : BattleTrigger
{
    public bool StopSpawning = true;

    protected override void Start()
    {
        base.Start();
    }

    public void SetCamera(CameraController c)
    {
        cam = c;
    }

    public override void ActivateBattle()
    {
        StopSpawning = false;

        base.ActivateBattle();
        currentWave = 0;
    }

    public void TerminateBattle()
    {
        StopSpawning = true;
    }

    public void TriggerNextWave()
    {
        currentWave++;
        StartCoroutine(StartNextWave(5.0f));
    }
    
    protected virtual void SpawnEnemy(EnemySpawner spawner)
    {
        Transform tempObj = spawner.SpawnObject();
        if (tempObj)
        {
            EnemyLite enemy = tempObj.GetComponent<EnemyLite>();

            InitEnemy(enemy, spawner);

            enemyList.Add(enemy);
        }
    }

    protected IEnumerator DelaySpawnSingleEnemy(EnemySpawner spawner, int wave)
    {
        yield return new WaitForSeconds(5.0f);
        // The respawn is skipped if currentWave has changed in the meantime, for example while a
        // TriggerNextWave delay is pending.
        if (currentWave == wave)
        {
            SpawnEnemy(spawner);
        }
    }

    protected IEnumerator StartNextWave(float duration)
    {
        yield return new WaitForSeconds(duration);

        SpawnEnemies();
        currentWave--;
    }
    
    public override void OnEnemyDead(EnemyLite enemy)
    {
        enemyList.Remove(enemy);
        if (!StopSpawning)
        {
            StartCoroutine(DelaySpawnSingleEnemy(enemy.mySpawner, enemy.waveNumber));
        }
    }
}
