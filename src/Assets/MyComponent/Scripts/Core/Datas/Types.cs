/*
 * Serializable data containers shared by gameplay, audio, animation and player-slot code, so the
 * inspector can edit them and other scripts can pass them around. DamageData bundles everything a
 * hit carries from attacker to target. It has a field-by-field constructor and a copy constructor.
 * PlayerData describes one player slot, and Reset returns that slot to its unassigned state. The
 * remaining classes only group values and hold no logic.
 */
using UnityEngine;
using System;

[System.Serializable]
public class DamageData
{
	public Vector3 sourcePos;
	public float damage;
	public float hitForce;
	public float hitAngle;
	public bool knockedDown;
	public float shakeDuration;
	public float stunDuration;
	public ElementType elementType;
	public AttackStyleType attackStyleType;
	public bool applyElementEffect;
	public int playerID;
	public int elementSkillLevel;
	/// <summary>
	/// Whatever the arguments, playerID always starts at -1. A caller that can tie the hit to a
	/// player sets it afterwards, as Shuriken.ResolveDamage does for enemy body boxes.
	/// </summary>
	public DamageData(Vector3 pos, float dam, float force, float angle, bool knocked = false, float shakeTime = 0f
	                  , float stunTime = 0f, ElementType eType = ElementType.Element_Water
	                  , AttackStyleType styleType = AttackStyleType.BasicAttackStyle, bool applyElementEffect = false
	                  , int skillLevel = 0)
	{
		sourcePos = pos;
		damage = dam;
		hitForce = force;
		hitAngle = angle;
		knockedDown = knocked;
		shakeDuration = shakeTime;
		stunDuration = stunTime;
		elementType = eType;
		attackStyleType = styleType;
		this.applyElementEffect = applyElementEffect;
		playerID = -1;
		elementSkillLevel = skillLevel;
	}
	
	/// <summary>
	/// Copies every field, playerID included. sourcePos is a Vector3 struct, so the copy can be
	/// edited without touching the source DamageData.
	/// </summary>
	public DamageData(DamageData data)
	{
		sourcePos = data.sourcePos;
		damage = data.damage;
		hitForce = data.hitForce;
		hitAngle = data.hitAngle;
		knockedDown = data.knockedDown;
		shakeDuration = data.shakeDuration;
		stunDuration = data.stunDuration;
		elementType = data.elementType;
		attackStyleType = data.attackStyleType;
		applyElementEffect = data.applyElementEffect;
		playerID = data.playerID;
		elementSkillLevel = data.elementSkillLevel;
	}
}

[System.Serializable]
public class AudioList
{
	/// <summary>
	/// Starts as five empty slots unless serialized inspector data replaces the array.
	/// </summary>
	public AudioClip[] audioClips = new AudioClip[5];
}

[System.Serializable]
public class WaveData
{
	public Spawner[] enemyList;
}

[System.Serializable]
public class DeadEventData
{
	public EventInterface[] deadEffectList;
	public Vector3[] value;
}

[System.Serializable]
public class AnimationData
{
	public string label = string.Empty;
	public int totalFrame = 0;
	public bool looping = false;
	public bool pauseEnd = false;
	/// <summary>
	/// -1 is the default for lastFrame, while totalFrame defaults to 0.
	/// </summary>
	public int lastFrame = -1;
	public bool interrupt = false;
	public bool flipActor = false;
	public float bounceForce = 0.0f;
	public float bounceAngle = 180.0f;
}

[System.Serializable]
public class PlayerData
{
	public ControlType controlType = ControlType.Control_None;
	public int playerID = -1;
	public int charID = -1;
	public int joystickID = -1;
	public NetworkPlayer networkPlayer;
	public Player playerObject = null;
	public string profileName = string.Empty;
	public bool isOccupied = false;
	public bool isSupporter = false;

	/// <summary>
	/// Restores every field to its declared default except networkPlayer, which Reset never assigns
	/// and so keeps its old value.
	/// </summary>
	public void Reset()
	{
		controlType = ControlType.Control_None;
		playerID = -1;
		charID = -1;
		joystickID = -1;
		playerObject = null;
		profileName = string.Empty;
		isOccupied = false;
		isSupporter = false;
	}
}

//use for demo to mark the collider points
[System.Serializable]
public class ColliderData
{
	public string name;
	public Vector3 center;
	public Vector3 size;
}

[System.Serializable]
public class SpriteFrame
{
	public Vector2 tiling;
	public Vector2 offset;
}

[System.Serializable]
public class DashSetting {
	public int dashStart = 0; //start frame to receive force, should be start from 1
	public int dashEnd = 0; //end frame to receive force
	public float dashForce = 0f; //force value
	public float dashAngle = 0f; //dash direction
}
