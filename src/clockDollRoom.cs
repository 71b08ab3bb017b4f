using UnityEngine;
using UnityEngine.Events;

// Rotates its children going clockwise for every trigger pulled
// When entering a correct pattern sequence of 4 dials you can unlock the linked lock
public class clockDollRoom : MonoBehaviour
{
    [System.Serializable]
	public class ButtonEvents
	{
		public UnityEvent OnCorrectState;
		public UnityEvent OnWrongState;
		public UnityEvent OnDone;
    }
	public ButtonEvents myEvents;
	
    private int state;

    public int[] code;
	public Lock4Digit myLock;

	private int currentCodeIndex;
	public float time = 0.5f;
	public float degrees = 30;
	public Transform[] toRotate;
	private float currentdegrees;
	private int rotationsLeft;
	void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (rotationsLeft > 0)
        {
			// Sweeps one step of degrees over time seconds, so 30 degrees in 0.5 s is 60 degrees
			// per second.
			float delta = Time.deltaTime * degrees / time;
			foreach (Transform t in toRotate)
			{
				t.Rotate(new Vector3(0, 0, delta));
			}
			currentdegrees += delta;
			if (currentdegrees >= degrees)
			{
				// Overshoot carries into the next step, so queued presses play back to back
				// without drift.
				currentdegrees -= degrees;
				rotationsLeft--;
			}
		}
    }

	// trigger a step of rotation
	public void AddRotation()
    {
        // state changes at once, before the animation ends, and stays within 0 to 11 on a 12-step
        // dial.
        state++;
		if (state >= 12)
		{
			state -= 12;
		}
        rotationsLeft++;
    }

	// put in an attempt for the current dial, if it matches the sequence then advance to next digit or unlock the lock
	public void PullLever()
    {
        // -1 marks the sequence solved, so further pulls do nothing.
        if (currentCodeIndex == -1)
        {
            return;
        }
		if (state != code[currentCodeIndex])
		{
			// A wrong dial restarts the sequence from the first digit.
			currentCodeIndex = 0;
			myEvents.OnWrongState.Invoke();
		}
		else
		{
			currentCodeIndex++;
			myEvents.OnCorrectState.Invoke();
		}
		// Checked after the comparison so the final correct pull unlocks at once.
		if (currentCodeIndex >= code.Length)
		{
			currentCodeIndex = -1;
			Unlock();
		}
	}

	// unlock associated Lock
	private void Unlock()
    {
		if (!myLock.tryUnlock(false))
        {
			Debug.LogError("Wrong lock connected to " + name);
        }
		// OnDone fires even when the lock refuses.
		myEvents.OnDone.Invoke();
	}
}
