/*
 * Spawns the success or fail prefab as a child at this object's position and destroys it after
 * Delay seconds.
 */
using UnityEngine;

public class LockSoundController : MonoBehaviour
{
    public GameObject successPrefab;
    public GameObject failPrefab;
    /// <summary>
    /// Lifetime of each spawned instance; anything the prefab does after two seconds is cut off.
    /// </summary>
    private float Delay = 2f;
    public void Start()
    {
    }

    void Update()
    {
    }

    public void UnlockSuccess()
    {
        GameObject sound = GameObject.Instantiate(successPrefab, gameObject.transform);
        sound.transform.position = gameObject.transform.position;
        GameObject.Destroy(sound, Delay);
    }

    public void UnlockFail()
    {
        GameObject sound = GameObject.Instantiate(failPrefab, gameObject.transform);
        sound.transform.position = gameObject.transform.position;
        GameObject.Destroy(sound, Delay);
    }
}
