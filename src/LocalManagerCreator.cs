/*
 * At Awake, instantiates the assigned prefab when the LocalizationManager singleton has no
 * instance yet.
 */
using UnityEngine;

public class LocalManagerCreator : MonoBehaviour
{
    public GameObject netManagerPrefab;

    void Awake()
    {
        if (Singleton<LocalizationManager>.instance == null)
        {
            Instantiate(netManagerPrefab);
        }
    }
}
