using System.Collections;
using UnityEngine;

/// <summary>
/// Randomly changes the _Level property of the material in range 0 to 1
/// </summary>
public class RandomGlow : MonoBehaviour
{
    /// <summary>
    /// The _Color property of the material. Only changes when the initial one is different from this one.
    /// </summary>
    public Color glowColor = new Color(1, 1, 1, 1);
    
    /// <summary>
    /// The range of possible _Level property. 0 is off and 1 is max normaly.
    /// </summary>
    public Vector2 glowRange = new Vector2(0, 1);

    /// <summary>
    /// Speed of the lighting. It's update rate per second.
    /// </summary>
    public float updateSpeed = 5;
    
    private Vector2 finalRange;

    // Use this for initialization
    void Start()
    {
        if (GetComponent<Renderer>().material.HasProperty("_Color"))
        {
            if (glowColor != GetComponent<Renderer>().material.GetColor("_Color"))
            {
                GetComponent<Renderer>().material.SetColor("_Color", glowColor);
            }
        }

        finalRange.x = Mathf.Max(0, glowRange.x);
        finalRange.y = Mathf.Min(1, glowRange.y);

        StartCoroutine("UpdateGlow");
    }

    IEnumerator UpdateGlow()
    {
        while (true)
        {
            if (GetComponent<Renderer>().material.HasProperty("_Level"))
            {
                float matLevel = GetComponent<Renderer>().material.GetFloat("_Level");
                float newLevel = matLevel + Random.Range(-0.1f, 0.1f);
                
                //Clamps the final level to range
                newLevel = Mathf.Clamp(newLevel, finalRange.x, finalRange.y);

                if (newLevel != matLevel)
                {
                    GetComponent<Renderer>().material.SetFloat("_Level", newLevel);
                }

            }
            if (updateSpeed == 0) yield return new WaitForSeconds(2); //Just a safeguard
            else yield return new WaitForSeconds(1 / updateSpeed);
        }
    }
}
