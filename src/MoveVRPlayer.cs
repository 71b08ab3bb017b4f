/*
 * On Trigger, and in VR only, slides the root of the local player's hierarchy by
 * DirectionAndLength over duration seconds. Update interpolates from the position captured when
 * Trigger ran.
 */
using UnityEngine;
using VRTK;
using VRTK.GrabAttachMechanics;

public class MoveVRPlayer : MonoBehaviour {

    public Vector3 DirectionAndLength;
    public float duration;
    private float currTime = 0;

    Vector3 startPos;
    Vector3 endPos;
    Transform toMove;
    bool start = false;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		if(start)
        {
            currTime += Time.deltaTime;
            // Lerp clamps t at 1, so the last frame lands exactly on endPos even when currTime
            // overshoots duration.
            toMove.position = Vector3.Lerp(startPos, endPos, currTime / duration);
            if (currTime > duration)
            {
                start = false;
                currTime = 0;
            }
        }
	}

    public void Trigger()
    {
        if(NetworkManager.instance.isVR)
        {
            toMove = PlayerManager.instance.GetLocalPlayer().transform;
			// Walks up to the topmost parent so the whole hierarchy moves, not just the player
			// object.
			while(toMove.parent != null)
			{
			    toMove = toMove.parent;
			}
            startPos = toMove.position;
            start = true;
            endPos = startPos + DirectionAndLength;
        }
    }
}
