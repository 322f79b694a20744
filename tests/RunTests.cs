/*
 * Plays the game end to end through Host command scripts and checks the text the run produces:
 * snapshot views from each show command, standard output and error, and the save and prefs files.
 * Most runs begin with Start, which waits for the menu and presses PlayGame. Some runs pass hook
 * words such as runprobe or a taps= list as a first argument. Under runprobe, RunProbe writes
 * 'probe <name> <value>' lines to standard output during play. Probe reads those lines back as
 * floats in order, so tests can check numbers the views never show.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class RunTests
{
    /// <summary>
    /// Waits out the load into the main menu, then starts a run; most tests below prepend it to
    /// their own commands.
    /// </summary>
    static readonly string[] Start = { "wait 3", "click UI_MainMenu PlayGame" };

    static float[] Probe(Host host, string what)
    {
        // Collects every value printed as 'probe <what> <value>' in output order, parsed with the
        // invariant culture to match how RunProbe formats them; a name that was never printed
        // gives an empty array.
        return Regex.Matches(host.Out, "probe " + what + " (\\S+)").Select(m => float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture)).ToArray();
    }

    [Fact]
    public void StartShowsMainMenuAndWritesSaveFiles()
    {
        // A fresh host with no run started: one show of the main menu with zero gems and the
        // remove-ads offer, and both save files already on disk.
        Host host = new Host().Run(new[] { "wait 3", "show" });
        string menu = host.Shows.Single();
        Assert.Contains("UI_MainMenu", menu);
        Assert.Contains("Amount: 0", menu);
        Assert.Contains("RemoveAdsObj", menu);
        Assert.Contains("gems 0", menu);
        Assert.True(File.Exists(host.SavePath));
        Assert.True(File.Exists(host.PrefsPath));
    }

    [Fact]
    public void TutorialRunsDemoBlocksThenClosingSavesItAndTheMenuReplaysIt()
    {
        // The first run opens the tutorial. Closing it lets the demo play and the run ends by
        // falling. Restart returns to the menu, and LoadTutorialLevel opens the tutorial again
        // over the main game view.
        Host host = new Host().Run("runprobe,taps=PP", Start.Concat(new[] { "wait 3", "show", "wait 3", "click UI_Tutorial CloseMenu", "wait 15", "show",
            "click UI_GameOver RestartGame", "wait 3", "click UI_MainMenu LoadTutorialLevel", "wait 5", "show" }).ToArray());
        string[] views = host.Shows;
        Assert.Contains("UI_Tutorial", views[0]);
        Assert.EndsWith("score 0\n", views[0]);
        // Exactly one probe demo line, printed when the tutorial closes, counting 2 to 6 Tap
        // triggers on its finger animator.
        Assert.InRange(Probe(host, "demo").Single(), 2, 6);
        Assert.Contains("TutorialFinished\t1", File.ReadAllText(host.PrefsPath));
        // Cumulative score after each stop: 2 after the first and 5 after the second, so the
        // second stop was worth 3.
        Assert.Equal(new float[] { 2, 5 }, Probe(host, "score"));
        Assert.Contains("ScoreStatus: NEW RECORD", views[1]);
        Assert.Contains("UI_Tutorial", views[2]);
        Assert.Contains("UI_MainGame", views[2]);
    }

    [Fact]
    public void TapsStopBlocksAndPerfectStopsShowTheCombo()
    {
        Host host = Host.WithTutorialDone().Run("taps=NP", Start.Concat(Host.Repeat(24, "wait 0.5", "show")).ToArray());
        string[] views = host.Shows;
        // Index of the first snapshot at score 1 and the first at score 3; the plain stop must
        // come strictly first, and no NICE! text may appear before the perfect stop.
        int plain = Array.FindIndex(views, v => v.Contains("ScoreText: 1\n"));
        int perfect = Array.FindIndex(views, v => v.Contains("ScoreText: 3\n"));
        Assert.InRange(plain, 0, perfect - 1);
        Assert.DoesNotContain(views.Take(perfect), v => v.Contains("NICE!"));
        Assert.Contains("NICE! +1", views[perfect]);
        Assert.Contains("CurrScoreText: 3", views.Last());
    }

    /// <summary>
    /// Two runs that end by falling: each ends once, the best is kept, restart and the back key
    /// both bring back a clean main menu.
    /// </summary>
    [Fact]
    public void GameOverShowsTheScoreOnceAndRestartReloadsTheMenu()
    {
        string[] run = { "click UI_MainMenu PlayGame", "wait 15", "show", "wait 5" };
        // Runs twice: the first game over is left with RestartGame, the second with the back key;
        // the shared run list keeps both runs identical so their scores match.
        Host host = Host.WithTutorialDone().Run("runprobe,taps=NP", new[] { "wait 3" }.Concat(run).Concat(new[] { "click UI_GameOver RestartGame", "wait 3", "show" })
            .Concat(run).Concat(new[] { "key escape", "wait 3", "show" }).ToArray());
        string[] views = host.Shows;
        Assert.Equal(4, views.Length);
        foreach (string line in new[] { "ScoreStatus: NEW RECORD", "CurrScoreText: 3", "BestScoreText: 3" })
        {
            Assert.Contains(line, views[0]);
            // Only the status line changes here; the score lines pass through Replace unchanged,
            // so the second game over must show the same 3 as current and best.
            Assert.Contains(line.Replace("NEW RECORD", "YOU SCORED"), views[2]);
        }
        // A single UI_GameOver in the first view shows the game-over screen was opened once, not
        // stacked.
        Assert.Single(Regex.Matches(views[0], "UI_GameOver"));
        foreach (string menu in new[] { views[1], views[3] })
        {
            Assert.StartsWith("UI_MainMenu", menu);
            Assert.EndsWith("score 0\n", menu);
            Assert.DoesNotContain("UI_GameOver", menu);
            Assert.DoesNotContain("UI_MainGame", menu);
        }
        // One probe end and one score report per run.
        Assert.Equal(2, Regex.Matches(host.Out, "probe end").Count);
        Assert.Equal(2, Regex.Matches(host.Err, "score 3 reported").Count);
        SaveData save = host.ReadSave();
        Assert.Equal(3, save.Highscore);
        Assert.Equal(2, save.GameStats["STAT_PLAY_COUNT"].Count);
    }

    [Fact]
    public void PauseStopsTimeAndResumeCountsDown()
    {
        // Loses focus one second into the run and stays away 20 s; the first view must still be
        // the running game with a resume button and no countdown.
        Host host = Host.WithTutorialDone().Run(Start.Concat(new[] { "wait 1", "focus off", "wait 20", "focus on", "wait 0.5", "show",
            "click UI_ResumeGame ResumeGame", "wait 0.5", "show", "wait 1", "show", "wait 1", "show", "wait 3", "show", "wait 15", "show" }).ToArray());
        string[] views = host.Shows;
        Assert.Contains("UI_MainGame", views[0]);
        Assert.Contains("ResumeButtonObj", views[0]);
        Assert.DoesNotContain("CountDownObj", views[0]);
        // After resume the countdown steps 3, 2, 1 at one-second snapshots, the resume screen is
        // gone 3 s later, and the run later ends normally.
        Assert.Contains("CountdownText: 3\n", views[1]);
        Assert.Contains("CountdownText: 2\n", views[2]);
        Assert.Contains("CountdownText: 1\n", views[3]);
        Assert.DoesNotContain("UI_ResumeGame", views[4]);
        Assert.Contains("UI_MainGame", views[4]);
        Assert.Contains("UI_GameOver", views[5]);
    }

    [Fact]
    public void BackKeyOnTheMainMenuStampsSavesAndQuits()
    {
        Host host = new Host().Run(new[] { "wait 3", "key escape", "wait 1", "show" });
        // No show output, because the back key quits before the show command runs; a stamp year
        // after 2000 shows the offline stamp was set on the way out.
        Assert.Empty(host.Shows);
        Assert.True(host.ReadSave().gameUpgradesData.LastOfflineStamp.Year > 2000);
    }

    /// <summary>
    /// Stops within 0.1 of the line are perfect; the combo bonus caps at 5 and a miss resets it;
    /// the speed climbs from 1 to 2.5 over 75 s of play and stays there; the camera keeps its
    /// distance from the player through the player's start ramp.
    /// </summary>
    [Fact]
    public void PerfectWindowComboCapAndSpeedRamp()
    {
        // One entry per stop, giving these per-stop gains: 0.05 is perfect and gives 1 plus a
        // bonus of 1, and 0.15 is plain and gives 1. The next six 0 marks give 2, 3, 4, 5, 6 and
        // 6, the bonus stopping at 5. Then 0.2 resets to a plain 1, and the next 0 starts again at
        // 2.
        string marks = "taps=0.05;0.15;0;0;0;0;0;0;0.2;0;" + string.Join(";", Enumerable.Repeat("0", 150));
        Host host = Host.WithTutorialDone().Run("runprobe," + marks, Start.Concat(new[] { "wait 95" }).ToArray());
        // Prepending 0 turns the cumulative scores into per-stop gains through the pairwise
        // differences.
        float[] scores = Probe(host, "score").Prepend(0).ToArray();
        Assert.Equal(new float[] { 2, 1, 2, 3, 4, 5, 6, 6, 1, 2 }, scores.Zip(scores.Skip(1), (a, b) => b - a).Take(10));
        float[] speeds = Probe(host, "speed");
        // Speed is printed at 0, 5, 10 ... s of play, so 19 values cover 90 s; entry i must equal
        // 1 + 0.1 i capped at 2.5, so entry 15 (75 s) is 2.5 and later ones stay there.
        Assert.True(speeds.Length >= 19, host.Out);
        for (int i = 0; i < 19; i++)
        {
            Assert.Equal(Math.Min(2.5f, 1 + i * 0.1f), speeds[i], 0.01f);
        }
        float[] gaps = Probe(host, "gap");
        // The camera gap at 0.6 s and at 3 s must agree within 0.1.
        Assert.Equal(gaps[0], gaps[1], 0.1f);
    }
}

/// <summary>
/// Hook word "runprobe": prints each score, the end of each run, the demo taps of a closed
/// tutorial, the speed every 5 s of play and the camera's distance from the player 0.6 s and 3 s
/// into each run.
/// </summary>
internal class RunProbe : MonoBehaviour
{
    /// <summary>
    /// Seconds of play, counted only while a run is in progress, and the play time at which the
    /// next speed line is due.
    /// </summary>
    float played, nextReport;

    /// <summary>
    /// Subscribes the static game events only when the hook words include runprobe, then registers
    /// this component for the main level.
    /// </summary>
    static void OnHostStart(string[] words)
    {
        if (!words.Contains("runprobe"))
        {
            return;
        }
        ScoringSystem.onScoreUpdated += () => Console.WriteLine("probe score " + ScoringSystem.Instance.SessionScore);
        GameManager.onGameEnd += () => Console.WriteLine("probe end 0");
        // When the tutorial status turns off, prints how many Tap triggers the finger animator
        // got, taken from the first scene object carrying UITutorial; turning on prints nothing.
        UITutorial.onTutorialStatus += on =>
        {
            if (on)
            {
                return;
            }
            Animator finger = UnityHost.SceneObjects.Select(g => g.GetComponent<UITutorial>()).First(t => t != null).fingerAnim;
            // The count comes from the Animator's non-public calls list, read by reflection, where
            // each entry is a recorded call such as 'SetTrigger Tap'.
            var calls = (List<string>)typeof(Animator).GetField("calls", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(finger);
            Console.WriteLine("probe demo " + calls.Count(c => c == "SetTrigger Tap"));
        };
        StartupHook.AddOnMainLevel<RunProbe>();
    }

    void Update()
    {
        // Frames with no run in progress add nothing to played, so the 5 s steps and the gap marks
        // count play time only.
        if (!GameManager.Instance.isGameInProgress)
        {
            return;
        }
        // nextReport starts at 0, so the first speed line prints on the first frame of play, then
        // every 5 s of play after that.
        if (played >= nextReport)
        {
            Console.WriteLine("probe speed " + EnvironmentGenerator.Instance.gameSpeed.ToString(CultureInfo.InvariantCulture));
            nextReport += 5f;
        }
        foreach (float at in new[] { 0.6f, 3f })
        {
            // A mark fires on the frame whose step carries played across it: with played at 0.58
            // and a 0.03 s frame, 0.58 < 0.6 and 0.61 >= 0.6, so the gap prints once. Later frames
            // start past the mark.
            if (played < at && played + Time.deltaTime >= at)
            {
                float gap = Camera.main.transform.position.z - GameManager.Instance.LocalPlayer.transform.position.z;
                Console.WriteLine("probe gap " + gap.ToString(CultureInfo.InvariantCulture));
            }
        }
        // Added after the checks so the crossing test above sees the time before this frame's
        // step.
        played += Time.deltaTime;
    }
}
