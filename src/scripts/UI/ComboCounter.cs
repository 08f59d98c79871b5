/*
 * HitRegistered adds to the count, or starts over from one when more than comboTimeout seconds
 * have passed since the previous hit. Update also zeroes and hides the combo once that gap is
 * passed. Each hit raises bestCombo in the stage save data of attachedPlayer, or of the player
 * PlayerManager returns for playerID when none is attached.
 */
using UnityEngine;
using System.Collections;

// HUD combo counter of one player: every hit landed within comboTimeout of the last one adds to the combo.
// The best combo is kept in the player's stage save data.
public class ComboCounter : MonoBehaviour
{
	public int playerID = -1;
	public tk2dTextMesh comboText;
	public float comboTimeout = 2.0f;
	public int minDisplayCount = 2;
	public PlayerData attachedPlayer;

	private int comboCount = 0;
	/// <summary>
	/// Starting far in the past makes the first hit's gap always exceed comboTimeout.
	/// </summary>
	private float lastHitTime = -100.0f;

	void Awake()
	{
		if (comboText == null)
		{
			comboText = GetComponentInChildren<tk2dTextMesh>();
		}
		ShowCombo(false);
	}

	void Update()
	{
		if (comboCount > 0 && Time.time - lastHitTime > comboTimeout)
		{
			ResetCombo();
		}
	}

	// displayType as PlayerHUD's: 0 nobody, 2 in-game
	public void AssignComboToHUD(PlayerData player, int displayType = 0)
	{
		// With displayType 0 nothing is attached, so UpdateBestCombo looks the player up by the
		// playerID kept from earlier.
		attachedPlayer = displayType == 0 ? null : player;
		if (attachedPlayer != null && attachedPlayer.playerID >= 0)
		{
			playerID = attachedPlayer.playerID;
		}
		ResetCombo();
	}

	public void HitRegistered()
	{
		if (Time.time - lastHitTime > comboTimeout)
		{
			comboCount = 0;
		}
		comboCount++;
		lastHitTime = Time.time;

		UpdateBestCombo();

		if (comboText != null)
		{
			comboText.text = comboCount + " HITS";
			comboText.Commit();
		}
		// With minDisplayCount 2, the first hit is counted but stays hidden, and the second shows
		// "2 HITS".
		ShowCombo(comboCount >= minDisplayCount);
	}

	private void ResetCombo()
	{
		comboCount = 0;
		ShowCombo(false);
	}

	private void UpdateBestCombo()
	{
		PlayerData data = attachedPlayer;
		if (data == null && PlayerManager.GetInstance() != null && playerID >= 0)
		{
			data = PlayerManager.GetInstance().GetPlayerData(playerID);
		}
		if (data == null || data.playerObject == null) return;

		SaveDataStage stage = data.playerObject.GetStageSaveData();
		if (stage != null && comboCount > stage.bestCombo)
		{
			stage.bestCombo = comboCount;
		}
	}

	private void ShowCombo(bool show)
	{
		if (comboText == null) return;

		// When the text sits on this object, only its Renderer is switched, because deactivating
		// this object would also stop this component's Update.
		if (comboText.gameObject == gameObject)
		{
			Renderer r = GetComponent<Renderer>();
			if (r != null) r.enabled = show;
		}
		else
		{
			comboText.gameObject.SetActive(show);
		}
	}
}
