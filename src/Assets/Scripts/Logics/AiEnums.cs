using UnityEngine;

// What a platform/actor does at its current waypoint
public enum AiActionEnum
{
	Guard,
	Patrol,
	Move
}

// What happens once a waypoint is reached
public enum AiDoneEnum
{
	Continue,
	WaitForContainment,
	WaitForTrigger,
	Suicide
}

// Which way the waypoint chain is walked after a waypoint
public enum AiDirectionEnum
{
	Forward,
	Reverse,
	Inverse
}
