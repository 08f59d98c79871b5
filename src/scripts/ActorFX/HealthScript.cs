/*
 * Stores unclamped health and calls one registered callback the first frame health reaches zero or
 * below.
 */
using UnityEngine;

public class HealthScript : MonoBehaviour
{
    private DestroyCallBack callbackfn;
    private bool called = false;

    public float currentHealth_ = 100f;
    public float maxHealth_ = 100f;

    public delegate void DestroyCallBack();

    void Start()
    {
    }
    void Update()
    {
        if (currentHealth_ <= 0 && callbackfn != null)
        {
            if (!called)
            {
                // called is never reset, so a callback registered after the first firing is never
                // invoked.
                called = true;
                callbackfn();

                callbackfn = null;
            }
        }
    }
    public void RegisterCallBack(DestroyCallBack fn)
    { 
        callbackfn = fn; 
    }

    public float GetHealthPercent()
    {
        // For example, 50 of 100 gives 0.5. A non-positive maximum returns -1 instead of dividing.
        if (maxHealth_ > 0)
            return currentHealth_ / maxHealth_;

        return -1f;
    }

    public float GetCurrentHealth()
    {
        return currentHealth_;
    }

    public void SetCurrentHealth(float hp)
    {
        currentHealth_ = hp;
    }
}
