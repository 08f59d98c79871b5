// Input flags: Player keeps the held inputs as a uint mask, so every input a player can receive has its own bit.
// Screen-only inputs (Start, Delete, Refresh, CHAR_Support) never reach a player. The Alt stick of a joystick is the
// roll stick, so the Alt names share the Roll bits.
public enum ActorInputEnum : uint
{
	Input_None		= 0,
	Input_Up		= 0x00000001,
	Input_Down		= 0x00000002,
	Input_Left		= 0x00000004,
	Input_Right		= 0x00000008,
	Input_Jump		= 0x00000010,
	Input_Attack0	= 0x00000020,
	Input_Attack1	= 0x00000040,
	Input_Attack2	= 0x00000080,
	Input_Attack3	= 0x00000100,
	Input_Roll		= 0x00000200,
	Input_Dash		= 0x00000400,
	Input_Support1	= 0x00000800,
	Input_Support2	= 0x00001000,
	Input_Element1	= 0x00002000,
	Input_Element2	= 0x00004000,
	Input_Element3	= 0x00008000,
	Input_Element4	= 0x00010000,
	Input_Test		= 0x00020000,
	Input_Test2		= 0x00040000,
	Input_Menu		= 0x00080000,
	Input_Select	= 0x00100000,
	Input_Accept	= 0x00200000, // 2097152, OUYA O
	Input_Cancel	= 0x00400000,
	CHAR_Support	= 0x00800000, // 8388608, OUYA Y / LShift+1
	Input_RollUp	= 0x01000000,
	Input_RollDown	= 0x02000000,
	Input_RollLeft	= 0x04000000,
	Input_RollRight	= 0x08000000,
	Input_Start		= 0x10000000,
	Input_Delete	= 0x20000000,
	Input_Refresh	= 0x40000000,

	Input_AltDown	= Input_RollDown,
	Input_AltLeft	= Input_RollLeft,
	Input_AltRight	= Input_RollRight
}

// Bit values: save data keeps the unlocked elements as a mask of these.
public enum ElementType
{
	None			= 0,
	NONE			= None,
	Fire			= 0x01,
	Ice				= 0x02,
	Lightning		= 0x04,
	Qi				= 0x08,
	Wind			= 0x10,
	Earth			= 0x20,
	Blackhole		= 0x40,
	Element_Water	= 0x80
}

public enum AttackStyleType
{
	None				= 0,
	NONE				= None,
	BasicAttackStyle	= 1,
	SniperHit			= 2
}

public enum ControlType
{
	Control_None		= 0,
	Control_Keyboard	= 1,
	Control_Joystick	= 3
}

public enum PickupType
{
	None,
	Health,
	Experience,
	SpecialAttack,
	Support
}

public enum ColliderDataType
{
	BoxCollider,
	SphereCollider,
	CapsuleCollider
}

// Names are looked for (lower case) in the player objects' names: "DustyPlayer(Clone)0Local" ...
public enum PLAYERENUM
{
	Dusty,
	Fox,
	Deer
}

public enum ACTIONEVENTENUM
{
	Action,
	Destroy,
	DisableControl,
	EnableControl,
	Spawn
}

// Indexes AudioListPlayer.audioList.
public enum AUDIO_ENUM
{
	NO_AUDIO_ENUM,
	AUDIO_HIT,
	AUDIO_DIE,
	AUDIO_RUN,
	AUDIO_RECOVER,
	AUDIO_JUMP,
	AUDIO_JUMPBACK,
	AUDIO_CHARGEREADY,
	AUDIO_CHARGELOOP,
	AUDIO_POUNCEATTACK_JUMP,
	AUDIO_POUNCEATTACK_LAND,
	AUDIO_SHOOT,
	AUDIO_SHOOTBOMB,
	AUDIO_HITGROUND,
	AUDIO_COUNTERATK
}
