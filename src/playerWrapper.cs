/*
 * Wraps one player's GameObject so that its pose can be sent and applied as a flat float array,
 * its voice played, and objects attached to its hands. construct must run first: it picks the head
 * and hand transforms for a VR rig, or the body and camera for a desktop rig, sizes the hand slots
 * and adds the voice peer. getData and setData share one layout per rig type. grab, release and
 * OnDestroy keep grabbed and previousParents in step so held objects can be returned to their
 * earlier parent.
 */
using UnityEngine;

public class playerWrapper : MonoBehaviour
{
    Transform[] dependancies;
    Unlock4Digit unlocker;
    GameObject player;
    bool _isVR = false;

    public void construct(GameObject p, bool isVR = false, string name = null)
    {
        player = p;
        _isVR = isVR;
        unlocker = player.GetComponentInChildren<Unlock4Digit>(true);
        // A desktop rig holds one object; the VR branch below replaces these arrays with two
        // slots, one per hand.
        grabbed = new GameObject[1];
        previousParents = new Transform[1];
        myVoice = player.AddComponent<SteamVoiceChatPeer>();
        //setup different if it's VR
        if (_isVR)
        {
            dependancies = new Transform[3];
            dependancies[0] = player.GetComponentInChildren<headFinder>(true).transform;
            grabbed = new GameObject[2];
            previousParents = new Transform[2];
            hands = new Transform[2];
            // Expects at least two handFinder components. They are ordered so that hands[0] is the
            // left hand and hands[1] the right, which grab and release rely on when they map left
            // to slot 0.
            handFinder[] foundHands = player.GetComponentsInChildren<handFinder>(true);

            //hard coded but whatever
            if (foundHands[0].isLeft)
            {
                hands[0] = foundHands[0].transform;
                hands[1] = foundHands[1].transform;
            }
            else
            {
                hands[0] = foundHands[1].transform;
                hands[1] = foundHands[0].transform;
            }
            dependancies[1] = hands[0].transform;
            dependancies[2] = hands[1].transform;
        }
        else
        {
            dependancies = new Transform[2];
            dependancies[0] = player.transform;
            // Without the includeInactive flag, these lookups only find active children, unlike
            // the VR lookups above.
            dependancies[1] = player.GetComponentInChildren<Camera>().gameObject.transform;
            hands = new Transform[1];
            handFinder hand = player.GetComponentInChildren<handFinder>();
            hands[0] = hand.transform;
        }
        // The name is shown only if a playerName child with a TextMesh exists; otherwise it is
        // skipped without notice.
        if (name != null)
        {
            playerName pn = p.GetComponentInChildren<playerName>();
            if (pn)
            {
                TextMesh tm = pn.gameObject.GetComponent<TextMesh>();
                if (tm)
                {
                    tm.text = name;
                }
            }
        }
    }

    public bool getIsVR()
    {
        return _isVR;
    }

    /// <summary>
    /// The VR layout is 18 floats: world position, then Euler angles, for the head, the left hand
    /// and the right hand in that order. The desktop layout is 5 floats: body x, y, z, camera local
    /// pitch and body yaw.
    /// </summary>
    public float[] getData()
    {
        float[] data = null;
        if (_isVR)
        {
            data = new float[6 * 3];
            data[0] = dependancies[0].position.x;
            data[1] = dependancies[0].position.y;
            data[2] = dependancies[0].position.z;
            data[3] = dependancies[0].rotation.eulerAngles.x;
            data[4] = dependancies[0].rotation.eulerAngles.y;
            data[5] = dependancies[0].rotation.eulerAngles.z;

            data[6] = dependancies[1].position.x;
            data[7] = dependancies[1].position.y;
            data[8] = dependancies[1].position.z;
            data[9] = dependancies[1].rotation.eulerAngles.x;
            data[10] = dependancies[1].rotation.eulerAngles.y;
            data[11] = dependancies[1].rotation.eulerAngles.z;

            data[12] = dependancies[2].position.x;
            data[13] = dependancies[2].position.y;
            data[14] = dependancies[2].position.z;
            data[15] = dependancies[2].rotation.eulerAngles.x;
            data[16] = dependancies[2].rotation.eulerAngles.y;
            data[17] = dependancies[2].rotation.eulerAngles.z;
        }
        else
        {
            data = new float[5];
            data[0] = dependancies[0].position.x;
            data[1] = dependancies[0].position.y;
            data[2] = dependancies[0].position.z;
            // Only pitch is taken from the camera and only yaw from the body, because setData
            // rebuilds each rotation from that single axis.
            data[3] = dependancies[1].localRotation.eulerAngles.x;
            data[4] = dependancies[0].rotation.eulerAngles.y;
        }
        return data;
    }

