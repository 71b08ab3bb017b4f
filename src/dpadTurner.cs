using UnityEngine;
using UnityEngine.SceneManagement;
using VRTK;
using VRTK.Controllables;


/// <summary>
///This class turns the dpad into a button for turning
/// 
/// </summary>  
public class dpadTurner : MonoBehaviour {
    headFinder myHead;
    Transform headTrans;
    VRTK_HeadsetFade myFade; //the black plane fade
    public GameObject turnerAudioPrefab;
    GameObject myAudio; //playsa sound when we turn
    ToggleSoundController sound;
    float unfadeTime = 0.5f; //so it doesn't take a second to unfade

	// Use this for initialization
	void Start () {
        myHead = GetComponentInChildren<headFinder>();
        headTrans = myHead.transform;
        myFade = GetComponentInChildren<VRTK_HeadsetFade>();
        // One audio instance is made per turner and reused for every turn.
        myAudio = Instantiate(turnerAudioPrefab); //a version of the button click sound for the block
        sound = myAudio.GetComponentInChildren<ToggleSoundController>();
    }
	
	public void TurnLeft()
    {
        // Turns are ignored while this component is disabled.
        if (enabled)
        {
            FadeUnfade();
            sound.PlayOpenSound();
            // The rig turns about the head, not its own origin, so the view stays in place while
            // it spins.
            transform.RotateAround(headTrans.position, Vector3.up, -90f);
        }
    }

    public void TurnRight()
    {
        if (enabled)
        {
            FadeUnfade();
            sound.PlayOpenSound();
            transform.RotateAround(headTrans.position, Vector3.up, 90f);
        }
    }

    void FadeUnfade()
    {
        //When we rotate immediately unfade so they don't notice
        if (myFade)
        {
            // The screen goes black instantly and then fades back over unfadeTime, hiding the 90
            // degree jump.
            myFade.Fade(Color.black, 0);
            myFade.Unfade(unfadeTime);
        }
    }
}
