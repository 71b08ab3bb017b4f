using UnityEngine;
using UnityEngine.Events;

// When this gets triggered, check if the game total time is less than a given amount of time
public class checkTime : MonoBehaviour {

	public float ifLessThanMinutesRemaining;
	public UnityEvent Then;

    /// Initialize
	void Start () {
		
	}

    /// Trigger Then if less than specified remaining
	public void Trigger()
	{
		// The threshold is minutes * 60, so 5 gives 300. Equal counts, and nothing fires without a
		// GameManager.
		if (GameManager.instance && GameManager.instance.getTimeNum() <= ifLessThanMinutesRemaining * 60)
		{
			Then.Invoke();
		}
	}
}
