/*
 * Checks that lights, emissive materials, colour pulses, scrolling textures, timed room light
 * sequences and moving objects change as expected while simulated time advances. Emission is read
 * from each renderer's instance material under "_EmissionColor" and compared with the material
 * colour times the gamma-space value of a light's intensity. Objects whose components must be
 * configured before they start are built inactive and activated only after setup. Each test ends
 * by checking that no errors were logged.
 */
using UnityEngine;
using Xunit;

public class LightMotionTests : GameTest
{
    /// <summary>
    /// A material without a shader that only carries a colour for the components to read or copy.
    /// </summary>
    static Material Mat(Color c) => new Material((Shader)null) { color = c };

    static Color Emission(Component c) => c.GetComponent<Renderer>().material.GetColor("_EmissionColor");

    static T Child<T>(Component parent, string name) where T : Component
    {
        // The child keeps its world position, since SetParent is called without worldPositionStays
        // set to false.
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go.AddComponent<T>();
    }

    // A lamp as the room scenes hold it: light, sparks, and its sound and burst scripts left off.
    static GameObject Lamp(out Light light)
    {
        var go = new GameObject("Lamp");
        // Kept inactive so the light, the disabled sound and burst scripts and the sparks are all
        // in place before activation makes their components start.
        go.SetActive(false);
        light = go.AddComponent<Light>();
        light.intensity = 2;
        go.AddComponent<LightSoundController>().enabled = false;
        var burst = go.AddComponent<LightFlickerBurst>();
        (burst.enabled, burst.speed, burst.flicker) = (false, 1, new AnimationCurve(new Keyframe(0, 1)));
        Child<ParticleSystem>(light, "Sparks");
        go.SetActive(true);
        return go;
    }

    [Fact]
    public void FlickeringLampDrivesItsEmissionAndHandsOverToItsSound()
    {
        Light light = null; LightFlicker flicker = null; LightSoundController hum = null;
        var lamp = Spawn<LampEmissionAdjustment>("Lamp", l =>
        {
            l.gameObject.AddComponent<MeshRenderer>().sharedMaterial = Mat(Color.white);
            light = Child<Light>(l, "Bulb");
            // The base intensity that the flicker curve scales.
            light.intensity = 0.5f;
            flicker = light.gameObject.AddComponent<LightFlicker>();
            flicker.speed = 1; flicker.oneshot = true;
            // The curve rises from 0 to 1 over one second at speed 1 and runs once.
            flicker.flicker = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
            hum = light.gameObject.AddComponent<LightSoundController>();
            hum.sounds = new[] { AudioClip.Create("hum", 500, 1, 100, false) };
            hum.enabled = false;
            flicker.SoundToActivate = hum;
            light.gameObject.AddComponent<StatePropagator>();
        });

        Seconds(0.5f);
        // At 0.5 s the curve gives 0.5, times the base 0.5, so the intensity is about 0.25.
        Assert.InRange(light.intensity, 0.24f, 0.26f);
        // The lamp's emission follows the child light: white times LinearToGammaSpace of the
        // current intensity.
        Assert.Equal(Color.white * Mathf.LinearToGammaSpace(light.intensity), Emission(lamp));
        Seconds(0.6f);
        // After 1.1 s the one-shot flicker has ended and the light is back at its base intensity.
        Assert.Equal(0.5f, light.intensity);
        Assert.Equal(Color.white * Mathf.LinearToGammaSpace(0.5f), Emission(lamp));
        // When it ends, the flicker turns itself off and enables the SoundToActivate controller,
        // which is then playing through an AudioSource on the bulb.
        Assert.True(!flicker.enabled && hum.enabled && hum.GetComponent<AudioSource>().isPlaying);

        // Deactivating the bulb's object drops the lamp's emission to black.
        light.gameObject.SetActive(false);
        Assert.Equal(Color.black, Emission(lamp));
        AssertNoErrors();
    }

    [Fact]
    public void BurstLightGoesOutAndLetterGlowsOnlyWhenEveryLightIsOff()
    {
        var burst = Spawn<LightFlickerBurst>("Burst", b =>
        {
            b.gameObject.AddComponent<Light>().enabled = false;
            // Speed 2 shortens the one-second curve to 0.5 s. After that the test expects the
            // burst's object to be inactive.
            b.speed = 2; b.oneshot = true;
            b.flicker = new AnimationCurve(new Keyframe(0, 1));
        });
        Light ceiling = new GameObject("Ceiling").AddComponent<Light>();
        var letter = Spawn<LetterEmissionManager>("Letter", l =>
        {
            l.gameObject.AddComponent<MeshRenderer>().sharedMaterial = Mat(Color.white);
            l.lights = new[] { ceiling }; l.maxIntensity = 0.8f;
        });
        Frames();
        // The light was added disabled and is on after a frame.
        Assert.True(burst.GetComponent<Light>().enabled);
        Assert.Equal(Color.black, Emission(letter));

        letter.SendMessage("Triggered");
        // Triggered with the ceiling light still on leaves the letter dark. Only when every listed
        // light is off does it glow at maxIntensity 0.8.
        Assert.Equal(Color.black, Emission(letter));
        ceiling.enabled = false;
        letter.SendMessage("Triggered");
        Assert.Equal(Color.white * Mathf.LinearToGammaSpace(0.8f), Emission(letter));

        Seconds(0.5f);
        Assert.False(burst.gameObject.activeSelf);
        AssertNoErrors();
    }

