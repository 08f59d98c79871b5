/*
 * Runs a one-shot scripted boss intro whose steps each subclass defines in EventSequence. The
 * event starts in one of two ways, chosen by triggerMethod: a player enters the trigger collider
 * on the server, or StartEvent is called. eventActivated stops a second collision from starting it
 * again. The protected coroutines are building blocks for that sequence: scaling boss health to
 * the number of alive players, spawning networked HP and image GUIs, walking players up to the
 * trigger, panning the camera and handing control back. Player assignment stays blocked from
 * InvokeEvent until EnablePlayerControls runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class BossEventTrigger : MonoBehaviour
{
    public enum EventTriggerMethod
    {
        EVENT_COLLIDER_TRIGGER,
        EVENT_CALLBACK_TRIGGER,
        TOTAL_EVENT_TRIGGER_METHOD
    }
    
    /// <summary>
    /// Picks the entry point that may start the event. OnTriggerEnter ignores collisions unless
    /// this is EVENT_COLLIDER_TRIGGER, and StartEvent only logs unless it is
    /// EVENT_CALLBACK_TRIGGER.
    /// </summary>
    public EventTriggerMethod triggerMethod;
    
    public GameObject BossGUIHP;
    public GameObject BossGUIImage;

    /// <summary>
    /// Health factors that ApplyHPModification uses when exactly two or three players are alive.
    /// </summary>
    public float twoPlayerHPMultiplier = 1.8f;
    public float threePlayerHPMultiplier = 2.6f;
    
    public Vector3 BossGUIHPPosition = new Vector3(0f, -7f, 0f);

    protected BossHPGUI bossHPGUI;

    protected CameraController cam;

    protected bool eventActivated = false;

    /// <summary>
    /// Only the collider path sets this. MoveAllPlayerForward skips this player, so when the event
    /// starts through StartEvent it stays unset and every alive player walks.
    /// </summary>
    protected Player TriggeredPlayer;

    protected void OnTriggerEnter(Collider obj)
    {
        // Clients return early, so a collision starts the event only when Network.isClient is
        // false.
        if (Network.isClient || eventActivated || triggerMethod != EventTriggerMethod.EVENT_COLLIDER_TRIGGER)
            return;

        if (obj.CompareTag("Player"))
        {
            TriggeredPlayer = obj.GetComponent<Player>();

            // cam is assigned only here, so CameraEvent just logs when the event began through
            // StartEvent and nothing else has set it.
            cam = TriggeredPlayer.GetCamera();

            //Stop triggered player's controls during event
            TriggeredPlayer.OnMove(0, 0);
            TriggeredPlayer.PlayAnimation("Idle", true, true, false, false, 0, 0);

            InvokeEvent();
        }
    }

    protected void InvokeEvent()
    {
        // Set before the sequence starts, so later collisions during the event are ignored by
        // OnTriggerEnter.
        eventActivated = true;
        InGameManager.GetInstance().allowAssignPlayer = false;

        StartCoroutine(EventSequence());
    }
    
    public void StartEvent()
    {
    	if (triggerMethod == EventTriggerMethod.EVENT_CALLBACK_TRIGGER)
    	    InvokeEvent();
    	else
    	    Debug.Log("Please check if your event trigger method is correct.");
    }

    protected abstract IEnumerator EventSequence();

    public virtual void OnAnimationEnd(string label, GameObject obj)
    {
        Debug.Log("Sender : " + obj.name + "   Animation Label : " + label);
    }
    
    public virtual void OnFall(GameObject obj)
    {
        Debug.Log("Sender : " + obj.name);
    }
    
    public virtual void OnLand(GameObject obj)
    {
        Debug.Log("Sender : " + obj.name);
    }

    protected void ApplyHPModification(EnemyLite enemy)
    {
        int playerCount = PlayerManager.GetInstance().GetAlivePlayerList().Count;
        // Any other count, such as one player, leaves health unchanged. The max is scaled in place
        // and current health is set to the new max. For example, a max of 100 with three players
        // alive becomes 260, and the boss starts at 260.
        switch (playerCount)
        {
            case 2:
                enemy.healthPoint = (enemy.maxHealthPoint *= twoPlayerHPMultiplier);
                break;
            case 3:
                enemy.healthPoint = (enemy.maxHealthPoint *= threePlayerHPMultiplier);
                break;
        }
    }

    protected IEnumerator CreateBossHPGUI(EnemyLite enemy)
    {
        // The bar is spawned over the network and kept in bossHPGUI. This coroutine finishes only
        // when CreateHealthBar for this enemy has finished.
        GameObject bossUIGO = (GameObject) Network.Instantiate(BossGUIHP, BossGUIHPPosition, Quaternion.identity, 0);
        bossHPGUI = bossUIGO.GetComponent<BossHPGUI>();

        yield return StartCoroutine(bossHPGUI.CreateHealthBar(enemy));
    }

    protected IEnumerator CreateBossImageGUI()
    {
        GameObject bossUIGO = (GameObject) Network.Instantiate(BossGUIImage, Vector3.zero, Quaternion.identity, 0);
        EffectPlayer fxPlayer = bossUIGO.GetComponent<EffectPlayer>();

        // Playback starts without waiting, and this coroutine ends when the image animation
        // reports its end.
        StartCoroutine(fxPlayer.DelayedPlayAnimation());
        yield return StartCoroutine(fxPlayer.WaitForAnimationEnd());
    }

    protected IEnumerator EnablePlayerControls()
    {
        List<Player> alivePlayer = PlayerManager.GetInstance().GetAlivePlayerList();

        for (int i = 0; i < alivePlayer.Count; i++)
        {
            alivePlayer[i].DisableInput(false);
        }

        InGameManager.GetInstance().allowAssignPlayer = true;
        yield return 0;
    }

    protected IEnumerator MoveAllPlayerForward()
    {
        List<Player> alivePlayer = PlayerManager.GetInstance().GetAlivePlayerList();

        int counter = 0;

        // Every alive player loses input, the triggered one included. Only the others are counted
        // and sent walking toward the trigger's x position.
        for (int i = 0; i < alivePlayer.Count; i++)
        {
            alivePlayer[i].DisableInput(true);
            if (alivePlayer[i] == TriggeredPlayer)
                continue;

            counter++;
            alivePlayer[i].PlayAnimation("Walk", true, true, false, false, 0, 0);
            alivePlayer[i].OnMoveX(alivePlayer[i].transform.position.x < transform.position.x ? 1 : -1);
        }
        
        // Each frame, a counted player that is right of the trigger and still has horizontal
        // velocity is set to Idle and stopped, and counter drops by one. The loop ends when
        // counter reaches zero, and at once if no other player is alive.
        while(counter > 0)
        {
            yield return new WaitForEndOfFrame();
            
            for (int i = 0; i < alivePlayer.Count; i++)
            {
                if (alivePlayer[i] == TriggeredPlayer)
                    continue;
                
                if (alivePlayer[i].transform.position.x > transform.position.x)
                {
                    if (alivePlayer[i].GetActorController().velocity.x > 0 || alivePlayer[i].GetActorController().velocity.x < 0)
                    {
                        counter--;
                        alivePlayer[i].PlayAnimation("Idle", true, true, false, false, 0, 0);
                        alivePlayer[i].OnMoveX(0);
                    } else
                        continue;
                } else
                    continue;
            }
        }
    }

    protected IEnumerator CameraEvent(Vector3 Destination, float duration)
    {
    	if (cam)
    	{
    	    cam.SetEventControl(true);
    	    
            // The camera's smoothTime is replaced by duration for the pan and restored afterwards.
            float oldSmoothTime = cam.smoothTime;
            cam.smoothTime = duration;
          
    	    cam.SetPosition(new Vector2(Destination.x, Destination.y));

          	if (duration > 0)
          	    yield return new WaitForSeconds(duration);
         
    	    // After waiting duration seconds, the target goes back to Vector2.zero before the
    	    // saved smoothTime is restored.
    	    cam.SetPosition(Vector2.zero);
            cam.smoothTime = oldSmoothTime;
    	} else
    	    Debug.Log("Missing Camera reference. Unable to initiate camera event.");
    }
}
