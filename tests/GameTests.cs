using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class GameTests : Play
{
    [Fact]
    public void GameOpensWithALevelGeneratedFromItsConfiguration()
    {
        OpenLevel(6);
        string game = host.Show();
        Assert.Contains("Level: \"LEVEL 06\"", game);
        Assert.Contains("Hint: [hint] \"10/10\"", game);
        Assert.Matches("Timer: \\[clock\\] \"11[6-9]\"", game);
        Assert.Contains("music: game playing", game);
        for (int kind = 0; kind < 5; kind++)
        {
            int count = CurrentSolution.pipeObjs.Count(p => (int)p.GetType() == kind);
            Assert.Contains("ABCDE"[kind] + ": [pipe" + "ABCDE"[kind] + "] \"" + count.ToString("00") + "\"", game);
        }
        // Level 6 takes the second configuration: two colours, four sources on the border, one fixed pipe.
        Assert.Equal(4, Regex.Matches(game, "\\([gy]\\)").Count);
        Assert.Single(Regex.Matches(game, "[0-3][-gyrpw]+\\*"));
    }

    [Fact]
    public void APipeDraggedFromItsButtonLandsOnTheCellWithTheRotateIcon()
    {
        OpenLevel(2);
        PipeAbstract pipe = TurnablePipe();
        int[] cell = FreeCell();
        string button = "ABCDE".Substring((int)pipe.GetType(), 1);
        int before = CurrentSolution.pipeObjs.Count(p => p.GetType() == pipe.GetType());

        Run("drag " + button + " " + cell[0] + " " + cell[1]);
        Assert.Equal(button + "0", Cell(cell[0], cell[1]).Substring(1, 2));
        Assert.Contains(button + ": [pipe" + button + "] \"" + (before - 1).ToString("00") + "\"", host.Show());
        Assert.True(RotateIconCtr.Instance.gameObject.activeSelf);
        Assert.Equal(new Vector3(-456 + cell[0] * 228, 456 - cell[1] * 228), RotateIconCtr.Instance.transform.localPosition);
    }

    [Fact]
    public void TappingTurnsAndDraggingMovesAPlacedPipeButNotAFixedOne()
    {
        OpenLevel(2);
        PipeAbstract pipe = TurnablePipe();
        int[] from = FreeCell(), to = FreeCell(1);
        string kind = "ABCDE".Substring((int)pipe.GetType(), 1);
        Run("drag " + kind + " " + from[0] + " " + from[1], "tap " + from[0] + " " + from[1]);
        Assert.Equal(kind + "3", Cell(from[0], from[1]).Substring(1, 2));

        Run("drag " + from[0] + "," + from[1] + " " + to[0] + " " + to[1]);
        Assert.Equal(".", Cell(from[0], from[1]));
        Assert.Equal(kind + "3", Cell(to[0], to[1]).Substring(1, 2));

        int fixedAt = Enumerable.Range(0, 25).First(i => Cell(i % 5, i / 5).EndsWith("*"));
        string fixedPipe = Cell(fixedAt % 5, fixedAt / 5);
        Run("tap " + fixedAt % 5 + " " + fixedAt / 5, "drag " + fixedAt % 5 + "," + fixedAt / 5 + " " + from[0] + " " + from[1]);
        Assert.Equal(fixedPipe, Cell(fixedAt % 5, fixedAt / 5));
        Assert.Equal(".", Cell(from[0], from[1]));
    }

    [Fact]
    public void APipeJoinedToASourceTakesItsColourAndItsOpenEndLeaks()
    {
        OpenLevel(6);
        Point source = CurrentSolution.sources.First(s => s.type == StreamType.Red && PlacedAt(s.x, s.y) == null);
        Place(CurrentSolution.pipeObjs.First(p => p.GetX() == source.x && p.GetY() == source.y));
        Assert.Equal("y", Cell(source.x, source.y).Substring(3, 1));
        Assert.True(PlacedAt(source.x, source.y).CheckForLeak());
    }

    [Fact]
    public void ASolvedBoardWinsTheLevel()
    {
        OpenLevel(1);
        Solve();
        Run("wait 7");
        Assert.Contains("Result: [result] \"LEVEL 01\"", host.Show());
        Assert.Matches("\"0[0-3][0-9]S\" \\[star\\] \\[star\\] \\[star\\] \\[next\\]", host.Show());
        Assert.Equal(1, PlayerPrefs.GetInt("IsUnlocked1"));
        Assert.Equal(3, PlayerPrefs.GetInt("Level0TotalStar"));

        Run("tap Next", "wait 2");
        Assert.Contains("Level: \"LEVEL 02\"", host.Show());
    }

    [Fact]
    public void TimeRunningOutShowsTheLoseScreen()
    {
        OpenLevel(2);
        Run("wait 120");
        string lost = host.Show();
        Assert.Contains("Stars: [stars] [noStar] [noStar] [noStar]", lost);
        Assert.Contains("Result: [result] \"LEVEL 02\" \"120S\" [retry] [home]", lost);
        Assert.Equal(0f, ((Transform)Get(GameController.Instance, "retryButton")).localPosition.x);
        Assert.Equal(0, PlayerPrefs.GetInt("Level1TotalStar"));

        Run("tap Retry", "wait 2");
        Assert.DoesNotContain("Result", host.Show());
        Assert.Matches("Timer: \\[clock\\] \"11[6-9]\"", host.Show());
    }

    [Fact]
    public void AHintShowsASolutionPipeAndTheOfferPausesTheTimer()
    {
        OpenLevel(2);
        Run("tap Hint");
        string hinted = host.Show();
        Assert.Contains("Hint: [hint] \"9/10\"", hinted);
        Assert.Equal(9, PlayerPrefs.GetInt("TotalHint"));
        Assert.Single(Regex.Matches(hinted, " [^ ]?[abcde][0-3]g "));

        Run("tap HintOffer");
        int paused = ElapsedTimer.Instance.GetTime();
        Run("wait 3");
        Assert.Equal(paused, ElapsedTimer.Instance.GetTime());
        Run("tap CloseOffer", "wait 3");
        Assert.DoesNotContain("HintOfferPanel", host.Show());
        Assert.True(ElapsedTimer.Instance.GetTime() < paused - 1);
    }

    [Fact]
    public void ARewardedAdRefillsTheHints()
    {
        PlayerPrefs.SetInt("TotalHint", 3);
        Engine.LoadScene("Menu");
        Run("tap Balloon", "tap WatchAd");
        Assert.Equal(10, PlayerPrefs.GetInt("TotalHint"));
        Assert.DoesNotContain("Balloon", host.Show());

        PlayerPrefs.SetInt("TotalHint", 2);
        Run("tap CloseOffer");
        OpenLevel(2);
        Assert.Contains("Hint: [hint] \"2/10\"", host.Show());
        Run("tap HintOffer", "tap WatchAd");
        Assert.Contains("Hint: [hint] \"10/10\"", host.Show());
    }

    [Fact]
    public void TheFirstLevelShowsTheTutorialUntilAHintIsAsked()
    {
        OpenLevel(1);
        string tutorial = host.Show();
        Assert.Contains("TutorialPanel:", tutorial);
        Assert.Contains("Hint: [hint] \"9/10\"", tutorial);
        Assert.Single(Regex.Matches(tutorial, " [^ ]?[abcde][0-3]g "));
        Run("tap Hint");
        Assert.DoesNotContain("TutorialPanel", host.Show());

        Run("key escape", "wait 2");
        OpenLevel(2);
        Assert.DoesNotContain("TutorialPanel", host.Show());
    }

    [Fact]
    public void EscapeGoesHome()
    {
        OpenLevel(2);
        Run("key escape", "wait 2");
        Assert.Equal("Menu", Engine.sceneName);
    }

    [Fact]
    public void NextMapShowsAndHidesTheSolution()
    {
        OpenLevel(2);
        Run("tap NextMap", "tap NextMap");
        Assert.All(CurrentSolution.pipeObjs, p => Assert.True(p.gameObject.activeSelf));
        Run("tap NextMap");
        Assert.All(CurrentSolution.pipeObjs, p => Assert.False(p.gameObject.activeSelf));
    }
}
