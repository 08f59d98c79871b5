/*
 * Shows a tutorial hint while a collider tagged "Player" is inside this trigger, fading a text
 * mesh and its background sprite in on entry and out on exit. OnTriggerEnter loads the key
 * bindings and builds the first line with SetString, and Update then drives the alpha each frame.
 * With exactly one string, SingleLine fades in and holds. Otherwise MultiLines fades the
 * background in once, then cycles the text: it holds for textRotationTime, fades out, advances to
 * the next line and fades back in. The flags set by the trigger callbacks and deactivate pick
 * which fade branches run.
 */
using UnityEngine;

public class TutorialTrigger : MonoBehaviour
{
    /// <summary>
    /// Each value picks which bound key or keys SetString puts in front of the line with the same
    /// index in strings.
    /// </summary>
    public enum keyChoice
    {
        Left,
        Right,
        Up,
        Down,
        Movement,
        Jump,
		Roll,
        Attack0,
        Attack1,
        Attack2,
        Attack3,
		Support1,
		Support2,
        Element1,
        Element2,
        Element3,
        Element4,
        changeElem,
        chest,
    }
    
    public bool followCamera;
    public GameObject txtObj;
    public GameObject txtBg;
    tk2dTextMesh tutorialText;
    /// <summary>
    /// Parallel to strings, so both are indexed by currLine and need at least as many entries as
    /// there are lines shown.
    /// </summary>
    public keyChoice[] buttons;
    
    public string[] strings;
    
    SaveDataKeyboard keyboard;
    SaveDataJoystick joystick;
    
    /// <summary>
    /// Index of the line on screen. It is not reset on entry, so a player who re-enters resumes at
    /// the line last shown.
    /// </summary>
    int currLine;
    
    int activaterID;

    bool isAppearing;
    bool isDisappearing;
    float rateOfFade;
    bool textIsAppearing;
    bool textIsDisapearing;
    bool isAppeared;
    float currTime;
    /// <summary>
    /// Seconds a fully faded-in line is held before it starts fading out in MultiLines.
    /// </summary>
    public float textRotationTime = 2f;
    
    
	// Use this for initialization
	void Start ()
    {
        tutorialText = txtObj.GetComponent<tk2dTextMesh>();
        // Alpha changes by 1/32 per frame, so a full fade from 0 to 1 takes 32 frames, about half
        // a second at 60 fps.
        rateOfFade = 2.0f / 64.0f;
        Color color = Color.white;
        color.a = 0;
        // Both start invisible, so text and background alpha move in step from the first fade.
        txtObj.GetComponent<tk2dTextMesh>().color = color;
        txtBg.GetComponent<tk2dSprite>().color = color;


	}

