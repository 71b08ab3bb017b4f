using UnityEngine;
using UnityEngine.Events;
using VRTK;

//This class is used for traveling between maps
//A player will look at the doors and they will highlight
//The player will use the control to say yes they want to go through
//This will then take them to the location of the entrance to another map
//The map will always load in the player so they are not noticeable
public class teleportingDoor : VRTK_InteractableObject
{
    [System.Serializable]
    public class ButtonEvents
    {
        public UnityEvent OnPush;
        public UnityEvent OnAfterPush;
        public UnityEvent OnNetworkPush;
    }

    public bool teleport = true;
    public float tpDelay = 1.1f;
    public GameObject[] myLocks;
    private IUnlockable[] myUnlockables;
    public Transform target; //the place this door teleports to
    public bool hasLock;
    AudioSource mySource; //a source for door noises
    AudioSource otherSource; //the source of the other door you go to
    //set up sounds in the inspector
    public AudioClip[] openClips;
    public AudioClip[] closeClips;
    public AudioClip[] lockedClips;
    AudioClip chosenOpen;
    AudioClip chosenClosed;
    GameObject moveObject; //the thing we are moving
    bool localTeleporting = false;
    networkTeleportingDoor myNet;

    cakeslice.Outline myOutline;

    public ButtonEvents events;

    // Use this for initialization
    void Start()
    {
    }

    public override void StartTouching(VRTK_InteractTouch currentTouchingObject)
    {
        base.StartTouching(currentTouchingObject);
        if (!CustomHighlightBool) return;
        if (myOutline == null)
        {
            Renderer r = GetComponentInChildren<Renderer>();
            if (r)
            {
                myOutline = r.gameObject.AddComponent<cakeslice.Outline>();
            }
            else
            {
                return;
            }
        }
        myOutline.toggleHighlight(true);
    }
    public override void StopTouching(VRTK_InteractTouch currentTouchingObject)
    {
        base.StopTouching(currentTouchingObject);
        if (!CustomHighlightBool) return;
        if (myOutline == null)
        {
            Renderer r = GetComponentInChildren<Renderer>();
            if (r)
            {
                myOutline = r.gameObject.AddComponent<cakeslice.Outline>();
            }
            else
            {
                return;
            }
        }
        myOutline.toggleHighlight(false);
    }

    //Open the push menu and call the event
    //Let locks override this control, if they exist
    public override void StartUsing(VRTK_InteractUse user)
    {
        GameObject toMove = user.gameObject;
        // localTeleporting blocks repeat uses until actuallyOpen runs, so one press makes one
        // teleport.
        if (!localTeleporting)
        {
            if (myNet == null)
            {
                myNet = GetComponent<networkTeleportingDoor>();
                if (myNet)
                {
                    myNet.toggle();
                }
            }
            else
            {
                myNet.toggle();
            }
            if (mySource == null)
            {
                mySource = this.GetComponent<AudioSource>();
                otherSource = target.gameObject.GetComponentInChildren<AudioSource>();
            }
            if (!hasLock || checkLocks())
            {
                // Climbs from the controller to its parent and then to the object carrying
                // VRTK_BasicTeleport, so the whole rig moves rather than one hand.
                if (toMove.transform.parent != null)
                {
                    toMove = toMove.transform.parent.gameObject;
                }
                VRTK_BasicTeleport vbt = toMove.GetComponentInParent<VRTK_BasicTeleport>();
                if (vbt)
                {
                    toMove = vbt.gameObject;
                }
                moveObject = toMove; //no body script because I am making my own body
                if (openClips.Length > 0)
                {
                    chosenOpen = openClips[Random.Range(0, openClips.Length)];
                    mySource.clip = chosenOpen;
                    mySource.Play();
                    if (otherSource)
                    {
                        //these don't exist in the home
                        otherSource.clip = chosenOpen;
                        otherSource.Play();
                    }
                    Invoke("actuallyOpen", tpDelay);
                }
                else
                {
                    Invoke("actuallyOpen", tpDelay);
                }
                localTeleporting = true;
                events.OnPush.Invoke();
            }
            else if (lockedClips.Length > 0)
            {
                mySource.clip = lockedClips[Random.Range(0, lockedClips.Length)];
                mySource.Play();
            }
        }
    }

