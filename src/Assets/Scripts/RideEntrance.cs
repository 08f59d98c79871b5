/*
 * Boards a player onto its ride on the server when a Player-tagged collider inside the trigger is
 * in the Fall state. If ride.PlayerEnter accepts, the entrance deactivates itself so it cannot be
 * used again while occupied.
 */
using UnityEngine;

public class RideEntrance : MonoBehaviour
{
    public Ride ride;

    void Start()
    {

    }

    void OnTriggerStay(Collider collider)
    {
        if (!Network.isServer)
        {
            return;
        }
        if (!collider.CompareTag("Player"))
        {
            return;
        }

        Player player = collider.GetComponent<Player>();
        // Boarding happens only while the player is falling, such as when dropping onto the
        // entrance.
        if (player.GetCurrentState() == "Fall")
        {
            if (ride.PlayerEnter(this, player))
            {
                gameObject.SetActive(false);
            }
        }
    }
}