	// Update is called once per frame
	void Update ()
    {
        if (strings.Length == 1)
        {
            SingleLine();
        }
        else
        {
            MultiLines();
        }

        // Without camera following, the hint is kept at the trigger's x every frame and parented
        // to it, so it moves with this object.
        if (!followCamera)
        {
            Vector3 position = txtBg.transform.position;
            position.x = transform.position.x;
            txtBg.transform.position = position;

            position = txtObj.transform.position;
            position.x = transform.position.x;
            txtObj.transform.position = position;

            txtBg.transform.parent = transform;
            txtObj.transform.parent = transform;
        }
        
        
	}
    void SingleLine()
    {
        Color sColor = txtObj.GetComponent<tk2dTextMesh>().color;
        Color spriteColor = txtBg.GetComponent<tk2dSprite>().color;
        // isAppearing stays true while the player is inside, so the hint fades in and then holds
        // at full alpha. Once it is cleared, the hint fades back to 0 and stays there.
        if (isAppearing)
        {
            spriteColor.a += rateOfFade;
            sColor.a += rateOfFade;
            float f = spriteColor.a;
            // Only the background alpha is tested. Both alphas start at 0 and move by the same
            // step, so clamping both on this test keeps them equal.
            if(f > 1)
            {
                spriteColor.a = 1;
                sColor.a = 1;
            }
        }
        else
        {
            spriteColor.a -= rateOfFade;
            sColor.a -= rateOfFade;
            float f = spriteColor.a;
            if (f < 0)
            {
                spriteColor.a = 0;
                sColor.a = 0;
            }


        }
        txtObj.GetComponent<tk2dTextMesh>().color = sColor;
        txtBg.GetComponent<tk2dSprite>().color = spriteColor;
    }
    /// <summary>
    /// Several independent flags are checked in order each frame. The order lets the fade-in
    /// finish, start the timer and hand over to the hold, rotation and fade-out branches within a
    /// single frame.
    /// </summary>
    void MultiLines()
    {
        Color sColor = txtObj.GetComponent<tk2dTextMesh>().color;
        Color spriteColor = txtBg.GetComponent<tk2dSprite>().color;
        if(isAppearing)
        {
            spriteColor.a += rateOfFade;
            sColor.a += rateOfFade;
            float f = sColor.a;
            if (f > 1)
            {
                sColor.a = 1;
            }
            f = spriteColor.a;
            if (f > 1)
            {
                spriteColor.a = 1;
                // The background is now fully visible. From here on only the text alpha changes,
                // until the player leaves.
                isAppeared = true;
                isAppearing = false;
                currTime = 0;
            }
        }
        // isAppeared is never cleared while the player stays, so currTime keeps growing. Resetting
        // it at the end of each text fade-in and fade-out restarts the hold.
        if(isAppeared)
        {
            currTime += Time.deltaTime;
            if(currTime > textRotationTime)
            {
                textIsDisapearing = true;
                textIsAppearing = false;


            }
        }
        if(textIsAppearing)
        {
            sColor.a += rateOfFade;
            float f = sColor.a;
            if (f > 1)
            {
                sColor.a = 1;
                currTime = 0;
                textIsAppearing = false;
            }
        }
        if(textIsDisapearing)
        {
            // The next line is set only once the text is fully transparent, so the swap is never
            // visible.
            sColor.a -= rateOfFade;
            float f = sColor.a;
            if (f < 0)
            {
                sColor.a = 0;
                //text change
                currLine = currLine + 1;
                if (currLine >= strings.Length)
                {
                    currLine = 0;
                }
                SetString();
                
                currTime = 0;
                textIsAppearing = true;
                textIsDisapearing = false;


            }
        }
        // Set by OnTriggerExit with every other flag cleared, so only this branch runs and both
        // alphas fall to 0 and stay clamped there.
        if(isDisappearing)
        {
            spriteColor.a -= rateOfFade;
            sColor.a -= rateOfFade;
            float f = sColor.a;
            if (f < 0)
            {
                sColor.a = 0;
            }
            f = spriteColor.a;
            if (f < 0)
            {
                spriteColor.a = 0;
            }
        }
        txtObj.GetComponent<tk2dTextMesh>().color = sColor;
        txtBg.GetComponent<tk2dSprite>().color = spriteColor;
    }
    /// <summary>
    /// Builds "Press &lt;key&gt; &lt;text&gt;" for currLine from the keyboard bindings loaded on
    /// entry. Any value without a case leaves the text empty.
    /// </summary>
    void SetString()
    {
        string builtString = string.Empty;
        switch (buttons[currLine])
        {
            case keyChoice.Left:
                builtString = "Press " + keyboard.left + " " + strings[currLine];
                break;
            case keyChoice.Right:
                builtString = "Press " + keyboard.right + " " + strings[currLine];
                break;
            case keyChoice.Up:
                builtString = "Press " + keyboard.up + " " + strings[currLine];
                break;
            case keyChoice.Down:
                builtString = "Press " + keyboard.down + " " + strings[currLine];
                break;
            case keyChoice.Movement:
                // The four direction keys are joined with no separator, in the order up, left,
                // down, right.
                builtString = "Press " + keyboard.up + keyboard.left + keyboard.down + keyboard.right + " " + strings[currLine];
                break;
            case keyChoice.Jump:
                builtString = "Press " + keyboard.jump + " " + strings[currLine];
                break;
			case keyChoice.Roll:
				builtString = "Press " + keyboard.roll + " " + strings[currLine];
                break;
            case keyChoice.Attack0:
                builtString = "Press " + keyboard.attack0 + " " + strings[currLine];
                break;
            case keyChoice.Attack1:
                builtString = "Press " + keyboard.attack1 + " " + strings[currLine];
                break;
            case keyChoice.Attack2:
                builtString = "Press " + keyboard.attack2 + " " + strings[currLine];
                break;
            case keyChoice.Attack3:
                builtString = "Press " + keyboard.attack3 + " " + strings[currLine];
                break;
			case keyChoice.Support1:
				builtString = "Press " + keyboard.support1 + " " + strings[currLine];
                break;
			case keyChoice.Support2:
				builtString = "Press " + keyboard.support2 + " " + strings[currLine];
                break;
            case keyChoice.Element1:
                builtString = "Press " + keyboard.element1 + " " + strings[currLine];
                break;
            case keyChoice.Element2:
                builtString = "Press " + keyboard.element2 + " " + strings[currLine];
                break;
            case keyChoice.Element3:
                builtString = "Press " + keyboard.element3 + " " + strings[currLine];
                break;
            case keyChoice.Element4:
                builtString = "Press " + keyboard.element4 + " " + strings[currLine];
                break;
            case keyChoice.changeElem:
                builtString = "Press " + keyboard.element1 + keyboard.element2 + keyboard.element3 + keyboard.element4 + " " + strings[currLine];
                break;
            case keyChoice.chest:
                // Opening a chest shows the attack0 key.
                builtString = "Press " + keyboard.attack0 + " " + strings[currLine];
                break;
            default:
                break;
        }
        tutorialText.text = builtString;
        // Commit applies the new text to the tk2d text mesh.
        tutorialText.Commit();
    }
    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            // Entry restarts the fade-in from the current alpha and stops any rotation or fade-out
            // in progress.
            isAppearing = true;
            isAppeared = false;
            isDisappearing = false;
            textIsAppearing = false;
            textIsDisapearing = false;

