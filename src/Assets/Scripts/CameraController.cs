/*
 * Moves a camera smoothly in the XY plane so it follows a group of tracked transforms, and eases
 * its Z toward waypoint depths when useCamWaypoint is set. Each Update the target point is built
 * as follows: the tracked-bounds center shifted by facing and waypoints, or an event-set position,
 * then the per-count offset, direction locks and move limits, and finally SmoothDamp. A random
 * shake offset is added on top. Zoom scales the starting field of view by two multiplied factors,
 * and field-of-view changes are sent to other peers over NetworkView RPCs. The latest enabled
 * instance is exposed statically.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

[ExecuteInEditMode]
public class CameraController : MonoBehaviour {
	/// <summary>
	/// Set in OnEnable and cleared in OnDisable, so GetInstance returns null while no controller is
	/// enabled.
	/// </summary>
	static CameraController camController;
	public float smoothTime = 0.3f;
	/// <summary>
	/// Indexed by the number of tracked targets minus one, capped at index 2.
	/// </summary>
	public Vector3[] offset = new Vector3[3];
	public Vector2 viewLeftOffset;
	public Vector2 viewRightOffset;
	private int offsetId = 0;

	Transform tr;
	Vector3 currentPos;
	Vector3 velocity = new Vector3();

	bool isSupportCam;
	bool isEventControlled;
	bool enableUpdatePos = true;
	bool overrideUpdateLockLimit;
	public bool lockPlayers = true;
	bool autoUpdateLockLimit = true;
	bool lockLeft, lockRight, lockUp, lockDown;
	/// <summary>
	/// Anchor for the direction locks: a locked axis may only move the camera away from this value
	/// in the allowed direction.
	/// </summary>
	Vector2 lastLockPosition;
	public float zCenterPos = 0f;
    List<Transform> trackList = new List<Transform>();
    Vector2 blockLimitMin;
    Vector2 blockLimitMax;
    public float blockBuffer = 15f;
    float zoomFactor = 1, zoomFactor2 = 1;
    bool isZooming;
    float camDefaultFOV;
	Vector2 eventPosition;
	Vector3 shakeOffset;
	Vector2 lastCalculatedTrackPos;
	public bool useCamWaypoint = false;

	public static CameraController GetInstance () {
		return camController;
	}

	void Start () {
		tr = transform;
		currentPos = tr.position;
		camDefaultFOV = GetComponent<Camera>().fieldOfView;
		GetComponent<Camera>().transparencySortMode = TransparencySortMode.Orthographic;

		if (GetComponent("NetworkInterpolatedTransform") != null) {
			((NetworkInterpolatedTransform)GetComponent("NetworkInterpolatedTransform")).enabled = false;
			name += (Network.isClient) ? " Remote" : " Local";
		}

		CameraController main;
		isSupportCam = CompareTag("SupportCamera");
		// Only one of the main and support cameras stays active; the other one's camera, audio
		// listener, child cameras and their children are switched off.
		if (InGameManager.GetInstance().IsSupporterLane()) {	// Support is using this camera. Disable Main camera
			main = InGameManager.GetInstance().GetCamController("Main");
		} else {												// It's the main controller. Disable support.
			main = InGameManager.GetInstance().GetCamController("Support");
		}
		CameraWayPoint.SetStartPoint (transform.position, isSupportCam);

		if (main != null) {
			main.GetComponent<Camera>().enabled = false;
			main.GetComponent<Camera>().GetComponent<AudioListener>().enabled = false;
			foreach(Transform t in main.transform) {
				Camera cam = t.GetComponent<Camera>();
				if (cam != null) {
					cam.enabled = false;
					main.GetComponent<Camera>().GetComponent<AudioListener>().enabled = false;
					foreach(Transform tr in cam.transform) {
						tr.gameObject.SetActive(false);
					}
				} else {
					t.gameObject.SetActive(false);
				}
			}
		}
	}

	void OnEnable () {
		camController = this;
	}

	void OnDisable () {
		camController = null;
	}
	
	void Update () {
		// With nothing to follow, the camera stays where it is, and no shake is applied.
		if (trackList.Count <= 0) {
			return;
		}

		Vector2 posTemp = currentPos;
		float zTarget = 0;
		// One target uses offset[0], two use offset[1], and three or more use offset[2].
		offsetId = Mathf.Clamp(trackList.Count, 1, 3) - 1;

		if (!isEventControlled) {
			int direction = 0;
			if (trackList.Count > 0) {
				Vector2 tempPos1 = trackList[0].position;
				Vector2 tempPos2 = trackList[0].position;
				foreach(Transform tr in trackList) {
					tempPos1 = Vector2.Min(tempPos1, tr.position);
					tempPos2 = Vector2.Max(tempPos2, tr.position);

					Player pl = tr.GetComponent<Player>();
					if (pl != null) {
						// A positive sum means most players face right, so the view leads to the
						// right.
						direction += (pl.IsFlipped()) ? -1 : 1;
					}
				}
				// The center of the box that bounds all targets, for example targets at x=2 and
				// x=10 give x=6.
				posTemp = (tempPos1 + tempPos2) / 2;
			}

			if (useCamWaypoint) {
				Vector3 tempPos = CameraWayPoint.GetPosition (posTemp, isSupportCam);
				posTemp = tempPos;
				zTarget = tempPos.z + offset[offsetId].z;
			}

			if (direction < 0) {	// View left
				posTemp += viewLeftOffset;
			} else if (direction > 0) {	// View right
				posTemp += viewRightOffset;
			}

			lastCalculatedTrackPos = posTemp;
		} else if(eventPosition != Vector2.zero) {
			posTemp = eventPosition;
			if (useCamWaypoint) {
				zTarget = CameraWayPoint.GetPosition (posTemp, isSupportCam).z + offset[offsetId].z;
			}
		}

		// This compares before the offset is added, so the camera stops updating once the raw
		// target equals the smoothed position.
		if (posTemp == (Vector2)currentPos) {
			return;
		}
		posTemp.x += offset[offsetId].x;
		posTemp.y += offset[offsetId].y;

		// This takes over any Z set on the transform from elsewhere, so smoothing does not
		// overwrite it.
		if (currentPos.z != tr.position.z) {
			currentPos.z = tr.position.z;
		}
		if (useCamWaypoint) {
			currentPos.z = Mathf.SmoothDamp (currentPos.z, zTarget, ref velocity.z, smoothTime);
		}

		if (autoUpdateLockLimit && !overrideUpdateLockLimit) {
            // Left lock ratchets: with an anchor at 10, a target of 12 moves the anchor to 12, and
            // a later target of 8 is clamped to 12. The other three locks mirror this.
            if (lockLeft) {
                if (lastLockPosition.x < posTemp.x) {
                    lastLockPosition.x = posTemp.x;
				} else if (lastLockPosition.x > posTemp.x) {
                    posTemp.x = lastLockPosition.x;
                }
            }
			if (lockRight) {
                if (lastLockPosition.x > posTemp.x) {
                    lastLockPosition.x = posTemp.x;
				} else if (lastLockPosition.x < posTemp.x) {
                    posTemp.x = lastLockPosition.x;
                }
            }
			if (lockUp) {
                if (lastLockPosition.y < posTemp.y) {
                    lastLockPosition.y = posTemp.y;
				} else if (lastLockPosition.y > posTemp.y) {
                    posTemp.y = lastLockPosition.y;
                }
            }
			if (lockDown) {
                if (lastLockPosition.y > posTemp.y) {
                    lastLockPosition.y = posTemp.y;
				} else if (lastLockPosition.y < posTemp.y) {
                    posTemp.y = lastLockPosition.y;
                }
            }
        }

        // A zero bound means no limit. X keeps a full blockBuffer inside the bound and Y keeps
        // half of it, for example a min.x of 100 with a buffer of 15 holds x at 115 or more.
        if (blockLimitMin.x != 0 && posTemp.x < blockLimitMin.x + blockBuffer) {
            posTemp.x = blockLimitMin.x + blockBuffer;
        }
        if (blockLimitMax.x != 0 && posTemp.x > blockLimitMax.x - blockBuffer) {
            posTemp.x = blockLimitMax.x - blockBuffer;
        }
        if (blockLimitMin.y != 0 && posTemp.y < blockLimitMin.y + blockBuffer / 2) {
            posTemp.y = blockLimitMin.y + blockBuffer / 2;
        }
	    if (blockLimitMax.y != 0 && posTemp.y > blockLimitMax.y - blockBuffer/2) {
	        posTemp.y = blockLimitMax.y - blockBuffer/2;
	    }

		currentPos.x = Mathf.SmoothDamp(currentPos.x, posTemp.x, ref velocity.x, smoothTime);
		currentPos.y = Mathf.SmoothDamp(currentPos.y, posTemp.y, ref velocity.y, smoothTime);
		// Smoothing still runs while disabled, so re-enabling resumes from the up-to-date
		// position.
		if (enableUpdatePos) {
			tr.position = currentPos + shakeOffset;
		}
	}

    public void SetEnableUpdatePos (bool enable) {
        enableUpdatePos = enable;
    }

    /// <summary>
    /// Passing zero for a side removes that limit. Up sets the maximum Y and down sets the minimum
    /// Y.
    /// </summary>
    public void SetMoveLimit(float left = 0, float right = 0, float up = 0, float down = 0) {
        blockLimitMin.x = (left == 0) ? 0 : left;
        blockLimitMax.x = (right == 0) ? 0 : right;
        blockLimitMax.y = (up == 0) ? 0 : up;
        blockLimitMin.y = (down == 0) ? 0 : down;
    }

    public void SetLockDirection(bool left = false, bool right = false, bool up = false, bool down = false) {
        // Turning on any lock anchors it at the camera's current position.
        if (left || right || up || down) {
            lastLockPosition = tr.position;
        }
        lockLeft = left;
        lockRight = right;
        lockUp = up;
        lockDown = down;
    }

	public void SetOverrideLockDirection (bool toLock) {
		overrideUpdateLockLimit = toLock;
		// Releasing the override re-anchors the locks to where the camera is now.
		if (!overrideUpdateLockLimit) {
			lastLockPosition = tr.position;
		}
	}

	public void ResetStartCamWayPoint (Vector2 pos) {
		CameraWayPoint.SetStartPoint (pos, isSupportCam);
	}

    public void AddTarget (Transform tar) {
        if (trackList.Contains(tar)) {
            return;
        }
        trackList.Add(tar);
    }

    public void RemoveTarget (Transform tar) {
        if (!trackList.Contains(tar)) {
            return;
        }
        trackList.Remove(tar);
	}

	public void SetZoom (float targetFactor, float time = 0, bool isSecondaryFactor = false) {
		if (!isSecondaryFactor) {
        	zoomFactor = targetFactor;
		} else {
			zoomFactor2 = targetFactor;
		}
        if (time <= 0) {
            GetComponent<Camera>().fieldOfView = camDefaultFOV * zoomFactor * zoomFactor2;
            GetComponent<NetworkView>().RPC("NetworkUpdateZoom", RPCMode.OthersBuffered, GetComponent<Camera>().fieldOfView);
        } else {
			// In both cases the start and target values multiply to zoomFactor times zoomFactor2.
			float startValue = (isSecondaryFactor) ? zoomFactor : targetFactor;
			float targetValue = (isSecondaryFactor) ? targetFactor : zoomFactor2;
			// Clearing the flag makes an animation that checks it before the new one sets it again
			// exit early.
			isZooming = false;
			StartCoroutine (zoomAnimation (startValue, targetValue, time));
		}
	}

	/// <summary>
	/// Lerps the FOV factor from its current value to the product over the given time, for example
	/// from factor 1 to 0.5 with a default of 60 passes 45 at half time. The steps are sent
	/// unbuffered and the final value is sent buffered.
	/// </summary>
	IEnumerator zoomAnimation (float mainFactor, float secFactor, float time) {
		yield return new WaitForEndOfFrame();
        isZooming = true;
        float currentTime = 0;
        float startFactor = GetComponent<Camera>().fieldOfView / camDefaultFOV;
        float targetFactor = mainFactor * secFactor;
        while (currentTime < time) {
            if (!isZooming) {
                yield break;
            }
            float interpoleValue = currentTime / time;
            float tempFactor = Mathf.Lerp(startFactor, targetFactor, interpoleValue);
            GetComponent<Camera>().fieldOfView = camDefaultFOV * tempFactor;
			GetComponent<NetworkView>().RPC("NetworkUpdateZoom", RPCMode.Others, GetComponent<Camera>().fieldOfView);
			yield return new WaitForEndOfFrame();
            currentTime += Time.deltaTime;
        }
        GetComponent<Camera>().fieldOfView = camDefaultFOV * targetFactor;
		GetComponent<NetworkView>().RPC("NetworkUpdateZoom", RPCMode.OthersBuffered, GetComponent<Camera>().fieldOfView);
		isZooming = false;		
	}

	[RPC]
	void NetworkUpdateZoom(float value) {
		GetComponent<Camera>().fieldOfView = value;
	}

	public Vector3 GetCurrentPosition () {
		return currentPos;
	}

	public Vector3 GetActualPosition () {
		// Removes the current count-based offset again, giving the point being tracked.
		return currentPos - offset[offsetId];
	}

	public Vector3 GetCurrentOffset () {
		return offset[offsetId];
	}

	public Vector2 GetLastTrackPos () {
		return lastCalculatedTrackPos;
	}

	/// <summary>
	/// This is ignored unless event control is on. Snapping also sets Z to 0 until the next Update
	/// copies the transform's Z back.
	/// </summary>
	public void SetPosition (Vector2 targetPos, bool snap = false) {
		if (!isEventControlled) { return; }
		eventPosition = targetPos;
		if (snap) {
			currentPos = targetPos;
		}
	}

	public void SetEventControl (bool control) {
		isEventControlled = control;
		if (!control) {
			eventPosition = Vector2.zero;
		}
	}
	
	[RPC]
	public void NetworkCameraShake (Vector3 magnitude, float time) {
		StartCoroutine (CameraShake (magnitude, time));
	}
	
	/// <summary>
	/// The shake shrinks linearly, and each axis is drawn within plus or minus half of the scaled
	/// magnitude. For example, a magnitude of (2,0,0) over 1 s at 0.5 s gives x in ±0.5. While
	/// timeScale is 0 the offset is zero and the remaining time does not decrease.
	/// </summary>
	public IEnumerator CameraShake (Vector3 magnitude, float time) {
		float originalTime = time;
		while (time > 0) {
			if (Time.timeScale > 0) {
				shakeOffset = magnitude * (time / originalTime);
				for (int i = 0; i < 3; i++) {
					shakeOffset[i] = Random.Range (-shakeOffset[i] / 2, shakeOffset[i] / 2);
				}
				yield return new WaitForEndOfFrame ();
				time -= Time.deltaTime;
			} else {
				shakeOffset = Vector3.zero;
				yield return new WaitForEndOfFrame ();
			}
		}
		shakeOffset = Vector3.zero;
	}

	/// <summary>
	/// After a level load, other peers are told to re-evaluate interpolation, which ends up enabled
	/// only on clients.
	/// </summary>
	void OnLevelWasLoaded (int level) {
		if (GetComponent("NetworkInterpolatedTransform") != null) {
			GetComponent<NetworkView>().RPC("SetNetworkInterpolatedTranfrom", RPCMode.Others);
		}
	}

	[RPC]
	public void SetNetworkInterpolatedTranfrom () {
		if (GetComponent("NetworkInterpolatedTransform") != null) {
			((NetworkInterpolatedTransform)GetComponent("NetworkInterpolatedTransform")).enabled = Network.isClient;
		}
	}
}
