using System.Linq;
using UnityEngine;
using Xunit;

public class StartupTests : GameTest
{
    [Fact]
    public void LobbySceneStartsManagersOnceAndLoadsDefaultLanguage()
    {
        StartLobby();
        Assert.Single(Object.FindObjectsOfType<NetworkManager>());
        Assert.NotNull(Object.FindObjectOfType<SteamworksSDK>());
        Assert.Equal("Next Hint", LocalizationManager.instance.GetLocalizedValue("Room.Hints.NextHint"));
        Assert.True(LocalizationManager.instance.buttons.activeSelf);

        // Back in scene 0 the creators find the surviving managers and make no second copy.
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
        Frames(2);
        Assert.Single(Object.FindObjectsOfType<NetworkManager>());
        Assert.Single(Object.FindObjectsOfType<LocalizationManager>());
        AssertNoErrors();
    }
}
