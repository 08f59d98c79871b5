/*
 * An orb that, after Bounce throws it, homes in on a player each frame, applies its health,
 * experience or special-gauge value on contact, then has every peer return it to the pool. The
 * target is the player set through PlayerID, otherwise the nearest living player. SetType records
 * the kind and switches the sprite to match.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PickupOrb : MonoBehaviour {
    public PickupType type;
    public float pickUpValue;
    private tk2dSprite image;
    private bool reachTarget;
    public float bounceForce = 5f;
    public float magnetDist = 100f;
    public float moveSpeed = 100f;
    private int playerID = -1;

    public int PlayerID {
        set {
            this.playerID = value;
        }
    }
   
	// Use this for initialization
	void Awake () {
        NetworkInterpolatedTransform t = GetComponent<NetworkInterpolatedTransform>();
        t.enabled = Network.isClient;
        this.image = GetComponent<tk2dSprite>();
	}

    void Start() {
    }

    public void Bounce() {
        Vector3 force = Vector3.up * this.bounceForce;
        // With the default bounceForce of 5 the impulse is 10 up, -200 to 200 in x and -100 to 100
        // in z.
        force.x = Random.Range(-2f, 2f) * 100;
        force.z = Random.Range(-1f, 1f) * 100;
        force.y *= 2;

        GetComponent<Rigidbody>().AddForce(force, ForceMode.Impulse);
        // Homing starts half a second after the bounce, through FlyToPlayer, which is called by
        // name.
        Invoke("FlyToPlayer", 0.5f);
        reachTarget = false;
    }

    void FlyToPlayer() {
        StartCoroutine(this.SearchForPlayer());
    }
	
    IEnumerator SearchForPlayer() {   
        List<Player> playerList = PlayerManager.GetInstance().GetAlivePlayerList();

        while (playerList.Count > 0) {
            Player nearest = null;
            float distNearest = Mathf.Infinity;
            Vector3 currentPos = transform.position;

            // A set PlayerID targets that player with distance taken as 0, so it is always in
            // range while the alive list is non-empty.
            if (playerID>-1) {
                nearest = PlayerManager.GetInstance().GetPlayerData(playerID).playerObject;
                distNearest = 0;
            }
            else {
                foreach (Player player in playerList) {
                float dist = (player.transform.position - currentPos).sqrMagnitude;
                if (nearest == null) {
                    nearest = player;
                    distNearest = dist;
                }
                else if (dist < distNearest) {
                    distNearest = dist;
                    nearest = player;
                }
            }
            }
            

            // distNearest is squared, so homing ends once the nearest player is over 100 units
            // away.
            if (distNearest > 100*100) {
                yield break;
            }

            float attractDist = this.magnetDist;
            if (nearest.GetElement() == ElementType.Blackhole) {
                attractDist *= 2;
            }
            // With magnetDist 100, the pull begins once the squared distance is below 100, about
            // 10 units, or below 200 for a player whose element is Blackhole.
            if (attractDist > distNearest) {
                Vector3 dir = nearest.transform.position - currentPos + Vector3.up*5;
                GetComponent<Rigidbody>().AddForce(dir.normalized * this.moveSpeed*2, ForceMode.Acceleration);
                
                // Contact is measured to a point 5 units above the player, within about 3.16 units
                // since 10 is the squared limit.
                if (dir.sqrMagnitude < 10) {
                    switch (this.type) {
                        case PickupType.Health:
                            nearest.UpdateHealth(nearest.healthPoint + pickUpValue);
                            break;
                        case PickupType.Experience:
                            // The value is truncated, so 2.7 gives 2 experience.
                            nearest.AddExperience((int)pickUpValue);
                            break;
                        case PickupType.SpecialAttack:
                            nearest.UpdateSpecialAttackGauge(pickUpValue);
                            break;
                    }
                    // Store runs on every peer, so each puts its copy back into the pool under the
                    // PickupOrb key.
                    GetComponent<NetworkView>().RPC("Store", RPCMode.All);
                    this.reachTarget = true;
                    yield break;
                }
            }
            yield return new WaitForEndOfFrame();
        }
    }

    void ChangeToCollider() {
        this.GetComponent<Collider>().isTrigger = false;
    }

    public void SetType(PickupType type) {
        this.type = type;

        switch (type) {
            case PickupType.Experience:
                this.image.SetSprite("OrbExp");
                break;
            case PickupType.Health:
                this.image.SetSprite("OrbHealth");
                break;
            case PickupType.SpecialAttack:
                this.image.SetSprite("OrbSpecial");
                break;
        }

    }

    public bool HasReachedTarget() {
        return this.reachTarget;
    }

    [RPC]
    void Store() {
        PoolManager.Store("PickupOrb", gameObject);
    }
}
