/*
 * Keeps the lobby roster as parallel lists (members, areVR, ready, names, objects) that share one
 * index per member, and spawns a player object for each member. The local member's slot in objects
 * holds null, since the local player object is kept apart in LocalPlayer. NetworkManager adds,
 * updates and removes members from lobby data. After each scene load it calls ResetScene, which
 * spawns the local player and rebuilds objects in member order so indexes stay aligned.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerManager : Singleton<PlayerManager>
{
 
    private List<ulong> members;
    private List<bool> areVR;
    private List<bool> ready;
    private List<playerWrapper> objects;
    private List<string> names;

    /// <summary>
    /// Start caches the local id, name and VR flag, and the GetMember lookups answer for the local
    /// id from these rather than the lists.
    /// </summary>
    private bool isVR;
    private string myName;
    private ulong myID;
    private GameObject myObject;
    private bool myReady;
    public GameObject NoVRPrefab;
    public GameObject VRLocalPrefab;
    public GameObject VROtherPrefab;

    playerWrapper LocalPlayer;

    GameObject spawn;

    // Use this for initialization
    void Awake()
    {
        myReady = false;
        members = new List<ulong>();
        areVR = new List<bool>();
        objects = new List<playerWrapper>();
        names = new List<string>();
        ready = new List<bool>();
    }

    void Start()
    {
        myID = NetworkManager.S.GetLocalId();
        myName = NetworkManager.S.GetMemberName(myID);
        isVR = NetworkManager.S.isVR;
        myReady = false;
    }

    public void SetPlayerReady( ulong member, bool toSet)
    {
        for (int i = 0; i < members.Count; i++)
        {
            if (member == members[i])
            {
                // Unknown members are ignored, and the local member's flag is mirrored in myReady.
                ready[i] = toSet;
                if(member == myID)
                {
                    myReady = toSet;
                }
                break;
            }
        }
    }

    public void AddPlayer(ulong member, string name, bool isVR)
    {
        members.Add(member);
        areVR.Add(isVR);
        ready.Add(false);
        names.Add(name); 

        // Remote members get an object appended by SpawnNetworkPlayer at the new last index, and
        // the local member gets a null placeholder, so objects keeps the same length as members.
        if (member != myID)
        {
            SpawnNetworkPlayer(members.Count-1);
        }
        else
        {
            objects.Add(null);
        }
    }

    public void SetVR(ulong member, bool toSet)
    {
        for (int i = 0; i < members.Count; i++)
        {
            if (member == members[i])
            {
                if (areVR[i] != toSet)
                {
                    areVR[i] = toSet;
                }
                break;
            }
        }
    }

    public void SetName(ulong member, string name)
    {
        for (int i=0; i < members.Count; i++)
        {
            if (member == members[i])
            {
                names[i] = name;
                break;
            }
        }
    }

    public bool ExistsPlayer(ulong member)
    {
        return members.Contains(member);
    }

    /// <summary>
    /// Returns a copy, so callers can remove players while iterating it.
    /// </summary>
    public List<ulong> GetPlayers()
    {
        List<ulong> players = new List<ulong>();
        foreach(ulong member in members)
        {
            players.Add(member);
        }
        return players;
    }

    public void RemovePlayer(ulong member)
    {
        // The member must be present: IndexOf gives -1 otherwise and RemoveAt throws. Every list
        // loses the same index so they stay aligned, and the player's object is destroyed.
        int index = members.IndexOf(member);

        members.RemoveAt(index);
        areVR.RemoveAt(index);
        ready.RemoveAt(index);
        names.RemoveAt(index);

        Destroy(objects[index].gameObject);
        objects.RemoveAt(index);
    }

    public void RemoveAllPlayers()
    {
       // index moves only past the local member, since each removal shifts the next member into
       // the same slot. For example, with [A, me, B], A is removed, index 0 is then me so index
       // becomes 1, then B is removed, leaving [me].
       int size = members.Count;

        int index = 0;
       for(int i = 0; i < size; i++)
       {
            if (members[index] != myID)
            {
                RemovePlayer(members[index]);
            }
            else
            {
                index += 1;
            }
       }
    }

    public void ResetScene()
    {
        // Objects from the old scene are dropped and rebuilt below in member order. Without a
        // SpawnPoint tag, the manager's own object serves as the spawn.
        objects.Clear();
        spawn = GameObject.FindGameObjectWithTag("SpawnPoint");
        if (spawn == null)
        {
            spawn = this.gameObject;
        }

        GameObject player;

        if (NetworkManager.S.isVR)
        {
            player = GameObject.Instantiate(VRLocalPrefab, spawn.transform.position, spawn.transform.rotation);
        }
        else
        {
            Vector3 spawnPosition = spawn.transform.position;
            // Non-VR local players are raised 0.7 units above the spawn point.
            spawnPosition.y += 0.7f;
            player = GameObject.Instantiate(NoVRPrefab, spawnPosition, spawn.transform.rotation);
            player.GetComponent<FirstPersonController>().isLocalPlayer = true;
        }


        LocalPlayer = player.AddComponent<playerWrapper>();
        LocalPlayer.construct(player, NetworkManager.S.isVR);

        for (int i = 0; i < members.Count; i++)
        {
            if (members[i] != myID)
            {
                SpawnNetworkPlayer(i);
             }
            else
            {
                objects.Add(null);
            }
        }
        if (NetworkManager.S.GetInLobby())
        {
            P2PManager.S.StartSendingData();
            ChallengeManager.S.Reset();

            // In challenge mode outside the lobby scene, remote players are still spawned, but all
            // their renderers are disabled so they stay invisible.
            if (NetworkManager.S.isChallenge && NetworkManager.S.currScene!=0)
            {
                foreach (playerWrapper otherPlayer in objects)
                {
                    if(otherPlayer != null)
                    {
                        Renderer[] children = otherPlayer.gameObject.GetComponentsInChildren<Renderer>();
                        foreach (Renderer rend in children)
                        {
                            rend.enabled = false;
                        }
                    }
                }
            }
        }
        else
        {
            Debug.Log("Scene reset but was not in a lobby, did not start sending data");
        }
    }

    /// <summary>
    /// Appends to objects, so calls must run in index order for objects[i] to match members[i].
    /// </summary>
    void SpawnNetworkPlayer(int index)
    {
        bool isVR = areVR[index];
        GameObject player;

        if (isVR)
        {
            player = GameObject.Instantiate(VROtherPrefab, spawn.transform.position, spawn.transform.rotation);
        }
        else
        {
            player = GameObject.Instantiate(NoVRPrefab, spawn.transform.position, spawn.transform.rotation);
        }

       

        playerWrapper wrap = player.AddComponent<playerWrapper>();
        wrap.construct(player, isVR, names[index]);

        objects.Add(wrap);
    }

    public string GetMemberName(ulong member)
    {
        if (member == myID)
        {
            return myName;
        }
        for (int i=0; i < members.Count; i++)
        {
            if (member == members[i])
            {
                return names[i];
            }
        }

        return string.Empty;
    }

    public bool GetMemberVR(ulong member)
    {
        if (member == myID)
        {
            return isVR;
        }
        for (int i = 0; i < members.Count; i++)
        {
            if (member == members[i])
            {
                return areVR[i];
            }
        }

        return false;
    }

    public bool GetMemberReady(ulong member)
    {
        if (member == myID)
        {
            return myReady;
        }
        for (int i = 0; i < members.Count; i++)
        {
            if (member == members[i])
            {
                return ready[i];
            }
        }

        return false;
    }

    public playerWrapper GetLocalPlayer()
    {
        return LocalPlayer;
    }

    public playerWrapper GetPlayer(ulong member)
    {
        if (member == myID)
        {
            return LocalPlayer;
        }
        for (int i = 0; i < members.Count; i++)
        {
            if (member == members[i])
            {
                return objects[i];
            }
        }

        return null;
    }

    public int GetMemberCount()
    {
        return members.Count;
    }

}
