using UnityEngine;
using System.Collections;

/// <summary>
/// Moves the object in a set direction and distance for a set
/// duration. Adjustments to the direction to move is based on the positive y direciton.
/// After performing the movement once; it needs to be retriggered again to perform 
/// the same animation again.
/// </summary>
public class FlyingObjects : MonoBehaviour
{
    public float minFloat;
    public float maxFloat = 1f;
    public float triggerDelay; //delay before we start to move the object
    public Vector3 direction = Vector3.up;
    public float duration = 1f; //once we've been triggered, for how long will we move the object
    public Transform[] toMove; //the objects to move (should flyout together and end at the same time)

    bool running = false; //whether our object should currently be moving
    float currentDuration = 0; //amount of time we've currently been moving the object for
    float distance;
    float speed;

	// Use this for initialization
	void Start ()
    {
        
	}
    // Update is called once per frame
    void Update()
    {
        if (running)
        {
            if (currentDuration < duration)
            {
                currentDuration += Time.deltaTime;
            }
            else
            {
                running = false;
                currentDuration = 0;
                return;
            }

            foreach (Transform trans in toMove)
                trans.position += direction * speed * Time.deltaTime;
        }
    }

    //triggers the entire operation
    public void Trigger()
    {
        // A trigger is ignored while moving, but one can land during the delay and start a second
        // coroutine.
        if (!running)
        {
            // A fresh random distance is picked on each trigger. All objects share one speed, so
            // they move together and stop together.
            distance = Random.Range(minFloat, maxFloat);
            speed = distance / duration;

            if (triggerDelay == 0)
                running = true;
            else
                StartCoroutine(TriggerWithDelay());
        }
    }

    //Trigger delay
    IEnumerator TriggerWithDelay()
    {
        yield return new WaitForSeconds(triggerDelay);
        running = true;
    }
}
