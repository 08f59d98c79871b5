/*
 * While emitting, network-spawns one ice particle per frame at a random point within 10 units on x
 * and y of this object; StartEmitting and StopEmitting switch this on and off.
 */
using UnityEngine;

public class IceTrail : MonoBehaviour
{
    public Transform iceParticlePrefab;
    
    private bool isEmitting;

    void Start()
    {

    }

    void Update()
    {
        if (isEmitting)
        {
            Vector3 randomDelta = transform.position;
            randomDelta.x += Random.Range(-10f, 10f);
            randomDelta.y += Random.Range(-10f, 10f);

            // Marks the prefab as playing so the spawned copy starts animated, then resets the
            // prefab.
            iceParticlePrefab.GetComponent<SwfexPlayer>().playing = true;
            Transform ice = (Transform)Network.Instantiate(iceParticlePrefab, randomDelta, iceParticlePrefab.transform.rotation,0);
            iceParticlePrefab.GetComponent<SwfexPlayer>().playing = false;
        }
    }

    public void StartEmitting()
    {
        isEmitting = true;
    }

    public void StopEmitting()
    {
        isEmitting = false;
    }
}
