/*
 * Plays the PC movie texture and its sound for a menu screen. Activation saves and mutes the music
 * volume, then starts playback on a copy of the PC movie plane. The screen ends either when Update
 * sees the started movie stop or when Menu or Cancel is released. Both paths stop the movie,
 * destroy the copy and, through a coroutine, ask the ScreenManager to switch screens and restore
 * the music. Deactivation hides the screen and raises OnCompleteEvent.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class VideoScreen : ScreenBase
{
	public delegate void OnComplete();
	public event OnComplete OnCompleteEvent;

	private bool playing;
	/// <summary>
	/// Set only once playback has really started, so Update can tell a finished movie from one that
	/// never began. It is cleared on stop, so the end is handled only once.
	/// </summary>
	private bool startToPlay;

	public GameObject movieScreenPC;
	public GameObject movieScreenVita;
	public GameObject movieScreenPS4;
	public MovieTexture moviePC;

	private GameObject internalMoviePlane;

	private float lastMusicVolume = 1;

	protected override void Start ()
	{
		base.Start ();
		//set default value
		playing = false;
		startToPlay = false;

		//deactivate for other platforms
		if (movieScreenVita) movieScreenVita.SetActive (false);
		if (movieScreenPS4) movieScreenPS4.SetActive (false);

		
	}
	
	void Update ()
	{
		if (moviePC && movieScreenPC) {
			playing = moviePC.isPlaying;
			if (playing == false && startToPlay) {
				StopMovie ();
				HandleSelected (-1);
			}
		}
	}

	public void PlayMovie ()
	{
		// If the texture isn't ready, nothing plays and startToPlay stays false, so only the input
		// handler can close the screen.
		if (moviePC && movieScreenPC && moviePC.isReadyToPlay) {
			//because we need to have seperate instance of movie texture
			internalMoviePlane = (GameObject)Instantiate (movieScreenPC);
			movieScreenPC.SetActive (false);
			internalMoviePlane.SetActive (true);
			internalMoviePlane.transform.parent = movieScreenPC.transform.parent;
			
			//set the material to plane
			internalMoviePlane.GetComponent<Renderer> ().material.mainTexture = moviePC;
			GetComponent<AudioSource> ().clip = moviePC.audioClip;

			//play all
			moviePC.Play ();
			GetComponent<AudioSource> ().Play ();

			startToPlay = true;
		}
	}

	public void StopMovie ()
	{
		if (moviePC && movieScreenPC) {
			//stop all
			moviePC.Stop ();
			GetComponent<AudioSource> ().Stop ();

			startToPlay = false;

			//clear the material of the plane
			if (internalMoviePlane) {
				internalMoviePlane.GetComponent<Renderer> ().material.mainTexture = null;
				Destroy (internalMoviePlane.gameObject);
			}
		}
	}

	public bool IsMoviePlaying ()
	{
		return playing;
	}

	protected override void OnScreenActivate ()
	{
		ShowScreen (true);
		disableInput [0] = false;
		// Saved before muting so that ProcessSelected can restore it, and it stays at 1 if
		// activation never ran.
		lastMusicVolume = SoundManager.GetMusicVolume ();
		SoundManager.SetMusicVolume (0);
		PlayMovie ();
	}

	protected override void OnScreenDeactivate ()
	{
		ShowScreen (false);
		if (OnCompleteEvent != null) OnCompleteEvent ();
	}

	public override void OnScreenPause ()
	{
		//not used
	}

	public override void OnScreenResume ()
	{
		//not used
	}

	public override void HandleInputEvent (int playerID, ControlType device, int joystickID, ActorInputEnum inputID, bool keypressed)
	{
		Debug.Log ("Video screen : handle input event " + Network.peerType);

		// Acts when the key is released, not when it is pressed.
		if (keypressed) {
			//do nothing
		} else {
			switch (inputID) {
			case ActorInputEnum.Input_Menu:
			case ActorInputEnum.Input_Cancel:
				StopMovie ();
				HandleSelected (-1);
				break;
			}
		}
	}

	private void HandleSelected (int id)
	{
		StartCoroutine (ProcessSelected (id));
	}

	IEnumerator ProcessSelected (int id)
	{
		switch (id) {
		case -1:
			ScreenManager.GetInstance ().ScreenActivate (activaterID, "VideoScreen", false);
			//restore music volume
			SoundManager.SetMusicVolume (lastMusicVolume);
			break;
		}
		yield return null;
	}
}
