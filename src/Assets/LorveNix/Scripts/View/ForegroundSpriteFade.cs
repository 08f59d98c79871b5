/*
 * A tk2d sprite's color alpha fades down to alphaWhenOccluding while a Player-tagged collider is
 * inside this trigger, and rises back to 1 after it leaves. The two coroutines are started by name
 * and stop each other, but the fade-in rate depends on the alpha reached and timeToFadeIn.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class ForegroundSpriteFade : MonoBehaviour
{
    public float alphaWhenOccluding = 0.5f;
    public float timeToFade = 1;
    public float timeToFadeIn = 1;

    private bool isFading = false;
    private tk2dBaseSprite sprite;

	// Use this for initialization
	void Start ()
    {
        BoxCollider bc = GetComponent<BoxCollider>();
        bc.isTrigger = true;
        // Stretching the box to 1000 deep lets an overlap in x and y trigger even when the player
        // sits at another depth.
        bc.size = new Vector3(bc.size.x, bc.size.y, 1000f);
        sprite = GetComponent<tk2dBaseSprite>();
	}

    // Update is called once per frame
    void Update ()
    {        
	}

    private void OnTriggerEnter(Collider other)
    {
        if ((other.tag == "Player") && !isFading) 
        {       
            StartCoroutine("StartFade");
        }
    }

    private void OnTriggerExit(Collider other)
    {
        Debug.Log("Leaving trigger");
        if (other.tag == "Player")
            StartCoroutine("StopFade");
    }

    IEnumerator StartFade()
    {
        StopCoroutine("StopFade");
        isFading = true;

        float fadePerSecond = (1 - alphaWhenOccluding) / timeToFade;

        while (sprite.color.a > alphaWhenOccluding)
        {
            sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, sprite.color.a - (fadePerSecond * Time.deltaTime));
            yield return null;
        }
    }

    IEnumerator StopFade()
    {
        StopCoroutine("StartFade");
        isFading = false;
        // An alpha of 0.7 on exit with timeToFadeIn 1 gives 0.3 per second, so the return to 1
        // takes about timeToFadeIn wherever the fade-out stopped.
        float fadePerSecond = (1 - sprite.color.a) / timeToFadeIn;

        while (sprite.color.a < 1f)
        {
            sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, sprite.color.a + (fadePerSecond * Time.deltaTime));
            yield return null;
        }
    }
}
