using UnityEngine;

public class ScreenShot : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        if(Input.GetKeyDown(KeyCode.P))
        {
            screenshot();
        }
	}

    // 4x the default size
    void screenshot()
    {
        Debug.Log("Screenshot captured at " + Time.realtimeSinceStartup + ".png");
        // The file is named by seconds since startup, and the factor 4 gives four times the screen
        // resolution.
        ScreenCapture.CaptureScreenshot(Time.realtimeSinceStartup + ".png", 4);
    }
}
