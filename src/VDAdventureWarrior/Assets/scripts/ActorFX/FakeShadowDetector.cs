/*
 * Places a shadow object where a ray from this object hits within range, and fades the shadow's
 * colour with height. Each frame, Update casts along transform.forward using the inherited dist
 * and layerMask. A hit goes to ProcessShadow, which moves the shadow and sets its alpha. A miss
 * makes the shadow fully transparent.
 */
using UnityEngine;

public class FakeShadowDetector : RaycastDetector
{
    public Transform shadowObject;
    private Renderer shadowRenderer;
    
    public float minAlpha = 0.2f;
    public float minDist = 2f;
    public float maxDist = 10f;

    void Awake()
    {
        if (shadowObject != null)
        {
            shadowRenderer = shadowObject.GetComponent<Renderer>();
        }
    }
    void Update()
    {
        if (shadowObject != null)
        {
            RaycastHit hit = new RaycastHit();

            if (Physics.Raycast(transform.position, transform.forward, out hit, dist, layerMask))
            {
                ProcessShadow(hit.point);
            }
            else
            {
                // No hit within range: a clear colour hides the shadow without disabling it.
                shadowRenderer.material.color = Color.clear;
            }
        }
    }
    void ProcessShadow(Vector3 point)
    {
        Vector3 shadowPos = point;
        // Lifts the shadow slightly so it sits just above the hit surface.
        shadowPos.y += 0.05f;
        shadowObject.position = shadowPos;

        float alpha = 1f;

        // This is vertical height above the shadow, not the ray length. It hides the inherited
        // dist.
        float dist = transform.position.y - shadowPos.y;
        if (dist <= minDist)
        {
            alpha = 1f;
        }
        else if (dist >= maxDist)
        {
            alpha = minAlpha;
        }
        else
        {
            // With maxDist 10, a height of 5 gives 1 - 0.5 = 0.5, and a height of 9 gives 0.1,
            // which is clamped up to minAlpha 0.2.
            alpha = dist / maxDist;
            alpha = 1f - alpha;
            alpha = Mathf.Clamp(alpha, minAlpha, 1f);
        }

        shadowRenderer.material.color = new Color(0, 0, 0, alpha);
    }
}