    [Fact]
    public void PulseRandomColourScrollProbeAndHiddenRenderers()
    {
        Material red = Mat(Color.red), blue = Mat(Color.blue), asset = Mat(Color.white);
        var pulse = Spawn<materialColorPulse>("Pulse", p =>
        {
            p.toPulse = new Renderer[] { p.gameObject.AddComponent<MeshRenderer>() };
            p.pulseFrom = red; p.pulseTo = blue;
        });
        var own = Spawn<materialColorPulse>("OwnPulse", p =>
        {
            p.toPulse = new Renderer[] { p.gameObject.AddComponent<MeshRenderer>() };
            // No pulseFrom is set, so this pulse starts from the renderer's own green colour.
            p.toPulse[0].sharedMaterial = Mat(Color.green); p.pulseTo = blue;
        });
        var paintObj = new GameObject("Paint");
        // Built inactive so the shared asset material is in place before ChangeColor starts.
        paintObj.SetActive(false);
        paintObj.AddComponent<MeshRenderer>().sharedMaterial = asset;
        var paint = paintObj.AddComponent<ChangeColor>();
        paintObj.SetActive(true);
        var belt = Spawn<textureOffset>("Belt", t =>
        {
            t.gameObject.AddComponent<MeshRenderer>().sharedMaterial = asset;
            t.propertyName = "_MainTex"; t.offsetSpeed = 0.5f;
        });
        // The probe is fetched from the refresher's object, so spawning refresherScript brings a
        // ReflectionProbe with it.
        var probe = Spawn<refresherScript>("Probe").GetComponent<ReflectionProbe>();
        var hider = Spawn<disableRenderers>("Hider");
        // Added before any frame has run. The child called Late is added later to check that
        // renderers added afterwards are hidden too.
        MeshRenderer early = Child<MeshRenderer>(hider, "Early");

        Frames();
        Assert.Equal(0, probe.renderCount);
        Frames();
        // The first render comes on the second frame, not the first.
        Assert.Equal(1, probe.renderCount);
        probe.GetComponent<refresherScript>().refresh();
        Frames();
        // refresh() asks for one more render on the next frame.
        Assert.Equal(2, probe.renderCount);

        Material painted = paint.GetComponent<Renderer>().material;
        // ChangeColor gives the renderer its own opaque, non-white instance and leaves the shared
        // asset white.
        Assert.True(painted != asset && asset.color == Color.white && painted.color != Color.white && painted.color.a == 1);

        pulse.Trigger();
        own.Trigger(); // from the renderer's own colour
        Seconds(0.5f);
        Color half = pulse.GetComponent<Renderer>().material.color;
        // At 0.5 s the pulse is halfway from red to blue, so r and b are both near 0.5.
        Assert.InRange(half.r, 0.45f, 0.55f);
        Assert.InRange(half.b, 0.45f, 0.55f);
        Seconds(0.5f);
        Assert.InRange(pulse.GetComponent<Renderer>().material.color.b, 0.95f, 1f);
        pulse.Stop();
        own.Stop();
        // Stop puts back the starting state: own returns to green, and pulse returns to the
        // untouched red asset as its shared material.
        Assert.Equal(Color.green, own.GetComponent<Renderer>().material.color);
        Assert.Same(red, pulse.GetComponent<Renderer>().sharedMaterial);
        Assert.Equal(Color.red, red.color);

        // Offset speed 0.5 per second over the roughly one second run so far gives about 0.53.
        Assert.InRange(belt.GetComponent<Renderer>().material.GetTextureOffset("_MainTex").x, 0.52f, 0.54f);
        Assert.False(early.enabled);
        MeshRenderer late = Child<MeshRenderer>(hider, "Late");
        Seconds(4);
        Assert.False(late.enabled);
        AssertNoErrors();
    }

