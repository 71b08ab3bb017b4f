/*
 * Keeps a physics object in sync between peers. Local grab, release, reset and collision events
 * are packed into one message: a short opcode followed by twelve floats. `parse` reads the same
 * layout when it comes from another peer. While the object is held locally, any remote message
 * except a reset makes the local hand drop it, and the incoming data is not applied. Remote grabs
 * make the object kinematic with colliders off, and remote releases restore physics. For five
 * seconds after a local release, every collision rebroadcasts the transform.
 */
using UnityEngine;

public class networkGrabbable : networkObject {

    /*
    0 - left grab
    1 - right grab
    2 - left release
    3 - right release
    4 - transform update
    5 - reset
    */

    Collider[] colls;
    Rigidbody rb;
    int floatSize;
    int shortSize;
    /// <summary>
    /// The total is 2 + 48 = 50 bytes. Every outgoing message has this length, and `parse` ignores
    /// anything shorter.
    /// </summary>
    int dataBytesSize;

    public bool selfDisable;


    /// <summary>
    /// Set for five seconds after a local release, or until any update arrives from the network.
    /// While it is set, each collision sends the transform.
    /// </summary>
    bool sendCollisionUpdates;

    /// <summary>
    /// Non-null only while the object is held locally. `sendGrab` sets it, `sendRelease` clears it,
    /// and `parse` and `isGrabbedLocally` read it.
    /// </summary>
    GameObject grabbingObj;

    VRTK.VRTK_InteractableObject myVRTKInt;


    // Start is called before the first frame update
    void Start() {
        myVRTKInt = GetComponent<VRTK.VRTK_InteractableObject>();
        colls = GetComponentsInChildren<Collider>();
        rb = GetComponent<Rigidbody>();

        // Registration happens before the object may deactivate itself below.
        setID();

        // Twelve floats (position, Euler rotation, velocity, angular velocity) take 48 bytes,
        // matching the array built by `getTransformData`.
        floatSize = sizeof(float) * (3 + 3 + 3 + 3);
        shortSize = sizeof(short) * 1;
        dataBytesSize = shortSize + floatSize;

        if (selfDisable) {
            gameObject.SetActive(false);
        }
    }

    public void sendGrab(GameObject obj, bool left = false) {
        myVRTKInt.isDirty = true;
        grabbingObj = obj;
        short[] bit = new short[1];
        float[] data = getTransformData();
        bit[0] = 0;
        // Opcode 0 is the left hand and 1 is the right.
        if (!left) {
            bit[0] = 1;
        }

        byte[] msg = new byte[dataBytesSize];//floatSize + shortSize
        // Bytes 0-1 hold the opcode and bytes 2-49 the twelve floats, both in the machine's native
        // byte order.
        System.Buffer.BlockCopy(bit, 0, msg, 0, shortSize);
        System.Buffer.BlockCopy(data, 0, msg, shortSize, floatSize);
        sendUpdate(msg);
    }

    public void sendRelease(GameObject obj, bool left = false) {
        grabbingObj = null;
        short[] bit = new short[1];
        float[] data = getTransformData();
        bit[0] = 2;
        if (!left) {
            bit[0] = 3;
        }

        byte[] msg = new byte[dataBytesSize];//floatSize + shortSize
        System.Buffer.BlockCopy(bit, 0, msg, 0, shortSize);
        System.Buffer.BlockCopy(data, 0, msg, shortSize, floatSize);
        sendUpdate(msg);

        sendCollisionUpdates = true;
        // Unity's `Invoke` finds the method by its string name, so renaming `stopCollisionUpdates`
        // would stop this timer from ever clearing the flag.
        Invoke("stopCollisionUpdates", 5);
    }

    public void sendTrasform() {
        short[] bit = new short[1];
        float[] data = getTransformData();
        bit[0] = 4;

        byte[] msg = new byte[dataBytesSize];//floatSize + shortSize
        System.Buffer.BlockCopy(bit, 0, msg, 0, shortSize);
        System.Buffer.BlockCopy(data, 0, msg, shortSize, floatSize);
        sendUpdate(msg);
    }
    public void resetItem() {
        short[] bit = new short[1];
        float[] data = getTransformData();
        bit[0] = 5;

        byte[] msg = new byte[dataBytesSize];//floatSize + shortSize
        System.Buffer.BlockCopy(bit, 0, msg, 0, shortSize);
        System.Buffer.BlockCopy(data, 0, msg, shortSize, floatSize);
        sendUpdate(msg);
        // Receivers get opcode 5 (reset) and then a plain opcode 4 transform update.
        sendTrasform();
    }


