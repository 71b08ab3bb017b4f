/*
 * Exercises the game's sound components by spawning each one with a configuring callback, stepping
 * frames or simulated seconds, and then inspecting the AudioSource it drives: its clip, its loop
 * flag and whether it is playing. Clips come from Clip, whose mono 100 Hz rate makes a clip's
 * length in seconds match the timing checks. Timed assertions sit a little past a start or end
 * point, so a frame step either way does not flip them. Every test finishes with AssertNoErrors,
 * so a component that logs an error fails even when its audio checks pass.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

public class SoundTests : GameTest
{
    /// <summary>
    /// Builds a mono clip at 100 samples per second, so Clip(0.2f) holds (int)(0.2 * 100) = 20
    /// samples and lasts 0.2 s. The cast truncates, so any length finer than 0.01 s is lost.
    /// </summary>
    static AudioClip Clip(float seconds, string name = "clip") => AudioClip.Create(name, (int)(seconds * 100), 1, 100, false);

    static AudioSource Src(Component c) => c.GetComponent<AudioSource>();

    /// <summary>
    /// Creates a bare object holding only an AudioSource, which is handed to a component as an
    /// external speaker.
    /// </summary>
    static AudioSource Speaker(string name) => new GameObject(name).AddComponent<AudioSource>();

    [Fact]
    public void ToggleCabinetDigitAndLightControllersPlayOnTheirSource()
    {
        AudioClip open = Clip(5), close = Clip(5), cab = Clip(5), bang = Clip(5), click = Clip(5), hum = Clip(5);
        // Each clip array holds a single clip, so whichever entry a controller picks is that clip,
        // and the checks can compare clips by reference.
        var cabinet = Spawn<CabinetSoundController>("Cabinet", c => { c.openingSounds = new[] { open }; c.closingSounds = new[] { close }; c.cabOpeningSounds = new[] { cab }; });
        var door = Spawn<ToggleSoundController_3state>("Door", d => { d.openingSounds = new[] { open }; d.impactSounds = new[] { bang }; });
        var digit = Spawn<DigitSoundManager>("Digit", d => d.SoundsToChoose = new[] { click });
        var lamp = Spawn<LightSoundController>("Lamp", l => { l.sounds = new[] { hum }; l.loop = true; l.oneTime = true; });
        // This controller is spawned with no clips at all; the test only needs it to start without
        // logging, which AssertNoErrors checks.
        Spawn<CashRegisterSoundController>("Till");
        // Stepping frames lets the spawned components run their start-up code; the lamp checks
        // below depend on that having happened.
        Frames();

        cabinet.PlayOpenSound();
        Assert.True(Src(cabinet).clip == open && Src(cabinet).isPlaying && !Src(cabinet).loop);
        cabinet.PlayCloseSound();
        Assert.Same(close, Src(cabinet).clip);
        cabinet.PlayCabOpenSound();
        Assert.Same(cab, Src(cabinet).clip);

        // Without its own impact source the impact clip takes over the door's source.
        door.PlayOpenSound();
        door.PlayImpactSound();
        Assert.True(Src(door).clip == bang && Src(door).isPlaying);

        // Play and Stop act on the same source, so the source must be idle straight after Stop.
        digit.Play();
        Assert.True(Src(digit).isPlaying);
        digit.Stop();
        Assert.False(Src(digit).isPlaying);

        // A one-time light sound plays looping once, then switches itself off until enabled again.
        Assert.True(Src(lamp).clip == hum && Src(lamp).loop && Src(lamp).isPlaying);
        Assert.False(lamp.enabled);
        AssertNoErrors();
    }

    [Fact]
    public void LinearAndRepeatingControllersPlayClipsOverTime()
    {
        // The timeline in seconds from spawn is as follows. The radio plays a over 0 to 1 and b
        // from 1. The tap drips first at 0.5 for 0.2 s, then every 2 s, so next at 2.5. The gust,
        // whose min and max are both 1.5, fires at exactly 1.5.
        AudioClip a = Clip(1, "a"), b = Clip(1, "b"), drip = Clip(0.2f), wind = Clip(0.2f);
        var radio = Spawn<LinearSoundController>("Radio", l => { l.SoundsToPlay = new[] { a, b }; l.onStart = true; });
        var tap = Spawn<RepeatingSoundController>("Tap", r => { r.SoundsToRepeat = new[] { drip }; r.time = 2; r.firstTime = 0.5f; r.startOnEnable = true; });
        var gust = Spawn<RandomizedRepeatingSoundController>("Gust", r => { r.SoundsToRepeat = new[] { wind }; r.timeMin = r.timeMax = 1.5f; r.startOnEnable = true; });

        // Checkpoints fall at 0.3, 0.6, 1.1, 1.6, 2.4 and 2.6 s, each inside one window traced
        // above. For example, 0.6 lies in the first drip (0.5 to 0.7), and 2.4 lies in the gap
        // before the second drip.
        Seconds(0.3f);
        Assert.True(Src(radio).clip == a && !Src(tap).isPlaying && !Src(gust).isPlaying);
        Seconds(0.3f);
        Assert.True(Src(tap).isPlaying);
        Seconds(0.5f);
        Assert.True(Src(radio).clip == b && Src(radio).isPlaying && !Src(tap).isPlaying);
        Seconds(0.5f);
        Assert.True(Src(gust).isPlaying);
        Seconds(0.8f);
        Assert.False(Src(tap).isPlaying);
        Seconds(0.2f);
        Assert.True(Src(tap).isPlaying);
        AssertNoErrors();
    }

    [Fact]
    public void FreezerManagerStartsLoopsAndShutsDownAndAnEarlyShutdownNeverLoops()
    {
        AudioClip start = Clip(2), loop = Clip(5), stop = Clip(1);
        var freezers = Enumerable.Range(0, 2).Select(i => Spawn<FreezerSoundController>("Freezer" + i, f =>
        {
            f.startupAudioClip = start; f.mainLoopAudioClip = loop; f.shutdownAudioClip = stop; f.startOnAwake = false;
        })).ToArray();
        var all = Spawn<AllFreezerSoundManager>("Freezers", m => m.freezers = freezers);

        Assert.All(freezers, f => Assert.Same(start, Src(f).clip));
        // 2.1 s is just past the 2 s startup clip, so each freezer should have switched to its
        // looping main clip.
        Seconds(2.1f);
        Assert.All(freezers, f => Assert.True(Src(f).clip == loop && Src(f).loop && Src(f).isPlaying));
        // Deactivating the manager's object starts the shutdown clip on every freezer in its list.
        all.gameObject.SetActive(false);
        Assert.All(freezers, f => Assert.True(Src(f).clip == stop && !Src(f).loop));

        // In the second round the manager is re-enabled and shut down again after 1 s, halfway
        // through the 2 s startup. Two seconds later the startup would have ended, yet the clip
        // must still be the shutdown one, so an interrupted startup never reaches the loop.
        all.gameObject.SetActive(true);
        Seconds(1);
        all.gameObject.SetActive(false);
        Seconds(2);
        Assert.All(freezers, f => Assert.Same(stop, Src(f).clip));
        AssertNoErrors();
    }

    [Fact]
    public void SnapshotsMoveTheMixerAndComeBackToMain()
    {
        var mix = new AudioMixer();
        AudioMixerSnapshot main = mix.AddSnapshot("Main"), dark = mix.AddSnapshot("Dark");
        // The changer moves the mixer to the intermediate snapshot at once and later back to the
        // final one; 1.55 s is where the return is checked.
        Spawn<MixerSnapshotChanger>("Zone", z => { z.myMix = mix; z.intermediateSnapshot = "Dark"; z.finalSnapshot = "Main"; });
        Assert.Same(dark, mix.CurrentSnapshot);
        Seconds(1.55f);
        Assert.Same(main, mix.CurrentSnapshot);

        var scare = Spawn<snapshotSoundController>("Scare", s => { s.sounds = new[] { Clip(1) }; s.myMix = mix; s.snapshot = "Dark"; });
        // Index 1 is past the single clip in sounds, and the mixer is expected to stay on Main.
        scare.PlaySoundSnapshot(1);
        Assert.Same(main, mix.CurrentSnapshot);
        // Index 0 switches to Dark immediately but starts its clip after a delay: it is not
        // playing at once, is playing by 0.35 s, and Main is back 1 s later.
        scare.PlaySoundSnapshot(0);
        Assert.True(mix.CurrentSnapshot == dark && !Src(scare).isPlaying);
        Seconds(0.35f);
        Assert.True(Src(scare).isPlaying);
        Seconds(1);
        Assert.Same(main, mix.CurrentSnapshot);
        AssertNoErrors();
    }

    [Fact]
    public void RoomMusicFromRoomConfigPlaysIntroThenEachPhaseUpToTheEnding()
    {
        StartLobby();
        AudioClip intro = Clip(2, "intro"), q1 = Clip(1, "q1"), q2 = Clip(1, "q2"), q3 = Clip(1, "q3"), q4 = Clip(1, "q4"), end = Clip(3, "end");
        GameObject prefab = EngineHost.CreatePrefab("Music");
        musicController music = prefab.AddComponent<musicController>();
        music.startingClip = intro;
        music.q1Clips = new[] { q1 }; music.q2Clips = new[] { q2 }; music.q3Clips = new[] { q3 }; music.q4Clips = new[] { q4 }; music.q5Clip = new[] { end };
        music.q1MinMaxValues = music.q2MinMaxValues = music.q3MinMaxValues = music.q4MinMaxValues = Vector2.zero;
        music.endingTime = 5;
        // A TotalRoomTime of 2 gives the 120 s room from which the music checkpoints below are
        // computed.
        Spawn<GameManager>("GameManager", g => { g.roomConfig.TotalRoomTime = 2; g.roomConfig.RoomMusic = prefab; });
        var radio = Spawn<musicCreator>("Radio");
        Frames();
        // The music prefab is created under the radio, so its source is looked up among the
        // radio's children.
        AudioSource src = radio.GetComponentInChildren<AudioSource>();

        // Phase boundaries of a 120 s room: 97.5, 65, 32.5 and 5 s left.
        Seconds(10.1f);
        Assert.Same(intro, src.clip);
        // After each wait the elapsed time is 20.1, 50.1, 85.1 and 110.1 s, which leaves 99.9,
        // 69.9, 34.9 and 9.9 s. Each of these falls inside the phase whose clip is expected. The
        // final 7 s reaches 117.1 s elapsed, 2.9 s left, past the 5 s ending mark.
        foreach ((float wait, AudioClip clip) in new[] { (10f, q1), (30f, q2), (35f, q3), (25f, q4) })
        {
            Seconds(wait);
            Assert.Same(clip, src.clip);
        }
        Seconds(7);
        Assert.True(src.clip == end && src.isPlaying);
        AssertNoErrors();
    }

    [Fact]
    public void SurroundSideChoiceAndFadeInPlayAfterTheirDelays()
    {
        AudioClip left = Clip(9), right = Clip(9), creak = Clip(9);
        AudioSource[] speakers = { Speaker("L"), Speaker("C"), Speaker("R") };
        AudioSource side = Speaker("Side");
        // There are three speakers but only two clips; the expected result gives the third speaker
        // the last clip again.
        Spawn<playSurroundSound>("Surround", p => { p.asources = speakers; p.audioClips = new[] { left, right }; p.delay = 1; p.TriggerOnEnable = true; });
        Spawn<AudioChooseSideChooseClip>("Sides", a => { a.sources = new[] { side }; a.sounds = new[] { creak }; a.timeIntervalMin = a.timeIntervalMax = 1.5f; });
        // The fade gets its own silent source. A duration of 2 and a target of 1 make the volume
        // climb about 0.5 per second.
        var fade = Spawn<FadeInSound>("Fade", f => { f.gameObject.AddComponent<AudioSource>().volume = 0; f.duration = 2; f.targetVolume = 1; });
        Frames();
        // The fade stays disabled until Trigger enables it.
        Assert.False(fade.enabled);
        fade.Trigger();

        // At 1 s the surround delay has just passed and the fade is halfway: 1 / 2 of a target of
        // 1 gives about 0.5.
        Seconds(1);
        Assert.Equal(new[] { left, right, right }, speakers.Select(s => s.clip));
        Assert.All(speakers, s => Assert.True(s.isPlaying));
        Assert.InRange(Src(fade).volume, 0.45f, 0.55f);
        // The side clip fires on a 1.5 s interval, so it is silent at 1.0 s and playing by 1.6 s.
        Assert.False(side.isPlaying);
        Seconds(0.6f);
        Assert.True(side.clip == creak && side.isPlaying);
        // 3.1 s is past the 2 s fade, and the fade disables itself once it is done.
        Seconds(1.5f);
        Assert.False(fade.enabled);
        Assert.InRange(Src(fade).volume, 0.95f, 1f);
        AssertNoErrors();
    }

    [Fact]
    public void EnvironmentSoundsSkipAFailedContainerAndRemoveOneShotsAfterTheirLength()
    {
        AudioClip bg = Clip(10), longOne = Clip(3), shortOne = Clip(1);
        var esm = Spawn<EnviromentSoundManager>("Ambience", e =>
        {
            e._BackgroundLoopSound.audioClip = bg;
            e._mainContainer.rowPlay = new[] { 1, 2, 3 };
            var never = new EnviromentSoundManager.MainContainer.SubContainers { subContainerPropability = 0 };
            var always = new EnviromentSoundManager.MainContainer.SubContainers { _audioProperties = new[] {
                new EnviromentSoundManager.MainContainer.SubContainers.AudioProperties { audioClip = longOne },
                new EnviromentSoundManager.MainContainer.SubContainers.AudioProperties { audioClip = shortOne } } };
            var next = new EnviromentSoundManager.MainContainer.SubContainers { _audioProperties = new[] {
                new EnviromentSoundManager.MainContainer.SubContainers.AudioProperties { audioClip = shortOne } } };
            e._mainContainer._subContanier = new[] { never, always, next };
        });
        Frames();
        // Ambient one-shots are created as children of this object, so its childCount counts the
        // live one-shots.
        Transform ambient = esm.transform.Find("EnviromentSounds");
        AudioSource loop = esm.transform.Find("BackgroundSound").GetComponentInChildren<AudioSource>();
        Assert.True(loop.clip == bg && loop.loop && loop.isPlaying);

        // The first round rolls the never-container, so the next container plays 5 s later.
        Seconds(6.8f);
        Assert.Equal(0, ambient.childCount);
        // At 7.1 s both clips of the always-container are live. The 1 s clip is gone by 8.2 s,
        // leaving the 3 s clip at index 0. That clip is gone by 10.2 s, and the next container's
        // single clip appears by 12.3 s.
        Seconds(0.3f);
        Assert.Equal(2, ambient.childCount);
        Assert.All(ambient.GetComponentsInChildren<AudioSource>(), s => Assert.True(s.isPlaying));
        Seconds(1.1f);
        Assert.Same(longOne, ambient.GetChild(0).GetComponent<AudioSource>().clip);
        Seconds(2);
        Assert.Equal(0, ambient.childCount);
        Seconds(2.1f);
        Assert.Equal(1, ambient.childCount);
        AssertNoErrors();
    }

    [Fact]
    public void LockSoundsExpireAndPhysSoundFixRestartsObjects()
    {
        GameObject ding = EngineHost.CreatePrefab("Ding");
        ding.AddComponent<AudioSource>().clip = Clip(1);
        // Success and fail share one prefab, and each call spawns a copy under the lock at the
        // lock's position.
        var lockSound = Spawn<LockSoundController>("Lock", l => { l.successPrefab = ding; l.failPrefab = ding; });
        lockSound.transform.position = new Vector3(1, 2, 3);
        var box = new GameObject("Box");
        Spawn<physsoundfix>("Fix", p => p.toReset = new[] { box });
        Frames();

        lockSound.UnlockSuccess();
        lockSound.UnlockFail();
        Assert.Equal(2, lockSound.transform.childCount);
        Transform sound = lockSound.transform.GetChild(0);
        Assert.True(sound.position == lockSound.transform.position && sound.GetComponent<AudioSource>().isPlaying);

        // The fix switches its listed objects off and back on: the box is off by 0.55 s and on
        // again by 0.65 s.
        Seconds(0.55f);
        Assert.False(box.activeSelf);
        Seconds(0.1f);
        Assert.True(box.activeSelf);
        // By 2.05 s both 1 s dings have ended, and their objects have been removed.
        Seconds(1.4f);
        Assert.Equal(0, lockSound.transform.childCount);
        AssertNoErrors();
    }
}