    [Fact]
    public void Room1LightSequencesBlinkThenTurnOnTheLampScripts()
    {
        GameObject lamp = Lamp(out Light light);
        GameObject[] shown = { new GameObject("1"), new GameObject("2"), new GameObject("3"), new GameObject("Next") };
        foreach (GameObject g in shown) g.SetActive(false);
        var cam = Spawn<Room1CamManager>("Cam", c =>
        {
            c.gameObject.AddComponent<AudioListener>();
            (c.gO1, c.gO2, c.gO3, c.nextRoom, c.lightToTurnOn) = (shown[0], shown[1], shown[2], shown[3], lamp);
        });
        // At 6.1 s the lamp is active and lit. It is dark by 6.3 s, inactive by 7.6 s, and active
        // again by 23.6 s with its sound and burst scripts enabled.
        Seconds(6.1f);
        Assert.True(light.enabled && lamp.activeSelf);
        Seconds(0.2f);
        Assert.False(light.enabled);
        Seconds(1.3f);
        Assert.False(lamp.activeSelf);
        Seconds(16);
        Assert.True(lamp.activeSelf && lamp.GetComponent<LightSoundController>().enabled && lamp.GetComponent<LightFlickerBurst>().enabled);
        cam.activateObj1(); cam.activateObj2(); cam.activateObj3(); cam.activateNext();
        Assert.All(shown, g => Assert.True(g.activeSelf));
        // After these calls the camera's AudioListener is expected to be off.
        Assert.False(cam.GetComponent<AudioListener>().enabled);

        GameObject lamp1 = Lamp(out Light light1);
        ParticleSystem sparks = lamp1.GetComponentInChildren<ParticleSystem>();
        Spawn<Room1Manager>("Room1", r => r.lightToBlink = lamp1);
        bool blinked = false;
        for (int i = 0; i < 40 * 60; i++)
        {
            Frames();
            // Latches true on any frame where the light is on, sparks are emitting and the
            // intensity is below its base of 2.
            blinked |= light1.enabled && sparks.emission.enabled && light1.intensity < 2;
        }
        Assert.True(blinked);
        // After 2400 frames the blinking is over: intensity is restored, sparks are off, the lamp
        // is inactive and its scripts are enabled.
        Assert.True(light1.intensity == 2 && !sparks.emission.enabled && !lamp1.activeSelf);
        Assert.True(lamp1.GetComponent<LightSoundController>().enabled && lamp1.GetComponent<LightFlickerBurst>().enabled);
        AssertNoErrors();
    }

    [Fact]
    public void CameraOrbitsCopierFollowsAndAnimationSpeedIsSet()
    {
        var target = new GameObject("Target");
        target.transform.position = new Vector3(0, 0, 10);
        target.transform.rotation = Quaternion.Euler(0, 90, 0);
        var orbit = Spawn<CameraRotation>("Cam", c => { c.target = target; c.speedMod = 9; });
        var copier = Spawn<PositionCopier>("Shadow", p => { p.toCopy = target.transform; p.followOffset = Vector3.up; });
        var door = Spawn<animSpeed>("Door", a => { a.gameObject.AddComponent<Animation>().AddClip(new AnimationClip(), "Open"); a.clipName = "Open"; a.s = 0.5f; });

        Seconds(1);
        // After one second the camera sits 10 units beyond the target on z and faces back along
        // -z.
        Assert.True(Vector3.Distance(orbit.transform.position, new Vector3(0, 0, 20)) < 0.01f);
        Assert.True(Vector3.Distance(orbit.transform.forward, Vector3.back) < 0.01f);
        // The copier takes the target's position plus followOffset, and a local rotation the test
        // expects as Euler(-90, 0, 90).
        Assert.True(copier.transform.position == new Vector3(0, 1, 10));
        Assert.True(copier.transform.localRotation == Quaternion.Euler(-90, 0, 90));
        Assert.Equal(0.5f, door.GetComponent<Animation>()["Open"].speed);
        AssertNoErrors();
    }

    [Fact]
    public void FlyingObjectsReachTheirTargetOnceAfterTheDelay()
    {
        int arrived = 0;
        var shelf = new GameObject("Shelf").transform;
        shelf.position = new Vector3(3, 0, 0);
        var book = Spawn<FlyingObject>("Book", f => { f.destination = shelf; f.myEvents.OnArrive.AddPersistentListener(() => arrived++); });
        Transform[] papers = { new GameObject("P1").transform, new GameObject("P2").transform };
        var stack = Spawn<FlyingObjects>("Papers", f => { f.toMove = papers; f.minFloat = f.maxFloat = 2; });
        Frames();

        book.Trigger();
        stack.Trigger();
        Seconds(0.45f);
        // At 0.45 s the book has not left the origin yet, so its flight waits for a delay.
        Assert.Equal(Vector3.zero, book.transform.position);
        Seconds(1.1f);
        Assert.True(Vector3.Distance(book.transform.position, shelf.position) < 1e-3f && arrived == 1);
        // minFloat and maxFloat are both 2, so each paper rises by exactly about 2.
        Assert.All(papers, p => Assert.InRange(p.position.y, 1.99f, 2.05f));

        shelf.position = new Vector3(6, 0, 0);
        book.Trigger();
        stack.Trigger();
        Seconds(2);
        // A second Trigger neither moves the book to the new shelf position nor raises OnArrive
        // again.
        Assert.True(book.transform.position.x < 3.01f && arrived == 1);
        // The papers, unlike the book, rise again on every trigger and now stand near y = 4.
        Assert.All(papers, p => Assert.InRange(p.position.y, 3.99f, 4.1f));
        AssertNoErrors();
    }
}
