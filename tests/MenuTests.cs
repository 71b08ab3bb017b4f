/*
 * Builds an options menu in code from labelled entry prefabs, a nested group, a warning box with
 * OK and Cancel buttons, and one sound prefab per navigation action. The tests drive it through
 * Up, Down, Use, Unuse, Right and button clicks. They check label colours, which entries are
 * active, which sounds play, and the resulting lobby or quit state. MenuRig assembles the pieces
 * in the form the menu reads from its config, and OpenMenu shows a menu holding a group (a motion
 * blur toggle and an FPS slider) plus Leave and Exit. The last test builds a desktop sub-menu tree
 * under a local player instead and drives it with keys.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

/// <summary>Builds menus the way the scene's prefabs hold them.</summary>
static class MenuRig
{
    /// <summary>
    /// The tests read menu state from this label, through its colour for selection and its text for
    /// values.
    /// </summary>
    public static Text Label(GameObject parent) => LobbyScene.Prefab("Label", parent).AddComponent<Text>();

    /// <summary>An entry prefab with a label (and a Button with a ButtonEvent for top-level entries).</summary>
    public static GameObject Entry<T>(string name, bool topLevel = false, Action<T> setup = null) where T : Component
    {
        GameObject p = LobbyScene.Prefab(name);
        p.AddComponent<RectTransform>();
        Text label = Label(p);
        // Only top-level entries get a Button and a ButtonEvent; sendClick on that ButtonEvent
        // selects and uses the entry in one step.
        if (topLevel) { p.AddComponent<Button>(); p.AddComponent<ButtonEvent>(); }
        T c = p.AddComponent<T>();
        // An OptionsSlider shows both its name and its value in the one label.
        if (c is OptionsSlider s) s.nameText = s.valueText = label;
        setup?.Invoke(c);
        return p;
    }

    /// <summary>
    /// A group entry lists its options as prefabs with spacing 100; they become active only while
    /// the group is in use.
    /// </summary>
    public static GameObject Group(params GameObject[] options) =>
        Entry<TopLevelMenuItem>("Group", false, g => { g.config.menuPrefabs = options; g.config.spacing = 100; });

    public static void Sounds(GameObject go)
    {
        GameObject Sound(string n)
        {
            GameObject p = LobbyScene.Prefab(n + "Sound");
            // Each sound prefab carries one clip of one second at 44100 Hz, mono, named after its
            // action, which is the name Playing looks for.
            p.AddComponent<DigitSoundManager>().SoundsToChoose = new[] { AudioClip.Create(n, 44100, 1, 44100, false) };
            return p;
        }
        OptionsSoundManager osm = go.AddComponent<OptionsSoundManager>();
        osm.LeftPrefab = Sound("Left"); osm.RightPrefab = Sound("Right"); osm.UpPrefab = Sound("Up");
        osm.DownPrefab = Sound("Down"); osm.UsePrefab = Sound("Use"); osm.UnusePrefab = Sound("Unuse");
    }

    /// <summary>
    /// Returns true when any sound manager's AudioSource holds a clip with that name and is
    /// playing; a source without a clip gives null and does not match.
    /// </summary>
    public static bool Playing(string sound) => UnityEngine.Object.FindObjectsOfType<DigitSoundManager>()
        .Any(d => d.GetComponent<AudioSource>().clip?.name == sound && d.GetComponent<AudioSource>().isPlaying);

    /// <summary>The options menu (hidden, as it wakes) on a canvas.</summary>
    public static OptionsMenu Build(params GameObject[] entries)
    {
        // The warning box gives OK and Cancel each a ButtonEvent and a label, so either button can
        // be clicked or navigated to like a menu entry.
        GameObject box = LobbyScene.Prefab("WarningBox");
        box.AddComponent<RectTransform>();
        WarningBox wb = box.AddComponent<WarningBox>();
        foreach (string n in new[] { "OK", "Cancel" })
        {
            GameObject b = LobbyScene.Prefab(n, box);
            b.AddComponent<ButtonEvent>();
            Label(b);
            if (n == "OK") wb.okButton = b.AddComponent<Button>(); else wb.cancelButton = b.AddComponent<Button>();
        }
        GameObject canvas = new GameObject("Canvas");
        canvas.AddComponent<CanvasScaler>();
        return LobbyScene.Spawn<OptionsMenu>("OptionsMenu", m =>
        {
            m.transform.SetParent(canvas.transform, false);
            Sounds(m.gameObject);
            m.config.menuPrefabs = entries;
            m.warningBoxPrefab = box;
        });
    }
}

public class MenuTests : GameTest
{
    static Text LabelOf(Component c) => c.GetComponentInChildren<Text>();

    /// <summary>
    /// Showing the menu and running frames lets it create its entries, which are then found among
    /// the menu's children rather than taken from the prefabs.
    /// </summary>
    static (OptionsMenu menu, TopLevelMenuItem group, LeaveButton leave, ExitButton exit) OpenMenu()
    {
        GameObject blur = MenuRig.Entry<MotionBlurButton>("MotionBlur"), fps = MenuRig.Entry<FPSSlider>("FPS", false, s => s.maxValue = 3);
        OptionsMenu menu = MenuRig.Build(MenuRig.Group(blur, fps), MenuRig.Entry<LeaveButton>("Leave", true), MenuRig.Entry<ExitButton>("Exit", true));
        menu.gameObject.SetActive(true);
        Frames();
        return (menu, menu.GetComponentInChildren<TopLevelMenuItem>(), menu.GetComponentInChildren<LeaveButton>(), menu.GetComponentInChildren<ExitButton>());
    }

    [Fact]
    public void MenuNavigatesGroupsAndLeavesThroughTheWarningBox()
    {
        StartLobby();
        JoinRemoteLobby();
        Assert.True(Net.GetInLobby());
        var (menu, group, leave, exit) = OpenMenu();
        Assert.True(group.gameObject.activeSelf && leave.gameObject.activeSelf && exit.gameObject.activeSelf);
        Assert.True(MenuRig.Playing("Use"));

        // Selection wraps: Up from the first entry lands on Exit, which turns yellow while the
        // others stay white.
        menu.Up(); // wraps to the last entry
        Assert.Equal(Color.yellow, LabelOf(exit).color);
        Assert.True(MenuRig.Playing("Up"));
        menu.Down();
        Assert.Equal(Color.yellow, LabelOf(group).color);
        Assert.Equal(Color.white, LabelOf(exit).color);

        // Use on a group opens it on its first option. A second Use toggles motion blur off,
        // writing 0 to the motionBlur PlayerPrefs key and changing the label.
        menu.Use(); // opens the group on its first option
        MotionBlurButton blur = group.GetComponentInChildren<MotionBlurButton>();
        Assert.True(blur.gameObject.activeSelf);
        menu.Use();
        Assert.Equal("Motion Blur OFF", LabelOf(blur).text);
        Assert.Equal(0, PlayerPrefs.GetInt("motionBlur"));
        menu.Unuse(); // closes the group, which stays selected
        Assert.False(group.Beingused());
        Assert.False(blur.gameObject.activeSelf);

        // Down from the group selects Leave, and using it opens the warning box instead of
        // leaving; Right moves the focus to Cancel.
        menu.Down();
        menu.Use(); // Leave asks first
        WarningBox box = menu.GetComponentInChildren<WarningBox>();
        Assert.True(box.Beingused());
        menu.Right();
        menu.Use(); // Cancel
        Assert.False(box.Beingused());
        Assert.True(Net.GetInLobby());

        leave.GetComponent<ButtonEvent>().sendClick(); // a laser click selects and uses it
        Assert.True(box.Beingused());
        box.okButton.GetComponent<ButtonEvent>().sendClick();
        Assert.False(box.Beingused());
        Assert.False(Net.GetInLobby());
        AssertNoErrors();
    }

    /// <summary>
    /// Exit is the last entry, so Up from the first entry reaches it, and using it opens the
    /// warning box.
    /// </summary>
    [Fact]
    public void ExitAsksAndQuitsOnlyOnConfirm()
    {
        StartLobby();
        var (menu, group, _, exit) = OpenMenu();
        menu.Up();
        menu.Use();
        WarningBox box = menu.GetComponentInChildren<WarningBox>();
        Assert.True(box.Beingused());
        menu.Down(); // the warning box ignores up and down and keeps the focus
        menu.Setanduse(0); // and clicks on other entries
        Assert.False(group.Beingused());
        menu.Unuse(); // back is Cancel
        Assert.False(box.Beingused());
        Assert.False(EngineHost.QuitRequested);

        menu.Use();
        // Listeners that call Setanduse(-1) on cancel or confirm reopen the box at once; whatever
        // the box does then, no quit is requested.
        menu.warningBoxEvents.WarningCancel.AddListener(() => menu.Setanduse(-1)); // a cancel that asks again
        menu.Unuse();
        Assert.True(box.Beingused());
        menu.warningBoxEvents.WarningConfirm.AddListener(() => menu.Setanduse(-1)); // and an OK that does
        menu.Use();
        Assert.True(box.Beingused());
        menu.Unuse();
        Assert.False(box.Beingused());
        Assert.False(EngineHost.QuitRequested);

        // With the box opened afresh, the second Use confirms on OK and requests quit.
        menu.Use();
        menu.Use(); // OK
        Assert.True(EngineHost.QuitRequested);
        AssertNoErrors();
    }

    /// <summary>
    /// On desktop, Unuse outside a group keeps the menu open; once Net.isVR is set, the same call
    /// hides the menu and plays the Unuse sound.
    /// </summary>
    [Fact]
    public void DesktopMenuBackOutsideAGroupKeepsItOpenButVRClosesIt()
    {
        StartLobby();
        var (menu, _, _, _) = OpenMenu();
        menu.Unuse();
        Assert.True(menu.gameObject.activeSelf);
        Net.isVR = true;
        menu.Unuse();
        Assert.False(menu.gameObject.activeSelf);
        Assert.True(MenuRig.Playing("Unuse"));
        AssertNoErrors();
    }

    [Fact]
    public void DesktopPlayerOpensTheSubMenuTreeWithEscapeAndDrivesItWithKeys()
    {
        StartLobby();
        JoinRemoteLobby();
        Assert.True(Net.GetInLobby());
        Spawn<OptionsManager>("Options", o => { o.masterMixer = new AudioMixer(); o.musicMixer = new AudioMixer(); o.voiceMixer = new AudioMixer(); });
        OptionsMenuController ctrl = null;
        // Each choice is a named object with a Text child, whose colour shows selection in the
        // assertions below.
        OptionsChoice Choice(GameObject parent, string name, Action<OptionsChoice> setup)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            new GameObject("Label").AddComponent<Text>().transform.SetParent(go.transform, false);
            OptionsChoice c = go.AddComponent<OptionsChoice>();
            setup(c);
            return c;
        }
        Slider NewSlider(float value, Action<Slider> onChange)
        {
            Slider s = new GameObject("Slider").AddComponent<Slider>();
            s.maxValue = 10; s.wholeNumbers = true; s.value = value;
            // The callback reads ctrl only when the value changes, so it may refer to the
            // controller that is assigned after the whole tree is built.
            s.onValueChanged.AddPersistentListener(_ => onChange(s));
            return s;
        }
        GameObject root = null;
        OptionsChoice volume = null, leave = null;
        FirstPersonController player = Spawn<FirstPersonController>("Player", p =>
        {
            p.isLocalPlayer = true;
            root = new GameObject("DesktopMenu");
            root.SetActive(false);
            root.transform.SetParent(p.transform, false);
            OptionsSubMenu graphics = new GameObject("Graphics").AddComponent<OptionsSubMenu>();
            graphics.transform.SetParent(root.transform, false);
            OptionsChoice quality = Choice(root, "Quality", c => { c.isSlider = true; c.slider = NewSlider(1, s => ctrl.OnQualityChange(s)); });
            graphics.myChoices = new[] { quality };
            volume = Choice(root, "Volume", c => { c.isSlider = true; c.slider = NewSlider(10, s => ctrl.OnMasterChange(s)); });
            OptionsChoice sub = Choice(root, "Graphics", c => { c.isSubMenu = true; c.subMenu = graphics; });
            leave = Choice(root, "Leave", c =>
            {
                c.isButton = true;
                c.button = new GameObject("LeaveButton").AddComponent<Button>();
                c.button.onClick.AddPersistentListener(() => ctrl.OnLeaveButton());
            });
            // The root's own OptionsSubMenu is the head listing the top-level choices; Graphics is
            // a nested sub-menu holding only the quality slider.
            OptionsSubMenu head = root.AddComponent<OptionsSubMenu>();
            head.isHead = true;
            head.myChoices = new[] { volume, sub, leave };
            MenuRig.Sounds(root);
            ctrl = root.AddComponent<OptionsMenuController>();
        });
        Frames();
        Press(KeyCode.Escape);
        Assert.True(root.activeSelf && MenuRig.Playing("Use"));
        // Escape opens the menu with the first choice, volume, marked green.
        Assert.Equal(Color.green, LabelOf(volume).color);
        // Ten frames of vertical input while the menu is open must leave the player at the origin.
        Input.SetAxis("Vertical", 1f);
        Frames(10); // the player waits while the menu is open
        Input.SetAxis("Vertical", 0f);
        Assert.Equal(Vector3.zero, player.transform.position);

        // Left lowers the volume slider from 10 to 9 out of 10, which OptionsManager reports as
        // 90.
        Press(KeyCode.LeftArrow); // 9 of 10 steps
        Assert.Equal(90f, OptionsManager.instance.getMaster(), 3);
        Press(KeyCode.DownArrow);
        Press(KeyCode.Return); // into Graphics
        // Right raises the quality slider from 1 to 2, and the quality level follows that value.
        Press(KeyCode.RightArrow);
        Assert.Equal(2, QualitySettings.GetQualityLevel());
        Press(KeyCode.Escape); // out of Graphics: the menu stays
        Assert.True(root.activeSelf);
        Press(KeyCode.RightArrow); // Graphics is no slider
        Assert.Equal(2, QualitySettings.GetQualityLevel());
        // Escape first steps back out of a sub-menu and closes the menu only from the head.
        Press(KeyCode.Escape); // nothing left to step back from
        Assert.False(root.activeSelf);

        Press(KeyCode.Escape);
        // Selecting Leave by a click marks it green; Return then presses its button, which leaves
        // the lobby.
        ctrl.setandUseSelection(leave); // a click on the entry
        Assert.Equal(Color.green, LabelOf(leave).color);
        Press(KeyCode.Return);
        Assert.False(Net.GetInLobby());
        AssertNoErrors();
    }
}
