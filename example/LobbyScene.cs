// The engine's part of the first scene: the objects the Unity scene would hold (the manager prefabs behind
// netManagerCreator and LocalManagerCreator, the lobby menus, RoomSelector), built from the game's own classes.
using UnityEngine;
using UnityEngine.UI;

public static class LobbyScene
{
    /// <summary>
    /// Install fills these prefab fields and Build reads NetManagerPrefab and LocalizationPrefab,
    /// so Install must run before scene 0 is built.
    /// </summary>
    public static GameObject NetManagerPrefab, LocalizationPrefab, NoVRPrefab, VRLocalPrefab, VROtherPrefab;

    /// <summary>
    /// SetParent with worldPositionStays false keeps the child's local position, rotation and scale
    /// as they are, so a new child sits at its parent's origin.
    /// </summary>
    public static GameObject Prefab(string name, GameObject parent = null)
    {
        GameObject go = EngineHost.CreatePrefab(name);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        return go;
    }

    static TextMesh Label(GameObject parent, string name)
    {
        return Prefab(name, parent).AddComponent<TextMesh>();
    }

    /// <summary>
    /// Avatar template. With vr false the local flag is not read: the desktop body gets a
    /// CharacterController and a camera whose Hand child gives FirstPersonController its hold
    /// point.
    /// </summary>
    static GameObject Player(string name, bool vr, bool local)
    {
        GameObject root = Prefab(name);
        root.AddComponent<AudioSource>();
        if (vr)
        {
            GameObject head = Prefab("Head", root);
            head.AddComponent<headFinder>();
            // Only the local VR head gets a Camera and the MainCamera tag, so VROtherPlayer adds
            // no second main camera when it is spawned.
            if (local) { head.AddComponent<Camera>(); head.tag = "MainCamera"; }
            Prefab("LeftHand", root).AddComponent<handFinder>().isLeft = true;
            Prefab("RightHand", root).AddComponent<handFinder>();
        }
        else
        {
            root.AddComponent<CharacterController>();
            root.AddComponent<FirstPersonController>();
            GameObject cam = Prefab("Camera", root);
            cam.AddComponent<Camera>();
            cam.tag = "MainCamera";
            Prefab("Hand", cam).AddComponent<handFinder>();
        }
        // Each avatar, VR or desktop, ends with a Name child carrying playerName and a TextMesh.
        GameObject label = Prefab("Name", root);
        label.AddComponent<playerName>();
        label.AddComponent<TextMesh>();
        return root;
    }

    /// <summary>Makes the prefabs once and registers the scene builder; scene 0 gets the lobby.</summary>
    public static void Install()
    {
        // The player prefabs are made first because PlayerManager's fields below point at them.
        NoVRPrefab = Player("NoVRPlayer", false, true);
        VRLocalPrefab = Player("VRPlayer", true, true);
        VROtherPrefab = Player("VROtherPlayer", true, false);

        NetManagerPrefab = Prefab("NetworkManager");
        NetworkManager net = NetManagerPrefab.AddComponent<NetworkManager>();
        // Each list holds five IDs, as many as SceneNames has entries. The desktop and VR lists
        // differ from the third ID on.
        net.dlcIDsNoVR = new uint[] { 0, 0, 1001, 1002, 1003 };
        net.dlcIDsVR = new uint[] { 0, 0, 2001, 2002, 2003 };
        NetManagerPrefab.AddComponent<P2PManager>();
        PlayerManager players = NetManagerPrefab.AddComponent<PlayerManager>();
        players.NoVRPrefab = NoVRPrefab;
        players.VRLocalPrefab = VRLocalPrefab;
        players.VROtherPrefab = VROtherPrefab;
        // These managers are children of NetManagerPrefab, so they come along with every copy made
        // from it.
        Prefab("ChallengeManager", NetManagerPrefab).AddComponent<ChallengeManager>();
        Prefab("AchievementManager", NetManagerPrefab).AddComponent<AchievementManager>();

        LocalizationPrefab = Prefab("LocalizationManager");
        LocalizationManager loc = LocalizationPrefab.AddComponent<LocalizationManager>();
        loc.defaultLang = "EN.json";
        GameObject buttons = Prefab("LanguageButtons", LocalizationPrefab);
        LanguageController lang = buttons.AddComponent<LanguageController>();
        // LangNames and LangCodes are matched by index, so "Deutsch" loads "DE.json". defaultLang
        // above is the first code.
        lang.LangNames = new[] { "English", "Deutsch" };
        lang.LangCodes = new[] { "EN.json", "DE.json" };
        loc.buttons = buttons;

        EngineHost.SceneNames = new[] { "Lobby", "Tutorial", "Room1", "Room2", "Room3" };
        // Only index 0 builds anything here. The other scene indices get no objects from this
        // builder.
        EngineHost.SceneBuilder = index => { if (index == 0) Build(); };
    }

    /// <summary>A scene object whose fields are set before it wakes, as the scene file would.</summary>
    public static T Spawn<T>(string name, System.Action<T> setup) where T : Component
    {
        // The object starts inactive, so Unity delays Awake and OnEnable of the new component
        // until SetActive(true). By then setup has filled its fields.
        GameObject go = new GameObject(name);
        go.SetActive(false);
        T c = go.AddComponent<T>();
        setup(c);
        go.SetActive(true);
        return c;
    }

    static void Build()
    {
        Spawn<netManagerCreator>("NetManagerCreator", c => c.netManagerPrefab = NetManagerPrefab);
        // LocalManagerCreator receives LocalizationPrefab through its field named
        // netManagerPrefab.
        Spawn<LocalManagerCreator>("LocalManagerCreator", c => c.netManagerPrefab = LocalizationPrefab);
        new GameObject("VoiceChat").AddComponent<voiceChat>();

        // ServerRow is a template handed to LobbyListController as ServerPrefab. Its labels are
        // the children Name and Members, wired into ServerView's fields.
        GameObject row = Prefab("ServerRow");
        ServerView server = row.AddComponent<ServerView>();
        server.nameMesh = Label(row, "Name");
        server.memberCountMesh = Label(row, "Members");
        GameObject list = Prefab("LobbyList");
        list.AddComponent<LobbyListController>().ServerPrefab = row;

        // MemberRow only gets children named Name and Ready; no field of MemberView is set here.
        GameObject member = Prefab("MemberRow");
        member.AddComponent<MemberView>();
        Label(member, "Name");
        Label(member, "Ready");
        GameObject inLobby = Prefab("InLobby");
        inLobby.AddComponent<InLobbyController>().LobbyMemberPrefab = member;

        // The menu is spawned after list and inLobby exist, since its setup stores both.
        Spawn<LobbyUIController>("LobbyMenu", ui => { ui.ServerLobbyPrefab = list; ui.InLobbyPrefab = inLobby; });

        Spawn<RoomSelector>("RoomSelector", selector =>
        {
            // RoomDescriptions, RoomIDs and RoomDetails each have three entries, matched by index.
            // RoomIDs 2, 3 and 4 are the positions of Room1, Room2 and Room3 in SceneNames.
            selector.RoomDescriptions = new[] { "Lobby.Room1", "Lobby.Room2", "Lobby.Room3" };
            selector.RoomIDs = new[] { 2, 3, 4 };
            selector.RoomMenu = new GameObject("RoomMenu");
            selector.BackButton = new GameObject("BackButton");
            selector.RoomDetails = new GameObject[3];
            for (int i = 0; i < 3; i++) selector.RoomDetails[i] = new GameObject("RoomDetails" + i);
            selector.roomDescription = new GameObject("RoomDescription").AddComponent<Text>();
        });
    }
}
