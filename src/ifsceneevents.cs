/*
 * Invokes the UnityEvent whose array index matches the active scene's build index. If the array or
 * entry is missing, nothing happens.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class ifsceneevents : MonoBehaviour {
    public UnityEvent[] scene;

    void Start() {
        try {
            scene[SceneManager.GetActiveScene().buildIndex].Invoke();
        }
        catch (System.NullReferenceException) {

        }
        catch (System.IndexOutOfRangeException) {
        }
    }

}
