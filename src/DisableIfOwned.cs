/*
 * Hides this object on enable when RoomSelector reports the current room owned.
 */
using UnityEngine;

public class DisableIfOwned : MonoBehaviour
{
    private void OnEnable()
    {
        if (RoomSelector.instance.ownsCurrent())
        {
            gameObject.SetActive(false);
        }
    }
}