    /// <summary>
    /// All locks must report done; a myLocks entry without IUnlockable throws here. The lookup is
    /// cached on first call, so changes to myLocks afterwards are not seen.
    /// </summary>
    bool checkLocks()
    {
        if (!hasLock)
        {
            return true;
        }
        if (myUnlockables == null)
        {
            myUnlockables = new IUnlockable[myLocks.Length];

            for (int i = 0; i < myLocks.Length; i++)
            {
                myUnlockables[i] = myLocks[i].GetComponent<IUnlockable>();
            }
        }
        bool ready = true;
        foreach (IUnlockable iu in myUnlockables)
        {
            ready = ready && iu.done(false);
        }
        return ready;
    }


    void switchPPProfile()
    {

    }

    //sets the location of the player to the door location, regardless of tracking
    void actuallyOpen()
    {
        localTeleporting = false;
        events.OnAfterPush.Invoke();
        switchPPProfile();
        if (teleport)
        {
            // Subtracts the camera's local x and z so the user's head, not the rig origin, lands
            // on the target regardless of where they stand in their play area.
            Vector3 finalPos = target.position; //the position in the map we go to
            finalPos.x -= Camera.main.transform.localPosition.x;
            finalPos.z -= Camera.main.transform.localPosition.z;
            if (NetworkManager.instance && NetworkManager.instance.isVR)
            {
                finalPos.y += NetworkManager.instance.heightAdjust;
            }
            else if (NetworkManager.instance)
            {
                finalPos.y += 0.7f; //I think this transform scale was about half, and this is about 0.7 of 1.35, so hopefully this works
            }
            moveObject.transform.position = finalPos;
        }
        if (closeClips.Length > 0)
        {
            chosenClosed = closeClips[Random.Range(0, closeClips.Length)];
            mySource.clip = chosenClosed;
            mySource.Play();
            if (otherSource)
            {
                otherSource.clip = chosenClosed;
                otherSource.Play();
            }
        }
    }

    /// <summary>
    /// Remote version of a door use: plays the same sounds and events but never moves anyone; close
    /// plays 0.1 s after the chosen open clip ends.
    /// </summary>
    public void networkStartUsing()
    {
        if (mySource == null)
        {
            mySource = this.GetComponent<AudioSource>();
            otherSource = target.gameObject.GetComponentInChildren<AudioSource>();
        }
        if (!hasLock || checkLocks())
        {
            if (openClips.Length > 0)
            {
                chosenOpen = openClips[Random.Range(0, openClips.Length)];
                mySource.clip = chosenOpen;
                mySource.Play();
                if (otherSource)
                {
                    otherSource.clip = chosenOpen;
                    otherSource.Play();
                }
                Invoke("networkOpen", chosenOpen.length + 0.1f);
            }
            else
            {
                Invoke("networkOpen", 1.1f);
            }
            events.OnNetworkPush.Invoke();
        }
        else if (lockedClips.Length > 0)
        {
            mySource.clip = lockedClips[Random.Range(0, lockedClips.Length)];
            mySource.Play();
        }
    }

    //because this door is no longer teleporting and is animating for other people
    void networkOpen()
    {
        if (closeClips.Length > 0)
        {
            chosenClosed = closeClips[Random.Range(0, closeClips.Length)];
            mySource.clip = chosenClosed;
            mySource.Play();
            if (otherSource)
            {
                otherSource.clip = chosenClosed;
                otherSource.Play();
            }
        }
    }



    // Update is called once per frame
    protected override void Update()
    {
        base.Update();
    }
}
