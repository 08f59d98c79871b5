/*
 * Blends the scene ambient light toward colours set for each edge of an XY rectangle while a
 * player or ride is inside. It uses the camera of the first one to enter. Enter and exit keep a
 * count, so the camera is dropped only when the last one leaves.
 */
using UnityEngine;

public class AmbientTrigger : MonoBehaviour
{
    public Color exitLeft;
    public Color exitRight;
    public Color exitUp;
    public Color exitDown;
    
    private CameraController cam;
    private int existPlayerCount = 0;
    private Rect area;
    private float yOffset;

    void Start()
    {
        // The rectangle treats the position as its center and localScale as its size; e.g.
        // position (10,0) and scale (4,2) give x from 8 to 12 and y from -1 to 1.
        Vector2 minLocalPos = (Vector2)(transform.position - transform.localScale / 2.0f);

        area = new Rect(minLocalPos.x, minLocalPos.y, transform.localScale.x, transform.localScale.y);    
    }

    void OnTriggerEnter(Collider collider)
    {
        if (!collider.CompareTag("Player") && !collider.CompareTag("Ride")) { return; }

        existPlayerCount++;
        
        if (cam == null)
        {
            cam = collider.GetComponent<Actor>().GetCamera();

            // The offset removes the camera's height above the entering collider, so later checks
            // compare the rectangle with roughly the player's height.
            yOffset = cam.transform.position.y - collider.transform.position.y;
        }
    }

    void OnTriggerStay(Collider collider)
    {
        if (!collider.CompareTag("Player") && !collider.CompareTag("Ride")) { return; }
        if (cam == null) { return; }

        Vector2 pos = cam.transform.position;
        pos.y -= yOffset;

        if (!area.Contains(pos)) { return; }

        Vector2 exitDirection = Vector2.zero;
        exitDirection.x = (pos.x - area.x) / area.width;
        exitDirection.y = (pos.y - area.y) / area.height;

        // Fractions of 0 to 1 across the rectangle blend left to right and bottom to top.
        Color horizonalColor = exitLeft * (1f - exitDirection.x) + exitRight * exitDirection.x;
        Color verticalColor = exitDown * (1f - exitDirection.y) + exitUp * exitDirection.y;

        // The weights are the distance from the center as a fraction of half the size, then
        // normalized; at the middle of the right edge this gives (1,0), so the target is
        // exitRight.
        exitDirection.x = Mathf.Abs((pos.x - area.center.x) * 2f / area.width);
        exitDirection.y = Mathf.Abs((pos.y - area.center.y) * 2f / area.height);
        exitDirection = exitDirection.normalized;
        
        // A lerp factor of deltaTime times 3 eases toward the target instead of snapping.
        RenderSettings.ambientLight = Color.Lerp(RenderSettings.ambientLight, horizonalColor * exitDirection.x + verticalColor * exitDirection.y, Time.deltaTime * 3f);
    }

    void OnTriggerExit(Collider collider)
    {
        if (!collider.CompareTag("Player") && !collider.CompareTag("Ride")) { return; }
        
        existPlayerCount--;
        if (existPlayerCount == 0)
        {
            cam = null;
        }
    }
}
