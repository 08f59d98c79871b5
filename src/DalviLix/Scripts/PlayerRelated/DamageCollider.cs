/*
 * Callers set the user, damage, push and attack style before the collider is switched on. Each
 * OnTriggerEnter then checks the touched collider with CanAttack and the hit list, packs the
 * settings into a DamageData and sends it to that collider as a TakeDamage message that needs no
 * receiver. Enabling the object again clears the hit list, so a reused collider can hit the same
 * target once per activation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// Trigger that hurts what it touches (shockwaves, explosions): once per target, on the server.
// Without attackableTypes, a player's collider hits enemy body boxes and anyone else's hits player body boxes.
public class DamageCollider : MonoBehaviour
{
	public float damage = 1.0f;
	public float hitForce = 1.0f;
	public float hitAngle = 0.0f;
	public bool knockedDown = false;
	public float shakeDuration = 0.0f;
	public float stunDuration = 0.0f;
	public ElementType elementType = ElementType.None;
	public string[] attackableTypes;

	/// <summary>
	/// The attacker: it and its children are never hit, its tag picks the default targets, and its
	/// Player component supplies the playerID.
	/// </summary>
	private Actor user;
	private AttackStyleType attackStyleType = AttackStyleType.None;
	private List<Transform> attackedList = new List<Transform>();

	public void SetUser(Actor actor)
	{
		user = actor;
	}

	public void SetDamage(float value)
	{
		damage = value;
	}

	public void SetHitForceAngle(float force, float angle)
	{
		hitForce = force;
		hitAngle = angle;
	}

	public void SetAttackStyleType(AttackStyleType type)
	{
		attackStyleType = type;
	}

	void OnEnable()
	{
		attackedList.Clear();
	}

	void OnTriggerEnter(Collider collider)
	{
		if (Network.isClient) return;
		if (!CanAttack(collider)) return;
		// Keyed by the touched collider's transform, so a target with two body colliders can be
		// hit once through each.
		if (attackedList.Contains(collider.transform)) return;

		attackedList.Add(collider.transform);

		DamageData data = new DamageData(transform.position, damage, hitForce, hitAngle, knockedDown,
		                                 shakeDuration, stunDuration, elementType, attackStyleType, false, 0);

		Player player = user != null ? user.GetComponent<Player>() : null;
		if (player != null)
		{
			data.playerID = player.GetPlayerID();
		}

		collider.SendMessage("TakeDamage", data, SendMessageOptions.DontRequireReceiver);
	}

	private bool CanAttack(Collider collider)
	{
		if (user != null && collider.transform.IsChildOf(user.transform)) return false;

		// A non-empty attackableTypes replaces the player/enemy rule below entirely: only
		// colliders with one of these tags are hit.
		if (attackableTypes != null && attackableTypes.Length > 0)
		{
			foreach (string type in attackableTypes)
			{
				if (collider.CompareTag(type)) return true;
			}
			return false;
		}

		// With no user set, the collider counts as not from a player and so hurts player body
		// boxes.
		bool fromPlayer = user != null && user.CompareTag("Player");
		return collider.CompareTag(fromPlayer ? "EnemyBodyBox" : "PlayerBodyBox");
	}
}
