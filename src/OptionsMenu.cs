/*
 * The root options panel. Awake builds an entry from each of config.menuPrefabs under its own
 * RectTransform, wires their buttons and a shared warning box, then hides itself. Each time it is
 * enabled it lays the entries out in a column and shows them; disabling it hides them and resets
 * the selection. Use, Unuse, Left and Right go to the selected entry, or to the warning box when
 * selection is -1; Up and Down step within or between entries. Each action plays its sound through
 * the OptionsSoundManager on the same object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(RectTransform))]
public class OptionsMenu : MonoBehaviour, InteractMenuObject
{
    [Serializable]
    public class Config
    {
        [Tooltip("The objects to load this menu with")]
        public GameObject[] menuPrefabs;
        [Tooltip("The color of the currently selected object")]
        public Color selectionColor = Color.yellow;
        [Tooltip("The width percentage of the screen taken by the top level items (left side)")]
        [Range(0f,1f)]
        public float topLevelWidth = 0.3f;
        public float spacing = 100;
        /// <summary>
        /// Inset from the top-left for the first entry, used for both x and y.
        /// </summary>
        public float padding = 50;
    }

    public Config config;

    /// <summary>
    /// Runtime data for the menu: the entries, their Buttons and the selected index. A selection of
    /// -1 means the warning box has focus, and prevSelection holds where to return.
    /// </summary>
    public class State
    {
        public RectTransform rootRect;
        public List<InteractMenuObject> menuItems;
        public List<Button> menuButtons;
        public int selection;
        public int prevSelection;

        public State(GameObject[] prefabs, RectTransform rootRect)
        {
            menuItems = new List<InteractMenuObject>();
            menuButtons = new List<Button>();
            foreach (GameObject menuObject in prefabs)
            {
                GameObject newMenuObject = GameObject.Instantiate(menuObject, rootRect);
                // Entries are scaled to 80%, and their rotation and z offset are cleared, so they
                // lie flat on the panel.
                newMenuObject.transform.localScale = Vector3.one * 4 / 5;
                newMenuObject.transform.localRotation = Quaternion.identity;
                RectTransform newRect = newMenuObject.GetComponent<RectTransform>();
                Vector3 pos = newRect.anchoredPosition3D;
                pos.z = 0;
                newRect.anchoredPosition3D = pos;
                var menuItem = newMenuObject.GetComponent<InteractMenuObject>();
                // The two lists are filled independently. Button index i is later passed to
                // Setanduse as a menuItems index, so the two match only when every prefab has both
                // components.
                if (menuItem != null)
                {
                    menuItems.Add(menuItem);
                }
                var menuButton = newMenuObject.GetComponent<Button>();
                if (menuButton)
                {
                    menuButtons.Add(menuButton);
                }
            }

            this.rootRect = rootRect;
            Init();
        }

        public void Init()
        {
            // Every entry is put to sleep and hidden, and focus returns to the first entry.
            foreach (InteractMenuObject obj in menuItems)
            {
                obj.Sleep();
                obj.GetGameObject().SetActive(false);
            }
            selection = 0;
            prevSelection = 0;
        }

    }

    private OptionsMenu.State state;

    public GameObject warningBoxPrefab;
    private WarningBox warningBox;

    private OptionsSoundManager osm;
    public void Init() { }

    [System.Serializable]
    public class Events
    {
        public UnityEvent WarningConfirm;
        public UnityEvent WarningCancel;
    }

    [HideInInspector]
    public Events warningBoxEvents;

    private void Awake()
    {
        osm = GetComponent<OptionsSoundManager>();
        state = new State(config.menuPrefabs, GetComponent<RectTransform>());

        for (int i = 0; i < state.menuButtons.Count; i++)
        {
            var button = state.menuButtons[i];
            if (button != null)
            {
                ButtonEvent be;
                // Copied on each pass so each listener keeps its own index instead of sharing the
                // loop variable.
                int index = i;
                be = button.GetComponentInChildren<ButtonEvent>(true);
                // Buttons with no listeners set in the inspector select their entry and use it on
                // click.
                if (button.onClick.GetPersistentEventCount() == 0)
                {
                    button.onClick.AddListener(() => { Setanduse(index); });
                    if (be)
                    {
                        be.events.OnPush.AddListener(() => { Setanduse(index); });
                    }
                }
                else
                {
                    // Buttons with inspector listeners only move the selection; the captured false
                    // stops Setanduse from calling Use.
                    bool used = false;
                    button.onClick.AddListener(() => { Setanduse(index, used); });
                    if (be)
                    {
                        be.events.OnPush.AddListener(() => { Setanduse(index, used); });
                    }
                }
            }
        }


        // The warning box is a child of this panel. Each of its buttons fires the handlers through
        // onClick and, when present, through ButtonEvent pushes.
        GameObject warningBoxObject = Instantiate(warningBoxPrefab, transform);
        warningBox = warningBoxObject.GetComponent<WarningBox>();
        ButtonEvent boxButtonEvent;
        boxButtonEvent = warningBox.okButton.gameObject.GetComponentInChildren<ButtonEvent>();
        if (boxButtonEvent)
        {
            boxButtonEvent.events.OnPush.AddListener(WarningOK);
        }
        warningBox.okButton.onClick.AddListener(WarningOK);

        boxButtonEvent = warningBox.cancelButton.gameObject.GetComponentInChildren<ButtonEvent>();
        if (boxButtonEvent)
        {
            boxButtonEvent.events.OnPush.AddListener(WarningCancel);
        }
        warningBox.cancelButton.onClick.AddListener(WarningCancel);
        warningBoxObject.transform.localScale = Vector3.one;
        warningBoxObject.transform.localRotation = Quaternion.identity;
        RectTransform boxRect = warningBoxObject.GetComponent<RectTransform>();
        Vector3 pos = boxRect.anchoredPosition3D;
        pos.z = 0;
        boxRect.anchoredPosition3D = pos;
        warningBoxObject.SetActive(false);

        // The panel starts hidden; from then on Show and Hide run from OnEnable and OnDisable.
        gameObject.SetActive(false);
    }
    private void OnEnable()
    {
        Show();
    }
    private void OnDisable()
    {
        Hide();
    }

    private void Show()
    {
        int i = 0;
        CanvasScaler cv = GetComponentInParent<CanvasScaler>();
        float resx = cv.referenceResolution.x;
        float resy = cv.referenceResolution.y;
        foreach (InteractMenuObject obj in state.menuItems)
        {
            // Entry i sits at (padding, -(i * spacing) - padding), so padding 50 and spacing 100
            // put the entries at y -50, -150 and -250. xStart is the reference width times
            // topLevelWidth, for example 1920 * 0.3 = 576.
            obj.SetTopLevelWidth(config.padding, -(i * config.spacing) - config.padding, resx * config.topLevelWidth, resy);
            i++;
            obj.GetGameObject().SetActive(true);
        }
        warningBox.SetTopLevelWidth(0f, 0f, 0f, 0f);
        warningBox.GetGameObject().SetActive(false);
        // Plays the use sound as the panel opens; Hide plays the unuse sound as it closes.
        osm.PlayUse();
    }

    private void Hide()
    {
        osm.PlayUnuse();
        warningBox.Sleep();
        warningBox.GetGameObject().SetActive(false);
        // Resetting State here means reopening starts on the first entry with every entry asleep.
        state.Init();
    }

    public void Wakeup()
    {
    }

    public void Sleep()
    {
    }

    public void Use()
    {
        if (state.selection >= 0 && state.selection < state.menuItems.Count)
        {
            if (state.menuItems[state.selection] != null)
            {
                state.menuItems[state.selection].Use();
                osm.PlayUse();
            }
        }
        else if (state.selection == -1)
        {
            warningBox.Use();
            osm.PlayUse();
        }

    }

    /// <summary>
    /// Moves focus from the current entry to toSet and uses it unless toUse is false. Passing -1
    /// gives the warning box focus: the current selection is saved and every warning listener is
    /// removed, so callers must add WarningConfirm and WarningCancel listeners after this call.
    /// </summary>
    public void Setanduse(int toSet, bool toUse = true)
    {
        //ultra extra sanity check here
        if (toSet >= 0 && toSet < state.menuItems.Count)
        {
            // While the warning box holds focus, clicks on entries are ignored.
            if (state.selection < 0) { return; }
            if (state.menuItems[state.selection] != null)
            {
                state.menuItems[state.selection].Sleep();
            }
            state.selection = toSet;
            if (state.menuItems[state.selection] != null)
            {
                state.menuItems[state.selection].Wakeup();
                if (toUse)
                {
                    state.menuItems[state.selection].Use();
                }
            }
        }
        else if (toSet == -1)
        {
            state.prevSelection = state.selection;
            state.selection = -1;
            warningBox.Wakeup();
            warningBoxEvents.WarningCancel.RemoveAllListeners();
            warningBoxEvents.WarningConfirm.RemoveAllListeners();
        }
    }

    public void Unuse()
    {
        if (state.selection >= 0 && state.selection < state.menuItems.Count)
        {
            if (state.menuItems[state.selection].Beingused())
            {
                state.menuItems[state.selection].Unuse();
                osm.PlayUnuse();
            }
            else if (NetworkManager.instance.isVR)
            {
                // In VR, backing out of an idle entry closes the whole panel, which runs Hide
                // through OnDisable.
                osm.PlayUnuse();
                gameObject.SetActive(false);
            }
        }
        else if (state.selection == -1)
        {
            warningBox.Unuse();
            osm.PlayUnuse();
        }


    }

    public void Left()
    {
        if (state.selection >= 0 && state.selection < state.menuItems.Count)
        {
            // Left and Right reach an entry only while it reports being in use, such as an
            // expanded TopLevelMenuItem.
            if (state.menuItems[state.selection].Beingused())
            {
                state.menuItems[state.selection].Left();
                osm.PlayLeft();
            }
        }
        else if (state.selection == -1)
        {
            warningBox.Left();
            osm.PlayLeft();
        }
    }

    public void Right()
    {
        if (state.selection >= 0 && state.selection < state.menuItems.Count)
        {
            if (state.menuItems[state.selection].Beingused())
            {
                state.menuItems[state.selection].Right();
                osm.PlayRight();
            }
        }
        else if (state.selection == -1)
        {
            warningBox.Right();
            osm.PlayRight();
        }
    }

    public void Up()
    {
        // Ignored while the warning box has focus (selection -1).
        if (state.selection >= 0 && state.selection < state.menuItems.Count)
        {
            // The sound plays in either branch. When the entry is in use the step goes inside it;
            // otherwise focus moves with wraparound, so Up from entry 0 of 4 selects entry 3.
            osm.PlayUp();
            if (state.menuItems[state.selection].Beingused())
            {
                state.menuItems[state.selection].Up();
            }
            else
            {
                state.menuItems[state.selection].Sleep();
                state.selection--;
                if (state.selection < 0)
                {
                    state.selection = state.menuItems.Count - 1;
                }
                state.menuItems[state.selection].Wakeup();
            }
        }
    }

    public void Down()
    {
        if (state.selection >= 0 && state.selection < state.menuItems.Count)
        {
            // Mirrors Up, wrapping from the last entry back to 0.
            osm.PlayDown();
            if (state.menuItems[state.selection].Beingused())
            {
                state.menuItems[state.selection].Down();
            }
            else
            {
                state.menuItems[state.selection].Sleep();
                state.selection++;
                if (state.selection >= state.menuItems.Count)
                {
                    state.selection = 0;
                }
                state.menuItems[state.selection].Wakeup();
            }
        }
    }

    /// <summary>
    /// Reports the panel as in use whenever its GameObject is active.
    /// </summary>
    public bool Beingused()
    {
        return gameObject.activeSelf;
    }

    

    public GameObject GetGameObject()
    {
        return gameObject;
    }

    public void SetTopLevelWidth(float xpos, float ypos, float xStart, float height)
    {
    }

    /// <summary>
    /// Focus goes back and the box closes before the callbacks run, so a listener that opens another
    /// warning gets a correct prevSelection and keeps its box open.
    /// </summary>
    public void WarningCancel()
    {
        state.selection = state.prevSelection;
        warningBox.Sleep();
        warningBoxEvents.WarningCancel.Invoke();
    }

    /// <summary>
    /// Same order as WarningCancel, but runs the confirm listeners.
    /// </summary>
    public void WarningOK()
    {
        state.selection = state.prevSelection;
        warningBox.Sleep();
        warningBoxEvents.WarningConfirm.Invoke();
    }

}