            // Bindings are replaced only when the save manager and the profile exist. Otherwise
            // the bindings from an earlier entry are kept.
            if (GameSaveManager.GetInstance() && GameSaveManager.GetInstance().GetProfile(activaterID) != null)
            {
                keyboard = GameSaveManager.GetInstance().GetProfile(activaterID).system.keyboard;
                joystick = GameSaveManager.GetInstance().GetProfile(activaterID).system.joystick;
            }
            
            // Shows the line at currLine at once, before the hint becomes visible.
            SetString();
            

            // The hint is centred on the named camera's x and parented to it, so it stays in view
            // as the camera moves.
            if(followCamera)
            {
                GameObject followObject = GameObject.Find("_Main Camera Local");
                Vector3 position = txtBg.transform.position;
                position.x = followObject.transform.position.x;
                txtBg.transform.position = position;

                position = txtObj.transform.position;
                position.x = followObject.transform.position.x;
                txtObj.transform.position = position;

                txtBg.transform.parent = followObject.transform;
                txtObj.transform.parent = followObject.transform;
            }

        }
    }
    void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player")
        {
            // Starts the fade-out in MultiLines. In SingleLine, clearing isAppearing alone sends
            // the hint to the fade-out branch.
            isDisappearing = true;
            isAppeared = false;
            isAppearing = false;
            textIsAppearing = false;
            textIsDisapearing = false;

            
        }
    }
    /// <summary>
    /// Stops the fade-in. SingleLine then fades the hint out. In MultiLines no fade branch runs if
    /// the background was still fading in, so the alpha stays where it is.
    /// </summary>
    public void deactivate()
    {
        isAppearing = false;
    }
}
