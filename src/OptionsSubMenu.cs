using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A node in a menu tree; only the head wakes itself, child menus are woken by their parent when
/// chosen, and input keys go to the deepest awake child first.
/// </summary>
public class OptionsSubMenu : MonoBehaviour
{
    //Whether this is the head menu (parent)
    public bool isHead;
    //Path of options
    public OptionsChoice[] myChoices;
    //Which option to select.
    public int selection;
    private int selectionMax;
    private Color selectionOriginalColor;
    //Text version of myChoices for easier use
    private List<OptionsChoice> textChoices = new List<OptionsChoice>();
    public Color selectionColor = Color.green;
    private List<Text> myHighlights = new List<Text>();
    //The submenu that gets to do the processing first, as it is the most deep in the tree
    private OptionsSubMenu passDown;
    //Whether this menu is currently open or not
    private bool awake;

    private void OnEnable()
    {
        if (isHead)
        {
            //Wake-up all submenus
            wakeUp();
        }
    }
    private void OnDisable()
    {
        sleep();
    }

    /// <summary>
    /// Rebuilds the choice lists from scratch, so choices hidden since the last open drop out and
    /// the selection always restarts at the top.
    /// </summary>
    private  void wakeUp()
    {
        //Reset selection criteria
        selectionMax = 0;
        selection = 0;
        myHighlights.Clear();
        textChoices.Clear();
        //Start accepting input
        awake = true;
        //Wake up submenus
        foreach(OptionsChoice choice in myChoices)
        {
            choice.wakeUp();
            //Swap to active choice list upon wakeUp
            if(choice.gameObject.activeSelf)
            {
                myHighlights.Add(choice.GetComponentInChildren<Text>());
                textChoices.Add(choice);
            }
        }        
        //Update highlight criteria
        selectionMax = myHighlights.Count - 1;
        if (myHighlights.Count > 0)
        {
            // The colour is saved before tinting so the same entry can be restored when the
            // selection moves or the menu sleeps.
            selectionOriginalColor = myHighlights[selection].color;

            myHighlights[selection].color = selectionColor;
        }
    }
    //Disable input when menu is closed
    private void sleep()
    {
        // Restores the tint on the current entry so reopening does not save the highlight colour
        // as the original.
        if (myHighlights.Count > 0)
        {
            myHighlights[selection].color = selectionOriginalColor;
        }
        awake = false;
        // Clearing passDown makes a reopened menu take input itself instead of forwarding to a
        // stale child.
        passDown = null;
        foreach (OptionsChoice choice in myChoices)
        {
            choice.sleep();
        }
    }

    public void rightSelection()
    {
        if (!awake)
        {
            return;
        }
        //If this submenu has priority, give key to them
        if (passDown)
        {
            passDown.rightSelection();
            return;
        }
        OptionsChoice currentSelection = textChoices[selection];

        if (currentSelection.isSlider)
        {
            currentSelection.sliderRight();
        }
    }

    public void leftSelection()
    {
        if (!awake)
        {
            return;
        }
        //If this submenu has priority, give key to them
        if (passDown)
        {
            passDown.leftSelection();
            return;
        }
        OptionsChoice currentSelection = textChoices[selection];

        if (currentSelection.isSlider)
        {
            currentSelection.sliderLeft();
        }
    }

    public void upSelection()
    {
        if (!awake)
        {
            return;
        }
        //If this submenu has priority, give key to them
        if (passDown)
        {
            passDown.upSelection();
            return;
        }
        //Update highlight
        myHighlights[selection].color = selectionOriginalColor;
        //Update item selection
        if (selection == 0)
        {
            selection = selectionMax;
        }
        else
        {
            selection--;
        }
        //Update highlight
        selectionOriginalColor = myHighlights[selection].color;
        myHighlights[selection].color = selectionColor;
    }

    public void downSelection()
    {
        if (!awake)
        {
            return;
        }
        //If this submenu has priority, give key to them
        if (passDown)
        {
            passDown.downSelection();
            return;
        }
        //Update highlight
        myHighlights[selection].color = selectionOriginalColor;
        //Update item selection
        if (selection == selectionMax)
        {
            selection = 0;
        }
        else
        {
            selection++;
        }
        //Update highlight
        selectionOriginalColor = myHighlights[selection].color;
        myHighlights[selection].color = selectionColor;
    }

    public void useSelection()
    {
        if (!awake)
        {
            return;
        }
        //If this submenu has priority, give key to them
        if (passDown)
        {
            passDown.useSelection();
            return;
        }
        OptionsChoice currentSelection = textChoices[selection];

        //Option is a submenu, grant that submenu control
        if (currentSelection.isSubMenu)
        {
            passDown = currentSelection.getSubMenu();
            passDown.wakeUp();
        }
        //Option is a button, perform button event
        else if (currentSelection.isButton)
        {
            currentSelection.pressButton();
        }
    }


    /// <summary>
    /// Returns true when a child menu closed itself on this call; the head never sleeps here and
    /// returns false.
    /// </summary>
    public bool unUseSelection()
    {
        if (!awake)
        {
            return false;
        }
        //If this submenu has priority, give key to them
        if (passDown)
        {
            //child submenus say true and attempt to unuse.
            bool result = passDown.unUseSelection();
            // A child that went to sleep hands control back to this menu.
            if(!passDown.awake)
            {
                passDown = null;
            }
            //returns whether this submenu is done
            return result;
        }

        //No longer accepting input, sleep this menu
        if (!isHead)
        {
            sleep();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Jumps straight to a given choice, closing every open child first; toUse must be in the
    /// active list, otherwise IndexOf gives -1.
    /// </summary>
    public void setandUseSelection(OptionsChoice toUse)
    {
        if(passDown)
        {
            // Each call closes only the deepest level, so this repeats until the whole child chain
            // is asleep.
            while(passDown.awake)
            {
                passDown.unUseSelection();
            }
            passDown = null;
        }
        myHighlights[selection].color = selectionOriginalColor;
        selection = textChoices.IndexOf(toUse);
        selectionOriginalColor = myHighlights[selection].color;
        myHighlights[selection].color = selectionColor;
        if (toUse.isSubMenu)
        {
            passDown = toUse.getSubMenu();
            passDown.wakeUp();
        }      
    }
}
