/*
 * Draws one player's HUD panel: portrait, element frame, health bar, support bars and
 * special-gauge gems. AssignPlayerToHUD picks one of three display modes (0 hidden, 1 character
 * selection, 2 in-stage) and switches the matching children on or off; the Update and Set methods
 * then feed values into the bars. Full gauge segments join a shared flash list, and a single
 * coroutine, started when the list goes from empty to one entry, pulses their alpha until the list
 * is empty again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerHUD : MonoBehaviour {
    public tk2dSprite           portrait;
    public tk2dSprite           elementFrameBase;
    public SwfexPlayer          elementFrameBaseSwf;
    public tk2dSpriteAnimator   elementFrame;
    
    public tk2dUIProgressBar            healthBarBase;
    public tk2dUIProgressBar[]          supportBarBase;
    public tk2dUIProgressBar[]          gemBase;
    
    public tk2dTextMesh         profileTxt;
    public tk2dTextMesh         infoTxt;
    
    public PlayerData           attachedPlayer;
    
    /// <summary>
    /// Health bar width read once at Awake; UpdateMaxHealthBar scales from this value, not from the
    /// current width.
    /// </summary>
    private float               defaultHealthLength;
    private ElementType         elementType;
    /// <summary>
    /// Gauge segments that are currently full and flashing; FlashObjects recolours them each frame.
    /// </summary>
    private List<tk2dUIProgressBar> flashList = new List<tk2dUIProgressBar>();
    
    private void Awake() {
        defaultHealthLength = healthBarBase.GetComponent<tk2dSlicedSprite>().dimensions.x;
    }
    
    private void Start() {
        // Starts hidden with no player attached.
        AssignPlayerToHUD(null);
    }
    
    public void AssignPlayerToHUD(PlayerData player, int displayType = 0) {
        attachedPlayer = player;
        
        switch (displayType) {
        case 0: //Disable
            infoTxt.text = string.Empty;
            profileTxt.text = string.Empty;
            break;
        case 1: //Character Selection
            SetCharacterImage(player.charID);
            // Modes 1 and 2 read the player's fields, so a null player only works with mode 0.
            // Mode 1 fills an empty profile name with the first saved profile's name.
            if (attachedPlayer.profileName == string.Empty)
                attachedPlayer.profileName = GameSaveManager.GetInstance().GetProfileName(0);
            break;
        case 2: //Stage ~In-Game~
            SetCharacterImage(player.charID);
            profileTxt.text = "Profile:\n" + attachedPlayer.profileName;
            break;
        }
        
        // The panel's own renderer shows only in stage mode; UpdateSupportGauge checks it to skip
        // work outside that mode.
        GetComponent<Renderer>().enabled = (displayType == 2);
        portrait.gameObject.SetActive(displayType > 0);
        profileTxt.gameObject.SetActive(displayType == 1);
        infoTxt.gameObject.SetActive(displayType != 2);
        healthBarBase.gameObject.SetActive(displayType == 2);
        elementFrame.gameObject.SetActive(false);
        elementFrameBase.gameObject.SetActive(displayType > 0);
        elementFrameBaseSwf.gameObject.SetActive(displayType == 2);
        
        for (int i = 0; i<supportBarBase.Length; ++i)
            supportBarBase[i].gameObject.SetActive(displayType == 2);
            
        for (int i = 0; i<gemBase.Length; ++i)
            gemBase[i].gameObject.SetActive(displayType == 2);
    }
    
    /// <summary>
    /// An empty string hides the info line and keeps its previous text.
    /// </summary>
    public void UpdateText(string text = "") {
        if (text != string.Empty) infoTxt.text = text;
        infoTxt.gameObject.SetActive(text != string.Empty);
    }
    
    public void UpdateProfileText(string text = "") {
        if (text != string.Empty) profileTxt.text = "Select Profile:\n" + text;
    }
    
    public void SetCharacterImage (int index) {
        // IDs 0 to 2 map to three portraits; any other value leaves the current portrait
        // unchanged.
        if (index < 0 || index > 2) return;
        string spriteName = string.Empty;
        
        switch (index) {
        case 0:
            spriteName = "Dusty";
            break;
        case 1:
            spriteName = "Fox";
            break;
        case 2:
            spriteName = "Deer";
            break;
        }
        
        portrait.SetSprite ("hud_portrait" + spriteName);
    }
    
    public void UpdateHealthBar (float healthBarUnit) {
        healthBarUnit = Mathf.Clamp01(healthBarUnit);
        healthBarBase.Value = healthBarUnit;
    }
    
    /// <summary>
    /// Sets the width rather than the fill; for example, a default width of 200 and a unit of 0.75
    /// give 150. The unit is clamped to 0..1 first.
    /// </summary>
    public void UpdateMaxHealthBar (float healthBarUnit) {
        tk2dSlicedSprite sprite = healthBarBase.GetComponent<tk2dSlicedSprite>();
        healthBarUnit = Mathf.Clamp01(healthBarUnit);
        Vector2 dimensions = sprite.dimensions;
        dimensions.x = defaultHealthLength * healthBarUnit;
        sprite.dimensions = dimensions;
    }
    
    public void SetElement (ElementType type) {
        elementFrameBaseSwf.gameObject.SetActive(true);
        elementFrameBaseSwf.gotoAndStop (type.ToString().ToLower(), false);
    }
    
    /// <summary>
    /// Whole units fill and flash gems, and the fraction partly fills the next gem. For example,
    /// with 3 gems and val 1.4: gem 0 is full and flashing, gems 1 and 2 are emptied and stop
    /// flashing, then gem 1 is set to 0.4. With val 3 or more, all gems are full and the method
    /// returns before the fraction step.
    /// </summary>
    public void UpdateSpecialGauge (float val) {
        int iVal = Mathf.FloorToInt(val);
        
        for (int i = 0; i<iVal; ++i) {
            // When the whole part exceeds the gem count, nothing is filled and the early return
            // below leaves every gem as it was.
            if (iVal > gemBase.Length) break;
            
            gemBase[i].Value = 1f;
            AddFlashObject(gemBase[i]);
        }
        
        for (int i = iVal; i<gemBase.Length; ++i) {
            gemBase[i].Value = 0f;
            RemoveFlashObject(gemBase[i]);
        }
        
        if (val >= gemBase.Length) return;
        
        float fVal = val - iVal;
        gemBase[iVal].Value = fVal;
    }
    
    public void SetSpecialGaugeMax (int max) {
        for (int i = 0; i < gemBase.Length; ++i) {
            gemBase[i].gameObject.SetActive(i < max);
        }
    }
    
    /// <summary>
    /// Works like UpdateSpecialGauge, but emptied bars are made fully transparent and the partly
    /// filled bar is made white again so that it shows.
    /// </summary>
    public void UpdateSupportGauge (float val) {
        if (!GetComponent<Renderer>().enabled) return;
        
        int iVal = Mathf.FloorToInt(val);
        
        for (int i = 0; i<iVal; ++i) {
            if (iVal > supportBarBase.Length) break;
            
            supportBarBase[i].Value = 1f;
            AddFlashObject(supportBarBase[i]);
        }
        
        for (int i = iVal; i < supportBarBase.Length; ++i) {
            supportBarBase[i].Value = 0;
            RemoveFlashObject(supportBarBase[i]);
            GetSpriteFromProgressBar(supportBarBase[i]).color = Color.clear;
        }
        
        if (val >= supportBarBase.Length) return;
        
        float fVal = val - iVal;
        supportBarBase[iVal].Value = fVal;
        GetSpriteFromProgressBar(supportBarBase[iVal]).color = Color.white;
    }
    
    public void SetSupportGaugeMax (int max) {
        for (int i = 0; i < supportBarBase.Length; ++i) {
            supportBarBase[i].gameObject.SetActive(i < max);
        }
    }
    
    /// <summary>
    /// A coroutine is started only when the list goes from empty to one entry, so at most one
    /// FlashObjects loop runs; it ends once the list empties, and the next add starts a new one.
    /// </summary>
    private void AddFlashObject (tk2dUIProgressBar bar) {
        if (flashList.Contains(bar)) return;
        
        flashList.Add(bar);
        if (flashList.Count == 1) StartCoroutine(FlashObjects());
    }
    
    private void RemoveFlashObject (tk2dUIProgressBar bar) {
        if (!flashList.Contains(bar)) return;
        
        flashList.Remove(bar);
        // Restores full opacity, since the flash loop no longer sets this bar's colour.
        GetSpriteFromProgressBar(bar).color = Color.white;
    }
    
    /// <summary>
    /// Prefers the clipped sprite, then the sliced one; returns null if the bar has neither.
    /// </summary>
    private tk2dBaseSprite GetSpriteFromProgressBar (tk2dUIProgressBar bar) {
        if (bar.clippedSpriteBar != null) return bar.clippedSpriteBar;
        if (bar.slicedSpriteBar != null) return bar.slicedSpriteBar;
        return null;
    }
    
    /// <summary>
    /// Fades between opaque and half-transparent white; time grows by 2 per second, so each leg
    /// takes about half a second before the endpoints swap. Time.deltaTime is scaled, so the pulse
    /// stalls while Time.timeScale is 0, as it is while the game is paused.
    /// </summary>
    private IEnumerator FlashObjects() {
        Color color1 = Color.white;
        Color color2 = new Color(1f, 1f, 1f, 0.5f);
        float time = 0f;
        
        while (flashList.Count > 0) {
            Color result = Color.Lerp(color1, color2, time);
            foreach (tk2dUIProgressBar bar in flashList) {
                tk2dBaseSprite sprite = GetSpriteFromProgressBar(bar);
                sprite.color = result;
            }
            
            yield return new WaitForEndOfFrame();
            time += Time.deltaTime * 2f;
            if (time > 1f) {
                Color temp = color1;
                color1 = color2;
                color2 = temp;
                time = 0f;
            }
        }
    }
}
