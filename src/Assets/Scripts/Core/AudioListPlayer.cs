/*
 * Plays sounds chosen by an index into audioList. PlaySFX starts a coroutine that waits the
 * entry's delay, picks a random clip and sends its index with a position in front of the listening
 * camera. With a NetworkView while connected, that goes as an RPC to every peer; otherwise it
 * plays directly. NetworkPlayAudio records each started AudioSource under its index so that
 * NetworkStopAudio can stop them. A per-index stop counter, raised on every stop, ends each
 * coroutine started before that stop, even after a new PlaySFX has reset stopLooping.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

// One sound of an AudioListPlayer: a random clip of the list, after delay; loop repeats it every loopInterval
// until stopped.
[Serializable]
public class AudioListEntry
{
	public AudioClip[] clip;
	public float delay = 0.0f;
	public bool loop = false;
	public bool stopLooping = false;
	public float loopInterval = 1.0f;
}

// Sounds of an object, indexed by AUDIO_ENUM (enemies, projectiles) or a subclass's own enum (GlobalAudioPlayer).
// The server picks the clip and every peer plays it through NetworkPlayAudio.
public class AudioListPlayer : MonoBehaviour
{
	public Camera cam;
	public AudioListEntry[] audioList;

	/// <summary>
	/// Sources started for each index; destroyed ones are pruned whenever a new sound for that
	/// index starts.
	/// </summary>
	private Dictionary<int, List<AudioSource>> playing = new Dictionary<int, List<AudioSource>>();
	/// <summary>
	/// How many times each index has been stopped; a missing index reads as 0.
	/// </summary>
	private Dictionary<int, int> stopCount = new Dictionary<int, int>();

	protected int StopCount(int id)
	{
		int n;
		stopCount.TryGetValue(id, out n);
		return n;
	}

	protected virtual void Awake()
	{
	}

	public void PlaySFX(AUDIO_ENUM audioEnum)
	{
		int id = (int)audioEnum;
		if (!HasClips(id)) return;

		StartCoroutine(PlaySFXRoutine(id));
	}

	public void StopSFX(AUDIO_ENUM audioEnum)
	{
		int id = (int)audioEnum;
		if (audioList == null || id < 0 || id >= audioList.Length) return;

		NetworkView view = GetComponent<NetworkView>();
		if (view != null && Network.peerType != NetworkPeerType.Disconnected)
		{
			view.RPC("NetworkStopAudio", RPCMode.All, id);
		}
		else
		{
			NetworkStopAudio(id);
		}
	}

	protected bool HasClips(int id)
	{
		return audioList != null && id >= 0 && id < audioList.Length && audioList[id] != null
			&& audioList[id].clip != null && audioList[id].clip.Length > 0;
	}

	private IEnumerator PlaySFXRoutine(int id)
	{
		AudioListEntry entry = audioList[id];
		entry.stopLooping = false;
		// Snapshot of the stop count. Example: a routine starts at 2, StopSFX raises the count to
		// 3, and the routine ends at its next check, while a routine started after the stop reads
		// 3 and keeps going.
		int stops = StopCount(id);

		if (entry.delay > 0)
		{
			yield return new WaitForSeconds(entry.delay);
		}

		do
		{
			// Checked again after the delay, so a stop during the delay also prevents the first
			// play.
			if (entry.stopLooping || StopCount(id) != stops) yield break;

			SendPlay(id, UnityEngine.Random.Range(0, entry.clip.Length), GetSoundPosition());

			if (!entry.loop) yield break;
			// The 0.05 s floor keeps a zero or negative interval from replaying a clip every
			// frame.
			yield return new WaitForSeconds(Mathf.Max(entry.loopInterval, 0.05f));
		}
		while (!entry.stopLooping && StopCount(id) == stops);
	}

	// in front of the listening camera, at this object's x
	protected Vector3 GetSoundPosition()
	{
		Camera listener = cam != null ? cam : Camera.main;
		Vector3 pos = transform.position;
		if (listener != null)
		{
			pos = listener.transform.position;
			pos.x = transform.position.x;
		}
		return pos;
	}

	private void SendPlay(int id, int clipIndex, Vector3 pos)
	{
		NetworkView view = GetComponent<NetworkView>();
		if (view != null && Network.peerType != NetworkPeerType.Disconnected)
		{
			view.RPC("NetworkPlayAudio", RPCMode.All, id, clipIndex, pos);
		}
		else
		{
			NetworkPlayAudio(id, clipIndex, pos);
		}
	}

	[RPC]
	protected void NetworkPlayAudio(int audioEnum, int clipIndex, Vector3 pos)
	{
		if (!HasClips(audioEnum)) return;

		AudioClip[] clips = audioList[audioEnum].clip;
		// The clamp means an index past this peer's clip list plays its last clip.
		AudioSource source = SoundManager.PlayAudio(clips[Mathf.Clamp(clipIndex, 0, clips.Length - 1)], pos, false);
		if (source == null) return;

		List<AudioSource> sources;
		if (!playing.TryGetValue(audioEnum, out sources))
		{
			sources = new List<AudioSource>();
			playing[audioEnum] = sources;
		}
		sources.RemoveAll(s => s == null);
		sources.Add(source);
	}

	[RPC]
	protected void NetworkStopAudio(int audioEnum)
	{
		if (audioList != null && audioEnum >= 0 && audioEnum < audioList.Length && audioList[audioEnum] != null)
		{
			audioList[audioEnum].stopLooping = true;
			// Raised even when nothing is playing, so a routine still waiting out its delay also
			// ends.
			stopCount[audioEnum] = StopCount(audioEnum) + 1;
		}

		List<AudioSource> sources;
		if (playing.TryGetValue(audioEnum, out sources))
		{
			foreach (AudioSource source in sources)
			{
				if (source != null) source.Stop();
			}
			sources.Clear();
		}
	}
}
