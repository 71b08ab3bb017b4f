using UnityEngine;
using VRTK;

/// <summary>
/// Desktop player on the object above the main camera. The local one turns the body with
/// Mouse X and tilts the camera with Mouse Y (times the sensitivity), walks with the
/// Horizontal/Vertical axes, grabs or drops the item it looks at with the left mouse button and
/// uses the looked-at lock, switch, door or button, else the held item, with the right button or E.
/// Escape opens the options menu under the player; while it is open the arrow keys, Return and
/// Escape drive it, and the player waits.
/// </summary>
public class FirstPersonController : MonoBehaviour
{
    public bool isLocalPlayer;
    public float lookSpeed = 2f;
    public float moveSpeed = 2f;
    public float reach = 2f;
    private float sensitivity = 1f;
    private Camera cam;
    private Transform hold;
    private CharacterController controller;
    private VRTK_InteractUse user;
    private VRTK_InteractableObject held;
    private Transform heldParent;
    private OptionsMenuController menu;

    void Start()
    {
        cam = GetComponentInChildren<Camera>();
        controller = GetComponent<CharacterController>();
        // Held items sit at the hand when the avatar has one, otherwise at the camera.
        handFinder hand = GetComponentInChildren<handFinder>();
        hold = hand ? hand.transform : (cam ? cam.transform : transform);
        // Locks and doors read the user's object: a lock looks for the key among its children and
        // a door moves it.
        user = GetComponent<VRTK_InteractUse>();
        if (!user)
        {
            user = gameObject.AddComponent<VRTK_InteractUse>();
        }
        // The desktop options menu sits hidden under the player.
        menu = GetComponentInChildren<OptionsMenuController>(true);
    }

    public void setSensitivity(float value)
    {
        sensitivity = value;
    }

    void Update()
    {
        if (!isLocalPlayer)
        {
            return;
        }
        if (menu && menu.gameObject.activeSelf)
        {
            DriveMenu();
            return;
        }
        if (menu && Input.GetKeyDown(KeyCode.Escape))
        {
            menu.gameObject.SetActive(true);
            return;
        }
        Look();
        Move();
        if (Input.GetMouseButtonDown(0))
        {
            if (held)
            {
                ForceRelease();
            }
            else
            {
                Grab();
            }
        }
        if (Input.GetMouseButtonDown(1) || Input.GetKeyDown(KeyCode.E))
        {
            Use();
        }
    }

    // Escape steps back and closes the menu once there is nothing left to step back from.
    void DriveMenu()
    {
        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            menu.upSelection();
        }
        if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            menu.downSelection();
        }
        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            menu.leftSelection();
        }
        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            menu.rightSelection();
        }
        if (Input.GetKeyDown(KeyCode.Return))
        {
            menu.useSelection();
        }
        if (Input.GetKeyDown(KeyCode.Escape) && menu.unUseSelection())
        {
            menu.gameObject.SetActive(false);
        }
    }

    // Yaw on the body and pitch on the camera, the split playerWrapper sends.
    void Look()
    {
        float yaw = Input.GetAxis("Mouse X") * sensitivity * lookSpeed;
        if (yaw != 0f)
        {
            transform.rotation = transform.rotation * Quaternion.Euler(0f, yaw, 0f);
        }
        float tilt = Input.GetAxis("Mouse Y") * sensitivity * lookSpeed;
        if (tilt != 0f && cam)
        {
            float pitch = cam.transform.localRotation.eulerAngles.x;
            if (pitch > 180f)
            {
                pitch -= 360f;
            }
            pitch = Mathf.Clamp(pitch - tilt, -85f, 85f);
            cam.transform.localRotation = Quaternion.Euler(pitch, 0f, 0f);
        }
    }

    void Move()
    {
        Vector3 move = transform.right * Input.GetAxis("Horizontal") + transform.forward * Input.GetAxis("Vertical");
        if (move.sqrMagnitude > 1f)
        {
            move.Normalize();
        }
        move *= moveSpeed * Time.deltaTime;
        if (controller)
        {
            controller.Move(move);
        }
        else
        {
            transform.position += move;
        }
    }

    GameObject LookedAt()
    {
        RaycastHit hit;
        if (cam && Physics.Raycast(cam.transform.position, cam.transform.forward, out hit, reach))
        {
            return hit.collider.gameObject;
        }
        return null;
    }

    void Grab()
    {
        GameObject target = LookedAt();
        VRTK_InteractableObject io = target ? target.GetComponentInParent<VRTK_InteractableObject>() : null;
        if (io && io.enabled && io.isGrabbable && !io.networkGrabbed && !io.IsGrabbed())
        {
            held = io;
            heldParent = io.transform.parent;
            io.transform.parent = hold;
            io.transform.position = hold.position;
            io.NoVRGrabbed(gameObject);
        }
    }

    void Use()
    {
        GameObject target = LookedAt();
        if (target)
        {
            VRTK_InteractableObject io = target.GetComponentInParent<VRTK_InteractableObject>();
            if (io && io != held && io.enabled && io.isUsable)
            {
                io.StartUsing(user);
                return;
            }
            ButtonEvent button = target.GetComponentInParent<ButtonEvent>();
            if (button)
            {
                button.sendClick();
                return;
            }
        }
        if (held && held.enabled && held.isUsable)
        {
            held.StartUsing(user);
        }
    }

    /// <summary>
    /// Drops the held item, if any, back to its old parent and tells it it was let go.
    /// </summary>
    public void ForceRelease()
    {
        VRTK_InteractableObject io = held;
        held = null;
        if (!io)
        {
            return;
        }
        if (io.transform.parent == hold)
        {
            io.transform.parent = heldParent;
        }
        io.NoVRUngrabbed(gameObject);
    }
}
