/*
 * Switches the renderer's material to a shared swaying shader while keeping its main texture. Each
 * object gets a random sway speed between minSpeed and maxSpeed and a sway width of swayDist.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class SwayingObject : MonoBehaviour
{
    public float minSpeed = 50f;
    public float maxSpeed = 200;
    public float swayDist = 1;
    public static Shader shader;
    private Texture tex;
	// Use this for initialization
	void Awake ()
    {
        if (shader == null)
        {
            shader = Shader.Find("IxroTo/Swaying");
        }
        // If the material has no main texture, tex stays null, and _MainTex is then set to null.
        if (GetComponent<Renderer>().material.mainTexture != null)
            tex = GetComponent<Renderer>().material.mainTexture;
        GetComponent<Renderer>().material.shader = shader;
        GetComponent<Renderer>().material.SetTexture("_MainTex", tex);
        GetComponent<Renderer>().material.SetFloat("_Speed", Random.Range(minSpeed, maxSpeed));
        GetComponent<Renderer>().material.SetFloat("_Wide", swayDist);
	}
}
