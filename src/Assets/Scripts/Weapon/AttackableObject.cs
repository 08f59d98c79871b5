/*
 * A breakable object whose health is shown by sprite-sheet frames. TakeDamage lowers health, picks
 * the frame for the share of health lost, and syncs it by RPC. A hit it survives shakes it and, if
 * damage is above zero, flashes it red on every peer. A lethal hit runs HandleDestroy for loot,
 * area damage, explosion and removal, then knocks the body away from the damage source. The
 * isDestroyed guard makes the death path run once.
 */
using UnityEngine;
using System.Collections;

public class AttackableObject : MonoBehaviour {

    public float maxHealthPoint;

    private float healthPoint;

    public GameObject loot;

    private bool isDestroyed;

    public Renderer image;
    public SpriteFrame[] frames;
    private int currentImageFrame;

    public float areaDamageRadius;
    public float areaDamagePoint;
    public float areaDamageForce = 80f;
    public float areaDamageAngle = 45f;
    public float destroyTime = 1f;
    public ParticleSystem explosion;

    private float damageTime = 0.2f;

	void Start ()
    {
        healthPoint = maxHealthPoint;

        UpdateImageFrame(0);
	}

    [RPC]
    private void UpdateImageFrame(int frameID)
    {
        // Selects the frame's region of the texture through tiling and offset; Start shows frame
        // 0, so frames must not be empty.
        image.material.mainTextureScale = frames[frameID].tiling;
        image.material.mainTextureOffset = frames[frameID].offset;
    }
	
	public void TakeDamage(DamageData damageData)
    {
        if (isDestroyed)
            return;

        healthPoint -= damageData.damage;

        if (healthPoint <= 0)
        {
            isDestroyed = true;
        }

        // The frame index grows with health lost: with max 100, 4 frames and health 60 it is
        // floor(0.4 * 4) = 1. At 0 health or below the index reaches 4 or more, and the bound
        // check keeps the last frame shown.
        int spriteFrame = Mathf.FloorToInt((1 - healthPoint / maxHealthPoint) * frames.Length);

        if (spriteFrame != currentImageFrame && spriteFrame < frames.Length)
        {
            currentImageFrame = spriteFrame;
            GetComponent<NetworkView>().RPC("UpdateImageFrame", RPCMode.All, currentImageFrame);
        }

        if (isDestroyed)
        {
            HandleDestroy();

            GetComponent<Rigidbody>().isKinematic = false;
            Vector3 force = new Vector3(20f, 20f, 0);

            // Pushes the body away from the source: 20 up and 20 along x, with x negated when the
            // object is left of the source.
            if (transform.position.x < damageData.sourcePos.x)
                force.x = -force.x;

            GetComponent<Rigidbody>().AddForce(force, ForceMode.Impulse);
        }
        else
        {
            GetComponent<NetworkView>().RPC("ShakeObject", RPCMode.All);

            // Zero-damage hits still shake the object but do not flash it.
            if (damageData.damage > 0)
                GetComponent<NetworkView>().RPC("NetworkFlickColor", RPCMode.All);

                
        }
        
    }

    [RPC]
    void NetworkFlickColor()
    {
        StopCoroutine("FlickColor");
        StartCoroutine(FlickColor());
    }
    IEnumerator FlickColor()
    {
        // Shows red for damageTime (0.2 s), then white again.
        image.material.SetColor("_Color", Color.red);

        yield return new WaitForSeconds(damageTime);

        image.material.SetColor("_Color", Color.white);
    }

    [RPC]
    void ShakeObject()
    {
        iTween.ShakePosition(gameObject, iTween.Hash("amount", new Vector3(1, 1, 1), "time", damageTime));
    }

    void HandleDestroy()
    {


        if (loot != null)
        {
            GameObject lootObject = (GameObject)Network.Instantiate(loot, transform.position, loot.transform.rotation, 0);
            // Stops the loot from colliding with this object as it is popped upward.
            Physics.IgnoreCollision(lootObject.GetComponent<Collider>(), GetComponent<Collider>());
            lootObject.GetComponent<Rigidbody>().AddForce(0, 10, 0, ForceMode.Impulse);
        }

        if (areaDamageRadius > 0)
        {
            Collider[] colliders = Physics.OverlapSphere(transform.position, areaDamageRadius);

            foreach (Collider collider in colliders)
            {
                // Only player and enemy body boxes take area damage, sent from this object's
                // position with the areaDamage settings.
                if (collider.CompareTag("PlayerBodyBox") || collider.CompareTag("EnemyBodyBox"))
                {
                    DamageData damageData = new DamageData(transform.position, areaDamagePoint, areaDamageForce, areaDamageAngle, false, 0f, 0f, ElementType.None, AttackStyleType.None, false, 0);
                    collider.SendMessage("TakeDamage", damageData);
                }
            }
        }

        if (explosion != null)
        {
            ParticleSystem smoke = (ParticleSystem)Network.Instantiate(explosion, transform.position, explosion.transform.rotation,0);

            smoke.Play();
            StartCoroutine(CheckParticleActive(smoke));

        }
        
        // With destroyTime 0 and an explosion, the object is hidden on all peers, and
        // CheckParticleActive removes it once the particles finish. With destroyTime 0 and no
        // explosion, it is removed at once.
        if (destroyTime == 0)
        {
            if (explosion == null)
            {
                Network.Destroy(gameObject);
            }
            else
            {
                image.enabled = false;

                GetComponent<NetworkView>().RPC("Disable", RPCMode.Others);
            }
        }
        else
        {
            StartCoroutine(Destroy());
        }
    }

    IEnumerator CheckParticleActive(ParticleSystem particle)
    {
        while (particle.IsAlive())
        {
            yield return new WaitForEndOfFrame();
        }

        Network.Destroy(particle.gameObject);

        if (destroyTime == 0)
        {
            Network.Destroy(gameObject);
        }
    }

    IEnumerator Destroy()
    {
        // Waits 2 s, then fades alpha linearly to 0 over destroyTime; for example, destroyTime 1
        // and alpha 1 give alpha 0.5 after half a second.
        yield return new WaitForSeconds(2);

        Color color = image.material.GetColor("_Color");
        float alphaStart = color.a;
        float time = 0;
        while (time < destroyTime)
        {
            float newAlpha =  (1f - (time / destroyTime))*alphaStart;
            color.a = newAlpha;
            image.material.SetColor("_Color", color);
            yield return new WaitForEndOfFrame();
            time += Time.deltaTime;
        }

        Network.Destroy(gameObject);
    }

    [RPC]
    void Disable()
    {
        image.enabled = false;
    }
}
