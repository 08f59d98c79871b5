using UnityEngine;

/// <summary>
/// Uses a special shader that needs properties from this script to creates a wave effect. 
/// </summary>
public class WaterWave : MonoBehaviour
{
    public float frequency = 1;
    public float buoyancy = 300;
    public float buoyancySpeed = 10;
    public float waveSpeed = 10;

    // Update is called once per frame
    void Update()
    {
        if (GetComponent<Renderer>().material.HasProperty("_Buoyancy"))
        {
            GetComponent<Renderer>().material.SetFloat("_Frequency", frequency);
            GetComponent<Renderer>().material.SetFloat("_Buoyancy", buoyancy);
            GetComponent<Renderer>().material.SetFloat("_BuoyancySpeed", buoyancySpeed);
            GetComponent<Renderer>().material.SetFloat("_WaveSpeed", waveSpeed);
        }

    }
}
