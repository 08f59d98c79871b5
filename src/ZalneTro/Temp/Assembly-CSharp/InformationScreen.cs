/*
 * Shows a single full-screen sprite. The sprite starts fully transparent. ChangeSprite swaps its
 * image and activates its object, FitToScreen scales it to the camera's height, and FadeIn fades
 * it to opaque white over one second.
 */
using UnityEngine;
using System.Collections;

public class InformationScreen : ScreenBase
{
	public tk2dSprite sprite;

    /// <summary>
    /// The first key release after the screen is created or deactivated is swallowed, and the flag
    /// then clears. Deactivation sets it again.
    /// </summary>
    private bool isFirstInput = true;

	protected override void Start (){
		base.Start ();
		sprite.color = Color.clear;

	}

	protected override void OnScreenActivate (){
		ShowScreen (true);
	}

	protected override void OnScreenDeactivate (){
		ShowScreen (false);
        isFirstInput = true;
	}

    public override void OnScreenPause() {
        ShowScreen(false);
    }

    public override void OnScreenResume() {
        ShowScreen(true);
    }

    public void  ChangeSprite (string name){
		sprite.SetSprite(name);
		if(!sprite.isActiveAndEnabled){
			sprite.transform.gameObject.SetActive(true);
		}
	}

	public void FitToScreen(bool fit){
		// The scale makes the sprite's untrimmed height match the camera's view height, which is
		// twice orthographicSize, plus 0.01. Example: size 5 and a sprite 2 units tall give
		// 10/2+0.01 = 5.01.
		float scale = ScreenManager.GetInstance().GetComponent<Camera>().orthographicSize*2/sprite.CurrentSprite.GetUntrimmedBounds().size.y+0.01f;
		sprite.scale = new Vector3(scale,scale,1);
	}

	public void FadeIn(){
		StartCoroutine (GlobalFunction.FadeTo (sprite,Color.white,1.0f));
	}

    public override void HandleInputEvent(int playerID, ControlType device, int joystickID, ActorInputEnum inputID, bool keypressed) {
        if (isFirstInput == true && keypressed == false) {
            isFirstInput = false;
            return;
        }


        if (keypressed) {
            switch (inputID) {
                case ActorInputEnum.Input_Up:
                    break;
                case ActorInputEnum.Input_Down:
                    break;
                case ActorInputEnum.Input_Accept:
                    break;
            }
        } else {
            switch (inputID) {
                case ActorInputEnum.Input_Menu:
                case ActorInputEnum.Input_Cancel:
                    break;
            }
        }
    }

    [RPC]
    private void HandleSelected(int id) {
        StartCoroutine(ProcessSelected(id));
    }

    private IEnumerator ProcessSelected(int id) {
        switch (id) {
            case 0:
                
                break;
            case 1:
                
                break;
        }

        yield break;
    }
}
