using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the total rigidbody mass of the colliders currently inside this trigger.
/// </summary>
public class ScaleController : MonoBehaviour {

    private HashSet<Collider> collidersInside;

    // You can set this in the inspector to have display on the screen
    public TextMesh display;

    // Use this for initialization
    void Start () {
        collidersInside = new HashSet<Collider>();
	}
	
	// Update is called once per frame
	void Update () {
		
	}
    
    void OnTriggerEnter(Collider other)
    {
        // A set, so a collider entering twice counts once.
        collidersInside.Add(other);

        if(display)
        {
            display.text = CalcTotalMass().ToString("n3") + " kg";
        }
    }

    void OnTriggerExit(Collider other)
    {
        collidersInside.Remove(other);

        if (display)
        {
            display.text = CalcTotalMass().ToString("n3") + " kg";
        }
    }

    // Calculates the mass of all colliders within the zone
    float CalcTotalMass()
    {
        float sum = 0.0f;
        HashSet<Rigidbody> counted = new HashSet<Rigidbody>();
        foreach (var col in collidersInside)
        {
            // Colliders without a rigidbody add nothing to the total, and a rigidbody with several
            // colliders counts once.
            if(col.attachedRigidbody != null && counted.Add(col.attachedRigidbody))
            {
                sum += col.attachedRigidbody.mass;
            }
        }
        return sum;
    }
}
