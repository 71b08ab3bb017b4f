using System;
using System.IO;
using System.Linq;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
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
