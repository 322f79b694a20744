/*
 * Checks the game's services, such as billing, ads, boards, notifications, sharing, audio and
 * pop-ups, by running Host command scripts. The tests read the views from show commands and the
 * tagged lines written to standard error. Prepared writes a save before the run, so a test can
 * start with a set play count, best score or offline-gems level. The word 'paid' is passed where a
 * purchase has to succeed. ServiceHooks acts on the audio and popups words: it adds an audio state
 * printer, and it opens a loading overlay and pop-ups on the main level.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ServiceTests
{
    /// <summary>
    /// Only waits for the main menu; unlike the run tests, it does not start a run.
    /// </summary>
    static readonly string[] Start = { "wait 3" };
    /// <summary>
    /// Starts a run, waits 12 s for it to end by falling, then snapshots the game-over view.
    /// </summary>
    static readonly string[] PlayToGameOver = { "click UI_MainMenu PlayGame", "wait 12", "show" };
    /// <summary>
    /// Leaves the game-over screen and waits for the menu to load again.
    /// </summary>
    static readonly string[] Restart = { "click UI_GameOver RestartGame", "wait 3" };

    static string[] Commands(params string[][] parts)
    {
        // Flattens the command groups, in order, into one script.
        return parts.SelectMany(p => p).ToArray();
    }

    static int Gems(string show)
    {
        // Reads the number after 'gems ' in a view; only the first match is used.
        return int.Parse(Regex.Match(show, @"gems (\d+)").Groups[1].Value);
    }

    static int Count(string text, string part)
    {
        // Counts literal occurrences; escaping keeps characters such as the brackets in
        // '[billing]' from being read as regex syntax.
        return Regex.Matches(text, Regex.Escape(part)).Count;
    }

    /// <summary>
    /// A start with the tutorial done and the given play count, best score and offline-gems level.
    /// </summary>
    static Host Prepared(int plays, int highscore = 0, int gemsPerHourLevel = 0)
    {
        // Starts from a save with no gems, replaces its stats with a single play-count entry and
        // its upgrades with only the offline-gems level, then writes it before any Run.
        Host host = Host.WithTutorialDone();
        SaveData save = Host.SaveWithGems(0);
        save.Highscore = highscore;
        save.GameStats = new Dictionary<string, GameStat> { { GameStatistics.PLAY_COUNT, new GameStat(GameStatistics.PLAY_COUNT, "Play Count", plays, "") } };
        save.gameUpgradesData = new GameUpgradesData { GemsPerHourLevel = gemsPerHourLevel };
        host.WriteSave(save);
        return host;
    }

    [Fact]
    public void StoreListsProductsRefusesUnpaidRestoresAndCloses()
    {
        // No 'paid' word, so buying the gems pack is refused: a failure notice and no gems, then a
        // restore notice, then the store closes.
        Host host = new Host().Run(Commands(Start, new[] { "click UI_MainMenu OpenIAPStore", "wait 1", "show",
            "click Product1 BuyMarketItem", "wait 0.5", "show", "wait 3.5",
            "click UI_IAPMenu RefreshEverything", "wait 0.5", "show", "click UI_IAPMenu CloseMenu", "wait 1", "show" }));
        string[] shows = host.Shows;
        Assert.Contains("priceField: $2.99\n    descriptionField: Remove Ads", shows[0]);
        Assert.Contains("priceField: $0.99\n    descriptionField: 1000 Gems", shows[0]);
        Assert.Contains("[billing] purchase of velterel_mp_gems_pack_1 refused (unpaid)", host.Err);
        Assert.Contains("infoText: Purchase Failed - 1000 Gems", shows[1]);
        Assert.Equal(0, Gems(shows[1]));
        Assert.Contains("infoText: RESTORING PURCHASES", shows[2]);
        Assert.DoesNotContain("UI_IAPMenu", shows[3]);
    }

    [Fact]
    public void PaidRemoveAdsGivesGemsHidesOffersAndIsNotSoldTwice()
    {
        // With 'paid' the remove-ads purchase succeeds once. A second click only shows the
        // already-purchased notice and adds no billing line. The game over that follows shows no
        // interstitial.
        Host host = Prepared(3).Run("paid", Commands(Start, new[] { "show", "click UI_MainMenu OpenIAPStore", "wait 1",
            "click Product0 BuyMarketItem", "wait 0.5", "show", "wait 3.5", "click Product0 BuyMarketItem", "wait 0.5", "show",
            "click UI_IAPMenu CloseMenu", "wait 1" }, PlayToGameOver));
        string[] shows = host.Shows;
        Assert.Contains("  RemoveAdsObj\n", shows[0]);
        Assert.Contains("infoText: Purchased - Remove Ads", shows[1]);
        Assert.Equal(1000, Gems(shows[1]));
        Assert.DoesNotContain("  RemoveAdsObj\n", shows[1]);
        Assert.Contains("RemoveAdsChecker\n    EnableObject", shows[1]);
        Assert.Contains("infoText: ALREADY PURCHASED!", shows[2]);
        Assert.Equal(1, Count(host.Err, "[billing] purchase of"));
        Assert.DoesNotContain("[ads] interstitial", host.Err);
        Assert.DoesNotContain("RemoveAdsObj", shows[3]);
    }

    [Fact]
    public void AdsAfterThreePlaysAndRewardedVideoPaysThroughReward()
    {
        // One full run and back to the menu.
        string[] play = Commands(PlayToGameOver, Restart);
        // From a fresh save the menu's rewarded video is not ready and only shows a notice. After
        // three runs, the fourth game over brings one interstitial and the remove-ads offer in
        // place of the extra-gems offer.
        Host host = Host.WithTutorialDone().Run(Commands(Start, new[] { "click UI_MainMenu RewardedVideoWithReward 25", "wait 0.5", "show" },
            play, play, play, PlayToGameOver, new[] { "click UI_GameOver RewardedVideoWithReward 25", "wait 0.5", "show", "wait 4", "show" }));
        string[] shows = host.Shows;
        Assert.Contains("infoText: CHECK BACK LATER", shows[0]);
        for (int i = 1; i <= 3; i++)
        {
            Assert.Contains("WatchAdForExtraGemsObj", shows[i]);
            Assert.DoesNotContain("RemoveAdsObj", shows[i]);
        }
        Assert.Equal(1, Count(host.Err, "[ads] interstitial shown"));
        Assert.Contains("RemoveAdsObj", shows[4]);
        Assert.DoesNotContain("WatchAdForExtraGemsObj", shows[4]);
        Assert.Contains("[ads] rewarded video shown", host.Err);
        Assert.Contains("UI_VirtualCurrencyReward", shows[5]);
        // The reward screen shows half a second after the rewarded click, and 4 s later the gem
        // count is the count before the video plus 25.
        Assert.Equal(Gems(shows[4]) + 25, Gems(shows[6]));
    }

    /// <summary>
    /// Remove ads bought, then a new start: not sold or granted again, no offer, no interstitial.
    /// </summary>
    [Fact]
    public void RemoveAdsIsGrantedOnceAndStopsAdsAfterARestart()
    {
        // Two runs on one host: the first buys remove ads, and the second starts from the save the
        // first left. The checks index the second run's shows from 0 and expect no '[billing]' in
        // Err, so they take Shows and Err as covering only the latest Run.
        Host host = Prepared(5).Run("paid", Commands(Start, new[] { "click UI_MainMenu OpenIAPStore", "wait 1", "click Product0 BuyMarketItem", "wait 6" }));
        host.Run("paid", Commands(Start, new[] { "show", "click UI_MainMenu OpenIAPStore", "wait 1",
            "click Product0 BuyMarketItem", "wait 0.5", "show", "click UI_IAPMenu CloseMenu", "wait 1" }, PlayToGameOver));
        string[] shows = host.Shows;
        Assert.DoesNotContain("  RemoveAdsObj\n", shows[0]);
        Assert.Contains("infoText: ALREADY PURCHASED!", shows[1]);
        Assert.DoesNotContain("[billing]", host.Err);
        Assert.Equal(1000, Gems(shows[1]));
        Assert.DoesNotContain("[ads] interstitial", host.Err);
        Assert.DoesNotContain("RemoveAdsObj", shows[2]);
        // With ads removed, the game over offers extra gems for a video and has no remove-ads
        // button.
        Assert.Contains("WatchAdForExtraGemsObj", shows[2]);
    }

    [Fact]
    public void BoardsSignInRefreshAndPostTheBest()
    {
        // Best score 7 from the save and no plays yet.
        Host host = Prepared(0, highscore: 7).Run(Commands(Start, new[] { "click UI_MainMenu ShowLeaderboards" }, PlayToGameOver,
            new[] { "click UI_GameOver ShowAchievements" }));
        string[] lines = host.Err.Split('\n');
        // The score report must be the line just before the board opens, so the best is posted
        // first; 7 is reported three times in all, and a score of 0 is never posted.
        int board = Array.FindIndex(lines, l => l.Contains("[social] leaderboard opened: YOUR_LEADERBOARD_ID best 7"));
        Assert.Equal("[social] score 7 reported to YOUR_LEADERBOARD_ID", lines[board - 1]);
        Assert.Equal(3, Count(host.Err, "[social] score 7 reported"));
        Assert.DoesNotContain("[social] score 0", host.Err);
        // The one play of this run counts toward gamecount_10 as 10 percent, reported and then
        // listed when achievements open.
        Assert.Contains("[social] progress 10 reported to gamecount_10", host.Err);
        Assert.Matches(@"\[social\] achievements opened: .*gamecount_10 10%", host.Err);
    }

    [Fact]
    public void RemindersScheduledWhenAwayAndCancelledOnReturn()
    {
        // Offline-gems level 1 and a one-second loss of focus.
        Host host = Prepared(0, gemsPerHourLevel: 1).Run(Commands(Start, new[] { "focus off", "wait 1", "focus on", "wait 1" }));
        string[] lines = host.Err.Split('\n').Where(l => l.StartsWith("[notifications]")).ToArray();
        // Start clears with nothing pending; leaving schedules three reminders, and coming back
        // clears all three.
        Assert.StartsWith("[notifications] cleared (0 dropped)", lines[0]);
        Regex scheduled = new Regex("^\\[notifications\\] scheduled \"You have 240 FREE Gems ready to be collected!\" for (.+)Z$");
        int back = Array.FindIndex(lines, l => l.Contains("cleared (3 dropped)"));
        // Only scheduled lines before the return clear are read, and the text captured before the
        // trailing Z is parsed as a date.
        DateTime[] dates = lines.Take(back).Where(l => scheduled.IsMatch(l)).Select(l => DateTime.Parse(scheduled.Match(l).Groups[1].Value)).ToArray();
        Assert.Equal(3, dates.Length);
        // The first reminder falls about 12 h from now, the second 12 h after it and the third 60
        // h after it.
        Assert.InRange((dates[0] - DateTime.Now).TotalHours, 11.9, 12.1);
        Assert.Equal(12, (dates[1] - dates[0]).TotalHours, 1);
        Assert.Equal(60, (dates[2] - dates[0]).TotalHours, 1);
    }

    [Fact]
    public void ShareSendsChallengeWithStoreLinkAndScreenshot()
    {
        Host host = Host.WithTutorialDone().Run(Commands(Start, PlayToGameOver, new[] { "click UI_GameOver ShareScreenshot", "wait 1" }));
        // The share line carries the challenge text, a store link and a 1080x1920 screenshot.
        Assert.Matches(@"\[share\] I challenge you to beat my score in .+! https://store\.example/apps/android/\S+ with image 1080x1920", host.Err);
    }

    [Fact]
    public void EffectsUsePooledSourcesAndMusicPlaysAcrossRestart()
    {
        // The audio word makes ServiceHooks print each audio change; the last before-load line
        // splits the first run from what follows the restart.
        Host host = Host.WithTutorialDone().Run("audio,report", Commands(Start, PlayToGameOver, Restart));
        string[] lines = host.Err.Split('\n').Where(l => l.StartsWith("[audio]")).ToArray();
        int restart = Array.LastIndexOf(lines, "[audio] before load MainLevel");
        string[] first = lines.Take(restart).ToArray();
        string[] after = lines.Skip(restart + 1).ToArray();
        // The idle state is no effects, seven pooled sources and Music1 at 0.8. While UIClick and
        // Welcome play, the pool is 5, so each playing effect takes a source from the pool, and
        // the pool is back at 7 after GameOver.
        Assert.Equal("[audio] sfx [] pool 7 music [Music1 0.8]", first[1]);
        Assert.Contains("[audio] sfx [UIClick@SFX,Welcome@SFX] pool 5 music [Music1 0.8]", first);
        Assert.Contains("[audio] sfx [] pool 7 music [Music1 0.8]", first.SkipWhile(l => !l.Contains("GameOver@SFX")));
        // After the restart, music dips to 0.1 and the next change brings it back to 0.8; the last
        // state is idle again.
        int faded = Array.FindIndex(after, l => l.EndsWith("music [Music1 0.1]"));
        Assert.True(faded >= 0 && after[faded + 1].EndsWith("music [Music1 0.8]"));
        Assert.Equal("[audio] sfx [] pool 7 music [Music1 0.8]", after.Last());
        Assert.Contains("music playing True", host.Out);
    }

    [Fact]
    public void PopUpsCallBackAndLoadingOverlayOpensAndCloses()
    {
        // Cancel answers the confirm with false, which also closes the overlay, and Ok answers the
        // info pop-up with true.
        Host host = Host.WithTutorialDone().Run("popups", Commands(Start, new[] { "show", "click UI_ConfirmMenu Cancel", "wait 1", "show",
            "click UI_InfoPopUp Ok", "wait 1", "show" }));
        string[] shows = host.Shows;
        Assert.Contains("UI_GenericLoadingDisplay", shows[0]);
        Assert.Contains("UI_InfoPopUp\n  InfoText: Progress saved", shows[0]);
        Assert.Contains("UI_ConfirmMenu\n  InfoText: Leave the run?\n  PopUpTitle: Sure?", shows[0]);
        Assert.Contains("[popup] confirm False", host.Err);
        Assert.DoesNotContain("UI_ConfirmMenu", shows[1]);
        Assert.DoesNotContain("UI_GenericLoadingDisplay", shows[1]);
        Assert.Contains("[popup] info True", host.Err);
        Assert.DoesNotContain("UI_InfoPopUp", shows[2]);
    }

    /// <summary>
    /// The failure notice waits until the first notice has had its 2.5 s and gone back.
    /// </summary>
    [Fact]
    public void FailedPurchaseNamesItsProductAndWaitsItsTurnInTheQueue()
    {
        // Timeline from the menu: the rewarded video is not ready and shows its notice at 0 s. The
        // purchase is tried at 0.5 s and refused without 'paid', and shows follow at 0.6, 2.5, 3.1
        // and 6.6 s. The first two still hold the first notice, and at 3.1 s the failure notice
        // has replaced it. At 6.6 s no notice remains and no gems were added.
        Host host = new Host().Run(Commands(Start, new[] { "click UI_MainMenu RewardedVideoWithReward 25", "click UI_MainMenu OpenIAPStore", "wait 0.5",
            "click Product0 BuyMarketItem", "wait 0.1", "show", "wait 1.9", "show", "wait 0.6", "show", "wait 3.5", "show" }));
        string[] shows = host.Shows;
        foreach (string show in shows.Take(2))
        {
            Assert.Contains("infoText: CHECK BACK LATER", show);
            Assert.DoesNotContain("Purchase Failed", show);
        }
        Assert.Contains("infoText: Purchase Failed - Remove Ads", shows[2]);
        Assert.DoesNotContain("CHECK BACK LATER", shows[2]);
        Assert.DoesNotContain("UI_InfoNotification", shows[3]);
        Assert.Equal(0, Gems(shows[3]));
    }
}

/// <summary>
/// In the host: "audio" prints each change of effects, pool and music; "popups" opens the loading overlay and
/// two pop-ups on the main level (nothing in src does) and prints their answers.
/// </summary>
internal class ServiceHooks : MonoBehaviour
{
    /// <summary>
    /// Reads the hook words when the host starts. With audio, each level load is logged and a fresh
    /// printer component is added every time the main level loads. With popups, they open only on
    /// the first main-level load, because clearing the captured flag stops later loads.
    /// </summary>
    static void OnHostStart(string[] words)
    {
        bool audio = words.Contains("audio");
        bool popups = words.Contains("popups");
        if (audio)
        {
            LevelLoader.beforeLevelLoad += level => Console.Error.WriteLine("[audio] before load " + level);
        }
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            if (scene.name != GameLevels.MainLevel.ToString())
            {
                return;
            }
            if (audio)
            {
                new GameObject("ServiceHooks").AddComponent<ServiceHooks>();
            }
            if (popups)
            {
                popups = false;
                UISystem ui = UISystem.Instance;
                // The confirm's callback closes the loading overlay, so the overlay and the
                // confirm go away together on either answer.
                ui.ShowGenericLoading();
                ui.OpenInfoPopUp("Progress saved", ok => Console.Error.WriteLine("[popup] info " + ok));
                ui.OpenConfirmPopUp("Leave the run?", "Sure?", ok =>
                {
                    Console.Error.WriteLine("[popup] confirm " + ok);
                    ui.CloseGenericLoading();
                });
            }
        };
    }

    /// <summary>
    /// The last printed state; it starts null, so the first frame always prints.
    /// </summary>
    string last;

    void LateUpdate()
    {
        AudioManager am = AudioManager.Instance;
        // Effects are the manager's playing sources, written as clip@mixer group. Music is any
        // playing source on the manager's own object that is routed to its music group, with its
        // volume to one decimal.
        string sfx = string.Join(",", am.playingSources.Select(s => s.clip.name + "@" + s.outputAudioMixerGroup.name));
        string music = string.Join(",", am.GetComponents<AudioSource>().Where(s => s.isPlaying && s.outputAudioMixerGroup == am.musicGroup)
            .Select(s => s.clip.name + " " + s.volume.ToString("0.0", CultureInfo.InvariantCulture)));
        string state = "sfx [" + sfx + "] pool " + am.audioSourcePool.Count + " music [" + music + "]";
        // Printing only on change gives one line per distinct state, which the audio test reads as
        // a sequence.
        if (state != last)
        {
            Console.Error.WriteLine("[audio] " + state);
            last = state;
        }
    }
}
