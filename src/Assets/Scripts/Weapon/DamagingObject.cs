/*
 * Deals networked damage to objects whose tag is in damagable when it touches them. On Start it
 * either network-spawns its own animation player or uses the assigned one, applies the sprite
 * frame to the renderer material, and enables interpolation only on clients. Trigger and collision
 * callbacks both lead to OnCollide, which sends each matching collider a copy of damageData and
 * raises OnHitEvent. When hitOnceOnly is set and something was hit, it can also spawn an explosion
 * that damages nearby tagged colliders, and then it drops its listeners and network-destroys
 * itself.
 */
using UnityEngine;

public class DamagingObject : MonoBehaviour {

    public delegate void OnHitHandler(Transform self, Transform other);

    public event OnHitHandler OnHitEvent;

    public string[] damagable;

    public DamageData damageData;

    public bool hitOnceOnly;

    public ParticleSystem explosion;

    public float explosionRadius;
    public float explosionDamage;

    public SwfexPlayer swfexAnimation;
    public string swfexLabel;

    private SwfexPlayer swfexAnim;

    public bool isPrefab;

    public Renderer image;
    public SpriteFrame frame;

    void Start()
    {
        if (swfexAnimation != null && isPrefab)
        {
            // This spawned instance is network-destroyed together with this object in OnCollide.
            swfexAnim = ((GameObject)Network.Instantiate(swfexAnimation.gameObject, transform.position, transform.rotation,0)).GetComponent<SwfexPlayer>();
        }
        else
        {
            swfexAnim = swfexAnimation;
        }

        if (swfexAnim != null)
        {
            swfexAnim.gotoAndPlay(swfexLabel);
        }

        if( image != null )
        {
            image.material.mainTextureOffset = frame.offset;
            image.material.mainTextureScale = frame.tiling;   
            
        }
        NetworkInterpolatedTransform nt = GetComponent<NetworkInterpolatedTransform>();

        // Interpolation runs only on clients; the server leaves it disabled.
        if (nt != null) nt.enabled = Network.isClient;
    }

    void OnTriggerEnter(Collider collider)
    {
        // Trigger contact counts only when the other collider is also a trigger.
        if (!collider.isTrigger)
            return;

        OnCollide(collider);
    }

    void OnCollisionEnter(Collision collision)
    {
        if (GetComponent<Collider>().isTrigger)
            return;

        OnCollide(collision.collider);
    }

    void OnCollide(Collider collider)
    {
        bool hitOne = false;

        // There is no break, so a collider matching several listed tags (or a tag listed twice) is
        // damaged and reported once per match.
        foreach (string tag in damagable)
        {
            if (collider.CompareTag(tag))
            {
                // Copying keeps the shared damageData template unchanged when sourcePos is set for
                // this receiver.
                DamageData newData = new DamageData(damageData);                            
                newData.sourcePos = transform.position;
                collider.SendMessage("TakeDamage", newData, SendMessageOptions.DontRequireReceiver); 
                hitOne = true;
                if( OnHitEvent != null )
                {
                    OnHitEvent(transform, collider.transform);
                }                
            }
        }

        // Without hitOnceOnly the object stays alive and damages again on every new contact.
        if (hitOne && hitOnceOnly)
        {
            

            if (explosion != null && explosionRadius > 0)
            {
                
                ParticleSystem newExplosion = (ParticleSystem)Network.Instantiate(explosion, transform.position, explosion.transform.rotation,0) ;
                newExplosion.Play(); 

                Collider[] colliders = Physics.OverlapSphere(transform.position, explosionRadius);

                foreach (Collider col in colliders)
                {
                    foreach (string tag in damagable)
                    {
                        // The directly hit collider is skipped, so it takes only the contact
                        // damage and not explosionDamage as well.
                        if (col != collider && col.CompareTag(tag))
                        {
                            DamageData newData = new DamageData(damageData);
                            newData.sourcePos = transform.position;
                            newData.damage = explosionDamage;
                            col.SendMessage("TakeDamage", newData, SendMessageOptions.DontRequireReceiver);
                        }
                    }
                }
            }

            OnHitEvent = null;

            if (isPrefab && swfexAnim != null)
                Network.Destroy(swfexAnim.gameObject);

            Network.Destroy(gameObject);
        }
        
    }

    public void AddListener(OnHitHandler listener)
    {
        if (listener != null)
        {            
            OnHitEvent += listener;
        }
    }

    public void RemoveListener(OnHitHandler listener)
    {
        if (listener != null)
        {            
            OnHitEvent -= listener;
        }
    }
}
