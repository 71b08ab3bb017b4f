// The start: builds the lobby scene and runs frames until Application.Quit or the frame count
// (the last number among the arguments, default 300); other arguments such as -inVR reach the game as they are.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static int Main(string[] args)
    {
        int frames = 300;
        foreach (string a in args) if (int.TryParse(a, out int n)) frames = n;
        LobbyScene.Install();
        SceneManager.LoadScene(0);
        int ran = EngineHost.RunFrames(frames);
        Console.WriteLine("Ran " + ran + " frames in scene " + SceneManager.GetActiveScene().name
            + (NetworkManager.S.isVR ? " (VR" + (NetworkManager.S.Oculus ? ", Oculus)" : ")") : " (desktop)") + ".");
        return 0;
    }
}
