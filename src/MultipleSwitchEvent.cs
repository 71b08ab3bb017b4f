/*
 * Compares switch flags, changed by index through SetTrue and SetFalse, against a combination set
 * by the designer. OnPush fires on every change that leaves the flags matching. OnFail fires once
 * when a matching set is broken.
 */
using UnityEngine;
using UnityEngine.Events;

public class MultipleSwitchEvent : MonoBehaviour
{
    //set by me
    public bool[] switches;
    //set by designer
    public bool[] combination;

    [System.Serializable]
    public class ButtonEvents
    {
        public UnityEvent OnPush;
        public UnityEvent OnFail;
    }
    public ButtonEvents events;

    bool hasBeenTrue = false;

    void Start()
    {
        if (switches.Length != combination.Length)
        {
            Debug.LogWarning("MultipleSwitchEvent on " + this.name + " has more/less switches than combination suggests");
        }
    }

    public void SetTrue(int index)
    {
        switches[index] = true;
        CheckCombination();
    }

    public void SetFalse(int index)
    {
        switches[index] = false;
        CheckCombination();
    }

    private void CheckCombination()
    {
        // Only the first combination.Length switches are compared; any extra switches are ignored.
        for (int i = 0; i < combination.Length; i++)
        {
            if (switches[i] != combination[i])
            {
                // OnFail follows only a previous match, so wrong settings before any success stay
                // silent.
                if (hasBeenTrue)
                {
                    events.OnFail.Invoke();
                    hasBeenTrue = false;
                }

                return; //wrong combination
            }
        }
        //only gets invoked when correct combination
        events.OnPush.Invoke();
        hasBeenTrue = true;
    }
}
