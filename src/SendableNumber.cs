/*
 * Carries a digit to a lock. send reparents it under the target and moves it toward the target
 * over the delay. It then writes myValue into slot pos of the IUnlockable found under the target
 * and destroys itself. If no lock is found, it is destroyed at once.
 */
using UnityEngine;

public class SendableNumber : MonoBehaviour, ISendable {

    public int myValue;

    private IUnlockable myLock;
    private Transform destination;
    private int position=0;
    private float speed;
    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		// myLock is set only by send, so the number stays still until it has been sent.
		if(myLock != null)
        {
            transform.position = Vector3.MoveTowards(transform.position, destination.position, speed*Time.deltaTime);
        }    
	}

    // Call for queued numbers (send)
    public void send(GameObject target, float delay = 0.0f, int pos=0)
    {
        transform.parent = target.transform;
        destination = target.transform;
        position = pos;
        myLock = target.GetComponentInChildren<IUnlockable>();
        if(myLock == null)
        {
            DestroyImmediate(gameObject);
            return;
        }
        if(delay != 0.0f)
        {
            // Speed covers the distance in exactly the delay; for example, 3 units over 1.5 s
            // gives 2 units per second. With zero delay, speed keeps its previous value, which
            // starts at 0.
            speed = Vector3.Distance(transform.position, target.transform.position) / delay;
        }
        Invoke("giveNumber", delay);
    }
    
    private void giveNumber()
    {
        myLock.changeDigit(position, myValue);
        DestroyImmediate(gameObject);
    }

}
