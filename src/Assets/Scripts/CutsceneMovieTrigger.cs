/*
 * Plays moviePC on the video screen when a player enters, or when Activate runs on the server, and
 * can freeze the players while it runs. When the screen raises its completion event, control is
 * restored and the next event is activated.
 */
using UnityEngine;
using System.Collections;

public class CutsceneMovieTrigger : EventInterface
{
	/// <summary>
	/// Players are frozen during the movie only when this is false.
	/// </summary>
	public bool overrideControl = false;
	public MovieTexture moviePC;
	bool playing;
	bool startToPlay;
	
	float lastbgmVolume = 1;
	
	// Use this for initialization
	void Start () {
		playing = false;
		startToPlay = false;
	}
	
	protected void OnDrawGizmos()
	{
	}
	
	public override void Activate()
	{
		if (!Network.isServer) return;
		
		isActivated = true;
		StartCoroutine (HandleMovie());	
	}
		
	void OnTriggerEnter (Collider other)
	{
		if (other.CompareTag("Player") && !isActivated)
		{
			isActivated = true;
			StartCoroutine (HandleMovie());	
		}
	}
	
	public IEnumerator HandleMovie()
	{
		Debug.Log ("HANDLE MOVIE CALLED");
		if (!overrideControl)
			PlayerManager.GetInstance().DisableAllPlayersControl(true);
		
		VideoScreen screen = ScreenManager.GetInstance().ScreenActivate(-1, "VideoScreen", true) as VideoScreen;
		// The handler is attached before playback starts, and a new one is added on each run.
		screen.OnCompleteEvent += screen_OnCompleteEvent;
		screen.moviePC = moviePC;
		screen.PlayMovie();
		yield return null;
	}

	void screen_OnCompleteEvent ()
	{
		if (!overrideControl)
			PlayerManager.GetInstance().DisableAllPlayersControl(false);
		
		ActivateNextEvent();
		
	}
}
