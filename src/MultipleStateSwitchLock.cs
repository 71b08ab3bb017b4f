/*
 * A switch with numberOfStates positions that either wraps around or stops at the ends. After
 * every change it reports whether the current state equals correctState, through OnCorrect or
 * OnFalse.
 */
using UnityEngine;
using UnityEngine.Events;

public class MultipleStateSwitchLock : MonoBehaviour {

    public int numberOfStates = 3;

    public bool cycle = true;

    private int currentState;
    public int startingState;
    public int correctState;


    [System.Serializable]
    public class ButtonEvents
    {
        public UnityEvent OnCorrect;
        public UnityEvent OnFalse;
    }
    public ButtonEvents events;

    // Use this for initialization
    void Start ()
    {
        currentState = startingState;
    }

    public void increaseState(int amount = 1)
    {
        currentState += amount;

        if (currentState >= numberOfStates)
        {
            if (cycle)
                currentState = currentState % numberOfStates;
            else
                currentState = numberOfStates - 1;
        }

        checkState();
    }
    public void decreaseState(int amount = 1)
    {
        // Large steps are reduced first so one addition of numberOfStates is enough to wrap; with
        // 4 states, state 1 minus 6 becomes 1 - 2 = -1, then 3.
        if(cycle && amount >= numberOfStates)
            amount = amount % numberOfStates;

        currentState -= amount;
        
        if( currentState < 0 )
        {
            if (cycle)
                currentState = numberOfStates + currentState;
            else
                currentState = 0;
        }

        checkState();
    }

    public void setState(int state)
    {
        // Out-of-range states are ignored without raising either event.
        if (state < numberOfStates && state >= 0)
        {
            currentState = state;
            checkState();
        }

    }

    public void checkState()
    {
        if (currentState == correctState)
        {
            events.OnCorrect.Invoke();
        }
        else
        {
            events.OnFalse.Invoke();
        }
    }

}
