/*
 * Shows an optional draggable window with the frame rate and a free text line. While debugOn is
 * set, it also forces Time.timeScale to the inspector value every frame.
 */
using UnityEngine;

public class DebugScript : MonoBehaviour {
	public bool debugOn = false;
	float fps;
	public float timeScale = 1;
	public Rect windowSize = new Rect(0, Screen.height - 50, 200, 50);
	public string debugText = string.Empty;

	void Start () {
	}

	void FixedUpdate () {
		if (!debugOn) {
			return;
		}
	}

	// Update is called once per frame
	void Update () {
		if (!debugOn) {
			return;
		}
		// Instantaneous rate from the last frame only, for example a deltaTime of 0.02 gives 50.
		fps = (1 / Time.deltaTime);
		// Applied every frame, so any other change to timeScale is overwritten while debugging.
		Time.timeScale = timeScale;
	}
	
	void OnGUI () {
		if (!debugOn) {
			return;
		}
		windowSize = GUILayout.Window(0, windowSize, DebugWindow, "Debug Window");
	}

	void DebugWindow (int id) {
		GUILayout.BeginVertical();
		GUILayout.Label("FPS: " + fps.ToString("f1"));
		// This is display only, and the returned slider value is discarded.
		GUILayout.HorizontalSlider(fps, 0, 100);
		GUILayout.Label(debugText);
		GUILayout.EndVertical();
		GUI.DragWindow();
	}
}
