/*
 * Drives the options UI and OptionsManager against new AudioMixer objects, Screen,
 * QualitySettings, the main camera and the player. The first test walks an OptionsMenu with Use,
 * Unuse and arrow calls, checking volume, field of view, sensitivity, fullscreen and microphone.
 * It then reopens the menu to see which settings come back at once and which come back when their
 * group opens. The remaining tests check OptionsManager's value mapping and clamping, the graphics
 * sliders, the sliders that pick images and the starting labels of toggle buttons. Slider spawns a
 * standalone slider that uses one Text for both its name and its value.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using Xunit;

public class SettingsTests : GameTest
{
    static T Slider<T>(Component parent, Action<T> setup) where T : OptionsSlider => Spawn<T>(typeof(T).Name, s =>
    {
        Text label = new GameObject("Label").AddComponent<Text>();
        label.transform.SetParent(s.transform, false);
        s.nameText = s.valueText = label;
        // A null parent, tested through Unity's bool conversion, leaves the slider at the scene
        // root.
        if (parent) s.transform.SetParent(parent.transform, false);
        setup(s);
    });

    /// <summary>
    /// Returns the mixer parameter and ignores GetFloat's bool result.
    /// </summary>
    static float Level(AudioMixer m, string name) { m.GetFloat(name, out float v); return v; }

    [Fact]
    public void SettingsMenuAppliesAndRemembersVolumeViewAndSensitivity()
    {
        FirstPersonController fpc = Player();
        AudioMixer mixer = new AudioMixer();
        mixer.SetFloat("mainMaster", 0f);
        SoundOptionsHelper helper = Spawn<SoundOptionsHelper>("SoundOptions", h => h.Master = new AudioMixer());
        OptionsMenu Open()
        {
            OptionsMenu m = MenuRig.Build(MenuRig.Group(
                    MenuRig.Entry<MixerSoundSlider>("Volume", false, s => { s.myMixer = mixer; s.maxValue = 10; s.startValue = 10; }),
                    MenuRig.Entry<FOVSlider>("FOV", false, s => { s.minValue = 60; s.maxValue = 100; s.startValue = 75; }),
                    MenuRig.Entry<SensitivitySlider>("Sensitivity", false, s => { s.maxValue = 20; s.startValue = 10; })),
                MenuRig.Entry<FullscreenButton>("Fullscreen", true), MenuRig.Entry<MuteMicButton>("Mic", true));
            m.transform.parent.SetParent(fpc.transform, false);
            m.gameObject.SetActive(true);
            Frames();
            return m;
        }
        OptionsMenu menu = Open();
        // Opening the menu writes the start volume of 10 to PlayerPrefs under mainMaster.
        Assert.Equal(10, PlayerPrefs.GetInt("mainMaster"));
        // Use enters the slider group, so Left then lowers the volume from 10 to 9.
        menu.Use();
        Frames();
        menu.Left(); // volume 9 of 10: 60 dB * 10% below the default
        Assert.Equal(-6f, Level(mixer, "mainMaster"), 3);
        // The same level reaches the helper's separate Master mixer.
        Assert.Equal(-6f, Level(helper.Master, "mainMaster"), 3);
        menu.Down();
        menu.Right();
        // The FOV rises one step, from 75 to 76.
        Assert.Equal(76f, Camera.main.fieldOfView);
        menu.Down();
        menu.Right(); // 11 of 20: sensitivity 1.1
        // Unuse leaves the slider group, so Down moves on to the button entries.
        menu.Unuse();
        menu.Down();
        menu.Use();
        // Fullscreen turns off, and the label names the action that would turn it back on, as the
        // mic button's Mute label does.
        Assert.False(Screen.fullScreen);
        Assert.Equal("Fullscreen", menu.GetComponentInChildren<FullscreenButton>().GetComponentInChildren<Text>().text);
        menu.Down();
        menu.Use();
        Assert.True(Net.voice);
        Assert.Equal("Mute", menu.GetComponentInChildren<MuteMicButton>().GetComponentInChildren<Text>().text);

        menu.gameObject.SetActive(false);
        Input.SetAxis("Mouse X", 10f);
        Frames();
        Assert.Equal(22f, fpc.transform.eulerAngles.y, 2); // 10 * 1.1 * lookSpeed 2
        Input.SetAxis("Mouse X", 0f);

        UnityEngine.Object.Destroy(menu.transform.parent.gameObject);
        Frames();
        // Destroying the menu puts the mixer back to 0 dB.
        Assert.Equal(0f, Level(mixer, "mainMaster"));
        Camera.main.fieldOfView = 60f;
        fpc.setSensitivity(1f);
        menu = Open(); // next time: the saved volume comes back at once, the others when their group opens
        Assert.Equal(-6f, Level(mixer, "mainMaster"), 3);
        Assert.Equal(60f, Camera.main.fieldOfView);
        menu.Use();
        Frames();
        Assert.Equal(76f, Camera.main.fieldOfView);
        fpc.transform.rotation = Quaternion.identity;
        Input.SetAxis("Mouse X", 10f);
        Frames();
        // Sensitivity 1.1 is back as well, so the same 10 units of mouse give 22 degrees.
        Assert.Equal(22f, fpc.transform.eulerAngles.y, 2);
        AssertNoErrors();
    }

    [Fact]
    public void OptionsManagerMapsLevelsAndKeepsMSAAAcrossPresets()
    {
        StartLobby();
        OptionsManager om = Spawn<OptionsManager>("Options", o =>
        {
            (o.masterMixer, o.musicMixer, o.voiceMixer) = (new AudioMixer(), new AudioMixer(), new AudioMixer());
            // -10 dB is the Master default that setMaster scales from.
            o.masterMixer.SetFloat("Master", -10f);
        });
        om.setMaster(50); // halfway between -40 dB and the default
        om.setMusic(150);
        om.setVoice(-5);
        // 50 maps to -40 + 0.5 × (-10 - (-40)) = -25 dB.
        Assert.Equal(-25f, Level(om.masterMixer, "Master"), 3);
        // Music 150 is clamped to 100, and voice -5 is clamped to 0, which gives the -40 dB floor.
        Assert.Equal((100f, 0f), (om.getMusic(), Level(om.musicMixer, "Master")));
        Assert.Equal((0f, -40f), (om.getVoice(), Level(om.voiceMixer, "Master")));

        om.setMSAA(3);
        // An MSAA value of 3 becomes 2 samples.
        Assert.Equal(2, QualitySettings.antiAliasing);
        om.setMSAA(8);
        om.setPreset(1);
        om.setPreset(9);
        // Preset 9 leaves quality level 1 in place, and MSAA 8 survives the preset change.
        Assert.Equal((1, 8), (QualitySettings.GetQualityLevel(), QualitySettings.antiAliasing));
        Assert.Equal("Low", om.getPreset());

        om.setFOV(90f);
        Assert.Equal(90f, Camera.main.fieldOfView);
        om.toggleMic();
        Assert.True(Net.voice);
        AssertNoErrors();
    }

    [Fact]
    public void GraphicsSlidersApplyQualityAntiAliasingResolutionAndFrameRate()
    {
        FirstPersonController fpc = Player();
        PostProcessLayer ppl = Camera.main.gameObject.AddComponent<PostProcessLayer>();
        QualitySettings.antiAliasing = 8;
        // One step Left on this slider gives quality level 4, while antiAliasing stays at 8.
        QualitySlider quality = Slider<QualitySlider>(null, s => s.maxValue = 5);
        MSAASlider msaa = Slider<MSAASlider>(null, s => s.maxValue = 3);
        ResolutionSlider res = Slider<ResolutionSlider>(null, s => { });
        // Index 1 of the frame rates gives 60 at the start; two steps right reach 144, the last
        // entry.
        FPSSlider fps = Slider<FPSSlider>(fpc, s => { s.framerates = new[] { 30, 60, 144 }; s.maxValue = 2; s.startValue = 1; });
        Frames();
        Assert.Equal(60, Application.targetFrameRate);
        Assert.Equal(PostProcessLayer.Antialiasing.SubpixelMorphologicalAntialiasing, ppl.antialiasingMode); // default SMAA High
        Assert.Equal(SubpixelMorphologicalAntialiasing.Quality.High, ppl.subpixelMorphologicalAntialiasing.quality);

        quality.Left();
        Assert.Equal((4, 8), (QualitySettings.GetQualityLevel(), QualitySettings.antiAliasing));
        msaa.Left();
        // One step left from High is Medium; three more reach off and stay there, saving 0 under
        // SMAA.
        Assert.Equal(SubpixelMorphologicalAntialiasing.Quality.Medium, ppl.subpixelMorphologicalAntialiasing.quality);
        msaa.Left();
        msaa.Left();
        msaa.Left(); // stays at off
        Assert.Equal(PostProcessLayer.Antialiasing.None, ppl.antialiasingMode);
        Assert.Equal(0, PlayerPrefs.GetInt("SMAA"));
        res.Left();
        // One step left selects 1600 × 900 in fullscreen.
        Assert.Equal((1600, 900, true), (Screen.width, Screen.height, Screen.fullScreen));
        Assert.Equal("1600 x 900", res.valueText.text);
        fps.Right();
        fps.Right();
        Assert.Equal(144, Application.targetFrameRate);
        AssertNoErrors();
    }

    [Fact]
    public void ImagesFollowTheirSliders()
    {
        StartLobby();
        Sprite[] pics = { new Sprite(), new Sprite(), new Sprite() };
        Image shown = new GameObject("Image").AddComponent<Image>();
        ControlsSlider controls = Slider<ControlsSlider>(null, s => { s.images = pics; s.myImg = shown; s.maxValue = 2; });
        // A startingIndex of 1 shows pics[1] from the start.
        SliderImageChange change = Spawn<SliderImageChange>("Picture", c => { c.images = pics; c.startingIndex = 1; });
        Frames();
        // One step right from 0 shows pics[1].
        controls.Right();
        Assert.Same(pics[1], shown.sprite);
        Image img = change.GetComponent<Image>();
        Assert.Same(pics[1], img.sprite);
        Slider slider = new GameObject("Slider").AddComponent<Slider>();
        slider.maxValue = 5;
        slider.value = 2;
        // A slider value of 2 picks pics[2].
        change.setImage(slider);
        Assert.Same(pics[2], img.sprite);
        slider.value = 4; // no such image: unchanged
        change.setImage(slider);
        Assert.Same(pics[2], img.sprite);
        AssertNoErrors();
    }

    [Fact]
    public void ButtonsStartFromTheSavedAndCurrentState()
    {
        StartLobby();
        PlayerPrefs.SetInt("motionBlur", 0);
        Screen.fullScreen = false;
        OptionsMenu menu = MenuRig.Build(MenuRig.Group(MenuRig.Entry<MotionBlurButton>("Blur")),
            MenuRig.Entry<FullscreenButton>("Fullscreen", true), MenuRig.Entry<MuteMicButton>("Mic", true));
        menu.gameObject.SetActive(true);
        Frames();
        // Searching inactive objects too lets the labels inside closed groups be read.
        string Label<T>() where T : Component => menu.GetComponentInChildren<T>(true).GetComponentInChildren<Text>(true).text;
        // A saved motionBlur of 0 shows OFF; with fullscreen off the button offers Fullscreen, and
        // the mic button offers Unmute.
        Assert.Equal("Motion Blur OFF", Label<MotionBlurButton>());
        Assert.Equal("Fullscreen", Label<FullscreenButton>());
        Assert.Equal("Unmute", Label<MuteMicButton>());
        AssertNoErrors();
    }
}
