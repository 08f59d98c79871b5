/*
 * Owns the two supporter slots and lets support skills take over the main camera. It parents
 * itself to the main camera, so everything under it moves with the view. Non-client instances
 * spawn the two supporters over the network half a second after Start. AddSupporter fills the
 * first empty slot with a supporter passed in from elsewhere. ActivateCamSetting unlocks and zooms
 * the camera, and DeactivateCamSetting restores the zoom and relocks the camera after zoomTime
 * once no supporter is active.
 */
using System.Collections;
using UnityEngine;

public class SupportManager : MonoBehaviour
{
    public CameraController mainCamera;
    public Supporter[] supporterPrefab;
    public float zoomTime = 0.5f;
    private Player currentPlayer;
    /// <summary>
    /// Two slots, indexed by the id passed to ActivateSupport and given to each supporter through
    /// SetID.
    /// </summary>
    private Supporter[] supporter = new Supporter[2];
    private Player supporterPlayer;
    private static SupportManager instance;

    private void Start()
    {
        // The instance is set in Start, so GetInstance returns null before that.
        instance = this;
        mainCamera = InGameManager.GetInstance().GetCamController("Main");
        transform.parent = mainCamera.transform;
        transform.localPosition = Vector3.zero;
        if (!Network.isClient)
        {
            StartCoroutine(DelayInit());
        }
    }

    private IEnumerator DelayInit()
    {
        yield return new WaitForSeconds(0.5f);
        PlayerData[] allPlayerData = PlayerManager.GetInstance().GetAllPlayerData();
        // Only the first three player entries are checked, and the first one flagged as supporter
        // is kept.
        for (int i = 0; i < 3; i++)
        {
            if (allPlayerData[i] != null && allPlayerData[i].isSupporter)
            {
                supporterPlayer = allPlayerData[i].playerObject;
                break;
            }
        }
        int[] supporters = PlayerManager.GetInstance().GetSupporters();
        // supporters[j] selects which prefab fills slot j. The slot index j becomes the
        // supporter's id.
        for (int j = 0; j < 2; j++)
        {
            GameObject gameObject = Network.Instantiate( supporterPrefab[supporters[j]].gameObject, Vector3.zero, Quaternion.identity, 0) as GameObject;
            supporter[j] = gameObject.GetComponent<Supporter>();
            gameObject.transform.parent = transform;
            // The supporter gets the Camera component on this object and the main camera
            // controller.
            supporter[j].SetCamera(transform.GetComponent<Camera>(), mainCamera);
            supporter[j].SetID(j);
        }
    }

    public Supporter ActivateSupport(int id, Player player)
    {
        // A supporter that is already active is not activated again, and the caller receives null.
        if (supporter[id].IsActive())
        {
            return null;
        }
        supporter[id].Activate(player);
        if (SupporterEditor.GetInstance())
        {
            SupporterEditor.GetInstance().InitializeMesh(transform.position);
        }
        else
        {
            Debug.Log("Support editor not found");
        }
        return supporter[id];
    }

    public void ActivateCamSetting(float zoomOutFactor, Vector2 offset)
    {
        // A relock still waiting from an earlier DeactivateCamSetting is cancelled, so it cannot
        // lock the camera onto players during this support.
        if (IsInvoking("CameraLockPlayer"))
        {
            CancelInvoke("CameraLockPlayer");
        }
        mainCamera.SetEventControl(true);
        mainCamera.lockPlayers = false;
        // The camera moves by offset from the last position it tracked.
        mainCamera.SetPosition(mainCamera.GetLastTrackPos() + offset, false);
        mainCamera.SetZoom(zoomOutFactor, zoomTime, true);
    }

    public void DeactivateCamSetting()
    {
        for (int i = 0; i < supporter.Length; i++)
        {
            // While any slot is still active the camera stays in support mode, so the view is only
            // restored when the last supporter ends.
            if (supporter[i].IsActive())
            {
                return;
            }
        }
        mainCamera.SetEventControl(false);
        mainCamera.SetZoom(1f, zoomTime, true);
        // The players are relocked only after the zoom-in time, once the zoom back to 1 has had
        // time to finish.
        Invoke("CameraLockPlayer", zoomTime);
    }

    private void CameraLockPlayer()
    {
        mainCamera.lockPlayers = true;
    }

    public static SupportManager GetInstance()
    {
        return instance;
    }

    public void AddSupporter(Supporter support)
    {
        for (int i = 0; i < supporter.Length; i++)
        {
            // Only the first empty slot is filled; with both slots taken, the supporter is
            // ignored.
            if (supporter[i] == null)
            {
                supporter[i] = support;
                support.transform.parent = transform;
                // The local transform is reset so that the supporter sits exactly on this object
                // under the camera.
                support.transform.localPosition = Vector3.zero;
                support.transform.localRotation = Quaternion.identity;
                support.transform.localScale = Vector3.one;
                support.SetCamera(GetComponent<Camera>(), mainCamera);
                break;
            }
        }
    }

    public void SetSupporterPlayer(Player player)
    {
        supporterPlayer = player;
    }

    public Player GetSupporterPlayer()
    {
        return supporterPlayer;
    }

    public void SendSupporterWarning()
    {
        Debug.Log("TODO: Send supporter warning on HUD");
    }
}