    public void setData(float[] pos)
    {
        // Arrays that are null or shorter than this rig's layout are ignored, for example a
        // 5-float desktop pose given to a VR wrapper.
        if (pos == null || pos.Length < (_isVR ? 6 * 3 : 5))
        {
            return;
        }
        if (_isVR)
        {
            Vector3 tempPos = new Vector3(pos[0], pos[1], pos[2]);
            dependancies[0].position = tempPos;
            Quaternion tempRot = Quaternion.Euler(new Vector3(pos[3], pos[4], pos[5]));
            dependancies[0].rotation = tempRot;

            tempPos = new Vector3(pos[6], pos[7], pos[8]);
            dependancies[1].position = tempPos;
            tempRot = Quaternion.Euler(new Vector3(pos[9], pos[10], pos[11]));
            dependancies[1].rotation = tempRot;

            tempPos = new Vector3(pos[12], pos[13], pos[14]);
            dependancies[2].position = tempPos;
            tempRot = Quaternion.Euler(new Vector3(pos[15], pos[16], pos[17]));
            dependancies[2].rotation = tempRot;
        }
        else
        {
            Vector3 tempPos = new Vector3(pos[0], pos[1], pos[2]);
            dependancies[0].position = tempPos;
            // The body's pitch and roll and the camera's yaw and roll are discarded, so the remote
            // view can only turn and tilt.
            Quaternion tempRot = Quaternion.Euler(new Vector3(0, pos[4], 0));
            dependancies[0].rotation = tempRot;
            Quaternion tempRot2 = Quaternion.Euler(new Vector3(pos[3], 0, 0));
            dependancies[1].localRotation = tempRot2;
        }
    }

    public Unlock4Digit getUnlocker()
    {
        // Looked up again when missing, and inactive children are searched too.
        if (unlocker == null)
            unlocker = player.GetComponentInChildren<Unlock4Digit>(true);
        return unlocker;
    }

    GameObject[] grabbed;
    Transform[] hands;
    Transform[] previousParents;
    SteamVoiceChatPeer myVoice;
    /// <summary>
    /// Returns anything this player held to its earlier parent and notifies its networkGrabbable,
    /// then destroys the wrapped player object as well.
    /// </summary>
    void OnDestroy()
    {
        for (int i = 0; i < grabbed.Length; i++)
        {
            if (grabbed[i])
            {
                //this player disconnected, but they had something. Let them go
                networkGrabbable ngo = grabbed[i].GetComponent<networkGrabbable>();
                grabbed[i].transform.parent = previousParents[i];
                grabbed[i] = null;
                previousParents[i] = null;
                if (ngo)
                {
                    ngo.forceRelease(this);
                }
            }
        }
        Destroy(player);
    }

    void Start()
    {
    }

    public void addQueue(ulong packetId, byte[] data, bool isSilence)
    {
        // Length is taken from data, so data must not be null. Silence packets still pass through
        // here and are dropped by the peer.
        myVoice.OnNewSample(new VoiceChatPacket() { Data = data, PacketId = packetId, Length = data.Length, IsSilence = isSilence });
    }

    public void grab(GameObject toGrab, bool left = false)
    {
        if (_isVR)
        {
            // Slot 1 is the right hand and slot 0 the left, matching the order of hands set in
            // construct.
            int which = 1;
            if (left)
                which = 0;
            // If this hand already holds something, it is let go first. Its parent is restored
            // before forceRelease is called, so the old object is back in place when notified.
            if (grabbed[which] != null)
            {
                //Check if the object has our preparation script, and if you are holding it
                networkGrabbable ngo = grabbed[which].GetComponent<networkGrabbable>();
                grabbed[which].transform.parent = previousParents[which];
                grabbed[which] = null;
                previousParents[which] = null;
                if (ngo)
                {
                    ngo.forceRelease(this);
                }
            }
            // The old parent is saved so that a later swap or a disconnect can put the object
            // back.
            grabbed[which] = toGrab;
            previousParents[which] = toGrab.transform.parent;
            toGrab.transform.parent = hands[which];
        }
        else
        {
            if (grabbed[0] != null)
            {
                //Check if the object has our preparation script, and if you are holding it
                networkGrabbable ngo = grabbed[0].GetComponent<networkGrabbable>();
                grabbed[0].transform.parent = previousParents[0];
                grabbed[0] = null;
                previousParents[0] = null;
                if (ngo)
                {
                    ngo.forceRelease(this);
                }
            }
            grabbed[0] = toGrab;
            previousParents[0] = toGrab.transform.parent;
            toGrab.transform.parent = hands[0];
        }
    }

    public void release(GameObject toGrab, bool left = false)
    {
        if (_isVR)
        {
            int which = 1;
            if (left)
                which = 0;
            // Releases only when the given object is in that hand. It is unparented to the scene
            // root rather than to its saved parent.
            if (grabbed[which] == toGrab)
            {
                toGrab.transform.parent = null;
                grabbed[which] = null;
                previousParents[which] = null;
            }
        }
        else
        {
            //this assumes the controller and the camera are together
            player.GetComponentInChildren<FirstPersonController>().ForceRelease();
            // The ForceRelease call above runs even when toGrab is not the held object.
            if (grabbed[0] == toGrab)
            {
                toGrab.transform.parent = null;
                grabbed[0] = null;
                previousParents[0] = null;
            }
        }
    }
}
