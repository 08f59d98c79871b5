/*
 * Shows one upgrade card's level, experience bar and lock overlay. Repeated UpdateXP calls move
 * experience in steps from a shared pool into the card, levelling up when the bar overflows and
 * writing the level and experience back through ref parameters.
 */
using UnityEngine;
using System.Collections;

public class UpgradeCard : MonoBehaviour
{
	tk2dSprite overlay;
	GameObject lockobj;
	
	bool CardLocked;
	public int currentslot;
	tk2dTextMesh levelText;
	tk2dUIProgressBar bar;
	public tk2dUISpriteAnimator animatedbar;
	
	tk2dSprite spriteobj;
	
	int currentexp;
	int currentlevel;

	bool delayxpupdate;
	/// <summary>
	/// Experience needed to leave each level, indexed by the current level; from level 5 on, the
	/// bar stops and UpdateXP does nothing.
	/// </summary>
	int[] levelprereq = {100, 
						1000,
						2000,
						4000,
						8000};

	public void SetLevelInfo(int level, int experiencept)
	{
		currentlevel = level;
		currentexp = experiencept;
		levelText.text  = "level " + currentlevel.ToString();
		
		if(currentlevel < levelprereq.Length)
		{
			bar.Value = (float)currentexp / (float)levelprereq[currentlevel];
		}
	}
	
	void Awake()
	{
		levelText = transform.FindChild("LvlTxtMesh").GetComponent<tk2dTextMesh>();
		bar = transform.FindChild("xpBar").GetComponent<tk2dUIProgressBar>();
		
		Transform overlayTrans = transform.FindChild("overlay");
		if(overlayTrans)
		{
			overlay = overlayTrans.gameObject.GetComponent<tk2dSprite>(); 
			lockobj = transform.FindChild("lock").gameObject;
		}
		
		
		animatedbar = transform.FindChild("LevelUpBar").GetComponent<tk2dUISpriteAnimator>();
	}
	
	public void ScrollCards(int value)
	{
		currentslot += value;
		// Wraps slots 0 to 6: 6+1 becomes 0, and 0-1 becomes 6.
		currentslot = (currentslot > 6) ? 0 : currentslot;
		currentslot = (currentslot < 0) ? 6 : currentslot;
	}

	public void SetLockStatus(bool isLocked)
	{
		CardLocked = isLocked;

		if(overlay)
		{
			if(CardLocked)
			{
				lockobj.SetActive(true);
				
				overlay.color = new Color(1f,1f,1f,1f);
			}
			else
			{
				lockobj.SetActive(false);
				overlay.color = new Color(1f,1f,1f,0f);			
			}
		}
	}


	IEnumerator DelayUpdateXP()
	{
		delayxpupdate = true;
		float timeelapsed = 0f;
		// Blocks UpdateXP for about a second after a level-up by adding fixedDeltaTime once per
		// frame.
		while(timeelapsed < 1f)
		{
			timeelapsed += Time.fixedDeltaTime;
			yield return new WaitForEndOfFrame();
		}
		
		delayxpupdate = false;
	}

	public void UpdateXP(ref int mycurrentxp, ref int profilelevel, ref int profilexp)
	{
		if(CardLocked || mycurrentxp < 1 || currentlevel >= levelprereq.Length || delayxpupdate)
			return;
		
		// Each call moves one sixtieth of the requirement, truncated: 100/60 gives 1 at level 0,
		// and 1000/60 gives 16 at level 1. If the pool runs short, the shortfall is taken back.
		int levelUpIncrement = (int)((float)levelprereq[currentlevel] / 60f);
		
		currentexp += levelUpIncrement;
		mycurrentxp -= levelUpIncrement;
		
		if(mycurrentxp < 0)
		{
			currentexp += mycurrentxp;
			mycurrentxp = 0;
		}
		
		// A level-up needs strictly more than the requirement, and any excess is dropped.
		if(currentexp > levelprereq[currentlevel])
		{
			currentlevel++;
			currentexp = 0;
			levelText.text = "level " + currentlevel.ToString();
			profilelevel = currentlevel;
			
			if(animatedbar)
			{
				StartCoroutine(DelayUpdateXP());
				animatedbar.Play();
			}
			else
			{
				Debug.Log("Animated bar cannot be found");
			}
		}
		
		if(currentlevel < levelprereq.Length)
		{
			bar.Value = (float)currentexp / (float)levelprereq[currentlevel];
			profilexp = currentexp;
		}
	}
}
