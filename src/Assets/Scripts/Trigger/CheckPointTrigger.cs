/*
 * On the server, a checkpoint revives dead players of its lane at the checkpoint, records itself
 * as the last one reached, and has players save their data. Every instance registers in a static
 * list during Awake. The first Start sorts the list by position and numbers the checkpoints, so an
 * id is also the index GetCheckPointTrigger uses. Each checkpoint fires once, then plays an
 * animation chain through a label-end listener.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CheckPointTrigger : MonoBehaviour, IComparable
{
    public bool saveData = false;
    public bool isSupporterLane = false;

    private int id = -1;
    private SwfexPlayer anim = null;
    private bool isActivated = false;
    /// <summary>
    /// Indexed by GetCharID, so character ids must be 0 to 2.
    /// </summary>
    private SaveDataCharacter[] sdChar = new SaveDataCharacter[3];
    private static List<CheckPointTrigger> checkPointList;
    /// <summary>
    /// Ensures only the first Start after a load or a Clear sorts and numbers the list.
    /// </summary>
    private static bool checkPointInit = false;

    // static public methods
    public static CheckPointTrigger GetCheckPointTrigger(int id)
    {
        // Out-of-range or negative ids, or a list that was never built, give null.
        if (checkPointList == null || checkPointList.Count <= id || id < 0) 
        {
            return null; 
        }

        return checkPointList[id];
    }

    public static void Clear()
    {
        if (checkPointList != null)
        {
            checkPointList.Clear();
        }
        checkPointInit = false;
    }

    // private methods
    protected void OnDrawGizmos()
    {
    }

    private void Awake()
    {
        anim = GetComponent<SwfexPlayer>();
        if (anim != null)
        {
            anim.AddOnLabelEndListener(OnAnimationEnd);

            anim.loopLabel = true;
            anim.PlayFrom("Idle");
        }

        // Every peer sets up the animation, but clients keep no list and ignore triggers.
        if (Network.isClient)
        {
            return;
        }

        if (checkPointList == null)
        {
            checkPointList = new List<CheckPointTrigger>();
        }

        checkPointList.Add(this);
    }

    private void Start()
    {
        if (Network.isClient)
        {
            return;
        }

        if (!checkPointInit)
        {
            checkPointInit = true;
            
            CheckPointTrigger[] checkArray = checkPointList.ToArray();
            // Awake runs for all objects in a loaded scene before any Start, so the list is
            // complete when it is sorted here.
            Array.Sort(checkArray);
            checkPointList.Clear();

            int id = 0;
            foreach (var checkPoint in checkArray)
            {
                checkPoint.id = id;
                id++;

                checkPointList.Add(checkPoint);
            }
        }
    }

    public int CompareTo(object other)
    {
        Vector3 myPos = transform.position;
        Vector3 otherPos = ((CheckPointTrigger)other).transform.position;

        // Checkpoints are ordered by x, and by y when x is nearly equal; e.g. (3,9) comes before
        // (5,0), which comes before (5,2).
        if (Mathf.Approximately(myPos.x, otherPos.x))
        {
            return myPos.y.CompareTo(otherPos.y);
        }

        return myPos.x.CompareTo(otherPos.x);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (Network.isClient)
        {
            return;
        }

        if (isActivated==true)
        {
            return;
        }

        if (other.CompareTag("Player"))
        {
            isActivated = true;
            StartCoroutine(PlayAnimation());
            
            PlayerData[] playerList = PlayerManager.GetInstance().GetAllPlayerData();
            foreach (var playerData in playerList)
            {
                // Only occupied slots whose player is dead and in this checkpoint's lane are
                // revived and moved here.
                if (playerData.isOccupied == true
                        && playerData.playerObject.IsDead() == true
                        && playerData.playerObject.isSupporterLane == this.isSupporterLane)
                {
                    playerData.playerObject.Revive(-1.0f);
                    playerData.playerObject.transform.position = transform.position;
                }
            }

            if (isSupporterLane)
            {
                GlobalValue.tempLastSupportCheckptID = id;
            }
            else
            {
                GlobalValue.tempLastCheckptID = id;
            }

            // every alive player need to remember his current date for respawn when dead.
            List<Player> alivePlayerList = PlayerManager.GetInstance().GetAlivePlayerList();
            foreach (var player in alivePlayerList)
            {
                if (player.IsDead() == false && player.isSupporterLane == this.isSupporterLane)
                {
                    sdChar[player.GetCharID()] = player.GetCharacterSaveData();
                }
            }

            // Unlike the loop above, this one includes alive players from both lanes.
            foreach (var player in alivePlayerList)
            {
                player.SavePlayerData(id, saveData);
            }
        }
    }

    private IEnumerator PlayAnimation()
    {
        if (anim != null)
        {
            string currentLabel = anim.currentLabel;
            // The door only opens from Idle, so a checkpoint that is already opening or open is
            // left as it is.
            if (currentLabel == "Idle")
            {
                anim.loopLabel = false;
                anim.PlayFrom("Open_Close");
            }
        }

        yield return null;
    }

    private void OnAnimationEnd(string label, int frame)
    {
        // Chain: Open_Close plays once, then Save plays once if saveData is set, then Opened_Idle
        // loops.
        if (label == "Open_Close")
        {
            if (saveData == true)
            {
                anim.loopLabel = false;
                anim.PlayFrom("Save");
            }
            else
            {
                anim.loopLabel = true;
                anim.PlayFrom("Opened_Idle");
            }
        }
        else if (label == "Save")
        {
            anim.loopLabel = true;
            anim.PlayFrom("Opened_Idle");
        }
    }
}
