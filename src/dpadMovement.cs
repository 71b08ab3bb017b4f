using UnityEngine;
using UnityEngine.AI;
using System.Collections.Generic;

/// <summary>
/// Moves the user around the game when the D-pad inputs are pressed
/// Makes sure not to walk off the navigation mesh
/// </summary>
public class dpadMovement : MonoBehaviour
{
    public VRTK.VRTK_ControllerEvents controller;
    GameObject head;
    public float navMeshLimitDistance = 0.5f;
    public float speed = 1;
    [HideInInspector]
    public bool active = true;

    List<int> allowedAreas = new List<int>();
    int navMeshMask = 1; //The user can always walk around on the default area

    void Start()
    {
        head = GetComponentInChildren<headFinder>().gameObject;
    }

    void Update()
    {
        if (active && controller.touchpadTouched) {
            Vector2 touchpadAxis = controller.GetTouchpadAxis ();

            //remove drift
            if (Mathf.Abs(touchpadAxis [0]) < 0.2f)
                touchpadAxis [0] = 0;

            if (Mathf.Abs(touchpadAxis [1]) < 0.2f)
                touchpadAxis [1] = 0;

            //normalize it
            touchpadAxis.Normalize ();

            Vector3 moveDir3 = new Vector3 ();
            moveDir3.x = touchpadAxis.x;
            moveDir3.y = 0;
            moveDir3.z = touchpadAxis.y;

            moveDir3 = controller.transform.TransformDirection (moveDir3);
            // Flattened after the controller rotation, so pointing the controller up or down never
            // moves the player vertically.
            moveDir3.y = 0;
            moveDir3.Normalize ();

            //Now the user can be moved
            Vector3 offset = moveDir3 * Time.deltaTime * speed;
            // A second probe five steps ahead lets the move go through when the next spot is off
            // the mesh but one further on is on it. For example, at speed 1 and 0.02 s per frame,
            // the probes sit 0.02 and 0.1 units out.
            Vector3 offset2 = moveDir3 * Time.deltaTime * speed * 5;

            //we calculate our new position and the new position based on the camera
            Vector3 newPos = transform.position + offset;
            Vector3 newPos2 = transform.position + offset2;

            // Both probes are shifted by the head's local offset, so the headset position is what
            // must stay on the mesh.
            Vector3 newPosCamera = newPos + head.transform.localPosition;
            Vector3 newPos2Camera = newPos2 + head.transform.localPosition;
            NavMeshHit hit;

            //We make this y coord of the new pos equal to the current position
            //This is so that you don't teleport up and down into air
            newPos2Camera.y = transform.position.y;
            newPosCamera.y = transform.position.y;

            // When a NetworkManager exists, its heightAdjust is taken off the probe height before
            // sampling.
            if (NetworkManager.instance) {
                newPosCamera.y -= NetworkManager.instance.heightAdjust;
                newPos2Camera.y -= NetworkManager.instance.heightAdjust;
            }

            //The new position on the navmesh to move onto must be valid
            //We take into account the camera position so that it stops when the head gets outside the NavMesh bounds, and not the parent's bounds
            if (NavMesh.SamplePosition(newPosCamera, out hit, navMeshLimitDistance, navMeshMask) || NavMesh.SamplePosition(newPos2Camera, out hit, navMeshLimitDistance, navMeshMask)) {
                // Only the one-step offset is ever applied. The far probe only decides whether the
                // move is allowed.
                transform.position = newPos; //move in the end
            }


        }

    }//end update

    public void allowArea(string name) {
        //Builds the mask for the navMesh based on which areas it's allowed to walk on
        //Every unity NavMesh area has a specific corresponding number between 0 and 31
        //With a mask here we communicate which area's we are allowed to walk on

        int id = NavMesh.GetAreaFromName(name);

        // A repeated name is ignored; otherwise its bit would be added twice and spill into
        // another area's bit.
        if (allowedAreas.Contains(id)) {
            return;
        }

        allowedAreas.Add(id);

        // Area 0 is already in the starting mask of 1, so it adds nothing. For example, area 3
        // adds 8, giving a mask of 9.
        if (id != 0) {
            navMeshMask += 1 << id;
        }
        
        
    }
}
