/*
 * Checks start-up: the lobby scene must create each manager once, keep the managers across scene
 * loads and load the default language, and the built program launched with a VR flag must run
 * cleanly and report its mode.
 */
using System;
using System.Diagnostics;
using System.IO;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartupTests : GameTest
{
    [Fact]
    public void LobbySceneStartsManagersOnceAndLoadsDefaultLanguage()
    {
        StartLobby();
        Assert.Single(UnityEngine.Object.FindObjectsOfType<NetworkManager>());
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<SteamworksSDK>());
        Assert.True(SteamStandIn.Running);
        Assert.False(Net.isVR);
        Assert.Same(Net.dlcIDsNoVR, Net.dlcIDs);
        // Reading a known key proves that the default language table has been loaded.
        Assert.Equal("Next Hint: ", LocalizationManager.instance.GetLocalizedValue("Room.Hints.NextHint"));
        Assert.True(LocalizationManager.instance.buttons.activeSelf);

        // Back in scene 0 the creators find the surviving managers and make no second copy.
        SceneManager.LoadScene(0);
        Frames(2);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<NetworkManager>());
        Assert.Single(UnityEngine.Object.FindObjectsOfType<LocalizationManager>());

        // Language buttons show only in scene 0.
        SceneManager.LoadScene(2);
        Frames(2);
        Assert.False(LocalizationManager.instance.buttons.activeSelf);
        AssertNoErrors();
    }

    [Theory]
    [InlineData("-inVR", "(VR)")]
    [InlineData("-inVROculus", "(VR, Oculus)")]
    public void VRArgumentOnTheCommandLineStartsInVR(string arg, string mode)
    {
        // Runs the built game as a child process, "dotnet Example.dll <flag> 5"; the trailing 5 is
        // the frame count echoed in the expected output line.
        string dll = Path.Combine(AppContext.BaseDirectory, "Example.dll");
        ProcessStartInfo info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
        // ArgumentList passes each value as a separate argument, so no quoting has to be built by
        // hand.
        foreach (string a in new[] { dll, arg, "5" }) info.ArgumentList.Add(a);
        using Process p = Process.Start(info);
        // Standard output is read to the end before waiting, so the child cannot stall on a full
        // output pipe.
        string output = p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        Assert.Equal(0, p.ExitCode);
        Assert.Contains("Ran 5 frames in scene Lobby " + mode + ".", output);
        Assert.DoesNotContain("Error:", output);
    }
}
