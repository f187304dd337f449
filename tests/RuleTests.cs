/*
 * Tests for a five-by-five pipe puzzle: some call private LevelGenerator methods through
 * reflection on single-pipe solutions, and the rest load levels, drive the game with text commands
 * and read back its text rendering or its board cells. PlayerPrefs values are written before a
 * level is opened, since the loaded game reads them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class RuleTests : Play
{
    /// <summary>
    /// Takes the first non-public instance method with a matching name and argument count, so
    /// overloads with the same count are not told apart; First throws if none matches.
    /// </summary>
    private static object Call(object target, string method, params object[] args)
    {
        return target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic)
            .First(m => m.Name == method && m.GetParameters().Length == args.Length).Invoke(target, args);
    }

    /// <summary>
    /// Builds a solution holding one pipe at the centre cell (2,2), so that two such solutions
    /// always overlap on exactly that cell.
    /// </summary>
    private static Solution With(PipeTypeEnum kind, int turn, StreamType colour)
    {
        Solution solution = new Solution();
        solution.Add((PipeAbstract)Call(LevelGenerator.Instance, "MakePipe", kind, new Point(2, 2), turn, colour), 2, 2);
        return solution;
    }

    private static Solution Merge(Solution a, Solution b, int maxIntersection)
    {
        return (Solution)Call(LevelGenerator.Instance, "Merge", a, b, maxIntersection);
    }

    private int Amounts()
    {
        // Multiline lets ^ match at each line start, so the count shown beside every button is
        // summed into the number of pipes still waiting to be placed.
        return Regex.Matches(host.Show(), "^[A-E]: \\[pipe[A-E]\\] \"(\\d+)\"", RegexOptions.Multiline).Sum(m => int.Parse(m.Groups[1].Value));
    }

    [Fact]
    public void MergingCrossesTwoStraightPipesThatCrossAndRefusesAnyOtherOverlap()
    {
        OpenLevel(2);
        Solution across = With(PipeTypeEnum.TypeA, 0, StreamType.Blue);
        // Two straight pieces a quarter turn apart cross, which the merge may allow when one
        // intersection is permitted.
        Solution merged = Merge(across, With(PipeTypeEnum.TypeA, 1, StreamType.Red), 1);
        Assert.Equal(PipeTypeEnum.TypeD, merged.matrixPipe[2, 2].GetType());
        Assert.True(merged.matrixPipe[0, 0].isNull);
        // Merging with an empty solution must hand back the very same pipe object, not a copy.
        Assert.Same(across.matrixPipe[2, 2], Merge(across, new Solution(), 0).matrixPipe[2, 2]);

        // The same crossing fails when no intersection is allowed, and same-turn or non-straight
        // overlaps fail even when one is.
        Assert.Null(Merge(across, With(PipeTypeEnum.TypeA, 1, StreamType.Red), 0));
        Assert.Null(Merge(across, With(PipeTypeEnum.TypeA, 0, StreamType.Red), 1));
        Assert.Null(Merge(across, With(PipeTypeEnum.TypeC, 1, StreamType.Red), 1));
    }

    [Fact]
    public void EveryConfigurationGeneratesALevelWhosePipesJoinItsSources()
    {
        // Open-side bitmasks per pipe type at turn 0, indexed by the enum value; bit n is the side
        // whose neighbour lies at step[n].
        int[] arms = { 10, 11, 9, 15, 15 };
        int[,] step = { { 0, -1 }, { 1, 0 }, { 0, 1 }, { -1, 0 } };
        for (int config = 0; config < 4; config++)
        {
            PlayerPrefs.SetInt("CurrentLevel", config * 5);
            Engine.LoadScene("Game");
            host.Frames(180);
            Solution solution = CurrentSolution;
            Assert.Equal(2 * (config + 1), solution.sourceObjs.Count);
            Dictionary<int, int> open = new Dictionary<int, int>();
            foreach (PipeAbstract p in solution.pipeObjs)
            {
                int a = arms[(int)p.GetType()], turn = p.GetCurrentRotation();
                // Rotates the 4-bit mask left by the turn, e.g. a=9 (sides 0 and 3) at turn 1:
                // 18|1=19, &15=3, giving sides 0 and 1.
                open[p.GetX() + 10 * p.GetY()] = ((a << turn) | (a >> (4 - turn))) & 15;
            }
            List<int> sources = solution.sourceObjs.Select(o => o.GetComponent<Source>()).Select(s => s.x + 10 * s.y).ToList();
            foreach (KeyValuePair<int, int> cell in open)
            {
                for (int arm = 0; arm < 4; arm++)
                {
                    if ((cell.Value & (1 << arm)) == 0) continue;
                    int x = cell.Key % 10 + step[arm, 0], y = cell.Key / 10 + step[arm, 1];
                    // Inside the board the neighbour must open the opposite side (arm+2)%4; off
                    // the board the end must be a source, and Remove matches each source only
                    // once.
                    bool joined = x >= 0 && x < 5 && y >= 0 && y < 5
                        ? open.ContainsKey(x + 10 * y) && (open[x + 10 * y] & (1 << (arm + 2) % 4)) != 0
                        : sources.Remove(x + 10 * y);
                    Assert.True(joined, "config " + config + ": open end at " + cell.Key % 10 + "," + cell.Key / 10);
                }
            }
            // Every source must have been reached by some open end.
            Assert.Empty(sources);
        }
    }

    [Fact]
    public void ABoardWithALeakIsNotWonUntilThePipeIsTurned()
    {
        OpenLevel(2);
        PipeAbstract wrong = TurnablePipe();
        Place(wrong, 1);
        Solve();
        Run("wait 4");
        Assert.DoesNotContain("Result", host.Show());
        // The level is not won while the misplaced pipe still reports a leak.
        Assert.True(PlacedAt(wrong.GetX(), wrong.GetY()).CheckForLeak());

        // TypeA gets one tap and any other type three, with each tap turning the pipe once from
        // the offset Place gave it.
        for (int i = wrong.GetType() == PipeTypeEnum.TypeA ? 1 : 3; i > 0; i--) Run("tap " + wrong.GetX() + " " + wrong.GetY());
        Run("wait 6");
        Assert.Contains("Result: [result]", host.Show());
    }

    [Fact]
    public void APipeDroppedOffTheBoardOrOnAnotherGoesBackToItsButton()
    {
        OpenLevel(2);
        PipeAbstract first = TurnablePipe(), second = TurnablePipe(1);
        string a = "ABCDE".Substring((int)first.GetType(), 1), b = "ABCDE".Substring((int)second.GetType(), 1);
        int[] one = FreeCell(), two = FreeCell(1);
        int total = Amounts();

        // Dropping off the board or lifting a placed pipe back off leaves the button counts
        // unchanged and the cell empty.
        Run("drag " + a + " off", "drag " + a + " " + one[0] + " " + one[1], "drag " + one[0] + "," + one[1] + " off");
        Assert.Equal(total, Amounts());
        Assert.Equal(".", Cell(one[0], one[1]));

        Run("drag " + a + " " + one[0] + " " + one[1], "drag " + b + " " + two[0] + " " + two[1], "drag " + one[0] + "," + one[1] + " " + two[0] + " " + two[1]);
        // Only one of the two dragged pipes stays on the board, so the counts end one lower.
        Assert.Equal(total - 1, Amounts());
        Assert.Equal(".", Cell(one[0], one[1]));
        Assert.Equal(a, Cell(two[0], two[1]).Substring(1, 1));

        // A fixed pipe stays: the pipe dropped on it goes back.
        int fixedAt = Enumerable.Range(0, 25).First(i => Cell(i % 5, i / 5).EndsWith("*"));
        string fixedPipe = Cell(fixedAt % 5, fixedAt / 5);
        Run("drag " + b + " " + fixedAt % 5 + " " + fixedAt / 5, "wait 1");
        Assert.Equal(fixedPipe, Cell(fixedAt % 5, fixedAt / 5));
        Assert.Equal(total - 1, Amounts());
    }

    [Fact]
    public void WaterOfTwoColoursThatMeetsDrains()
    {
        OpenLevel(2);
        CurrentSolution.sourceObjs[1].GetComponent<Source>().type = StreamType.Red;
        Solve();
        foreach (PipeAbstract p in CurrentSolution.pipeObjs)
        {
            // The fourth character of each pipe cell must be the dash once the two colours meet.
            Assert.Equal("-", Cell(p.GetX(), p.GetY()).Substring(3, 1));
        }
    }

    [Fact]
    public void TheTimerBlinksAndTakesAStarAt80And40SecondsAndWarnsAt10()
    {
        OpenLevel(2);
        // Waits add up to 36, 41, 81 and 111 seconds from the level start.
        Run("wait 36");
        Assert.Contains("effect: blink playing", host.Show());
        Run("wait 5");
        Assert.Contains("Stars: [stars] [noStar] [star] [star]", host.Show());
        Run("wait 40");
        Assert.Contains("Stars: [stars] [noStar] [noStar] [star]", host.Show());
        Run("wait 30");
        Assert.Contains("effect: tenSeconds playing", host.Show());
    }

    [Fact]
    public void WithNoHintsLeftAHintShowsNothing()
    {
        PlayerPrefs.SetInt("TotalHint", 0);
        OpenLevel(2);
        Run("tap Hint");
        string game = host.Show();
        Assert.Contains("Hint: [hint] \"0/10\"", game);
        Assert.Equal(0, PlayerPrefs.GetInt("TotalHint"));
        // No board token of a lowercase type letter, a turn digit and a g may appear once the hint
        // is refused.
        Assert.Empty(Regex.Matches(game, " [^ ]?[abcde][0-3]g "));
    }
}
