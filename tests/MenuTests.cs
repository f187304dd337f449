using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : Play
{
    [Fact]
    public void MenuOpensWithTheFirstLevelUnlockedAndItsMusic()
    {
        Assert.Equal(1, PlayerPrefs.GetInt("IsUnlocked0"));
        string menu = host.Show();
        Assert.Contains("music: menu playing", menu);
        Assert.DoesNotContain("Balloon", menu);

        PlayerPrefs.SetInt("TotalHint", 9);
        Engine.LoadScene("Menu");
        Assert.Contains("Balloon: [balloon] \"Free hints\"", host.Show());
    }

    [Fact]
    public void PlayOpensTheLevelSelectorWithEachLevelsLockAndStars()
    {
        PlayerPrefs.SetInt("Level0TotalStar", 2);
        Run("tap Play");
        string selector = host.Show();
        Assert.DoesNotContain("Play:", selector);
        Assert.Contains("Level01: [unlocked] \"01\" [star] [star] [empty]", selector);
        Assert.Contains("Level20: [locked] \"20\" [empty] [empty] [empty]", selector);
    }

    [Fact]
    public void ALevelNumberHasTwoDigitsAndALockedOneIsGray()
    {
        PlayerPrefs.SetInt("IsUnlocked9", 1);
        Run("tap Play");
        string selector = host.Show();
        Assert.Contains("Level09: [locked] \"09\"", selector);
        Assert.Contains("Level10: [unlocked] \"10\"", selector);
        Transform levels = LevelSelector.Instance.transform.GetChild(0);
        Assert.Equal(Color.gray, levels.GetChild(8).GetChild(0).GetComponent<Text>().color);
        Assert.Equal(Color.white, levels.GetChild(9).GetChild(0).GetComponent<Text>().color);
    }

    [Fact]
    public void ChoosingALevelLoadsTheGameOnlyWhenItIsUnlocked()
    {
        Run("tap Play", "tap Level02", "wait 2");
        Assert.Equal("Menu", Engine.sceneName);
        Assert.Contains("effect: click playing", host.Show());

        Run("tap Level01", "wait 0.8");
        Assert.Equal(0, PlayerPrefs.GetInt("CurrentLevel", -1));
        Assert.Equal(21015f, PlayerPrefs.GetFloat("LastLevelPosition"));
        Assert.Contains("Loading: [loading]", host.Show());
        Run("wait 1");
        Assert.Equal("Game", Engine.sceneName);
    }

    [Fact]
    public void SoundAndMusicToggle()
    {
        Run("tap Music");
        Assert.Contains("music: menu stopped", host.Show());
        Run("tap Music");
        Assert.Contains("music: menu playing", host.Show());

        Run("tap Sound", "tap Play", "tap Level02");
        Assert.Equal(0, PlayerPrefs.GetInt("Sound", 1));
        Assert.Equal("mute", ((Image)Get(Settings.Instance, "soundImage")).sprite.name);
        Assert.Contains("effect: none", host.Show());

        // Each setting is kept on its own over a restart.
        Engine.LoadScene("Menu");
        Assert.Contains("Sound: [mute]", host.Show());
        Assert.Contains("music: menu playing", host.Show());
        Run("tap Sound", "tap Music");
        Engine.LoadScene("Menu");
        Assert.Contains("Sound: [unmute]", host.Show());
        Assert.Contains("music: none", host.Show());
        Run("tap Music");
        Assert.Contains("music: menu playing", host.Show());
    }
}
