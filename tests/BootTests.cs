using UnityEngine;
using Xunit;

public class BootTests : GameTest
{
    [Fact]
    public void BootReachesTheMainMenuWithMusicAndEscapeThereQuits()
    {
        bool lQuit = false;
        Application.quitting += () => lQuit = true;
        Boot();
        Assert.Equal("sceneMain", ActiveScene);
        Assert.True(Music.isPlaying);
        Assert.NotEmpty(Data.GameLevels);

        Host.SetKey(KeyCode.Escape, true);
        Frames(1);
        Assert.True(lQuit);
    }

    [Fact]
    public void EscapeHeldOnTheOptionsScreenGoesBackOnceWithoutQuitting()
    {
        bool lQuit = false;
        Application.quitting += () => lQuit = true;
        Boot();
        UnityEngine.SceneManagement.SceneManager.LoadScene("sceneOptions");
        Frames(1);
        Assert.Equal("sceneOptions", ActiveScene);

        Host.SetKey(KeyCode.Escape, true);
        Frames(4);
        Assert.Equal("sceneMain", ActiveScene);
        Assert.False(lQuit);
    }
}
