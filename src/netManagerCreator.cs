/*
 * Spawns the network manager prefab unless a NetworkManager singleton already exists.
 */
using UnityEngine;

public class netManagerCreator : MonoBehaviour {

	public GameObject netManagerPrefab;
	
	void Awake () {
		if (Singleton<NetworkManager>.instance == null) {
			Instantiate(netManagerPrefab);
		}
	}
}
