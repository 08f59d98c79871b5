/*
 * Reveals the mesh over duration seconds by ramping the shader's _Offset from 0 to a width taken
 * from RunTimeTileSetting, while the ice particle object sweeps across in x and the AudioSource
 * plays. Start must have run before Activate so that width and the shader are set, and
 * ActivateNextEvent runs only once the reveal has finished.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(RunTimeTileSetting))]
[RequireComponent(typeof(MeshRenderer))]
public class GraduallyVisible : EventInterface
{
    public float duration = 3;
    static Shader requiredShader;
    private float width;
    public GameObject iceParticles;
    AudioSource aSrc;

    void Awake()
    {
        aSrc = transform.GetComponent<AudioSource>();        
    }
	// Use this for initialization
	void Start ()
    {      
            iceParticles.SetActive(false);  
        RunTimeTileSetting bts = GetComponent<RunTimeTileSetting>();
        // This is the _Offset value for a full reveal. For example, pixelPerUnit 32, pixelSize.x
        // 64 and scale.x 2 give 32 / 64 * 2 = 1.
        width = bts.pixelPerUnit / bts.pixelSize.x * transform.localScale.x;
        // The shader is looked up by name once and is then shared by every instance through the
        // static field.
        if (requiredShader == null)
            requiredShader = Shader.Find("IxroTo/PartialTransparent");
        if (GetComponent<Renderer>().material.shader != requiredShader)
            GetComponent<Renderer>().material.shader = requiredShader;
        GetComponent<Renderer>().material.SetFloat("_Offset", 0);
	}

    void Update()
    {

    }

    public override void Activate()
    {        
        isActivated = true;
        StartCoroutine(AppearRoutine());
    }
    
    IEnumerator AppearRoutine()
    {        
        iceParticles.SetActive(true);
        iceParticles.GetComponent<IceTrail>().StartEmitting();
        aSrc.Play();
        Vector3 originalParticlePos = iceParticles.transform.position;
        Vector3 particlePos = iceParticles.transform.position;
        float time = 0;
        while (time < duration)
        {
            // The wait comes before the increment, so the first step uses a real frame's delta.
            // Because time can pass duration on the last step, mid can exceed 1 for that frame.
            yield return new WaitForEndOfFrame(); 
            time += Time.deltaTime;
            float mid = time / duration;
            GetComponent<Renderer>().material.SetFloat("_Offset", mid * width);
            particlePos.x = originalParticlePos.x + mid * transform.localScale.x;
            iceParticles.transform.position = particlePos;
        }
        
        iceParticles.SetActive(false);
        iceParticles.GetComponent<IceTrail>().StopEmitting();
        aSrc.Stop();
        // Setting the value to exactly width keeps the end state from depending on how far the
        // last frame overshot.
        GetComponent<Renderer>().material.SetFloat("_Offset", width);
        ActivateNextEvent();
    }

}
