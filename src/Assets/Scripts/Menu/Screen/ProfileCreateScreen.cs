/*
 * Lets player 0 type a name and create a save profile from it. The text field's change callback
 * keeps textfieldText current, a released Accept that follows a press validates and creates, and a
 * released Cancel or Menu closes the screen. Only slot 0's input flag is used, and deactivation
 * clears both the stored text and the field.
 */
using UnityEngine;

public class ProfileCreateScreen : ScreenBase {
    public tk2dUITextInput  textInput;
    
    private string  textfieldText = string.Empty;
    /// <summary>
    /// Accept acts only on a release that follows a press seen by this screen, so a release left
    /// over from the previous screen's Accept does not submit.
    /// </summary>
    private bool    isAcceptKeypressed = false;
    
    protected override void Start() {
        base.Start();
        Debug.Log("Profile create screen enter");
    }
    
    protected override void OnScreenActivate() {
        ShowScreen(true);
        disableInput[0] = false;
        textInput.SetFocus();
    }
    
    protected override void OnScreenDeactivate() {
        ShowScreen(false);
        disableInput[0] = true;
        textfieldText = string.Empty;
        textInput.Text = string.Empty;
    }
    
    public override void OnScreenPause() {
        disableInput[0] = true;
        ShowScreen(false);
    }
    
    public override void OnScreenResume() {
        disableInput[0] = false;
        ShowScreen(true);
    }
    
    public override void HandleInputEvent (int playerID, ControlType device, int joystickID, ActorInputEnum inputID, bool keypressed) {
        // Only slot 0's flag is checked, so events from any player are handled while it is clear.
        if (disableInput[0]) return;
        
        if (keypressed) {
            switch (inputID) {
            case ActorInputEnum.Input_Accept:
                isAcceptKeypressed = true;
                break;
            }
        }
        else {
            switch (inputID) {
            case ActorInputEnum.Input_Menu:
            case ActorInputEnum.Input_Cancel:
                HandleSelected(-1);
                break;
            case ActorInputEnum.Input_Accept:
                if (isAcceptKeypressed) HandleSelected(0);
                isAcceptKeypressed = false;
                break;
            }
        }
    }
    
    [RPC]
    private void HandleSelected (int id) {
        ProcessSelected (id);
    }
    
    /// <summary>
    /// -1 closes the screen; any other id tries to create a profile, with input off during the
    /// attempt and turned back on afterwards.
    /// </summary>
    private void ProcessSelected (int id) {
        disableInput[0] = true;
       
        switch (id) {
        case -1:
            ScreenManager.GetInstance().ScreenActivate(0, "ProfileCreateScreen", false);
            break;
        default:
            CreateNewProfile();
            disableInput[0] = false;
            break;
        }
    }
    
    private void CreateNewProfile () {
        CreateNewProfile (textfieldText);
    }
    
    /// <summary>
    /// Three checks run in order: an empty name, a name equal to an existing profile's, and any
    /// character that is not a letter or digit. Each failing check opens its own message box. For
    /// example, "ab_1" with no such profile passes the first two and fails on '_'.
    /// char.IsLetterOrDigit also accepts non-ASCII letters such as 'é'. The profile is created and
    /// the screen closed only when every check passes.
    /// </summary>
    private void CreateNewProfile (string profileName) {
        bool success = true;
        if (profileName == string.Empty) {
            success = false;
            MessageBox mb = (MessageBox)ScreenManager.GetInstance().ScreenActivate(0, "MessageBox", true);
            mb.UpdateDescription("Empty name is not allowed");
        }
        
        int profileAmount = GameSaveManager.GetInstance().GetProfileCount();
        for (int i=0; i<profileAmount; ++i) {
            if (profileName == GameSaveManager.GetInstance().GetProfileName(i)) {
                success = false;
                MessageBox mb = (MessageBox)ScreenManager.GetInstance().ScreenActivate(0, "MessageBox", true);
                mb.UpdateDescription ("Profile " + profileName + " already exist!\nPlease try another name");
                break;
            }
        }
        
        foreach (char c in profileName) {
            if (!char.IsLetterOrDigit(c)) {
                success = false;
                MessageBox mb = (MessageBox)ScreenManager.GetInstance().ScreenActivate(0, "MessageBox", true);
                mb.UpdateDescription("Invalid character: " + c + "\nName only accept alphanumeric");
                break;
            }
        }
        
        if (success) {
            GameSaveManager.GetInstance().CreateProfile(profileName);
            ScreenManager.GetInstance().ScreenActivate(0, "ProfileCreateScreen", false);
        }
    }
    
    /// <summary>
    /// Keeps textfieldText in step with the input field; deactivation is the only other place that
    /// changes it.
    /// </summary>
    private void OnUITextChange (tk2dUITextInput input) {
        textfieldText = input.Text;
    }
}
