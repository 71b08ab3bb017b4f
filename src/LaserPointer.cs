/*
 * Draws a three-point laser line each frame: from this object (or the main camera, for the local
 * player) through a middle point, then on to whatever the masked raycast hits within range. If
 * nothing is hit, the line ends range units past the middle point. When the hit object changes,
 * highlighting is switched off on the previous ButtonEvent and switched on for one found in the
 * new object's parents. getDistancePercentage reads the last end point to report how far the laser
 * reaches relative to its range.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class LaserPointer : MonoBehaviour
{
    /// <summary>
    /// Last computed laser end point, written by Update and read by getDistancePercentage.
    /// </summary>
    Vector3 end;
    Vector3 direction;
    public Transform mid;
    private LineRenderer ln;
    public float range;
    public LayerMask lm;
    public GameObject target;
    public bool followCamera;
    /// <summary>
    /// ButtonEvent currently highlighted; it is cleared whenever the target changes or the ray
    /// misses.
    /// </summary>
    private ButtonEvent prevButtonEvent;

    // Start is called before the first frame update
    void Start()
    {
        ln = GetComponent<LineRenderer>();
        // Camera following is kept only on the local player's copy; other copies fall back to the
        // mid point.
        if (followCamera)
        {
            FirstPersonController player = GetComponentInParent<FirstPersonController>();
            if (!player.isLocalPlayer)
                followCamera = false;

        }
    }

    // Update is called once per frame
    void Update()
    {
        // Runs only while the line is visible, or on every frame when following the camera.
        if(ln.enabled || followCamera)
        {
            ln.SetPosition(0, transform.position);
            if(followCamera)
            {
                // Point 0 is overwritten with the camera position, and point 1 is placed one unit
                // ahead along the camera's forward axis.
                ln.SetPosition(0, Camera.main.transform.position);
                ln.SetPosition(1, Camera.main.transform.position + Camera.main.transform.forward);
            }
            else
            {
                ln.SetPosition(1, mid.position);
            }
            // Normalized so the ray length depends only on range, not on the distance between
            // points 0 and 1.
            direction = ln.GetPosition(1) - ln.GetPosition(0);
            direction.Normalize();
            RaycastHit hit;
            if (Physics.Raycast(ln.GetPosition(0), direction, out hit, range, lm))
            {
                end = hit.point;
                // Highlights swap only when a different object is hit, so resting on one object
                // doesn't toggle it every frame.
                if(hit.collider.gameObject != target){
                    if(prevButtonEvent){
                        prevButtonEvent.toggleHighlight(false);
                        prevButtonEvent = null;
                    }
                    target = hit.collider.gameObject;
                    prevButtonEvent = target.GetComponentInParent<ButtonEvent>();
                    if(prevButtonEvent){
                        prevButtonEvent.toggleHighlight(true);
                    }
                }
            }
            else
            {
                if(prevButtonEvent){
                    prevButtonEvent.toggleHighlight(false);
                    prevButtonEvent = null;
                }
                // On a miss, end is measured from point 1, not point 0: with range 10 and point 1
                // one unit ahead, the end lies 11 units from the start.
                end = direction * range + ln.GetPosition(1);
                target = null;
            }
            ln.SetPosition(2, end);
        }
    }

    public float getDistancePercentage(){
        // This is a squared ratio: with range 10 and the end 5 units from the camera it gives
        // 25/100 = 0.25, not 0.5.
        return Vector3.SqrMagnitude(Camera.main.transform.position - end)/(range*range);
    }
}
