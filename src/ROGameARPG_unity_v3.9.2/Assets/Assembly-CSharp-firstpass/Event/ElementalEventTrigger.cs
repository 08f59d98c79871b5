/*
 * The server adds damage of the matching element to currentEnergy and, once it reaches capacity,
 * activates the linked events. Below capacity, energy leaks over time. Every change goes to all
 * peers through the UpdateAnim RPC, which moves the charge animation to a frame matching the fill
 * ratio. After activation, further damage is ignored.
 */
using UnityEngine;
using System.Collections;

public class ElementalEventTrigger : MonoBehaviour 
{
	public EventInterface[] events;                                 // The activated Event
	public ElementType      elem;                                   // Element type that trigger the event
	public SwfexPlayer      anim;                                   // Graphic that indicate the element is charging
    public string           frameControlLabel;                      // Which frame range to control
    public string           postActivateLabel;                      // play this after activated
	public bool             isActivated = false;                    // is activated yet? (avoid multiple sending response)

	public float		    capacity = 100;                         // Energy limit    
	public float		    reduceSpeed = 1f;						// how fast capacity will be lost in 1 second.

	float                   currentEnergy = 0;                      // Current element strength

    /// <summary>
    /// Read once in Start. It stays 0 when frameControlLabel is empty, and then UpdateAnim always
    /// shows Idle.
    /// </summary>
    int animTotalFrame = 0;                                         // total control frame

	void Start()
	{
        if (anim != null)
        {
            if (frameControlLabel != string.Empty)
            {
                animTotalFrame = anim.getAnimationTotalFrame(frameControlLabel);
            }
            anim.gotoAndPlay("Idle");
        }
	}

	public void TakeDamage(DamageData damageData)
	{
		if(Network.isClient)
			return;
		
		if(isActivated)
			return;
		
		if(damageData.elementType != elem)
			return;
		
		currentEnergy += damageData.damage;
		// The string form matches StartCoroutine("LeakEnergy"), so each hit restarts the leak from
		// the new total. On activation the leak stays stopped.
		StopCoroutine("LeakEnergy");		
		
		if(currentEnergy >= capacity)
		{
			Activate();
		}
		else
		{
			GetComponent<NetworkView>().RPC("UpdateAnim" , RPCMode.All, currentEnergy );
			StartCoroutine("LeakEnergy");
		}
	}
	
	IEnumerator LeakEnergy()
	{
		while(currentEnergy > 0)
		{
			yield return new WaitForSeconds(0.1f);
			// Ten ticks per second at reduceSpeed/10 each. For example, reduceSpeed 1 removes 1
			// energy per second.
			currentEnergy -= reduceSpeed/10f;
			GetComponent<NetworkView>().RPC("UpdateAnim" , RPCMode.All, currentEnergy );
		}
		
		// The last tick can overshoot below zero, so the value is clamped before the final
		// broadcast.
		if(currentEnergy < 0)
			currentEnergy = 0;
		
		GetComponent<NetworkView>().RPC("UpdateAnim" , RPCMode.All, currentEnergy );
	}

    void Activate()
    {
        // When postActivateLabel is set, anim must be assigned.
        if (postActivateLabel != string.Empty)
        {
            anim.gotoAndPlay(postActivateLabel);
        }

        isActivated = true;

        foreach (EventInterface _event in events)
        {
            // Events already activated elsewhere are skipped.
            if (!_event.isActivated)
            {
                _event.Activate();
            }
        }
    }
	
	[RPC]
	void UpdateAnim(float value)
	{
		if(anim == null)
			return;

        // For example, capacity 100, value 50 and animTotalFrame 30 give a ratio of 0.5 and frame
        // 15. Values above capacity are capped at the last frame, and frame 0 shows Idle.
        float currentPercentage = value / capacity;
        if (currentPercentage > 1f)
            currentPercentage = 1f;

        int frame = (int)(currentPercentage * animTotalFrame);
        if (frame == 0)
        {
            if (anim.currentLabel != "Idle")
            {
                anim.gotoAndPlay("Idle");
            }
            return;
        }

        // The switch to the control label and its start frame happens only on entering it. After
        // that, only the frame changes.
        if (anim.currentLabel != frameControlLabel)
        {
            anim.currentLabel = frameControlLabel;
            anim.gotoAndStop(anim.currentLabelS.frameStart);
        }

        anim.DrawFrame(anim.currentLabelS.frameStart + frame);
	}
}
