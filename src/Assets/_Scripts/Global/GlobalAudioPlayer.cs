/*
 * Plays shared sound effects on every peer through NetworkView RPCs. On level load the server
 * network-instantiates a copy from Prefabs by this object's name as the static instance, clients
 * register themselves in Awake, and the scene object destroys itself. A coroutine waits each
 * entry's delay, then either starts a repeating loop or sends one play RPC at the listening
 * camera.
 */
using UnityEngine;
using System.Collections;

public enum GLOBAL_AUDIO_ENUM{
	
	AUDIO_BOMB_SPIT, // 0
	AUDIO_FROZEN_LOOP, // 1
	AUDIO_HIT_NORMAL, // 2
	AUDIO_HIT_HEAVY // 3
	
}

class GlobalAudioPlayer : AudioListPlayer {
	public static GlobalAudioPlayer instance 
	{
		get;
		private set;
	}
	
	protected void OnLevelWasLoaded(int level)
	{
		if (Network.isServer) {
			GameObject go = (GameObject)Network.Instantiate(
					Resources.Load("Prefabs/" + this.name),
				transform.position,
				transform.rotation,
				0);
			instance = go.GetComponent<GlobalAudioPlayer>();
		}
		Destroy(gameObject);
	}
	
	protected override void Awake() {
		
		if (Network.isClient)
			instance = this;
	}
	
	public void PlayGlobalSFX(GLOBAL_AUDIO_ENUM enumType, Actor actor)
	{
		cam = GetComponent<Camera>();
		
		// Only enum values 0 to 3 index the list; an entry with zero clips is skipped.
		if ((int)enumType >= 4 || audioList[(int)enumType ].clip.Length == 0)
			return;
		StartCoroutine(PlayGlobalSFXCoroutine((int)enumType, actor));
	}
	
	public void StopGlobalSFX( GLOBAL_AUDIO_ENUM audioEnum )
	{
		GetComponent<NetworkView>().RPC("NetworkStopAudio", RPCMode.All, (int)audioEnum);
	}

	protected IEnumerator PlayGlobalSFXCoroutine ( int audioEnum, Actor actor )
	{
		if (audioList [audioEnum].delay > 0)
			yield return new WaitForSeconds(audioList[audioEnum].delay);
		
		if (audioList[audioEnum].loop)
			StartCoroutine ( PlayGlobalRepeatingAudio ( audioEnum, GetComponent<Camera>() ) );
		else if (actor) {
			// Only play audio if it is coming from the enabled Audio Listener
			if (!actor.GetCamera().GetComponent<AudioListener>().enabled)
				yield break;

			// Play a one-time sfx
			Vector3 pos = actor.GetCamera().transform.position;
			// Uses the camera's y and z but the actor's x, so the sound follows the actor
			// horizontally.
			pos.x = actor.transform.position.x;
			int randIndex = 0;
			if (audioList[audioEnum].clip.Length > 1)
			{
				randIndex = UnityEngine.Random.Range(0, audioList[audioEnum].clip.Length);
			}
			GetComponent<NetworkView>().RPC("NetworkPlayAudio", RPCMode.All, audioEnum, randIndex, pos );
		}
	}
	
	protected IEnumerator PlayGlobalRepeatingAudio( int audioEnum, Camera camera)
	{
		audioList [audioEnum].stopLooping = false;
		// The loop ends when stopLooping is set or StopCount for this entry changes from the value
		// captured here, so a stop issued after this start ends it.
		int stops = StopCount(audioEnum);
		
		while(!audioList[audioEnum].stopLooping && StopCount(audioEnum) == stops)
		{
			
			if(camera)
			{
				if(!camera.GetComponent<AudioListener>().enabled){yield break;}
					
				Vector3 pos = camera.transform.position;
				pos.x = transform.position.x;
				int randIndex = 0;
				if (audioList[audioEnum].clip.Length > 1){
					randIndex = UnityEngine.Random.Range(0, audioList[audioEnum].clip.Length);
				}
				GetComponent<NetworkView>().RPC("NetworkPlayAudio", RPCMode.All, audioEnum, randIndex, pos );
				yield return new WaitForSeconds(audioList[audioEnum].loopInterval);
			}
			else
			{
				yield break;
			}
		}
		
	}
}
