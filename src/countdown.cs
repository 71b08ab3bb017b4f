using UnityEngine;
using UnityEngine.Events;

/// Timer that will invoke an event after time runs out
public class countdown : MonoBehaviour
{
	[System.Serializable]
	public class TimoutEvents
	{
		public UnityEvent OnTrigger;
		public UnityEvent OnTimeout;
		public UnityEvent OnStop;
	}
	public TimoutEvents events;

	public float minutes;
	public float triggerDelay;
	private bool started;
	private bool done;
	private TextMesh display;
	private float timeleft;

    /// Initialize
	void Start()
	{
		display = GetComponentInChildren<TextMesh>();
	}

    /// Update
	void Update()
	{
		// After Stop, done keeps the timer frozen until Reset.
		if (started && !done)
		{
			timeleft -= Time.deltaTime;
			displayTime();
			// Timeout clears started but not done, so Trigger can start the timer again.
			if (timeleft < 0)
			{
				started = false;
				events.OnTimeout.Invoke();
			}
		}
	}

    // displays the time nicely
	void displayTime()
	{
		// Truncates to whole seconds, so 125.7 shows 02:05.
		int mins = (int)timeleft / 60;
		int secs = (int)timeleft - (mins * 60);
		display.text = mins.ToString("D2") + ":" + secs.ToString("D2");
	}

	// called when wanting to start the timer
	public void Trigger()
	{
		if (triggerDelay > 0)
		{
			// Invoked by name, so renaming actuallyTrigger silently breaks the delayed start.
			Invoke("actuallyTrigger", triggerDelay);
		}
		else
		{
			actuallyTrigger();
		}
	}

    /// actually start the countdown
	private void actuallyTrigger()
	{
		// Triggers while running don't reset timeleft.
		if (!started)
		{
			started = true;
			timeleft = minutes * 60;
			events.OnTrigger.Invoke();
		}
	}

    /// stop the countdown
	public void Stop()
	{
		if (started)
		{
			started = false;
			done = true;
			events.OnStop.Invoke();
		}
	}

    /// reset the countdown
	public void Reset()
	{
		// timeleft is not restored here; the next trigger sets it.
		started = false;
		done = false;
	}

    /// add time to timer
	public void AddTime(float minutes)
	{
		// The parameter shadows the field. Only timeleft changes, so a restart still uses the
		// configured minutes.
		timeleft += minutes * 60;
	}
}
