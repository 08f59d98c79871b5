/*
 * Sets up an explosion effect. It wires the animation controller to this object's swf player and
 * plays the label once, sizes the object and its sphere collider, and stores the damage settings.
 * The collider then stays live for explosionDuration, and the object is destroyed once lifetime
 * has passed.
 */
using UnityEngine;
using System.Collections;

public class swfexExplosion : Explosion {
	private AnimationController anim_explosion;

	public void Init(string label, float lifetime, float explosionDuration,Vector3 explodescale, float explosionradius, float _damage = 25f, float _hitAngle = 0f, float _hitForce = 0f, bool _isKnockedback = false)
	{
		anim_explosion = GetComponent<AnimationController>();
		anim_explosion._initialised = true;
		anim_explosion.movieClip = GetComponent<SwfexPlayer>();
		anim_explosion.CollectAnimationData();
		
		this.transform.localScale = explodescale;
		this.GetComponent<SphereCollider>().radius = explosionradius;

		
		Debug.Log("Animation should play");
		anim_explosion.PlayAnimation(label, false, true, true, false, 0f, 0f);
		
		this.damage = _damage;
		this.hitAngle = _hitAngle;
		this.hitForce = _hitForce;
		this.isknockedback = _isKnockedback;
		
		StartCoroutine(InitExplosionData(lifetime, explosionDuration));
	}
	
	
	IEnumerator InitExplosionData(float lifetime, float explosionDuration)
	{
		// Caps explosionDuration at lifetime so the second wait is never negative. With lifetime 1
		// and duration 3, the collider turns off at 1 second and the object is destroyed right
		// after.
		explosionDuration = explosionDuration > lifetime? lifetime:explosionDuration;
		
		yield return new WaitForSeconds(explosionDuration);
		GetComponent<Collider>().enabled = false;
		
		yield return new WaitForSeconds(lifetime - explosionDuration);
		
		if (gameObject) {
			Destroy(gameObject);
		}
		
		yield return null;
	}
}
