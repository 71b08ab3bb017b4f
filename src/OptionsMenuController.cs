/*
 * Routes options-menu input to settings and navigation: slider callbacks convert slider values and
 * pass them to the OptionsManager singleton, and selection calls go to the OptionsSubMenu on the
 * same object with a matching sound from OptionsSoundManager. Return and Leave share a pair of
 * flags, so in VR the first press only arms the action and a second press carries it out, while on
 * desktop one press acts at once. Most other actions clear both flags, and enabling the menu
 * clears them too, so a confirmation holds only when the two presses are back to back. Left, right
 * and use selections leave the flags unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

/* Controller for the OptionsMenu. Controls which OptionSubMenu & OptionWidget*/
public class OptionsMenuController : MonoBehaviour
{
    FirstPersonController fpc;
    bool doubleButtonReturn, doubleButtonLeave;
    OptionsSubMenu head;
    OptionsSoundManager osm;

    void Awake()
    {
        fpc = GetComponentInParent<FirstPersonController>();
        head = GetComponent<OptionsSubMenu>();
        osm = GetComponent<OptionsSoundManager>();
    }

    void OnEnable()
    {
        doubleButtonReturn = false;
        doubleButtonLeave = false;
        osm.PlayUse();
    }

    void OnDisable()
    {
        osm.PlayUnuse();
    }

    public void OnMasterChange(Slider s)
    {
        doubleButtonReturn = false;
        doubleButtonLeave = false;
        // Divides by the slider's range, so a slider running 0 to 10 and set to 5 gives 5 / 10 *
        // 100 = 50.
        float percent = s.value / (s.maxValue - s.minValue) * 100;
        Singleton<OptionsManager>.instance.setMaster(percent);
    }

    public void OnMusicChange(Slider s)
    {
        doubleButtonReturn = false;
        doubleButtonLeave = false;
        float percent = s.value / (s.maxValue - s.minValue) * 100;
        Singleton<OptionsManager>.instance.setMusic(percent);
    }

    public void OnVoiceChange(Slider s)
    {
        doubleButtonReturn = false;
        doubleButtonLeave = false;
        float percent = s.value / (s.maxValue - s.minValue) * 100;
        Singleton<OptionsManager>.instance.setVoice(percent);
    }

    public void OnQualityChange(Slider s)
    {
        doubleButtonReturn = false;
        doubleButtonLeave = false;
        int preset = (int)s.value;
        Singleton<OptionsManager>.instance.setPreset(preset);
    }

    public void OnMSAAChange(Slider s)
    {
        doubleButtonReturn = false;
        doubleButtonLeave = false;
        int step = (int)s.value;
        // Slider steps map to sample counts as 0 to 0, 2 to 4 and 3 to 8; any other step, 1
        // included, gives 2.
        if(step == 3)
        {
            Singleton<OptionsManager>.instance.setMSAA(8);
        }
        else if(step == 2)
        {
            Singleton<OptionsManager>.instance.setMSAA(4);
        }
        else if(step == 0){
            Singleton<OptionsManager>.instance.setMSAA(0);
        }
        else
        {
            Singleton<OptionsManager>.instance.setMSAA(2);
        }
    }

    public void OnSensitivityChange(Slider s)
    {
        doubleButtonReturn = false;
        doubleButtonLeave = false;
        if (fpc)
        {
            // A slider running 0 to 10 and set to 5 gives 5 / (10 / 2) = 1, and the top of that
            // slider gives 2.
            float curDeg = (s.value / ((s.maxValue - s.minValue) / 2)); // d/s
            fpc.setSensitivity(curDeg);
        }
    }

    public void OnReturnButton()
    {
        osm.PlayUse();
        doubleButtonLeave = false;
        if(doubleButtonReturn || !Singleton<NetworkManager>.instance.isVR){ // if last menu was return to game or on desktop
            //exit back to game
            if(Singleton<NetworkManager>.instance.IsLocalOwner()) {
                Singleton<NetworkManager>.instance.SetGameStarted(false);
            }
        }
        else{ // confirm exit during game
            doubleButtonReturn = true;
        }
    }

    public void OnLeaveButton()
    {
        osm.PlayUse();
        doubleButtonReturn = false;
        if(doubleButtonLeave || !Singleton<NetworkManager>.instance.isVR){ // if last menu was leave or on desktop
            Singleton<NetworkManager>.instance.LeaveLobby();
        }
        else{ //confirm leave
            doubleButtonLeave = true;
        }
    }

    public void rightSelection()
    {
        head.rightSelection();
        osm.PlayRight();
    }

    public void leftSelection()
    {
        head.leftSelection();
        osm.PlayLeft();
    }

    public void upSelection()
    {
        doubleButtonReturn = false;
        doubleButtonLeave = false;
        head.upSelection();
        osm.PlayUp();
    }

    public void downSelection()
    {
        doubleButtonReturn = false;
        doubleButtonLeave = false;
        head.downSelection();
        osm.PlayDown();
    }

    public void useSelection()
    {
        osm.PlayUse();
        head.useSelection();
    }

    public bool unUseSelection()
    {
        doubleButtonReturn = false;
        doubleButtonLeave = false;
        bool unuseSuccessful = head.unUseSelection();
        if(unuseSuccessful){
            osm.PlayUnuse();
        }
        // Returns true when the sub-menu could not back out of its selection, and no sound plays
        // in that case.
        return !unuseSuccessful;//return false if unsuccessful
    }

    /*Called by widget when clicked so their parent can correctly handle it*/
    public void setandUseSelection(OptionsChoice toUse)
    {
        doubleButtonReturn = false;
        doubleButtonLeave = false;
        head.setandUseSelection(toUse);
    }

    public void OnGiveHint()
    {
        doubleButtonReturn = false;
        doubleButtonLeave = false;
        if(Singleton<GameManager>.instance) {
            Singleton<GameManager>.instance.requestNewHint();
        }
    }

    public void OnMuteMic()
    {
        doubleButtonReturn = false;
        doubleButtonLeave = false;
        if(Singleton<NetworkManager>.instance)
        {
            // toggleMic checks for the NetworkManager again before forwarding.
            Singleton<OptionsManager>.instance.toggleMic();
        }
    }

    public void OnFOVChange(Slider s)
    {
        doubleButtonReturn = false;
        doubleButtonLeave = false;
        if (fpc)
        {
            float curFOV = s.value;
            // Sets the camera directly, and only when a FirstPersonController was found above this
            // object at Awake.
            Camera.main.fieldOfView = curFOV;
        }
    }
}
