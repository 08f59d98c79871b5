/*
 * Fakes a light by animating the alpha of a tk2dSprite on the same object, in one of three modes
 * set by lighttype. RandomFlicker and Pulsing are recomputed every frame in Update from Time.time.
 * DelayLight is driven only by a self-restarting Transition coroutine started once in Start.
 */
using UnityEngine;
using System.Collections;

public class LightingAdjustment : MonoBehaviour {

    public enum LightType {
        RandomFlicker,
        Pulsing,
        DelayLight
    }

    /// <summary>
    /// A fixed x coordinate for the Perlin noise sample, picked once per instance so that lights
    /// with the same settings flicker out of step.
    /// </summary>
    private float randomInterpolate;
    public float minIntensity;
    public float maxIntensity = 1;
    public float transitionTime = 2;
    public float delay = 1;
    public bool isInitiallylit = true;
    private tk2dSprite fakelight = null;
    public LightType lighttype = LightType.RandomFlicker;

    void Start() {
        fakelight = GetComponent<tk2dSprite>();
        randomInterpolate = Random.Range(minIntensity, maxIntensity);
        // Fades toward the opposite of the initial state. For example, starting lit with min 0,
        // max 1, transitionTime 2 and delay 1, it fades to 0 over 2 s, holds for 1 s, then fades
        // to 1 over 2 s, repeating.
        if (lighttype == LightType.DelayLight)
            StartCoroutine(Transition(!isInitiallylit));
    }

    IEnumerator Transition(bool turnOn) {
        float initialBrightness = fakelight.color.a;
        float targetBrightness = turnOn ? maxIntensity : minIntensity;
        float startTime = Time.time;
        float endTime = startTime + transitionTime;
        Color tempcolor = fakelight.color;

        while (endTime >= Time.time) { //Fairly crude implementation, but it gets the job done.
            tempcolor.a = Mathf.Lerp(initialBrightness, targetBrightness, (Time.time - startTime) / transitionTime);
            fakelight.color = tempcolor;

            yield return null;
        }
        // Records the state just reached, so the coroutine started after the delay fades the other
        // way.
        isInitiallylit = turnOn;
        yield return new WaitForSeconds(delay);
        StartCoroutine(Transition(!isInitiallylit));
    }

    // Update is called once per frame
    void Update () {

        switch (lighttype) {
            case LightType.RandomFlicker:
                //Gets a random intensity between max and min, then uses Mathf.PerlinNoise to interpolate between the values over time.
                float perlin = Mathf.PerlinNoise(randomInterpolate, Time.time);
                Color tempcolor = fakelight.color;
                tempcolor.a = Mathf.Lerp(minIntensity, maxIntensity, perlin);
                fakelight.color = tempcolor;
                break;
            case LightType.Pulsing:
                //Smoothly pulses back and forth between max and min.
                Color tempcolor2 = fakelight.color;
                // Alpha runs from 0 up to maxIntensity and back, with transitionTime acting as a
                // speed multiplier rather than a duration.
                tempcolor2.a = Mathf.PingPong(Time.time * transitionTime, maxIntensity);
                fakelight.color = tempcolor2;
                break;
            case LightType.DelayLight:
                break;
        }
    }
}
