/*
 * Shows loading progress: a fraction from 0 to 1 sets the bar material's _Cutoff and toggles the
 * start and end cap sprites, and an index sets how many leading dots stay visible.
 */
using UnityEngine;

public class loadingBar : MonoBehaviour
{
	public GameObject loadingBarObject;
	public GameObject loadingBarStart;
	public GameObject loadingBarEnd;
	public GameObject[] loadingDots;

	void Start ()
	{
		if (loadingBarStart != null) {
			loadingBarStart.GetComponent<SpriteRenderer> ().enabled = false;
		}
	}
	
	public void UpdateLoadingBar (float value)
	{
		Material mat = loadingBarObject.GetComponent<MeshRenderer> ().material;
		if (mat) {
			mat.SetFloat ("_Cutoff", 1 - value);

			if (value == 0) {
				if (loadingBarStart != null) {
					loadingBarStart.GetComponent<SpriteRenderer> ().enabled = true;
				}
				if (loadingBarEnd != null) {
					loadingBarEnd.GetComponent<SpriteRenderer> ().enabled = false;
				}
			} else if (value >= 1.0f) {
				if (loadingBarEnd != null) {
					loadingBarEnd.GetComponent<SpriteRenderer> ().enabled = true;
				}
			}
		}
	}

	/// <summary>
	/// Dots before index value are shown and the rest hidden: with 4 dots and value 2, dots 0 and 1
	/// show; a value outside the array shows every dot.
	/// </summary>
	public void UpdateLoadingDots (int value)
	{
		bool disableAll = true;
		for (int i = 0; i < loadingDots.Length; i++) {
			if (i == value) {
				disableAll = false;
			}
			loadingDots [i].GetComponent<SpriteRenderer> ().enabled = disableAll;
		}
	}
}
