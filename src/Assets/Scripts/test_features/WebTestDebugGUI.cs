/*
 * Draws an optional debug overlay and keeps a pause flag. OnGUI draws its panels only while
 * ShowDebugWindow is true, and Start sets it to false. DebugText adds lines that DebugTextLog lays
 * out inside the lower box. PauseGame and UnPauseGame keep GamePause and GameState in step: true
 * with 0, or false with 1.
 */
using UnityEngine;
using System.Collections.Generic;

public class WebTestDebugGUI : MonoBehaviour {

	//originally used for debug

	bool ShowDebugWindow = false;
	HealthScript HS;
	
	protected List<string> textlog = new List<string>() ;
	
	public int GameState = 1;
	
	private float savedTimeScale;
	
	bool GamePause = false;
	
	float resultstimer = 0.0f;

	public AudioClip WinSound;

	// Use this for initialization
	void Start () {
		ShowDebugWindow = false;
	
	}
	
	void OnApplicationPause ( ){
		
	}
	void OnApplicationFocus(bool focus){
		if( focus ){
		
		}
		else{
		
		}
	}
	
	// Update is called once per frame
	void Update () {
	}
	// game control	
	public bool GetPauseGame ( ) {
		
		return GamePause;
	}
	public void PauseGame () {
		
		GamePause = true;
		GameState = 0;
		
    }
	public void UnPauseGame () {
		
		GamePause = false;
		GameState = 1;
		
    }
	
	public void DisableEnemies()
	{
	
	}
	
	void DebugStuff()
	{
		GUI.Label( new Rect(20, 20, 100, 20), Application.loadedLevelName);
		
		GUI.Box( new Rect( 10, 240, 500, 180), string.Empty );
        GUI.Box( new Rect( 10, 50, 150, 160), "Level" );		

		GUI.Box( new Rect( 200, 50, 150, 160), "Dusty" );
		GUI.Box( new Rect( 400, 50, 150, 160), "Enemies" );
	}
	
	void DebugProfilestuff()
	{
		GUI.Label( new Rect(10, 70, 100, 20), "Profiles" );
		
		// Reads the stored names with suffixes 1 to 3; each is drawn 20 pixels lower than the one
		// before.
		for( int i = 1; i <=3;i++)
		{
			GUI.Label( new Rect(10, 70 + i*20, 100, 20), PlayerPrefs.GetString("webprofilename"+i.ToString()) );
		}
		
		
	}
	
	public void DebugText ( string text, string input ) {
		textlog.Add(text+" "+input);
	}
	void DebugTextLog()
	{
		// Each entry sits 20 pixels below the one before, so the fourth starts at y 310.
		int y = 0;
		foreach ( string text in textlog ){
			GUI.Label( new Rect(20, 250+y, 200, 20), text);
			y+=20;
		}
	}
	
	void UpdateStuff()
	{
	}
	
	
	void OnGUI(){
	    if( ShowDebugWindow ){
			DebugStuff();
			DebugTextLog();
			UpdateStuff();
			DebugProfilestuff();
			
		}
	}
}
