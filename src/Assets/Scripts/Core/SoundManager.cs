/*
 * Keeps one background-music AudioSource, one-shot sound effects and global volume behind static
 * calls. Awake stores the instance and its AudioSource in static fields. Static methods that use
 * those fields directly will throw before Awake has run. Each level load picks the music track
 * matching the level index and applies the music volume saved in profile 0. One-shot effects are
 * short-lived child objects that copy the music source's distance settings.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(AudioSource))]
public class SoundManager : MonoBehaviour {

	static SoundManager mine = null;
	public bool noMusic = true;
	static AudioSource bgmPlayer;
	public List<AudioClip> musicList = new List<AudioClip>();

	void Awake()
	{
		mine = this;
		bgmPlayer = gameObject.GetComponent<AudioSource>();
		// Music is excluded from AudioListener.volume, so SetOtherVolume scales only the other
		// sounds.
		bgmPlayer.ignoreListenerVolume = true;
	}

	void OnLevelWasLoaded(int level)
	{
		Debug.Log("Level loaded: " + level);

		//Play BGM for each level
		if(noMusic == false) {
		PlayMusic(level);
		}
		// With no saved profile 0, the volume is set to 100f instead of the stored value.
		if(GameSaveManager.GetInstance().GetProfile(0) == null)
		{
			SetMusicVolume(100f);
		}	
		else
		{	
			SetMusicVolume(GameSaveManager.GetInstance().GetProfile(0).system.musicVol);
			Debug.Log("BGM VOLUME SHOULD BE SET to:"+GameSaveManager.GetInstance().GetProfile(0).system.musicVol);
		}
	}

	static public void PlayMusic(int musicID)
	{
		if(musicID >= mine.musicList.Count)
		{
			return;
		}	
	
		// The clip is reassigned only when it differs, but Play below still starts playback again.
		if(bgmPlayer.clip != mine.musicList[musicID])
			bgmPlayer.clip = mine.musicList[musicID];
		
		// A spatialBlend of 0 makes the music fully 2D, whatever the listener's position.
		bgmPlayer.spatialBlend = 0f;
		bgmPlayer.Play();
		Debug.Log("PLAY MUSIC");
	}

	static public void StopMusic()
	{
		bgmPlayer.Stop();
	}

	static public void PauseMusic()
	{
		bgmPlayer.Pause();
	}

	static public void UnPauseMusic()
	{
		bgmPlayer.Play();
	}

	static public AudioSource PlayAudio(AudioClip sfx, Vector3 pos, bool is2D = false)
	{
		if(sfx == null)
			return null;

		if(mine == null) return null;

		// Each effect gets its own temporary object parented to the manager. It copies rolloff,
		// max distance and spread from the music source so that 3D effects share one attenuation
		// setup. The object is destroyed once the clip's length has passed.
		GameObject audioObj = new GameObject("CustomOneShotAudio");
		AudioSource source = audioObj.AddComponent<AudioSource>();
		audioObj.transform.position = pos;
		audioObj.transform.parent = mine.transform;

		source.spatialBlend = is2D ? 0f : 1f;
	    source.clip = sfx;
		source.rolloffMode = bgmPlayer.rolloffMode;
		source.maxDistance = bgmPlayer.maxDistance;
		source.spread = bgmPlayer.spread;

		source.Play(); 
		
		Destroy(audioObj, sfx.length);
		return source;
	}

	public void FadeOutBgmForSfx(AudioClip sfx)
	{
		StartCoroutine(FadeOutBgm(sfx));
	}
	
	/// <summary>
	/// Plays the effect in 2D at the manager's position and mutes the music for the clip's length.
	/// It then reapplies the music volume stored in profile 0.
	/// </summary>
	IEnumerator FadeOutBgm(AudioClip sfx)
	{
		SoundManager.PlayAudio(sfx, gameObject.transform.position, true);
		bgmPlayer.mute = true;
		yield return new WaitForSeconds(sfx.length);
		bgmPlayer.mute = false;
		SetMusicVolume(GameSaveManager.GetInstance().GetProfile(0).system.musicVol);
		yield return null;
	}
	
	static public void SetMusicVolume(float volume)
	{
		// Skipped while no music source has been stored, so volume calls made before Awake do
		// nothing.
		if(bgmPlayer)
		{
			bgmPlayer.volume = volume;
		}
	}
	static public float GetMusicVolume()
	{
		return bgmPlayer != null ? bgmPlayer.volume : 0f;
	}
	
	static public void SetOtherVolume(float volume)
	{
		AudioListener.volume = volume;
	}
	static public float GetOtherVolume()
	{
		return AudioListener.volume;
	}

	static public SoundManager GetInstance()
	{
		return mine;
	}
}
