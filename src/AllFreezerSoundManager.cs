using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Starts every freezer on enable and shuts them down on disable.
/// </summary>
public class AllFreezerSoundManager : MonoBehaviour {
    public FreezerSoundController[] freezers;
	// Use this for initialization
	void Start () {
		
	}

    void OnEnable()
    {
        foreach(var i in freezers)
        {
            i.StartUp();
        }
    }
    void OnDisable()
    {
        foreach (var i in freezers)
        {
            i.Shutdown();
        }
    }

    // Update is called once per frame
    void Update () {
		
	}
}
