using UnityEngine;

/// <summary>
/// Follows a target's position plus an offset and copies only its yaw, tilted -90 on X.
/// </summary>
public class PositionCopier : MonoBehaviour {
    public Transform toCopy;
    public bool follow;
    public Vector3 followOffset;

    Quaternion tempRot;

    // Use this for initialization
    void Start ()
    {
        tempRot = new Quaternion();
    }
	
	// Update is called once per frame
	void Update ()
    {
        // The follow flag is not read; the position is copied every frame.
        transform.position = toCopy.position + followOffset;
        // Only the target's Y rotation is used, as this object's Z angle under a fixed -90 X tilt.
        tempRot.eulerAngles = new Vector3(-90, 0, toCopy.rotation.eulerAngles.y);
        transform.localRotation = tempRot;
    }
}
