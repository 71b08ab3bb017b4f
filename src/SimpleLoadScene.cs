using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Starts loading the scene asynchronously as soon as this object starts.
/// </summary>
public class SimpleLoadScene : MonoBehaviour {

    // Opens a scene right away, used for intro scenes leading to an asynchronous load
    public int sceneID;

	// Use this for initialization
	void Start () {
        SceneManager.LoadSceneAsync(sceneID);
	}
}
