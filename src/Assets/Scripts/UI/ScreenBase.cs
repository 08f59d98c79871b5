/*
 * Base class for menu screens built on a tk2d toggle button group. It tracks which player slot
 * activated the screen and shows or hides the screen by moving it along x. The server mirrors
 * ShowScreen to other peers by RPC, and further RPCs drive the per-slot selectors. Awake caches
 * the group's buttons in tk2dBtnList; the selection, highlight and mouse methods index that array.
 * Flashing coroutines share flashingObjects: StartFlashing adds a text mesh, ProcessFlashing runs
 * while it is present, and StopFlashing removes it to end the loop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ScreenBase : MonoBehaviour
{
    // exception list order {Keyboard, player1, player2}
    public tk2dSelector[] selector;

    /// <summary>
    /// -1 means no player has activated the screen; ScreenActivate and DisableUIMouseClient
    /// overwrite it.
    /// </summary>
    protected int activaterID = -1;

    protected bool allowMouse = false;
    protected int currentSelectedId;
    protected tk2dUIToggleButton currentSelectedBtn;
    protected tk2dUIToggleButtonGroup tk2dBtnGrp;
    protected tk2dUIToggleButton[] tk2dBtnList;

    protected bool[] disableInput = new bool[3];
    protected HashSet<GameObject> flashingObjects = new HashSet<GameObject>();
    /// <summary>
    /// Button index that HighlightButton pulses; setting another value ends a running pulse at its
    /// next loop check.
    /// </summary>
    int currid = 0;

    float scaletimer = 0;
    public Color defaultcolor = Color.white;
    public Color selectedcolor = Color.yellow;
    public float selectedmaxsize = 1.05f;
    public float selectedscalespeed = 5.0f;

    protected virtual void Awake()
    {
        // Runs the deactivate hook before tk2dBtnList is cached, so an override of
        // OnScreenDeactivate sees a null button list on this first call.
        ScreenActivate(-1, false);

        tk2dBtnGrp = GetComponent<tk2dUIToggleButtonGroup>();
        if (tk2dBtnGrp != null)
        {
            // Stays null when there is no group; SelectItem and SelectItemAdv check for that, but
            // the highlight and mouse methods do not.
            tk2dBtnList = tk2dBtnGrp.ToggleBtns;
        }
    }
    protected virtual void Start()
    {

    }

    public void ScreenActivate(int playerID, bool activate)
    {
        // Stored before the hook is called, so OnScreenActivate and OnScreenDeactivate can read
        // which player triggered them.
        activaterID = playerID;

        if (activate)  OnScreenActivate();
        else OnScreenDeactivate();
    }

    // Determines whether this screen should be shown by passing coordinates
    [RPC]
    public void ShowScreen(bool show)
    {
        if (ScreenManager.GetInstance())
            Debug.Log(Network.peerType + " show screen " + ScreenManager.GetInstance().GetCurrentScreen() + " " + show);

        // Keeps z so the screen's depth is unchanged while x alone decides whether it sits at the
        // origin or 100 units aside.
        float zPosition = transform.position.z;

        if (show)
            transform.position = new Vector3(0, 0, zPosition);
        else
            transform.position = new Vector3(100, 0, zPosition);

        // Only the server forwards, and it sends to Others, so clients apply the change without
        // echoing it back; nothing is forwarded while VideoScreen is active.
        if (Network.isServer && ScreenManager.GetInstance() &&
            !ScreenManager.GetInstance().CheckScreenIsActivate("VideoScreen"))
            GetComponent<NetworkView>().RPC("ShowScreen", RPCMode.Others, show);
    }

    protected virtual void OnScreenActivate() { }
    protected virtual void OnScreenDeactivate() { }
    public virtual void OnScreenPause() { }
    public virtual void OnScreenResume() { }
    public virtual void HandleInputEvent(int playerID, ControlType device, int joystickID, ActorInputEnum inputID, bool keypressed) { }
    public virtual void OnSetupNewPlayer(int playerID, ControlType controlType, int joystickID, NetworkPlayer nwPlayer) { }

    [RPC]
    void NetworkShowSelector(bool show, int id)
    {
        // id is a slot in the selector order noted above; an empty slot is ignored, but an id
        // outside the array throws.
        if (selector[id] == null)
            return;
        selector[id].gameObject.SetActive(show);
    }

    [RPC]
    protected void NetworkSelectorGoTo(int activaterID, int btnID)
    {
        if (selector[activaterID] == null)
            return;
        selector[activaterID].GoTo(btnID);
    }

    [RPC]
    protected void NetworkSelectorGoToAdv(int activaterID, int btnID)
    {
        if (selector[activaterID] == null)
            return;
        selector[activaterID].GoTo(btnID);

        // btnID must also be a valid index into tk2dBtnList for this log line.
        Debug.Log("now at " + tk2dBtnList[btnID].name);
    }

    [RPC]
    void WaitForFlicker(int id)
    {
        if (selector[id] == null)
            return;
        StartCoroutine(selector[id].WaitForFlicker());
    }

    #region My Functions
    public IEnumerator StartFlashing(tk2dTextMesh textMesh, Color source, Color target, float duration, int count = -1)
    {
        // Added before the loop starts so ProcessFlashing's condition holds on its first check;
        // the caller's yield lasts until flashing ends.
        flashingObjects.Add(textMesh.gameObject);
        yield return StartCoroutine(ProcessFlashing(textMesh, source, target, duration, count));
    }

    private IEnumerator ProcessFlashing(tk2dTextMesh textMesh, Color source, Color target, float duration, int count = -1)
    {
        float currentTime = 0f;
        // count -1 flashes until StopFlashing is called; otherwise each sweep from one color to
        // the other subtracts 0.5, so count 2 goes 1.5, 1, 0.5, 0 and stops after four sweeps, two
        // there-and-back flashes.
        float fCount = count;

        Color color1 = source;
        Color color2 = target;

        while (flashingObjects.Contains(textMesh.gameObject))
        {
            currentTime += Time.deltaTime;
            // Reaches 1 after duration seconds; Color.Lerp clamps values above 1, so a long frame
            // cannot overshoot.
            float interpolateValue = currentTime / duration;

            textMesh.color = Color.Lerp(color1, color2, interpolateValue);

            if (interpolateValue >= 1f)
            {
                // Swapping the endpoints makes the next sweep run back the other way.
                Color temp = color1;
                color1 = color2;
                color2 = temp;

                currentTime = 0f;

                if (fCount != -1)
                {
                    fCount -= 0.5f;
                    // Sets the final color and removes the object; the while check ends the
                    // coroutine after the next frame.
                    if (fCount <= 0f) StopFlashing(textMesh, target);
                }
            }

            yield return new WaitForEndOfFrame();
        }
    }

    public void StopFlashing(tk2dTextMesh textMesh, Color target)
    {
        // Removing the object also ends any ProcessFlashing on it, including ones started with
        // count -1.
        textMesh.color = target;
        flashingObjects.Remove(textMesh.gameObject);
    }
    #endregion

    #region Button Functions
    protected virtual void OnUIHoverItem(tk2dUIHoverItem item)
    {
        if (item.IsOver)
        {
            // Hovered items grow to 1.1 and return to 1 when the pointer leaves.
            item.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
        }
        else
        {
            item.transform.localScale = Vector3.one;
        }
    }

    protected void SetTextMeshColor(tk2dUIToggleButton item, Color color)
    {
        tk2dTextMesh tm = item.descriptionTextMesh;
        SetTextMeshColor(tm, color);
    }

    protected void SetTextMeshColor(tk2dTextMesh item, Color color)
    {
        if (item == null)
            return;
        item.color = color;
    }

    protected void SetTextMeshColorAdv(tk2dUIToggleButton item, Color color1, Color color2)
    {
        tk2dTextMesh tm = item.descriptionTextMesh;
        SetTextMeshColorAdv(tm, color1, color2);
    }

    protected void SetTextMeshColorAdv(tk2dTextMesh item, Color color1, Color color2)
    {
        if (item == null)
            return;

        item.color = color1;
        // color2 is written only for gradient text; plain text takes color1 alone.
        if (item.useGradient)
            item.color2 = color2;
    }

    void Update()
    {
    }

    IEnumerator HighlightButton(int id)
    {
        while (currid == id)
        {
            // scaletimer is shared and never reset, so a new highlight continues the sine phase of
            // the last one.
            scaletimer += Time.fixedDeltaTime * selectedscalespeed;
            float val   = Mathf.Sin(scaletimer);
            float scale = 0;
            // Maps sine from -1..1 onto 0..1 and then onto 1..selectedmaxsize; with the default
            // 1.05, sine 0 gives 1.025 and sine 1 gives 1.05.
            scale       = Mathf.Lerp(1, selectedmaxsize, (Mathf.Sin(scaletimer) + 1) / 2);

            tk2dTextMesh TM = tk2dBtnList[id].GetComponentInChildren<tk2dTextMesh>();
            if (TM)
                TM.transform.transform.localScale = new Vector3(scale, scale, scale);

            yield return new WaitForEndOfFrame();
        }
    }
    protected void UpdateButtonListToSelect(int id, float upsize)
    {
        float revertsize = 1;
        // Every button's text goes back to scale 1 and defaultcolor first, so only the new
        // selection stays highlighted.
        foreach( tk2dUIToggleButton ui in tk2dBtnList)
        {          
            tk2dTextMesh TM = ui.GetComponentInChildren<tk2dTextMesh>();
            TM.transform.transform.localScale = new Vector3(revertsize, revertsize, revertsize);
            TM.color = defaultcolor;
        }
        currid = id;
        // The previous pulse stops on its own because currid no longer equals its id.
        StartCoroutine("HighlightButton", id);

        tk2dTextMesh selectTM = tk2dBtnList[id].GetComponentInChildren<tk2dTextMesh>();
        selectTM.color = selectedcolor;
    }

    protected void SelectItem(int index, tk2dSelector select = null)
    {
        if (tk2dBtnList == null)
            return;

        // With a selector given, only the selector moves; currentSelectedBtn and the text colors
        // stay unchanged.
        if (select != null)
        {
            select.GoTo((tk2dUIToggleControl)tk2dBtnList[index]);
            return;
        }

        // Reset color of previously selected button
        if (currentSelectedBtn != null)
            SetTextMeshColor(currentSelectedBtn, defaultcolor);

        // Update current status
        currentSelectedBtn = tk2dBtnList[index];
        currentSelectedId = index;

        // Set color of new selected button
        SetTextMeshColor(currentSelectedBtn, selectedcolor);
    }

    protected void SelectItemAdv(int index,
                                    Color defcolor1, Color defcolor2,
                                    Color selcolor1, Color selcolor2,
                                    tk2dSelector select = null)
    {
        if (tk2dBtnList == null) return;

        // Same selector shortcut as SelectItem, with two-color gradients for the default and
        // selected states.
        if (select != null)
        {
            select.GoTo((tk2dUIToggleControl)tk2dBtnList[index]);
            return;
        }

        // Reset color of previously selected button
        if (currentSelectedBtn != null)
            SetTextMeshColorAdv(currentSelectedBtn, defcolor1, defcolor2);

        // Update current status
        currentSelectedBtn = tk2dBtnList[index];
        currentSelectedId = index;

        // Set color of new selected button
        SetTextMeshColorAdv(currentSelectedBtn, selcolor1, selcolor2);
    }

    protected void SelectItem(GameObject go)
    {
        if (go == null)
            return;

        tk2dUIToggleButton item = go.GetComponent<tk2dUIToggleButton>();
        if (item == null)
            return;

        // Get current item from group
        for (int i = 0; i < tk2dBtnList.Length; ++i)
        {
            if (tk2dBtnList[i] == item)
            {
                // Selection goes through the group's SelectedIndex, and OnUIToggleItem feeds the
                // group's index back into SelectItem(int); objects without a toggle button or
                // outside the list are ignored.
                tk2dBtnGrp.SelectedIndex = i;
                return;
            }
        }
    }

    protected void OnUIToggleItem(tk2dUIToggleButtonGroup grp)
    {
        SelectItem(grp.SelectedIndex);
    }

    protected void DisableUIMouse(bool disable)
    {
        Debug.Log("help " + gameObject.name);
        foreach (tk2dUIToggleButton item in tk2dBtnList)
        {
            // Disabling turns off both hover and the uiItem component of every button, so the
            // mouse can neither highlight nor press them.
            item.uiItem.isHoverEnabled = !disable;
            item.uiItem.enabled = !disable;
        }

    }

    [RPC]
    protected void DisableUIMouseClient(bool disable, int activator)
    {
        // The client version also records the activator sent with the call, so activaterID on this
        // peer matches the caller's.
        activaterID = activator;

        foreach (tk2dUIToggleButton item in tk2dBtnList)
        {
            item.uiItem.isHoverEnabled = !disable;
            item.uiItem.enabled = !disable;
        }
    }
    #endregion
}
