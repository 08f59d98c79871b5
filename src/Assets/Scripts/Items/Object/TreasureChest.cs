/*
 * Except on clients, registers each treasure chest in one of three static lists chosen by charId,
 * and on the first Start sorts each list by position so a chest's index becomes its chestId.
 * Opening happens once: it plays the open animation on all peers, spawns value orbs for Experience
 * or None chests, and, in the player version, shows a notice screen after 1.5 seconds.
 * HandleOpenedChest reopens saved chests from a bitmask of those ids, and Clear resets the lists
 * for the next load.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TreasureChest : MonoBehaviour, System.IComparable {
    public PickupType type;
    public int value=1;
    public int charId = -1;
    int chestId = -1;

    SwfexPlayer anim;
    public bool isOpened = false;
    
    /// <summary>
    /// Indexed by charId, 0 to 2; stays null on clients, which skip registration.
    /// </summary>
    static List<TreasureChest>[] chestCollection = null;

    void Awake() {
        this.anim = GetComponent<SwfexPlayer>();

        if (Network.isClient)
            return;
        if (TreasureChest.chestCollection == null) {
            chestCollection = new List<TreasureChest>[3];
            for (int i = 0; i < 3; ++i) {
                chestCollection[i] = new List<TreasureChest>();
            }
        }
        // Chests with a negative charId are never registered, so their chestId stays -1.
        if (charId >= 0) {
            chestCollection[charId].Add(this);
        }
    }

    static bool chestCollectionInit = false;
    // Use this for initialization
    void Start () {
        if (Network.isClient)
            return;
        // Relies on Unity running Awake on every chest loaded with the scene before any Start, so
        // the first Start sees them all; later Starts skip the sort through the static flag.
        if (!TreasureChest.chestCollectionInit) {
            TreasureChest.chestCollectionInit = true;
            for (int i = 0; i < 3; ++i) {
                TreasureChest[] chestArr = TreasureChest.chestCollection[i].ToArray();
                System.Array.Sort(chestArr);
                TreasureChest.chestCollection[i].Clear();
                int j = 0;
                foreach (TreasureChest chest in chestArr) {
                    chest.chestId = j;
                    ++j;
                    TreasureChest.chestCollection[i].Add(chest);
                }
            }
        }
    }

    public int CompareTo(object other) {
        Vector3 v = this.transform.position;
        Vector3 o = ((TreasureChest)other).transform.position;
        // Orders by x, falling back to y when x values are approximately equal: (1, 9) sorts
        // before (3, 0), and (2, 1) before (2, 5).
        if (Mathf.Approximately(v.x, o.x) ) {
            return v.y.CompareTo(o.y);
        } else {
            return v.x.CompareTo(o.x);
        }
    }
    
    public void Open(int pID, Player player) {
        if (this.isOpened) {
            return;
        }
        this.isOpened = true;
        GetComponent<NetworkView>().RPC("PlayOpenAnim", RPCMode.All);

        if (type == PickupType.Experience || type == PickupType.None) {
            if (value > 0) {
                for (int i = 0; i < value; ++i) {
                    // Each orb's view ID is allocated here and passed to all peers, so every copy
                    // shares one network identity; pID is passed on to
                    // GlobalFunction.SpawnPickupOrb.
                    GetComponent<NetworkView>().RPC("SpawnPickupOrb2", RPCMode.All, pID, (int)type, transform.position, Network.AllocateViewID());
                }
            }
        }

        StartCoroutine(DisplayTreasureInfo(player));
    }

    /// <summary>
    /// Same as the player version but passes no player ID to the orbs and shows no notice;
    /// HandleOpenedChest uses it to restore chests.
    /// </summary>
    public void Open() {
        if (this.isOpened) {
            return;
        }
        this.isOpened = true;
        GetComponent<NetworkView>().RPC("PlayOpenAnim", RPCMode.All);

        if (type == PickupType.Experience || type == PickupType.None) {
            if (value > 0) {
                for (int i = 0; i < value; ++i) {
                    GetComponent<NetworkView>().RPC("SpawnPickupOrb", RPCMode.All, (int)type, transform.position, Network.AllocateViewID());
                }
            }
        }
    }

    [RPC]
    void PlayOpenAnim() {
        this.anim.gotoAndStop("Open", false);
    }

    [RPC]
    void SpawnPickupOrb(int type, Vector3 pos, NetworkViewID viewId) {
        GlobalFunction.SpawnPickupOrb((PickupType)type, pos, viewId);
    }

    [RPC]
    void SpawnPickupOrb2(int pID, int type, Vector3 pos, NetworkViewID viewId) {
        GlobalFunction.SpawnPickupOrb(pID, (PickupType)type, pos, viewId);
    }

    public int GetChestID() {
        return this.chestId;
    }

    IEnumerator DisplayTreasureInfo(Player player) {
        
        yield return new WaitForSeconds(1.5f);
        player.DisableInput(false);
        GameObject tinfo = ScreenManager.GetInstance().treasureinfo;
        tinfo.SetActive(true);
        tk2dTextMesh tdesc = tinfo.transform.FindChild("treasuredesc").GetComponent<tk2dTextMesh>();
        tk2dTextMesh orbdesc = tinfo.transform.FindChild("orbdesc").GetComponent<tk2dTextMesh>();
 
        string desc = "orb obtained";
        int numoforbs = 0;

        switch (type) {
            case PickupType.Health:
                numoforbs = player.GetCharacterSaveData().healthCollectCount;
                desc = "Health Orb";
                break;
            case PickupType.SpecialAttack:
                numoforbs = player.GetCharacterSaveData().specialCollectCount;
                desc = "Special Orb";
                break;
            case PickupType.Support:
                numoforbs = player.GetCharacterSaveData().supportCollectCount;
                desc = "Support Orb";
                break;
        }

        tdesc.text = desc + " Obtained";

        // Maps the collected count into a set of three: 1, 2, 3 give 1, 2, 3 and 4 gives 1 again;
        // a count of 0 gives 0, since C# keeps the sign of -1 % 3.
        int orb_to_display = (numoforbs - 1) % 3 + 1;

        for (int i = 1; i < 4; i++ ) {
            GameObject orbobj = tinfo.transform.FindChild("orbui"+i).gameObject;
            if (i <= orb_to_display)
                orbobj.SetActive(true);
            else
                orbobj.SetActive(false);

        }

        // Example: a count of 4 shows one orb icon and says 2 remain; a full set of three leaves
        // the line empty.
        int sum = 3 - orb_to_display;
        if (sum == 0) {
            orbdesc.text = string.Empty;
        }
        else {
            orbdesc.text = "Only " + sum + " " + desc + " to collect!";
        }
        
        ScreenManager.GetInstance().ScreenActivate(player.GetPlayerID(), "TreasureNotice", true);

        yield return null;
    }

    public static void HandleOpenedChest(int charId, int chestCollected) {
        if (chestCollection == null) {
            return;
        }
        List<TreasureChest> chestList = chestCollection[charId];
        for (int i = 0; i < chestList.Count; ++i) {
            // Bit i marks the chest whose chestId is i, so chestCollected 5 (binary 101) opens
            // chests 0 and 2; bits past the list's count are ignored.
            int d = (chestCollected >> i) & 1;
            if (d == 1) {
                chestList[i].Open();
            }
        }
    }

    public static void Clear() {
        if (chestCollection == null) {
            return;
        }
        foreach (List<TreasureChest> chestList in chestCollection) {
            if (chestList != null) {
                chestList.Clear();
            }
        }
        // Resetting the flag lets the next scene's first Start sort and number its chests afresh.
        TreasureChest.chestCollectionInit = false;
    }
}
