/*
 * Checks small scene helpers. SimpleLoadScene loads its target scene, and ifsceneevents fires the
 * event at the loaded build index. ScriptActivator acts on Start or on each enable, with an
 * optional once-only limit, and StatePropagator passes enable, disable and trigger on to its
 * events. Count wraps a counter in a UnityEvent through a persistent listener.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Xunit;

public class SceneHelperTests : GameTest
{
    static UnityEvent Count(System.Action a)
    {
        var e = new UnityEvent();
        e.AddPersistentListener(() => a());
        return e;
    }

    [Fact]
    public void IntroSceneLoadsItsTargetWhoseSceneEventsPickTheLoadedScene()
    {
        int room = 0, lobby = 0;
        EngineHost.SceneBuilder = i =>
        {
            // The builder adds the event objects to scene 2 and to no other scene.
            if (i != 2) return;
            // Index 0 counts lobby, index 1 is null and index 2 counts room, so in scene 2 the
            // room counter moves and the lobby counter does not.
            Spawn<ifsceneevents>("Events", e => e.scene = new[] { Count(() => lobby++), null, Count(() => room++) });
            // Short has no entry at index 2, and Unset holds nothing but nulls; neither may raise
            // an error.
            Spawn<ifsceneevents>("Short", e => e.scene = new[] { Count(() => lobby++) });
            Spawn<ifsceneevents>("Unset", e => e.scene = new UnityEvent[3]);
        };
        var intro = Spawn<SimpleLoadScene>("Intro", s => s.sceneID = 2);

        // After the first frame scene 0 is still loaded; two more frames finish loading scene 2,
        // which removes the intro object.
        Frames();
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Frames(2);
        Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
        Assert.True(intro == null);
        Assert.Equal((1, 0), (room, lobby));
        AssertNoErrors();
    }

    [Fact]
    public void ScriptActivatorRunsOnStartOrOnEachEnableAndStatePropagatorPassesItOn()
    {
        int enabled = 0, disabled = 0, triggered = 0;
        var light = Spawn<StatePropagator>("Light", p =>
        {
            p.events.OnEnable = Count(() => enabled++);
            p.events.OnDisable = Count(() => disabled++);
            p.events.OnTrigger = Count(() => triggered++);
        });
        var door = new GameObject("Door");
        door.SetActive(false);
        Spawn<ScriptActivator>("Opener", a => a.objects = new[] { door });
        var switcher = Spawn<ScriptActivator>("Switch", a =>
        {
            a.objects = new[] { light.gameObject };
            (a.todo, a.RunOnEnable, a.OnlyOnce) = (ScriptActivator.Action.Deactivate, true, false);
        });
        // Opener waits for Start, so the door is still off. Switch already ran on enable and
        // deactivated the light, which gives one enable and one disable.
        Assert.False(door.activeSelf);
        Assert.Equal((1, 1), (enabled, disabled));

        Frames();
        Assert.True(door.activeSelf);
        light.gameObject.SetActive(true);
        switcher.gameObject.SetActive(false);
        switcher.gameObject.SetActive(true);
        // With RunOnEnable, each off-on cycle of Switch deactivates the light again.
        Assert.Equal((2, 2), (enabled, disabled));
        light.OnTrigger();
        Assert.Equal(1, triggered);

        // Once OnlyOnce is set, the switch, which has already run, leaves the light on.
        switcher.OnlyOnce = true;
        light.gameObject.SetActive(true);
        switcher.gameObject.SetActive(false);
        switcher.gameObject.SetActive(true);
        Assert.True(light.gameObject.activeSelf);
        AssertNoErrors();
    }
}
