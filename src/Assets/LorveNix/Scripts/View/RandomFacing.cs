using System.Collections;
using UnityEngine;

/// <summary>
/// Rotates objects that is attached with this script in random direction within the range
/// </summary>
public class RandomFacing : MonoBehaviour
{
    /// <summary>
    /// The range of rotation that this script allows
    /// </summary>
    public Vector3 rotRange = new Vector3(20, 20, 20);

    /// <summary>
    /// The speed range where it will rotate
    /// </summary>
    public Vector2 rotSpeedRange = new Vector2(-0.1f, 0.1f);

    /// <summary>
    /// Number of times it's gonna rotate per second
    /// </summary>
    public float updateSpeed = 5;

    /// <summary>
    /// Limits are the starting angles plus or minus half the range: a range of 20 gives ±10 degrees
    /// per axis.
    /// </summary>
    private Vector3 minRot;
    private Vector3 maxRot;

    void Start()
    {
        Vector3 original = transform.rotation.eulerAngles;
        Vector3 half = rotRange / 2;

        minRot = original - half;
        maxRot = original + half;
        StartCoroutine("UpdateRotation");
    }

    /// <summary>
    /// Moves each angle to within 180 degrees of center, so 359 next to a center of 0 becomes -1
    /// and clamps correctly.
    /// </summary>
    private static Vector3 WrapNear(Vector3 angles, Vector3 center)
    {
        return new Vector3(center.x + Mathf.DeltaAngle(center.x, angles.x),
                           center.y + Mathf.DeltaAngle(center.y, angles.y),
                           center.z + Mathf.DeltaAngle(center.z, angles.z));
    }

    IEnumerator UpdateRotation()
    {
        while (true)
        {

            Vector3 addRot = new Vector3(Random.Range(rotSpeedRange.x, rotSpeedRange.y),
                                        Random.Range(rotSpeedRange.x, rotSpeedRange.y),
                                        Random.Range(rotSpeedRange.x, rotSpeedRange.y));
            // eulerAngles returns 0 to 360, so angles are brought near the range center before
            // clamping.
            Vector3 currentRot = WrapNear(transform.rotation.eulerAngles, (minRot + maxRot) / 2);

            Vector3 nextRot = currentRot + addRot;
            nextRot = Vector3.Max(minRot, nextRot);
            nextRot = Vector3.Min(maxRot, nextRot);

            transform.rotation = Quaternion.Euler(nextRot);

            // 5 updates per second waits 0.2 seconds, while 1 / 0 would make the wait infinite.
            if (updateSpeed == 0) yield return new WaitForSeconds(2); //Just a safeguard
            else yield return new WaitForSeconds(1 / updateSpeed);
        }
    }
}
