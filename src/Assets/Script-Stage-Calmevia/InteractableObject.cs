/*
 * Tracks which objects hold melee slots around this one, with each occupant covering attackWeight_
 * consecutive slots from its index. RequestAttackSlot uses findAttackSlot to reuse the object's
 * existing slot or find the first free run wide enough, then stores the object there.
 * ReleaseAttackSlot clears that entry. Awake must fill the list before any request.
 */
using UnityEngine;
using System.Collections.Generic;


public class InteractableObject : MonoBehaviour {
	
	private const int FIXEDBUFFER = 5;
	
	public int attackSlotMax = 5;
	
	public enum InteractableTypeEnum
    {
        Undefined, Player, Enemy, Boss, PlayerCollectible, DestructibleEnvironment, MovingPlatform
    };
	
	public InteractableTypeEnum interactableType;
	
	public enum AttackSlotEnum
    {
		None, MeleeL, MeleeR,
		AttackSlotLeft = MeleeL, AttackSlotRight = MeleeR, Left = MeleeL, Right = MeleeR, LEFT_IDLE_SLOT = MeleeL, RIGHT_IDLE_SLOT = MeleeR, MELEELEFT = MeleeL, MELEERIGHT = MeleeR
	};
	
	public float healthPoint = 100;
	
	public List<InteractableObject> attackSlot = new List<InteractableObject>();
	
	public int attackWeight_ = 1;
    
    void Awake () {
        // Adds FIXEDBUFFER + 1 nulls (six by default), so indexes below attackSlotMax exist.
        for(int i = 0; i <= FIXEDBUFFER; i++) {
			attackSlot.Add(null);
		}
    }

	public int findAttackSlot(InteractableObject obj) {
		// Steps past each occupant by its weight, so a weight-2 object at index 0 makes the scan
		// jump to 2.
		for(int i = 0; i < attackSlotMax; i += (attackSlot[i] ? attackSlot[i].attackWeight_ : 1)) {
			if(attackSlot[i] == obj) {
				return i;
			}
		}
        for (int i = 0; i < attackSlotMax; i += (attackSlot[i] ? attackSlot[i].attackWeight_ : 1))
        {
			if(attackSlot[i] == null && slotRangeFree(i, obj.attackWeight_)) {
				// With max 5, i at 4 and weight 2, only one slot remains, so this returns -1.
				return (attackSlotMax - i < obj.attackWeight_) ? -1 : i;
			}
		}
        return -1;
	}
	
	private bool slotRangeFree(int start, int count) {
		for(int k = start; k < start + count && k < attackSlotMax; k++) {
			if(attackSlot[k] != null) {
				return false;
			}
		}
		return true;
	}
	
	
	public AttackSlotEnum RequestAttackSlot(InteractableObject obj) {
		int requestedSlot = findAttackSlot(obj);
		if(requestedSlot < 0) {
			print("No slot");
			return AttackSlotEnum.None;
		}
		
		attackSlot[requestedSlot] = obj;
		// Odd indexes map to MeleeL; even ones, including 0, map to MeleeR.
		return (requestedSlot % 2 == 1) ? AttackSlotEnum.MeleeL : AttackSlotEnum.MeleeR;
	}
	
	public bool ReleaseAttackSlot(InteractableObject obj) {
        for (int i = 0; i < attackSlotMax; i += (attackSlot[i] ? attackSlot[i].attackWeight_ : 1))
        {
			if(attackSlot[i] == obj) {
				attackSlot[i] = null;
				return true;
			}
		}
		return false;
	}
	
	public bool GetAttackable() {
		return (healthPoint > 0) ? true : false;
	}
	
	public void UseAttackableSlot(bool isAttacking) {
		
	}
}
