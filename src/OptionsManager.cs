/*
 * Persists across scene loads and holds player settings: three mixer volumes as 0 to 100
 * percentages, the graphics quality preset, the MSAA sample count and the field of view. Awake
 * records each mixer's starting "Master" value, and later volume changes are scaled against it, so
 * the volume setters rely on Awake having run first. Lobby exit and microphone toggling are passed
 * to the NetworkManager singleton only when it exists.
 */
using UnityEngine;
using UnityEngine.Audio;

public class OptionsManager : Singleton<OptionsManager>
{
    string[] graphicsNames;
    public AudioMixer masterMixer, musicMixer, voiceMixer;
    /// <summary>
    /// Slots 0, 1 and 2 hold the master, music and voice percentages; they start at 100 and
    /// setMixer keeps them within 0 to 100.
    /// </summary>
    float[] currentValues = { 100, 100, 100 };
    float masterDefault, musicDefault, voiceDefault;
    int msaaLevel;

    public float fov = 75;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        graphicsNames = QualitySettings.names;
        // The values read here act as the 100 percent level in setMixer.
        masterMixer.GetFloat("Master", out masterDefault);
        musicMixer.GetFloat("Master", out musicDefault);
        voiceMixer.GetFloat("Master", out voiceDefault);
        msaaLevel = QualitySettings.antiAliasing;
    }

    public void setMaster(float amount = 10)
    {
        setMixer(masterMixer, masterDefault, 0, amount);
    }

    public void setMusic(float amount = 10)
    {
        setMixer(musicMixer, musicDefault, 1, amount);
    }

    public void setVoice(float amount = 10)
    {
        setMixer(voiceMixer, voiceDefault, 2, amount);
    }

    private void setMixer(AudioMixer mixer, float defaultValue, int index, float amount)
    {
        currentValues[index] = amount;
        if (currentValues[index] < 0)
        {
            currentValues[index] = 0;
        }
        else if (currentValues[index] > 100)
        {
            currentValues[index] = 100;
        }
        // Maps the percentage linearly from -40 at 0 up to the recorded default at 100; with a
        // default of 0, an amount of 50 gives 0 - 40 * 0.5 = -20, and an amount of 150 is first
        // clamped to 100.
        mixer.SetFloat("Master", defaultValue - (40 + defaultValue) * (1 - (currentValues[index] / 100)));
    }

    public float getMaster()
    {
        return currentValues[0];
    }

    public float getMusic()
    {
        return currentValues[1];
    }

    public float getVoice()
    {
        return currentValues[2];
    }

    //Graphics
    public void setPreset(int index)
    {
        if(index >= 0 && index < graphicsNames.Length) {
            QualitySettings.SetQualityLevel(index);    
            // Switching quality levels applies that level's own anti-aliasing, so the chosen MSAA
            // count is written back afterwards.
            QualitySettings.antiAliasing = msaaLevel;
        }
         
    }

    public string getPreset()
    {
        // Indexes the names cached at Awake by the active quality level.
        return graphicsNames[QualitySettings.GetQualityLevel()];
    }

    public int getPresetIndex()
    {
        return QualitySettings.GetQualityLevel();
    }

    public string[] getAllPresets()
    {
        return graphicsNames;
    }

    public void setMSAA(int newLevel)
    {
        if(newLevel == 0 || newLevel == 2 || newLevel == 4 || newLevel == 8)
        {
            msaaLevel = newLevel;
        }
        else
        {
            // Any other count falls back to 2, so setMSAA(3) stores 2.
            msaaLevel = 2;
        }
        QualitySettings.antiAliasing = msaaLevel;
    }

    public int getMSAA()
    {
        return msaaLevel;
    }

    //Network Manager related Functions
    public void exitLobby()
    {
        if(Singleton<NetworkManager>.instance)
        {
            Singleton<NetworkManager>.instance.LeaveLobby();
        }
    }

    public void setFOV(float value)
    {
        fov = value;
        Camera.main.fieldOfView = value;
    }

    public void toggleMic()
    {
        if(Singleton<NetworkManager>.instance)
        {
            Singleton<NetworkManager>.instance.toggleVoice();
        }
    }
}
