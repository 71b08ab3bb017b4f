using UnityEngine;

// A set of quarter cicrle lock mechanisms unlocks when facing the correct way
public class ClockCombinationLock : MonoBehaviour
{
    public int[] code;
    public int[] stateLimits;
    private int[] states;
    public GameObject[] toRotate;
    public float[] degrees;
    public bool onReverseXAxis;
    public Lock4Digit myLock;
    // Awake is called when the script instance is being loaded
    void Awake()
    {
        // All four arrays are read in parallel by dial index, so they must share one length.
        if ((stateLimits.Length != code.Length)
            || (code.Length != toRotate.Length)
            || (toRotate.Length != degrees.Length))
        {
            Debug.LogError(name + " ClockCombinationLock has incorrect array lengths");
        }

        if (myLock == null)
        {
            Debug.LogError(name + " ClockCombinationLock doesn't have a Lock4Digit, can't be network synced");
        }

        // Every dial starts at 0, so an all-zero code matches before any turn.
        states = new int[stateLimits.Length];
    }

    // Update is called once per frame
    void Update()
    {

    }

    // add one to one of the clocks
    public void IncreaseState(int index)
    {
        // Out-of-range indices are ignored.
        if (index >= 0 && index < states.Length)
        {
            states[index]++;
            // Wraps at the limit, so a limit of 4 cycles 0,1,2,3,0 while the mechanism keeps
            // turning the same way.
            if (states[index] >= stateLimits[index])
            {
                states[index] = 0;
            }
            Rotate(index);
        }
    }

    // check if state matches the combination
    public void CheckUnlock()
    {
        for (int i = 0; i < states.Length; i++)
        {
            if (states[i] != code[i])
            {
                return;
            }
        }
        // Reached only when every dial equals its code entry.
        myLock.Unlock();
    }

    // rotate the mechanism
    private void Rotate(int index)
    {
        // A reversed mechanism turns about -X instead of +Z, by one step of degrees per call.
        if (onReverseXAxis)
        {
            toRotate[index].transform.Rotate(new Vector3(-degrees[index], 0, 0));
        }
        else
        {
            toRotate[index].transform.Rotate(new Vector3(0, 0, degrees[index]));
        }

    }
}
