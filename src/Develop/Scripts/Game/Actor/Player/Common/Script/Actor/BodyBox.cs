/*
 * Sizes a character's trigger collider from a list of named shape presets, and relays the
 * collider's trigger events and damage to the owning actor. Start records whether the attached
 * collider is a box, sphere or capsule. SetCollisionState later uses that record to copy a
 * preset's center and size into the matching collider type; the name overload searches the list
 * and then calls the index overload. The trigger callbacks drop contacts with the actor's own
 * transform before forwarding.
 */
using UnityEngine;

public class BodyBox : MonoBehaviour
{
    public Actor actor;
    public ColliderData[] colliderDataList;
    /// <summary>
    /// Stays -1 when the collider is none of the three handled types, and then SetCollisionState
    /// matches no case and changes nothing.
    /// </summary>
    private int typeID = -1;
     
    // Use this for initialization
    void Start () 
    {
        switch(GetComponent<Collider>().GetType().ToString())
        {
        case "UnityEngine.BoxCollider": 
            typeID = (int) ColliderDataType.BoxCollider; 
            break;
        case "UnityEngine.SphereCollider":
            typeID = (int) ColliderDataType.SphereCollider;
            break;
        case "UnityEngine.CapsuleCollider":
            typeID = (int) ColliderDataType.CapsuleCollider;
            break;
        }
	}

    void OnTriggerEnter(Collider collider)
    {
        // Contacts with the actor's own transform are skipped, so the body does not report
        // touching itself.
        if(collider.transform == actor.transform)
            return;

        actor.OnBodyBoxEnter(collider); 
    }

    void OnTriggerStay(Collider collider)
    {
        if(collider.transform == actor.transform)
            return;

        actor.OnBodyBoxStay(collider); 
    }

    void OnTriggerExit(Collider collider)
    {
        if(collider.transform == actor.transform)
            return;

        actor.OnBodyBoxExit(collider); 
    }
	
    void TakeDamage(DamageData damageData)
    {
        // Sends the damage fields as an RPC named TakeDamage to all peers through the actor's
        // NetworkView. The enums go as ints, and the argument order has to match the receiving
        // method's parameter list.
        actor.
            GetComponent<NetworkView>().
            RPC("TakeDamage", RPCMode.All, 
            damageData.playerID, 
            damageData.damage, 
            damageData.sourcePos, 
            damageData.hitForce, 
            damageData.hitAngle, 
            damageData.knockedDown, 
            damageData.shakeDuration, 
            (int) damageData.elementType,
            (int) damageData.attackStyleType,
            damageData.applyElementEffect,
            damageData.stunDuration,
            damageData.elementSkillLevel);
    }

    public void SetCollisionState(int dataID)
    {
        if(dataID >= colliderDataList.Length)
        {
            Debug.LogWarning(string.Format("Data ID ({0}) is out of array length!", dataID));
            return;
        }

        // Each preset is read per shape: a box takes size whole, a sphere uses size.x as radius,
        // and a capsule uses size.x as radius and size.y as height. For example, size (0.5, 2, 0)
        // on a capsule gives radius 0.5 and height 2.
        switch(typeID)
        {
        case (int) ColliderDataType.BoxCollider:
            BoxCollider bc = (BoxCollider) GetComponent<Collider>();
            bc.center = colliderDataList[dataID].center;
            bc.size = colliderDataList[dataID].size;
            break;
        case (int) ColliderDataType.SphereCollider:
            SphereCollider sc = (SphereCollider) GetComponent<Collider>();
            sc.center = colliderDataList[dataID].center;
            sc.radius = colliderDataList[dataID].size.x;
            break;
        case (int) ColliderDataType.CapsuleCollider:
            CapsuleCollider cc = (CapsuleCollider) GetComponent<Collider>();
            cc.center = colliderDataList[dataID].center;
            cc.radius = colliderDataList[dataID].size.x;
            cc.height = colliderDataList[dataID].size.y;
            break;
        }
    }

    public void SetCollisionState(string dataName)
    {
        // -1 marks not found; the loop keeps the first preset whose name equals dataName and skips
        // presets with no name.
        int dataID = -1;

        for(int i = 0; i < colliderDataList.Length; i++)
        {
            ColliderData colliderData = colliderDataList[i];

            if(colliderData.name == null) continue;

            if(colliderData.name == dataName)
            {
                dataID = i;
                break;
            }
        }

        if(dataID == -1)
        {
            Debug.LogWarning(string.Format("Name ({0}) requested, not found!", dataName));
            return;
        }

        SetCollisionState(dataID);
    }
}
