/*
 * Runs a profile menu in which a vertical list of toggle buttons holds a "create" entry at index 0
 * and one button per saved profile, where button i stands for profile i - 1. Raw input goes into
 * HandleInputEvent, which changes the selection directly or sends an id to HandleSelected.
 * ProcessSelected then acts on that id according to currstate. The Select state opens Create (name
 * entry) or Confirm (choose Select or Delete for a profile), and Confirm loads or deletes a
 * profile through GameSaveManager. RefreshProfileList rebuilds the buttons and their circular
 * focus links after every profile change. The SelectorLeft and SelectorRight markers are kept
 * beside the current entry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ProfileScreen : ScreenBase
{
    public enum ProfileScreenState
    {
        Select = 0,
        Create,
        Confirm,
        ConfirmDelete,
        Total
    }
    public enum SelectionState
    {
        Select = 0,
        Delete,
        Total
    }
    /// <summary>
    /// Objects of the name-entry form, switched on together when entering the Create state and off
    /// when leaving it.
    /// </summary>
    public GameObject[] CreateProfileObjects;
    /// <summary>
    /// Indexed by (int)SelectionState, so element 0 must be the Select command and element 1 the
    /// Delete command; each needs a child named "Select" or "Delete" to match.
    /// </summary>
    [Tooltip("Commands after choosing profile")]
    public GameObject[] ProfileCommands = new GameObject[2];
    public float SpaceBetweenProfiles = 0.8f;
    [Tooltip("Multiplier for each spacing per letter")]
    public float multi = 1;
    [Tooltip("How far the selector is from the words")]
    public float Selectoroffset = 0.5f;
    [Tooltip("How fast the selector travel")]
    public float Selectorlerptime = 0.01f;
    public GameObject SelectorLeft;
    public GameObject SelectorRight;
    private bool isSelectorLerping = false;
    public tk2dUITextInput textInput;

    /// <summary>
    /// Set on an Accept press and consumed on the Accept release, so an action fires only for a
    /// release that follows a press seen by this screen.
    /// </summary>
    private bool isAcceptKeypressed = false;
    private string textfieldText = string.Empty;
    private bool CreateProfileScreen = false;
    private SelectionState profstate = SelectionState.Select;
    private ProfileScreenState currstate = ProfileScreenState.Select;

    protected override void Start()
    {
        base.Start();
        // RefreshProfileList runs its whole rebuild at once because the routine never yields
        // before it ends, so the second call starts from the button array the first call produced.
        SelectItem(currentSelectedId, (tk2dSelector)null);
        RefreshProfileList();
        RefreshProfileList();
        InitSelector();

        // Button 0 is the template that profile buttons are cloned from; its own text is hidden
        // here, while each clone re-enables its renderer.
        var renderer = tk2dBtnGrp.ToggleBtns[0].GetComponentInChildren<MeshRenderer>();
        renderer.enabled = false;
        isAcceptKeypressed = CreateProfileScreen = false;
        currstate = ProfileScreenState.Select;
        profstate = SelectionState.Select;
        Debug.Log("Profile screen enter");

        // With no saved profiles, a default profile is made and picked at once. Both
        // HandleSelected calls start in the same frame and resume after it: the first sees Select
        // with id 1 and moves to Confirm, the second sees Confirm with id 1 and loads profile 0.
        if(GameSaveManager.GetInstance().GetProfileCount() < 1)
        {
            GameSaveManager.GetInstance().CreateProfile("ffseven");
            ScreenManager.GetInstance().ScreenActivate(0, "MessageBox", false);

            RefreshProfileList();
            HandleSelected(1);
            HandleSelected(1);
        }
    }

    void Update()
    {
    }

    /// <summary>
    /// Bounds extents are already half the text width, and the extra 0.5 halves it again. With
    /// multi = 1 and text 4 units wide, extents.x is 2 and the result is 1.
    /// </summary>
    float GetHalfLength(tk2dUIToggleButton button)
    {
        var mesh = button.GetComponentInChildren<tk2dTextMesh>();
        return mesh.GetComponent<Renderer>().bounds.extents.x * multi * 0.5f;
    }
    /// <summary>
    /// Places the markers either side of button 0 at startup, keeping each marker's own z so its
    /// draw depth is unchanged.
    /// </summary>
    void InitSelector()
    {
        Vector3 vec = new Vector3();
        if(SelectorLeft)
        {
            float tempZ = SelectorLeft.transform.position.z;
            vec = tk2dBtnGrp.ToggleBtns[0].transform.position;
            vec.x -= GetHalfLength(tk2dBtnGrp.ToggleBtns[0]);
            vec.x -= Selectoroffset;
            vec.z = tempZ;
            SelectorLeft.transform.position = vec;
        }
        if(SelectorRight)
        {
            float tempZ = SelectorRight.transform.position.z;
            vec = tk2dBtnGrp.ToggleBtns[0].transform.position;
            vec.x += GetHalfLength(tk2dBtnGrp.ToggleBtns[0]);
            vec.x += Selectoroffset;
            vec.z = tempZ;
            SelectorRight.transform.position = vec;
        }
    }

    /// <summary>
    /// Moves both markers to targetpos.x ∓ offset immediately rather than over time, keeps their z,
    /// clears isSelectorLerping and then yields a single frame.
    /// </summary>
    IEnumerator LerpSelector(Vector3 targetpos , float offset , float time)
    {
        Vector3 leftstartpos = SelectorLeft.transform.position;
        Vector3 rightstartpos = SelectorRight.transform.position;
        Vector3 leftendpos = new Vector3(targetpos.x - offset , targetpos.y , SelectorLeft.transform.position.z);
        Vector3 rightendpos = new Vector3(targetpos.x + offset , targetpos.y , SelectorRight.transform.position.z);
        SelectorLeft.transform.position = leftendpos;
        SelectorRight.transform.position = rightendpos;
        isSelectorLerping = false;
        yield return null;
    }
    /// <summary>
    /// Places the markers around whatever is current in the present state: the focused list button
    /// in Select, or the highlighted command in Confirm. In other states it only sets the flag.
    /// </summary>
    void UpdateSelectorwithLerp()
    {
        if(isSelectorLerping)
        {//if it is lerping stop the existing lerp
            StopCoroutine("LerpSelector");
        }
        isSelectorLerping = true;
        if(currstate == ProfileScreenState.Select)
        {
            StartCoroutine(LerpSelector(tk2dBtnGrp.ToggleBtns[currentSelectedId].transform.position , GetHalfLength(tk2dBtnGrp.ToggleBtns[currentSelectedId]) + Selectoroffset , Selectorlerptime));
        }
        else if(currstate == ProfileScreenState.Confirm)
        {
            // Finds the child whose name equals the enum name ("Select" or "Delete"). If no child
            // matches, selectionttextmesh stays null and the next line throws.
            string seltext = profstate.ToString();
            Transform[] textmeshobj = ProfileCommands[(int)profstate].GetComponentsInChildren<Transform>();
            GameObject selectionttextmesh = null;
            foreach(Transform t in textmeshobj)
            {
                if(t.gameObject.name == profstate.ToString())
                {
                    selectionttextmesh = t.gameObject;
                    break;
                }
            }
            var tm = selectionttextmesh.GetComponent<tk2dSprite>();
            // The offset is the command's half-length, worked out like GetHalfLength but from a
            // tk2dSprite, plus Selectoroffset.
            StartCoroutine(LerpSelector(ProfileCommands[(int)profstate].transform.position , Selectoroffset + (tm.GetComponent<Renderer>().bounds.extents.x * multi * 0.5f) , Selectorlerptime));
        }
    }
    /// <summary>
    /// Places the markers around currentSelectedId. Unlike InitSelector, the z comes from the
    /// button's position.
    /// </summary>
    void UpdateSelector(int index)
    {
        Vector3 vec = new Vector3();
        if(SelectorLeft)
        {
            vec = tk2dBtnGrp.ToggleBtns[currentSelectedId].transform.position;
            vec.x -= GetHalfLength(tk2dBtnGrp.ToggleBtns[currentSelectedId]);
            vec.x -= Selectoroffset;
            SelectorLeft.transform.position = vec;
        }
        if(SelectorRight)
        {
            vec = tk2dBtnGrp.ToggleBtns[currentSelectedId].transform.position;
            vec.x += GetHalfLength(tk2dBtnGrp.ToggleBtns[currentSelectedId]);
            vec.x += Selectoroffset;
            SelectorRight.transform.position = vec;
        }
    }

    void OnOffCreateProfileStuff(bool active)
    {
        foreach(GameObject obj in CreateProfileObjects)
        {
            obj.SetActive(active);
        }
    }

    /// <summary>
    /// Searches inactive children as well (the true argument) and toggles only the first object
    /// with the matching name.
    /// </summary>
    public void TurnOnAB(bool active)
    {
        var tr = GetComponentsInChildren<Transform>(true);
        foreach(Transform obj in tr)
        {
            if(obj.name == "TextMeshAB")
            {
                obj.gameObject.SetActive(active);
                break;
            }
        }
    }
    public void TurnOnEscEnter(bool active)
    {
        var tr = GetComponentsInChildren<Transform>(true);
        foreach(Transform obj in tr)
        {
            if(obj.name == "TextMeshEnterEsc")
            {
                obj.gameObject.SetActive(active);
                break;
            }
        }
    }
    public void CheckPlatform()
    {
        TurnOnEscEnter(true);
    }
    /// <summary>
    /// disableInput[0] gates every call to HandleInputEvent, so the screen takes input only while
    /// active and not paused.
    /// </summary>
    protected override void OnScreenActivate()
    {
        ShowScreen(true);
        disableInput[0] = false;
        RefreshProfileList();
        CheckPlatform();
    }
    protected override void OnScreenDeactivate()
    {
        ShowScreen(false);
        disableInput[0] = true;
        // Clears both the cached name and the input widget, so a later visit starts with an empty
        // name.
        textfieldText = string.Empty;
        textInput.Text = string.Empty;
    }
    public override void OnScreenPause()
    {
        disableInput[0] = true;
        ShowScreen(false);
    }
    public override void OnScreenResume()
    {
        disableInput[0] = false;
        ShowScreen(true);
        RefreshProfileList();
    }

    /// <summary>
    /// Presses move the selection, toggle between commands and arm Accept; releases run the armed
    /// Accept and handle Refresh and Delete. The same input can therefore mean different things on
    /// press and on release.
    /// </summary>
    public override void HandleInputEvent(int playerID, ControlType device, int joystickID, ActorInputEnum inputID, bool keypressed)
    {
        if(disableInput[0])
            return;
        if(keypressed)
        {
            Debug.Log("Select " + currentSelectedId);
            switch(currstate)
            {
                case ProfileScreenState.Select:
                    switch(inputID)
                    {
                        case ActorInputEnum.Input_Up:
                            // Focus targets come from the circular links set in
                            // RefreshProfileListRoutine, so Up on the create entry wraps to the
                            // last profile.
                            var temp = (tk2dUIToggleControl)currentSelectedBtn;
                            SelectItem(temp.focusUp);
                            UpdateSelectorwithLerp();
                            break;
                        case ActorInputEnum.Input_Down:
                            temp = (tk2dUIToggleControl)currentSelectedBtn;
                            SelectItem(temp.focusDown);
                            UpdateSelectorwithLerp();
                            break;
                        case ActorInputEnum.Input_Accept:
                            isAcceptKeypressed = true;
                            break;
                        case ActorInputEnum.Input_Menu:
                            HandleSelected(-1);
                            break;
                    }
                    break;
                case ProfileScreenState.Create:
                    switch(inputID)
                    {
                        case ActorInputEnum.Input_Menu:
                        case ActorInputEnum.Input_Cancel: HandleSelected(-1);
                            break;
                        case ActorInputEnum.Input_Accept:
                            isAcceptKeypressed = true;
                            break;
                    }
                    break;
                case ProfileScreenState.Confirm:
                    switch(inputID)
                    {
                        case ActorInputEnum.Input_Left:
                        case ActorInputEnum.Input_Right:
                            // Only two commands exist, so Left and Right both simply flip between
                            // Select and Delete.
                            if(profstate == SelectionState.Delete)
                                profstate = SelectionState.Select;
                            else if(profstate == SelectionState.Select)
                                profstate = SelectionState.Delete;
                            UpdateSelectorwithLerp();
                            break;
                        case ActorInputEnum.Input_Accept:
                            isAcceptKeypressed = true;
                            break;
                    }
                    break;
            }
        }
        else
        {
            switch(currstate)
            {
                case ProfileScreenState.Select:
                    switch(inputID)
                    {
                        case ActorInputEnum.Input_Refresh:
                            HandleSelected(-2);
                            break;
                        // Id 0 is the create entry, which has no profile, so deletion needs id 1
                        // or more and uses profile index id - 1.
                        case ActorInputEnum.Input_Delete:
                            if(currentSelectedId > 0)
                                StartCoroutine(DeleteProfile(currentSelectedId - 1));
                            break;
                        case ActorInputEnum.Input_Accept:
                            if(isAcceptKeypressed)
                            {
                                HandleSelected(currentSelectedId);
                            }
                            isAcceptKeypressed = false;
                            break;
                    }
                    break;
                case ProfileScreenState.Create:
                    switch(inputID)
                    {
                        case ActorInputEnum.Input_Menu:
                        case ActorInputEnum.Input_Cancel:
                            currstate = ProfileScreenState.Select;
                            break;
                        case ActorInputEnum.Input_Accept:
                            if(isAcceptKeypressed)
                            {
                                // In the Create state any id other than -1 means "confirm the
                                // typed name", so 0 here triggers CreateNewProfile.
                                HandleSelected(0);
                            }
                            isAcceptKeypressed = false;
                            break;
                    }
                    break;
                case ProfileScreenState.Confirm:
                    switch(inputID)
                    {
                        case ActorInputEnum.Input_Menu:
                        case ActorInputEnum.Input_Cancel:
                            HandleSelected(-1);
                            break;
                        case ActorInputEnum.Input_Accept:
                            if(isAcceptKeypressed)
                            {
                                if(profstate == SelectionState.Select)
                                {
                                    Debug.Log("ID SELECTED:" + currentSelectedId);
                                    HandleSelected(currentSelectedId);
                                }
                                else if(profstate == SelectionState.Delete)
                                {
                                    // Id 0 in the Confirm state means delete the current profile,
                                    // handled by the Confirm branch of ProcessSelected.
                                    HandleSelected(0);
                                }
                            }
                            isAcceptKeypressed = false;
                            break;
                    }
                    break;
            }
        }
    }

    [RPC]
    void HandleSelected(int id)
    {
        StartCoroutine(ProcessSelected(id));
    }

    /// <summary>
    /// Ids: -2 refreshes, -1 goes back or cancels, 0 is the create entry in Select and delete in
    /// Confirm, and larger values are button indices. Input stays blocked from the start until the
    /// end of the frame's processing.
    /// </summary>
    private IEnumerator ProcessSelected(int id)
    {
        disableInput[0] = true; // player input block
        
        // Waits until the end of the frame, so handlers started in the same frame run one after
        // another and each sees the state the previous one left.
        yield return new WaitForEndOfFrame();

        Debug.Log("Process : " + id);
        switch(currstate)
        {
            case ProfileScreenState.Select://state select
                switch(id)
                {
                    case -2://refresh
                        RefreshProfileList();
                        break;
                    case -1:
                        ScreenManager.GetInstance().ScreenActivate(0 , "ProfileScreen" , false);
                        disableInput[0] = false;
                        break;
                    case 0:
                        OnOffCreateProfileStuff(true);
                        textInput.SetFocus(true);
                        currstate = ProfileScreenState.Create;
                        break;
                    // Choosing a profile does not load it yet; it opens Confirm so the player
                    // picks Select or Delete.
                    default:
                        currstate = ProfileScreenState.Confirm;
                        UpdateSelectorwithLerp();
                        break;
                }
            break;
            case ProfileScreenState.Create://name
                switch(id)
                {
                    case -1://cancel
                        currstate = ProfileScreenState.Select;
                        OnOffCreateProfileStuff(false);
                        disableInput[0] = false;
                        textInput.SetFocus(false);
                        break;
                    default:
                        CreateNewProfile();
                        disableInput[0] = false;
                        break;
                }
                
            break;
            case ProfileScreenState.Confirm:
                switch(id)
                {
                    case -1:
                        currstate = ProfileScreenState.Select;
                        UpdateSelectorwithLerp();
                        break;
                    case 0:
                        // The deletion coroutine shows its own Yes/No box, so the state returns to
                        // Select before the player answers.
                        StartCoroutine(DeleteProfile(currentSelectedId - 1));
                        currstate = ProfileScreenState.Select;
                        profstate = SelectionState.Select;
                        UpdateSelectorwithLerp();
                        break;
                    default:
                        // Button id n maps to profile index n - 1. For example, the third entry
                        // (id 2) loads profile 1.
                        GameSaveManager.GetInstance().LoadProfile(id - 1 , 0);
                        ScreenManager.GetInstance().ScreenActivate(0 , "ProfileScreen" , false);
                        currstate = ProfileScreenState.Select;
                        profstate = SelectionState.Select;
                        UpdateSelectorwithLerp();
                        break;
                }
            break;
        }

        // Re-enables input after every branch, including the branches that already re-enabled it.
        disableInput[0] = false;
    }

    public void RefreshProfileList()
    {
        // Stopping by name first means at most one rebuild started here is running at a time.
        StopCoroutine("RefreshProfileListRoutine");
        StartCoroutine("RefreshProfileListRoutine");
    }

    /// <summary>
    /// Rebuilds the list from the profile count. Existing buttons are renamed and extra ones cloned
    /// from button 0, then focus is relinked into a ring and buttons beyond the profile count from
    /// the previous pass are destroyed.
    /// </summary>
    IEnumerator RefreshProfileListRoutine()
    {
        List<tk2dUIToggleButton> activeBtnList = new List<tk2dUIToggleButton>();
        activeBtnList.Add(tk2dBtnGrp.ToggleBtns[0]);
        int profileCount = GameSaveManager.GetInstance().GetProfileCount();
        Debug.Log("There are " + profileCount + " profiles");

        Vector3 pos = tk2dBtnGrp.ToggleBtns[0].transform.position;
        for(int i = 1; i <= profileCount; ++i)
        {
            string name = GameSaveManager.GetInstance().GetProfileName(i - 1);
            // Each profile sits SpaceBetweenProfiles lower than the one before. With 0.8, profile
            // button 3 is 2.4 below button 0.
            pos.y -= SpaceBetweenProfiles;
            if(tk2dBtnGrp.ToggleBtns.Length <= i)
            {
                var btn = (tk2dUIToggleControl)GameObject.Instantiate(tk2dBtnGrp.ToggleBtns[0]);
                GameObject temp = btn.gameObject;
                MeshRenderer mr = temp.GetComponentInChildren<MeshRenderer>();
                mr.enabled = true;
                tk2dTextMesh textmesh = temp.GetComponentInChildren<tk2dTextMesh>();
                textmesh.color = defaultcolor;
                btn.transform.parent = this.transform;
                btn.transform.position = pos;
                btn.descriptionTextMesh.text = name;
                btn.descriptionTextMesh.color = defaultcolor;

                BoxCollider bc = temp.GetComponent<BoxCollider>();
                float templength = 0;
                templength += GetHalfLength(btn) * 2;
                // The width just computed is overwritten, so the collider width of every cloned
                // button ends up 5 units.
                templength = 5;
                Vector3 tempvec = bc.size;
                tempvec.x = templength;
                bc.size = tempvec;
                bc.center = Vector3.zero;
                activeBtnList.Add(btn);
            }
            else
            {//existing
                ((tk2dUIToggleControl)tk2dBtnGrp.ToggleBtns[i]).descriptionTextMesh.text = name;
                GameObject temp = tk2dBtnGrp.ToggleBtns[i].gameObject;
                tk2dUIItem tempUI = temp.GetComponent<tk2dUIItem>();
                BoxCollider bc = temp.GetComponent<BoxCollider>();
                float templength = 0;
                // Existing buttons get a collider as wide as twice GetHalfLength, which is half
                // the text width when multi is 1.
                templength += GetHalfLength(tk2dBtnGrp.ToggleBtns[i]) * 2;
                Vector3 tempvec = bc.size;
                tempvec.x = templength;
                bc.size = tempvec;
                bc.center = Vector3.zero;
                activeBtnList.Add(tk2dBtnGrp.ToggleBtns[i]);
            }
        }

        // Links focus into a ring. With 3 entries, 0 goes up to 2 and down to 1, 1 goes up to 0
        // and down to 2, and 2 goes up to 1 and down to 0. With only the create entry, nothing is
        // linked.
        if(activeBtnList.Count > 1)
        {
            int lastId = activeBtnList.Count - 1;
            ((tk2dUIToggleControl)activeBtnList[0]).focusUp = activeBtnList[lastId].gameObject;
            ((tk2dUIToggleControl)activeBtnList[0]).focusDown = activeBtnList[1].gameObject;
            for(int i = 1; i < activeBtnList.Count-1; ++i)
            {
                var tempp = (tk2dUIToggleControl)activeBtnList[i];
                tempp.focusUp = activeBtnList[i - 1].gameObject;
                tempp.focusDown = activeBtnList[i + 1].gameObject;
            }
            ((tk2dUIToggleControl)activeBtnList[lastId]).focusUp = activeBtnList[lastId - 1].gameObject;
            ((tk2dUIToggleControl)activeBtnList[lastId]).focusDown = activeBtnList[0].gameObject;
        }

        // tk2dBtnList still holds the previous pass's buttons here. Indices above profileCount
        // belong to profiles that no longer exist, for example after a deletion.
        for(int i = profileCount + 1; i < tk2dBtnList.Length; ++i)
        {
            Destroy(tk2dBtnList[i].gameObject);
        }

        tk2dBtnGrp.AddNewToggleButtons(activeBtnList.ToArray());
        // Cached so the next rebuild knows which buttons it created last time.
        tk2dBtnList = tk2dBtnGrp.ToggleBtns;
        yield break;
    }
    void SelectProfile()
    {
        HandleSelected(currentSelectedId);
    }

    private void CreateNewProfile()
    {
        Debug.Log("Creating new profile");
        CreateNewProfile(textfieldText);
    }
    
    /// <summary>
    /// All three checks run one after another, and each failure opens its own warning box. The
    /// profile is created only if the name is non-empty, not already used (exact, case-sensitive
    /// match) and made only of letters or digits. For example, "ab c" fails on the space.
    /// </summary>
    private void CreateNewProfile(string profileName)
    {
        bool active = true;
        if(profileName == string.Empty)
        {
            active = false;
            MessageBox warning = (MessageBox)ScreenManager.GetInstance().ScreenActivate(0 , "MessageBox" , true);
            warning.UpdateDescription("Empty name is not allowed");
            warning.SetModeWarning();
        }
        int count = GameSaveManager.GetInstance().GetProfileCount();
        for(int i = 0; i < count; ++i)
        {
            if(profileName == GameSaveManager.GetInstance().GetProfileName(i))
            {
                active = false;
                MessageBox warning = (MessageBox)ScreenManager.GetInstance().ScreenActivate(0 , "MessageBox" , true);
                warning.UpdateDescription("Profile " + profileName + " already exist!\nPlease try another name");
                warning.SetModeWarning();
                break;
            }
        }

        foreach(char c in profileName)
        {
            if(!char.IsLetterOrDigit(c))
            {
                active = false;
                MessageBox warning = (MessageBox)ScreenManager.GetInstance().ScreenActivate(0 , "MessageBox" , true);
                warning.UpdateDescription("Invalid character: " + c + "\nName only accept alphanumeric");
                warning.SetModeWarning();
                break;
            }
        }

        if(active)
        {
            GameSaveManager.GetInstance().CreateProfile(profileName);
            ScreenManager.GetInstance().ScreenActivate(0 , "ProfileCreateScreen" , false);
        }
        // Whether or not a profile was created, the form is closed and the screen goes back to the
        // Select state.
        RefreshProfileList();
        OnOffCreateProfileStuff(false);
        textInput.SetFocus(false);
        currstate = ProfileScreenState.Select;
        profstate = SelectionState.Select;
        UpdateSelectorwithLerp();
    }

    public void DeleteFirstProfile()
    {
        StartCoroutine(DeleteProfile(0));
    }

    void DeleteProfile()
    {
        StartCoroutine(DeleteProfile(currentSelectedId - 1));
    }
    /// <summary>
    /// Shows a Yes/No box and polls each end of frame until ScreenManager reports it closed, then
    /// deletes only if the player accepted. When declined, nothing changes.
    /// </summary>
    public IEnumerator DeleteProfile(int profileID)
    {
        MessageBox mb = (MessageBox)ScreenManager.GetInstance().ScreenActivate(0 , "MessageBox" , true);
        mb.UpdateDescription("Deleting " + GameSaveManager.GetInstance().GetProfileName(profileID) + "...\nConfirm?");
        mb.SetModeYesNo();
        while(ScreenManager.GetInstance().mbExist)
        {
            yield return new WaitForEndOfFrame();
        }
        if(ScreenManager.GetInstance().mbAccept)
        {
            // The list loses one entry, so the selected index moves back by one where it can,
            // keeping it in range after the rebuild.
            if(tk2dBtnGrp.SelectedIndex > 0)
            {
                tk2dBtnGrp.SelectedIndex--;
            }
            GameSaveManager.GetInstance().DeleteProfile(profileID);
            RefreshProfileList();
            UpdateSelectorwithLerp();
        }
    }

    /// <summary>
    /// Keeps textfieldText in step with the widget, because CreateNewProfile reads this cached copy
    /// rather than the widget.
    /// </summary>
    void OnUITextChange(tk2dUITextInput input)
    {
        textfieldText = input.Text;
    }

    void OnUIButtonRelease(tk2dUIItem item)
    {
        // Clicks on a button other than the currently selected one are ignored, so a release only
        // confirms the already focused entry.
        if(currentSelectedBtn != item.GetComponent<tk2dUIToggleButton>())
        {
            return;
        }
        HandleSelected(currentSelectedId);
    }
}
