using UnityEngine;
using System.Collections;
using UnityEngine.Events;

/// <summary>
/// Moves a flying object to a transform (the destination) desired. 
/// Sets a delay for movement and the time it takes to move the object to their destination.
/// </summary>
public class FlyingObject : MonoBehaviour
{
    public Transform toMove;
    public Transform destination;

    public float initialDelay = 0.5f;
    public float duration = 1f;

    float speed = 1f;

    float countdown;
    bool triggered;
    bool hasBeenTriggered;

    public Events myEvents;
    [System.Serializable]
    public class Events
    {
        public UnityEvent OnArrive;
    }

	// Use this for initialization
	void Start ()
    {
        
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (triggered)
        {
            toMove.position = Vector3.MoveTowards(toMove.position, destination.position, speed * Time.deltaTime);
            countdown -= Time.deltaTime;
            // OnArrive fires when the time runs out, not when the position is reached. MoveTowards
            // never overshoots, so a moving destination may not be reached yet.
            if (countdown <= 0)
            {
                triggered = false;
                myEvents.OnArrive.Invoke();
            }
        }
    }

    /// <summary>
    /// If the object has not been triggered yet,
    /// then we trigger the coroutine for the actual movement. 
    /// </summary>
    public void Trigger()
    {
        // This fires only once for the object's lifetime, because hasBeenTriggered is never
        // cleared.
        if (!hasBeenTriggered)
        {
            // With no toMove assigned, the object moves itself.
            if (toMove == null)
            {
                toMove = transform;
            }
            // The speed is set so the distance at trigger time is covered in exactly duration
            // seconds. For example, 3 units over 1 s gives 3 units/s.
            speed = Vector3.Distance(toMove.position, destination.position)/duration;
            countdown = duration;
            hasBeenTriggered = true;
            StartCoroutine(getTriggered());
        }
    }

    /// <summary>
    /// Waits for the delay then will move to the desired destination.
    /// </summary>
    /// <returns></returns>
    IEnumerator getTriggered()
    {
        yield return new WaitForSeconds(initialDelay);
        triggered = true;
    }
}
