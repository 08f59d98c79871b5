/*
 * Spins the object every frame about one chosen local axis by 0.5 times rotationSpeed degrees per
 * frame. The parent's MovingPlatformSetting sets the spin direction.
 */
using UnityEngine;

public class RotateSetting : MonoBehaviour {
	
	public enum axis{ x, y, z };
	public float rotationSpeed;
	private float baseSpeed=0.5f;
	private MovingPlatformSetting mpSetting;
	public axis currAxis;
	
	
	void Start () {
			
		// The parent must carry a MovingPlatformSetting, because Update reads it every frame
		// without a check.
		mpSetting=(MovingPlatformSetting)transform.parent.GetComponent<MovingPlatformSetting>();
	}
	
	void Update () {
		Vector3 moveDir=mpSetting.getCurrentMoveDirection();
		if(currAxis==axis.x){
			// For every axis choice, the sign of the move direction's x component picks the spin
			// sense: x of zero or more turns negatively.
			if(moveDir.x>=0){
				transform.Rotate(-(baseSpeed*rotationSpeed),0,0);
			}else{
				transform.Rotate(baseSpeed*rotationSpeed,0,0);
			}
		}else if(currAxis==axis.y){
			if(moveDir.x>=0){
				transform.Rotate(0,-(baseSpeed*rotationSpeed),0);
			}else{
				transform.Rotate(0,baseSpeed*rotationSpeed,0);
			}
		}else if(currAxis==axis.z){
			if(moveDir.x>=0){
				transform.Rotate(0,0,-(baseSpeed*rotationSpeed));
			}else{
				transform.Rotate(0,0,baseSpeed*rotationSpeed);
			}
		}
	}
}
