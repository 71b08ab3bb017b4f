/*
 * Orbits this object about the world up axis around where the target stood at start, after turning
 * to face it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CameraRotation : MonoBehaviour
{

    private Vector3 point;
    public GameObject target;
    public float speedMod = 10.0f;

    void Start()
    {
        point = target.transform.position;
        transform.LookAt(point);
    }

    void Update()
    {
        // The default speedMod of 10 gives 200 degrees per second.
        transform.RotateAround(point, new Vector3(0.0f, 1.0f, 0.0f), 20 * Time.deltaTime * speedMod);
    }
}
