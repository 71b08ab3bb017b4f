/*
 * A top-level menu entry that owns a column of child items built from its prefabs. Use expands the
 * column, and a later Use goes to the selected child. Unuse backs out of the child, or collapses
 * the column when no child is active. While the column is expanded Beingused is true, so the
 * parent menu routes navigation here, and Up and Down move the selection with wraparound.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
[RequireComponent(typeof(RectTransform))]
public class TopLevelMenuItem : MonoBehaviour, InteractMenuObject
{
    [Serializable]
    public class Config
    {
        [Tooltip("The objects to load this menu with - They should contain ")]
        public GameObject[] menuPrefabs;
        [Tooltip("The key for the localized text to be displayed for this menu")]
        public string title;
        [Tooltip("The distance used between objects and the container")]
        public float padding;
        [Tooltip("The distance used between objects")]
        public float spacing;
    }

    public Config config;

    public class State
    {
        public List<InteractMenuObject> menuItems;
        public int selection;
        public string title;
        /// <summary>
        /// True while the children are hidden; Beingused reports the inverse.
        /// </summary>
        public bool contracted = true;

        public State(GameObject[] prefabs, RectTransform transform)
        {
            menuItems = new List<InteractMenuObject>();
            foreach (GameObject menuObject in prefabs)
            {
                // Children are parented to this item's RectTransform, so positions set later are
                // relative to it.
                GameObject newMenuObject = GameObject.Instantiate(menuObject, transform);
                var menuItem = newMenuObject.GetComponent<InteractMenuObject>();
                if (menuItem != null)
                {
                    menuItems.Add(menuItem);
                }
            }
            Clear();
        }

        public void Clear()
        {
            selection = 0;
        }
    }

    private State state;
    public bool Beingused() {
        return !state.contracted;
    }

    private void OnDisable()
    {
        myText.color = originalColor;
    }


    private Color originalColor;
    private Text myText;
    public Color highlight = Color.yellow;

    public void Init() { }


    private void Awake()
    {
        myText = GetComponentInChildren<Text>();
        state = new State(config.menuPrefabs, GetComponent<RectTransform>());
        originalColor = myText.color;

        // Each child's Init runs here, before Start, and each child is hidden right after.
        InitAndContract();
    }
    private void Start()
    {
        if (LocalizationManager.instance)
        {
            // Subscribes UpdateContents to language changes and runs it once now.
            LocalizationManager.instance.myEvents.OnChange.AddListener(UpdateContents);
            UpdateContents();
        }
    }

    private void Expand()
    {
        foreach (InteractMenuObject item in state.menuItems)
        {
            item.GetGameObject().SetActive(true);
        }
        state.contracted = false;
    }
    private void Contract()
    {
        foreach (InteractMenuObject item in state.menuItems)
        {
            item.GetGameObject().SetActive(false);
        }
        state.contracted = true;
    }
    private void InitAndContract()
    {
        foreach (InteractMenuObject item in state.menuItems)
        {
            item.Init();
            item.GetGameObject().SetActive(false);
        }
        state.contracted = true;
    }

    public void SetTopLevelWidth(float xpos, float ypos, float xStart, float height)
    {
        RectTransform myRect = GetComponent<RectTransform>();
        myRect.anchoredPosition = new Vector2(xpos, ypos);


        // Children go in a column at x = xStart below this item. With ypos -150, spacing 100 and
        // padding 50, the first child sits at 0 and the next at -100.
        float nextplacement = -ypos - config.spacing - config.padding; //where to place the thing
        for (int i = 0; i < state.menuItems.Count; i++)
        {
            RectTransform curRect = state.menuItems[i].GetGameObject().GetComponent<RectTransform>();
            curRect.anchoredPosition = new Vector2(xStart, nextplacement);
            nextplacement -= config.spacing;
        }
    }

    public void UpdateContents()
    {

    }
    public void Wakeup()
    {
        myText.color = highlight;
    }
    public void Sleep()
    {
        myText.color = originalColor;
        foreach (InteractMenuObject item in state.menuItems)
        {
            item.Sleep();
        }
        // Collapses the column and resets the selection to the first child, so the next Use opens
        // at the top.
        Contract();
        state.Clear();
    }

    public void Use()
    {
        //if hiding, expand with the item currently selected
        if (state.contracted)
        {
            // Expanding only highlights the remembered child, and a second Use acts on it.
            // Selection indexes menuItems directly, so at least one child must exist.
            Expand();
            state.menuItems[state.selection].Wakeup();
        }
        else
        {
            state.menuItems[state.selection].Use();
        }
    }

    /// <summary>
    /// OptionsMenu calls this only while this item reports Beingused, that is, while expanded.
    /// </summary>
    public void Unuse()
    {
        if (state.menuItems[state.selection].Beingused())
        {
            state.menuItems[state.selection].Unuse();
        }
        else
        {
            Sleep();
            // Sleep restored the normal colour, so the highlight is put back to show this entry
            // still has focus.
            myText.color = highlight;
        }
    }

    public void Left()
    {
        // Forwarded even when the child is not in use, which lets sliders change value straight
        // after being highlighted.
        state.menuItems[state.selection].Left();
    }

    public void Right()
    {
        state.menuItems[state.selection].Right();
    }

    public void Up()
    {
        if (state.menuItems[state.selection].Beingused())
        {
            state.menuItems[state.selection].Up();
        }
        else
        {
            // Wraps around: Up from the first child selects the last, and Down from the last
            // selects the first.
            state.menuItems[state.selection].Sleep();
            state.selection--;
            if (state.selection < 0)
            {
                state.selection = state.menuItems.Count - 1;
            }
            state.menuItems[state.selection].Wakeup();
        }
    }

    public void Down()
    {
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

    public GameObject GetGameObject()
    {
        return gameObject;
    }


    public void setWarning(string text, float timeout = 14.0f)
    {

    }

}