    public override void parse(ulong senderid, byte[] msg) {
        // Messages longer than 50 bytes are accepted, but only their first 50 bytes are read.
        if (msg.Length < dataBytesSize) {
            return;
        }
        short[] bit = new short[1];
        System.Buffer.BlockCopy(msg, 0, bit, 0, shortSize);
        float[] data = new float[3 + 3 + 3 + 3];
        System.Buffer.BlockCopy(msg, shortSize, data, 0, floatSize);

        // Any received update ends the post-release window, so this side stops rebroadcasting on
        // collision.
        sendCollisionUpdates = false;

        // If this side holds the object, any opcode other than 5 forces the local holder to let
        // go. The holder is either the first-person controller or the VR grab component, and the
        // message's transform is discarded.
        if (grabbingObj && bit[0] != 5) {
            FirstPersonController fpc = grabbingObj.GetComponent<FirstPersonController>();
            if (fpc) {
                fpc.ForceRelease();
            }
            else {
                VRTK.VRTK_InteractGrab interactGrab = grabbingObj.GetComponent<VRTK.VRTK_InteractGrab>();
                interactGrab.ForceRelease();
            }
            return;
        }
        else {
            playerWrapper player = Singleton<PlayerManager>.instance.GetPlayer(senderid);
            // Even opcodes (0 left grab, 2 left release) mean the left hand. Opcodes 4 and 5 skip
            // both branches below and leave hand state alone.
            bool isLeft = bit[0] % 2 == 0;
            if (bit[0] < 2) {
                if (player) {
                    player.grab(gameObject, isLeft);
                }

                myVRTKInt.networkGrabbed = true;
                myVRTKInt.isDirty = true;
                myVRTKInt.ToggleHighlight(false);
                foreach (Collider cl in colls) {
                    cl.enabled = false;
                }
                // While held remotely, the object has no gravity and is kinematic, so local
                // physics does not move it between incoming transforms.
                rb.useGravity = false;
                rb.isKinematic = true;
            }
            else if (bit[0] < 4) {
                if (player) {
                    player.release(gameObject, isLeft);
                }
                foreach (Collider cl in colls) {
                    cl.enabled = true;
                }
                myVRTKInt.networkGrabbed = false;
                rb.useGravity = true;
                rb.isKinematic = false;
            }
        }

       

        // A reset calls `forceReset` and ignores the sent floats. Every other opcode that gets
        // here, including 4, applies them.
        if (bit[0] == 5) {
            myVRTKInt.forceReset(true);
        }
        else {
            setTransformData(data);
        }
    }

    /// <summary>
    /// Mirrors the release branch of `parse`, but sends nothing and always reports a right-hand
    /// release.
    /// </summary>
    public void forceRelease(playerWrapper player) {
        player.release(gameObject, false);
        foreach (Collider cl in colls) {
            cl.enabled = true;
        }
        myVRTKInt.networkGrabbed = false;
        rb.useGravity = true;
        rb.isKinematic = false;
    }

    /// <summary>
    /// Rotation is sent as Euler angles in degrees, and `setTransformData` rebuilds it with
    /// `Quaternion.Euler`.
    /// </summary>
    float[] getTransformData() {
        float[] data = new float[3 + 3 + 3 + 3];
        //position
        data[0] = transform.position.x;
        data[1] = transform.position.y;
        data[2] = transform.position.z;
        //rotation
        data[3] = transform.rotation.eulerAngles.x;
        data[4] = transform.rotation.eulerAngles.y;
        data[5] = transform.rotation.eulerAngles.z;
        //velocity
        data[6] = rb.velocity.x;
        data[7] = rb.velocity.y;
        data[8] = rb.velocity.z;
        //angularVelocity
        data[9] = rb.angularVelocity.x;
        data[10] = rb.angularVelocity.y;
        data[11] = rb.angularVelocity.z;
        return data;
    }
    void setTransformData(float[] data) {
        Quaternion rot = Quaternion.Euler(new Vector3(data[3], data[4], data[5]));
        transform.position = new Vector3(data[0], data[1], data[2]);
        transform.rotation = rot;

        rb.velocity = new Vector3(data[6], data[7], data[8]);
        rb.angularVelocity = new Vector3(data[9], data[10], data[11]);
    }


    void OnCollisionEnter(Collision col) {
        if (sendCollisionUpdates) {
            sendTrasform();
        }
        else {
            networkGrabbable otherGrabbable = col.gameObject.GetComponent<networkGrabbable>();
            // Besides the post-release window, hitting an object that this side is holding also
            // broadcasts this object's transform.
            if (otherGrabbable && otherGrabbable.isGrabbedLocally()) {
                sendTrasform();
            }
        }
    }
    void stopCollisionUpdates() {
        sendCollisionUpdates = false;
    }
    public bool isGrabbedLocally() {
        return grabbingObj != null;
    }

    /// <summary>
    /// Call this after child colliders are added or removed, because the enable and disable loops
    /// only walk the cached array.
    /// </summary>
    public void updateColliders() {
        colls = GetComponentsInChildren<Collider>();
    }
}
