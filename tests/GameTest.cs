using System;
using System.IO;
using System.Linq;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;
using Xunit;

/// <summary>
/// Each test starts a fresh engine and Steam world; StartLobby loads the first scene the way the game starts.
/// </summary>
public abstract class GameTest : IDisposable
{
    readonly string prefs = Path.Combine(Path.GetTempPath(), "escape-tests-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        EngineHost.Reset();
        SteamStandIn.Reset();
        Directory.CreateDirectory(prefs);
        Application.SetPersistentDataPath(prefs);
    }

    public virtual void Dispose()
    {
        EngineHost.Reset();
        try { Directory.Delete(prefs, true); } catch (IOException) { }
    }

    /// <summary>Builds scene 0 (lobby) with its managers and runs the first frames.</summary>
    protected static void StartLobby()
    {
        LobbyScene.Install();
        SceneManager.LoadScene(0);
        Frames(3);
    }

    protected static void Frames(int n = 1) => EngineHost.RunFrames(n);

    protected static void Seconds(float s) => EngineHost.RunSeconds(s);

    /// <summary>A scene object whose serialized fields are set before it wakes.</summary>
    protected static T Spawn<T>(string name, Action<T> setup = null) where T : Component
        => LobbyScene.Spawn<T>(name, c => setup?.Invoke(c));

    protected static void AssertNoErrors() =>
        Assert.DoesNotContain(UnityEngine.Debug.Logs, l => l.StartsWith("Error:"));

    protected static NetworkManager Net => NetworkManager.S;

    protected static T Menu<T>() where T : Component =>
        Object.FindObjectOfType<LobbyUIController>().GetComponentInChildren<T>(true);

    /// <summary>The lobby scene's local desktop player.</summary>
    protected static FirstPersonController Player()
    {
        StartLobby();
        return Array.Find(Object.FindObjectsOfType<FirstPersonController>(), f => f.isLocalPlayer);
    }

    protected static void Press(KeyCode key)
    {
        Input.SetKey(key, true); Frames(1); Input.SetKey(key, false); Frames(1);
    }

    protected static void Click()
    {
        Input.SetMouseButton(0, true); Frames(1); Input.SetMouseButton(0, false); Frames(1);
    }

    protected static void Near(Vector3 expected, Vector3 actual) =>
        Assert.True((expected - actual).magnitude < 1e-3f, expected + " != " + actual);

    /// <summary>The local player creates a lobby through the menu; returns its id.</summary>
    protected static CSteamID CreateOwnLobby()
    {
        Menu<LobbyListController>().createButton();
        Frames(3);
        SteamMatchmaking.RequestLobbyList();
        Frames(3);
        return SteamMatchmaking.GetLobbyByIndex(0);
    }

    /// <summary>The local player joins a lobby a remote user owns.</summary>
    protected static (SteamStandInUser owner, CSteamID lobby) JoinRemoteLobby(int level = 2)
    {
        var (owner, lobby) = RemoteLobby("Ann", level);
        Net.JoinLobby(lobby.m_SteamID);
        Frames(3);
        return (owner, lobby);
    }

    /// <summary>A remote Steam user who owns a public lobby, with the lobby data the game writes.</summary>
    protected static (SteamStandInUser user, CSteamID lobby) RemoteLobby(string persona, int level = 2)
    {
        SteamStandInUser u = SteamStandIn.AddUser(persona);
        CSteamID lobby = u.CreateLobby(ELobbyType.k_ELobbyTypePublic, 6);
        u.SetLobbyData(lobby, "name", persona + "'s game");
        u.SetLobbyData(lobby, "gameStarted", "f");
        u.SetLobbyData(lobby, "level", level.ToString());
        u.SetLobbyData(lobby, "inviteOnly", "f");
        u.SetLobbyData(lobby, "HintsOn", "t");
        u.SetLobbyData(lobby, "TimeOn", "t");
        return (u, lobby);
    }
}
