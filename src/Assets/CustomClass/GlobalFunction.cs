using UnityEngine;
using System.Collections;

public static class GlobalFunction {

	// pool of the shared effect animation (hit sparks, jump dust ...)
	public const string EFFECT_POOL = "SuperComboEffect";
	public const string PICKUP_ORB_POOL = "PickupOrb";

	//==================================================================
	// coroutines, real time: they also run while the game is paused
	//==================================================================

	public static IEnumerator DelayForSeconds(float seconds)
	{
		float endTime = Time.realtimeSinceStartup + seconds;
		while (Time.realtimeSinceStartup < endTime)
		{
			yield return null;
		}
	}

	// waits as long as the game is paused (timeScale 0)
	public static IEnumerator PauseRoutine()
	{
		while (Time.timeScale == 0)
		{
			yield return null;
		}
	}

	public static IEnumerator FadeTo(tk2dSprite sprite, Color color, float duration)
	{
		if (sprite == null) yield break;

		Color start = sprite.color;
		float time = 0f;
		while (time < duration)
		{
			yield return null;
			if (sprite == null) yield break;
			time += Time.unscaledDeltaTime;
			sprite.color = Color.Lerp(start, color, Mathf.Clamp01(time / duration));
		}
		sprite.color = color;
	}

	public static IEnumerator ScaleTo(tk2dSprite sprite, Vector3 scale, float duration)
	{
		if (sprite == null) yield break;

		Vector3 start = sprite.scale;
		float time = 0f;
		while (time < duration)
		{
			yield return null;
			if (sprite == null) yield break;
			time += Time.unscaledDeltaTime;
			sprite.scale = Vector3.Lerp(start, scale, Mathf.Clamp01(time / duration));
		}
		sprite.scale = scale;
	}

	// tints the sprite flickCount times, each flick lasting duration (half tinted, half normal)
	public static IEnumerator SetFlickerColor(tk2dSprite sprite, Color color, float duration, int flickCount)
	{
		if (sprite == null) yield break;

		Color original = sprite.color;
		while (flickCount > 0)
		{
			flickCount--;
			while (Time.timeScale == 0) yield return null;
			if (sprite == null) yield break;
			sprite.color = color;
			yield return new WaitForSeconds(duration / 2);
			while (Time.timeScale == 0) yield return null;
			if (sprite == null) yield break;
			sprite.color = original;
			yield return new WaitForSeconds(duration / 2);
		}
		if (sprite != null) sprite.color = original;
	}

	//==================================================================
	// maths
	//==================================================================

	// angles in degrees from straight up, clockwise: 0 = up, 90 = right
	public static Vector2 AngleToVector2(float angle)
	{
		float rad = angle * Mathf.Deg2Rad;
		return new Vector2(Mathf.Sin(rad), Mathf.Cos(rad));
	}

	public static float Vector2ToAngle(Vector2 vector)
	{
		return Mathf.Atan2(vector.x, vector.y) * Mathf.Rad2Deg;
	}

	// Hermite curve from p[1] (t = 0) to p[2] (t = 1); p[0] and p[3] shape the tangents (Catmull-Rom)
	public static Vector3 CalculateHermitCurve(Vector3[] p, float t)
	{
		t = Mathf.Clamp01(t);
		float t2 = t * t;
		float t3 = t2 * t;

		Vector3 m1 = (p[2] - p[0]) * 0.5f;
		Vector3 m2 = (p[3] - p[1]) * 0.5f;

		float h00 = 2 * t3 - 3 * t2 + 1;
		float h10 = t3 - 2 * t2 + t;
		float h01 = -2 * t3 + 3 * t2;
		float h11 = t3 - t2;

		return h00 * p[1] + h10 * m1 + h01 * p[2] + h11 * m2;
	}

	// the point that shows on camera "to" where "position" shows on camera "from", depth away from "to"
	public static Vector3 GetCameraToCameraPoint(Vector3 position, Camera from, Camera to, float depth)
	{
		Vector3 viewport = from.WorldToViewportPoint(position);
		viewport.z = depth;
		return to.ViewportToWorldPoint(viewport);
	}

	// depth offset of an enemy from its lane's centre
	public static float GetEnemyRandomZ()
	{
		return Random.Range(-GlobalVar.ENEMY_RANDOM_Z, GlobalVar.ENEMY_RANDOM_Z);
	}

	//==================================================================
	// effects and items
	//==================================================================

	public static void PlayPlayerHitEffect(Vector3 position, int styleType, bool flip)
	{
		PlayEffect(position + Vector3.back, styleType == (int)AttackStyleType.SniperHit ? "EFX_SniperHit" : "Hit", flip);
	}

	// plays a label of the pooled effect animation once at a place, facing left when flipped
	public static void PlayEffect(Vector3 position, string label, bool flip)
	{
		GameObject effect = RetrieveFromPool(EFFECT_POOL);
		if (effect == null) return;

		effect.transform.position = position;
		Vector3 scale = effect.transform.localScale;
		scale.x = flip ? -Mathf.Abs(scale.x) : Mathf.Abs(scale.x);
		effect.transform.localScale = scale;

		SwfexPlayer swf = effect.GetComponent<SwfexPlayer>();
		if (swf != null)
		{
			swf.gotoAndStop(label);
		}
	}

	public static PickupOrb SpawnPickupOrb(PickupType type, Vector3 position, NetworkViewID viewID)
	{
		return SpawnPickupOrb(-1, type, position, viewID);
	}

	// an orb from the pool that bounces out and flies to player pID (any nearest player if -1)
	public static PickupOrb SpawnPickupOrb(int pID, PickupType type, Vector3 position, NetworkViewID viewID)
	{
		if (Object.FindObjectOfType(typeof(PoolManager)) == null) return null;

		GameObject go = PoolManager.Retrieve(PICKUP_ORB_POOL, viewID);
		if (go == null) return null;

		go.transform.position = position;
		PickupOrb orb = go.GetComponent<PickupOrb>();
		if (orb == null) return null;

		orb.PlayerID = pID;
		orb.SetType(type);

		// the server moves the orb, clients follow it
		if (!Network.isClient)
		{
			Rigidbody body = go.GetComponent<Rigidbody>();
			if (body != null) body.velocity = Vector3.zero;
			orb.Bounce();
		}
		return orb;
	}

	private static GameObject RetrieveFromPool(string keyword)
	{
		if (Object.FindObjectOfType(typeof(PoolManager)) == null) return null;
		return PoolManager.Retrieve(keyword);
	}
}
