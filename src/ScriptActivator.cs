using UnityEngine;

/// <summary>
/// Turns a list of objects on or off, once at Start or on each enable.
/// </summary>
public class ScriptActivator : MonoBehaviour {

    public enum Action { Activate, Deactivate};

    public Action todo;
    public bool OnlyOnce = true;
    // if you don't want to rely on only start or onenable
    public bool RunOnEnable;
    public GameObject[] objects;

    private bool hasRun;
    
    // Use this for initialization
    void OnEnable()
    {
        if (RunOnEnable)
        {
            RunAction();
        }
    }
    	
    // Use this for initialization
	void Start () {
        if(!RunOnEnable)
        {
            RunAction();
        }
	}
    void RunAction()
    {
        // With OnlyOnce the first run also blocks every later enable.
        if(OnlyOnce && hasRun)
        {
            // don't run because we only want to run once
            return;
        }
        hasRun = true;
        bool action = false;

        if (todo == Action.Activate)
        {
            action = true;
        }
        else if (todo == Action.Deactivate)
        {
            action = false;
        }
        // Automatically chooses if it should be false or true, by global invariant
        foreach (var i in objects)
        {
            i.SetActive(action);
        }
    }
}
