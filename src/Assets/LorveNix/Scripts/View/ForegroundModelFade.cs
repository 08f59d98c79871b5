/*
 * When a Player-tagged collider enters this object's trigger, the mesh material's alpha fades down
 * to alphaWhenOccluding, and when it leaves, the alpha rises back to 1. Both fades are coroutines
 * started by name, so each can stop the other through StopCoroutine. isFading keeps a second
 * fade-out from starting until a fade-in clears it.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class ForegroundModelFade : MonoBehaviour
{
    public float alphaWhenOccluding = 0.5f;
    public float timeToFade = 1;

    private bool isFading = false;
    private MeshRenderer renderer;

    // Use this for initialization
    void Start()
    {
        BoxCollider bc = GetComponent<BoxCollider>();
        // The trigger flag is forced on so the enter and exit callbacks fire for this collider.
        bc.isTrigger = true;
        renderer = GetComponent<MeshRenderer>();
    }

    // Update is called once per frame
    void Update()
    {        
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player" && !isFading)
        {
            StartCoroutine("StartFade");
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player")
        {
            StartCoroutine("StopFade");
        }
    }

    private IEnumerator StartFade()
    {
        StopCoroutine("StopFade");
        isFading = true;

        // With alphaWhenOccluding 0.5 and timeToFade 1, the rate is 0.5 per second, so fading from
        // 1 takes about one second.
        float fadePerSecond = (1 - alphaWhenOccluding) / timeToFade;

        while (renderer.material.color.a > alphaWhenOccluding)
        {
            renderer.material.color = new Color(renderer.material.color.r, renderer.material.color.g, renderer.material.color.b, renderer.material.color.a - (fadePerSecond * Time.deltaTime));
            yield return null;
        }
    }

    private IEnumerator StopFade()
    {
        StopCoroutine("StartFade");
        isFading = false;
        float fadePerSecond = (1 - alphaWhenOccluding) / timeToFade;

        while (renderer.material.color.a < 1f)
        {
            renderer.material.color = new Color(renderer.material.color.r, renderer.material.color.g, renderer.material.color.b, renderer.material.color.a + (fadePerSecond * Time.deltaTime));
            yield return null;
        }
    }
}
