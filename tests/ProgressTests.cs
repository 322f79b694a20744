/*
 * Xunit tests for boost and offline-gem upgrades, character browsing and buying, objectives,
 * statistics, settings and save persistence. Each test prepares a host with a save, plays a
 * compact ';'-separated script through Play, and checks snapshot lines with Shown. When the
 * "progress" hook word is given, it also reads the "~ what value" lines that ProgressWatch prints
 * on each change. Several tests run the same host twice to check that state written by the first
 * start is read back by the second. ProgressWatch is created on each load of the main level, and
 * only reports values that differ from its last report.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ProgressTests
{
    /// <summary>
    /// Unlike the pickup tests, this always writes a save; more edits it before it is written.
    /// </summary>
    static Host Prepared(int gems, Action<SaveData> more = null)
    {
        Host host = Host.WithTutorialDone();
        SaveData save = Host.SaveWithGems(gems);
        more?.Invoke(save);
        host.WriteSave(save);
        return host;
    }

    /// <summary>
    /// Runs the commands (separated by ';', "Object.Method" for a click) and returns the text of each `show`.
    /// </summary>
    static string[] Play(Host host, string hook, string commands)
    {
        // Rewrites each "Object.Method" at the start or after ';' into a click command; for
        // example "UI_MainMenu.PlayGame" becomes "click UI_MainMenu PlayGame" and
        // "musicControl.set_value -20" becomes "click musicControl set_value -20". "wait 0.5" is
        // untouched, because no dot follows its first word.
        return host.Run(hook, Regex.Replace(commands, @"(^|;)(\w+)\.", "$1click $2 ").Split(';')).Shows;
    }

    /// <summary>
    /// Each line is shown (a leading ! : is not shown).
    /// </summary>
    static void Shown(string show, params string[] lines)
    {
        foreach (string line in lines)
        {
            // A line matches only when it equals a whole trimmed snapshot line. The inequality
            // requires a plain line to be shown and a '!' line to be absent.
            bool shown = show.Split('\n').Any(l => l.Trim() == line.TrimStart('!'));
            Assert.True(shown != line.StartsWith("!"), line + " in\n" + show);
        }
    }

    static int Gems(string show)
    {
        // Takes the last "gems " line; a snapshot without one makes Last throw.
        return int.Parse(show.Split('\n').Last(l => l.StartsWith("gems ")).Substring(5));
    }

    static List<string> Watched(Host host, string what)
    {
        // Drops the "~ ", the key and the following space, which is the key's length plus 3.
        return host.Out.Split('\n').Where(l => l.StartsWith("~ " + what + " ")).Select(l => l.Substring(what.Length + 3)).ToList();
    }

    [Fact]
    public void BoostUpgradeCostsDoubleUntilGemsRunShort()
    {
        Host host = Prepared(2600);
        // With 2600 gems the costs double: the first upgrade costs 200, leaving 2400. The next two
        // cost 400 and 800, leaving 1200. The fourth needs 1600 and is refused, opening the store
        // menu.
        string[] shows = Play(host, null, "wait 3;UI_MainMenu.OpenBoostMenu;wait 1;show;UI_BoostMenu.Upgrade;wait 1;show;UI_BoostMenu.Upgrade;"
            + "UI_BoostMenu.Upgrade;wait 1;show;UI_BoostMenu.Upgrade;wait 1;show;UI_BoostMenu.CloseMenu;wait 1;show");
        // The shown boost is 10 + 5 × level, so 10, 15, 25 and 30 follow levels 0, 1, 3 and 4.
        Shown(shows[0], "UpgradeCurrentBoostText: 10", "UpgradeNextBoostText: 15", "UpgradeBoostCostText: 200");
        Shown(shows[1], "UpgradeCurrentBoostText: 15", "UpgradeNextBoostText: 20", "UpgradeBoostCostText: 400", "gems 2400");
        Shown(shows[2], "UpgradeCurrentBoostText: 25", "UpgradeNextBoostText: 30", "UpgradeBoostCostText: 1600", "gems 1200");
        Shown(shows[3], "infoText: NOT ENOUGH GEMS!", "UI_IAPMenu", "gems 1200");
        Shown(shows[4], "UI_MainMenu", "!UI_BoostMenu");
        Assert.Equal(3, host.ReadSave().gameUpgradesData.BoostLevel);
        Assert.Equal(1200, host.ReadSave().currencyDataList[0].balance);
    }

    [Fact]
    public void BoostStopsAtLevelFour()
    {
        // At level 3 the upgrade costs 1600, leaving 100 of 1700. Level 4 is the top, so the third
        // click changes nothing and shows no notice.
        Host host = Prepared(1700, s => s.gameUpgradesData = new GameUpgradesData { BoostLevel = 3 });
        string[] shows = Play(host, null, "wait 3;UI_MainMenu.OpenBoostMenu;wait 1;show;UI_BoostMenu.Upgrade;wait 1;show;UI_BoostMenu.Upgrade;wait 1;show");
        Shown(shows[0], "UpgradeObj", "CostObj", "!MaxBoostObj");
        Shown(shows[1], "CurrentBoostText: 30", "MaxBoostObj", "!UpgradeObj", "!CostObj", "gems 100");
        Shown(shows[2], "MaxBoostObj", "!UI_InfoNotification", "gems 100");
        Assert.Equal(4, host.ReadSave().gameUpgradesData.BoostLevel);
    }

    [Fact]
    public void OfflineGemsPayForTimeAwayOnce()
    {
        Host host = Prepared(200);
        // With 200 gems one rate upgrade costs everything, raising the rate from 5 to 20 gems an
        // hour. Losing focus and moving the clock 3 hours earns 20 × 3 = 60.
        string[] shows = Play(host, null, "wait 3;UI_MainMenu.OpenOfflineGemsMenu;wait 1;show;UI_OfflineGemsMenu.Upgrade;wait 1;UI_OfflineGemsMenu.CloseMenu;wait 1;"
            + "focus off;clock 3;focus on;wait 1;show;UI_OfflineGemsRewardMenu.CollectReward;wait 5;clock 1;focus on;wait 1;show;quit");
        Shown(shows[0], "CurrentGemsPerHourText: 5", "UpgradeNextGPH: 20", "UpgradeCostText: 200");
        Shown(shows[1], "GemsEarnedText: 60", "gems 0");
        // Regaining focus again does not pay the same time away a second time.
        Shown(shows[2], "!UI_OfflineGemsRewardMenu", "gems 60");
        Assert.Equal(1, host.ReadSave().gameUpgradesData.GemsPerHourLevel);
        // The clock starts from the real time again: 6 hours ahead is 2 hours after the quit.
        shows = Play(host, null, "clock 6;wait 3;show;UI_OfflineGemsRewardMenu.CollectReward;wait 5;show");
        // 20 gems an hour × 2 hours = 40.
        Shown(shows[0], "GemsEarnedText: 40");
        Shown(shows[1], "gems 100");
    }

    [Fact]
    public void OfflineRateStepsCapAtTwelveHoursAndBackwardTimeIsZero()
    {
        // The stored stamp lies 5 hours ahead of now, so the time away at start is negative and no
        // reward menu opens.
        Host host = Prepared(600, s => s.gameUpgradesData = new GameUpgradesData { LastOfflineStamp = DateTime.UtcNow.AddHours(5) });
        string[] shows = Play(host, null, "wait 3;show;UI_MainMenu.OpenOfflineGemsMenu;wait 1;UI_OfflineGemsMenu.Upgrade;wait 1;show;UI_OfflineGemsMenu.Upgrade;"
            + "wait 1;show;UI_OfflineGemsMenu.CloseMenu;wait 1;focus off;clock 20;focus on;wait 1;show");
        Shown(shows[0], "!UI_OfflineGemsRewardMenu");
        Shown(shows[1], "UpgradeCurrentGPH: 20", "UpgradeNextGPH: 40", "UpgradeCostText: 400");
        // Two upgrades cost 200 + 400 = 600, the whole balance, and the rate goes 5, 20, 40.
        Shown(shows[2], "UpgradeCurrentGPH: 40", "UpgradeNextGPH: 60", "UpgradeCostText: 800", "gems 0");
        // 20 hours away at 40 an hour are capped at 12 hours: 40 × 12 = 480.
        Shown(shows[3], "GemsEarnedText: 480");
    }

    /// <summary>
    /// Car is bought, Truck is locked and dear, Airplane was unlocked before: browsing onto it selects it.
    /// </summary>
    [Fact]
    public void CharactersAreBrowsedBoughtAndRestoredOnClose()
    {
        Dictionary<string, bool> unlocked = new Dictionary<string, bool> { { "Cube", true }, { "Car", false }, { "Truck", false }, { "Airplane", true } };
        Host host = Prepared(300, s => s.playerCharacterData = new PlayerCharacterData { CurrentSelectedCharacterID = "Cube", CharacterUnlockDataDict = unlocked });
        string c = "UI_CharacterSelector.";
        // Browse order is Cube, Car, Truck, Airplane. Buying Car costs 250 of 300, leaving 50;
        // Truck costs 500 and is refused. Moving to Airplane, back to Truck and closing leaves
        // Airplane selected.
        string[] shows = Play(host, "progress", "wait 3;UI_MainMenu.OpenCharacterSelectMenu;wait 1;show;" + c + "LoadNextCharacter;show;" + c + "UnlockCharacter;show;"
            + c + "LoadNextCharacter;" + c + "UnlockCharacter;show;" + c + "LoadNextCharacter;show;" + c + "LoadPrevCharacter;" + c + "CloseMenu;wait 1;show");
        Shown(shows[0], "!CostObj", "!UIPrevButton");
        Shown(shows[1], "CostObj", "CostText: 250");
        Shown(shows[2], "!CostObj", "gems 50");
        Shown(shows[3], "CostText: 500", "infoText: NOT ENOUGH GEMS!", "UI_IAPMenu", "gems 50");
        Shown(shows[4], "!CostObj", "!UINextButton");
        Shown(shows[5], "UI_MainMenu");
        // The shown player follows each browse, and closing shows Airplane again.
        Assert.Equal("Cube Car Truck Airplane Truck Airplane", string.Join(" ", Watched(host, "player")).Replace("(Clone)", ""));
        // The camera size settles at 4, changes to 3 and returns to 4 while browsing.
        Assert.Equal(new[] { "4", "3", "4" }, Watched(host, "view"));
        List<string> icons = Watched(host, "icon");
        Assert.True(icons.Distinct().Count() > 2 && icons.Last() == "Airplane");
        PlayerCharacterData saved = host.ReadSave().playerCharacterData;
        Assert.True(saved.CurrentSelectedCharacterID == "Airplane" && saved.CharacterUnlockDataDict["Car"] && !saved.CharacterUnlockDataDict["Truck"]);
    }

    /// <summary>
    /// A best of 35 completes three highscore targets at once; each claim pays one of them.
    /// </summary>
    [Fact]
    public void ObjectivesCompleteTogetherAndPayOneClaimACall()
    {
        Host host = Prepared(0, s => s.Highscore = 35);
        string[] shows = Play(host, null, "wait 3;show;UI_MainMenu.PlayGame;wait 15;UI_GameOver.RestartGame;wait 3;show;UI_MainMenu.OpenObjectives;wait 1;show;"
            + string.Concat(Enumerable.Repeat("UI_Objective.ClaimReward;wait 0.5;show;", 4)) + "UI_ObjectivesMenu.CloseMenu;wait 1;show");
        Shown(shows[0], "!Indicator");
        Shown(shows[1], "Indicator");
        Shown(shows[2], "ObjectiveText: Get a highscore of 10", "ProgressCountText: 10/10", "RewardAmtText: 50", "ProgressCountText: 1/10");
        // The highscore objective is listed before the play-count one.
        Assert.True(shows[2].IndexOf("highscore of 10") < shows[2].IndexOf("Play 10 games"));
        Shown(shows[3], "ObjectiveText: Get a highscore of 20", "ProgressCountText: 20/20");
        Shown(shows[5], "ObjectiveText: Get a highscore of 40", "ProgressCountText: 35/40");
        Shown(shows[7], "UI_MainMenu", "!Indicator");
        // Claims pay 50, then 75 and 100 more; the fourth pays nothing, because 35 of 40 is still
        // in progress.
        Assert.Equal(new[] { 50, 125, 225, 225 }, shows.Skip(3).Take(4).Select(show => Gems(show) - Gems(shows[2])));
        IEnumerable<VELTEREL_DR_ObjectiveStatus> statuses = host.ReadSave().GameObjectives["STAT_HIGHSCORE"].targets.Take(4).Select(t => t.status);
        Assert.Equal("Claimed Claimed Claimed InProgress", string.Join(" ", statuses));
    }

    [Fact]
    public void StatisticsAreKeptAcrossStarts()
    {
        Host host = Host.WithTutorialDone();
        // No save is written first. One 20-second run with three taps, then the game-over snapshot
        // is taken, the game restarts, and the host quits.
        string over = Play(host, "seed,taps=PPP", "wait 3;UI_MainMenu.PlayGame;wait 20;show;UI_GameOver.RestartGame;wait 3;quit")[0];
        int best = int.Parse(over.Split('\n').First(l => l.Contains("CurrScoreText")).Split(": ")[1]);
        Dictionary<string, GameStat> first = host.ReadSave().GameStats;
        Assert.True(best > 0 && first["STAT_PLAY_COUNT"].Count == 1 && first["STAT_HIGHSCORE"].Count == best);
        // Recorded play time must lie between 10 and 40.
        Assert.InRange(first["STAT_PLAY_TIME"].Count, 10, 40);
        Assert.Equal(Gems(over), first["STAT_DIAMONDS_COLLECTED"].Count);
        // The second start shows one game played in settings. Then a 15-second run without taps
        // must not beat the best score.
        string[] shows = Play(host, "seed", "wait 3;UI_MainMenu.OpenSettingsMenu;wait 1;show;UI_SettingsMenu.CloseMenu;wait 1;UI_MainMenu.PlayGame;wait 15;show");
        Shown(shows[0], "statValueText: 1");
        Shown(shows[1], "ScoreStatus: YOU SCORED", "BestScoreText: " + best);
        Dictionary<string, GameStat> second = host.ReadSave().GameStats;
        Assert.True(second["STAT_PLAY_COUNT"].Count == 2 && second["STAT_HIGHSCORE"].Count == best);
        Assert.True(second["STAT_PLAY_TIME"].Count >= first["STAT_PLAY_TIME"].Count);
    }

    [Fact]
    public void SettingsMuteSwapsIconsAndAreSaved()
    {
        Host host = Host.WithTutorialDone();
        string m = "UI_SettingsMenu.";
        // Sound is toggled twice, the music level set to -20 and saved, sound toggled a third
        // time, then credits open and the menu closes.
        string[] shows = Play(host, "progress", "wait 3;UI_MainMenu.OpenSettingsMenu;wait 1;show;" + m + "SetSoundOnOff;show;" + m + "SetSoundOnOff;show;"
            + "musicControl.set_value -20;" + m + "SetMusicVolume -20;" + m + "SaveSettings;" + m + "SetSoundOnOff;" + m + "OpenCredits;wait 1;show;" + m + "CloseMenu;wait 1;show");
        Shown(shows[0], "VolumeOn", "VolumeOff (off)");
        Shown(shows[1], "VolumeOn (off)", "VolumeOff");
        Shown(shows[2], "VolumeOn", "VolumeOff (off)");
        Shown(shows[3], "UI_Credits");
        Shown(shows[4], "UI_MainMenu", "!UI_SettingsMenu");
        // Each toggle flips the master level between 0 and -80, starting from 0 on load.
        Assert.Equal("0 -80 0 -80", string.Join(" ", Watched(host, "master")));
        Assert.Equal("-20", Watched(host, "music").Last());
        string prefs = File.ReadAllText(host.PrefsPath);
        // The prefs file must hold the third toggle's mute and the saved music level.
        Assert.True(prefs.Contains("MuteToggle\t1") && prefs.Contains("MusicVolume\t-20"), prefs);
    }

    [Fact]
    public void ProgressComesBackOnSecondStart()
    {
        Host host = Prepared(700, s => s.pickupWordsData = new PickupWordsData { currentWordIndex = 1, lastPickedLetterIndex = 1 });
        // The first start buys a boost upgrade and Car, mutes sound, then plays 30 s with ten taps
        // and quits.
        string over = Play(host, "seed,taps=PPPPPPPPPP", "wait 3;UI_MainMenu.OpenBoostMenu;wait 1;UI_BoostMenu.Upgrade;UI_BoostMenu.CloseMenu;wait 1;"
            + "UI_MainMenu.OpenCharacterSelectMenu;wait 1;UI_CharacterSelector.LoadNextCharacter;UI_CharacterSelector.UnlockCharacter;UI_CharacterSelector.CloseMenu;wait 1;"
            + "UI_MainMenu.OpenSettingsMenu;wait 1;UI_SettingsMenu.SetSoundOnOff;UI_SettingsMenu.CloseMenu;wait 1;UI_MainMenu.PlayGame;wait 30;show;quit")[0];
        Shown(over, "ScoreStatus: NEW RECORD");
        string[] shows = Play(host, "progress", "wait 3;show;UI_MainMenu.OpenBoostMenu;wait 1;show");
        Shown(shows[0], "gems " + Gems(over), "Indicator");
        Shown(shows[1], "UpgradeCurrentBoostText: 15");
        // On the second start Car is the only player shown and the master level stays at -80, so
        // both were read back.
        Assert.True(Watched(host, "player").All(p => p == "Car(Clone)") && Watched(host, "master").All(v => v == "-80"));
        SaveData save = host.ReadSave();
        // Only the first start played a game, so the count is 1.
        Assert.True(save.Highscore >= 10 && save.GameStats["STAT_PLAY_COUNT"].Count == 1);
        Assert.True(save.playerCharacterData.CharacterUnlockDataDict["Car"] && save.pickupWordsData.currentWordIndex == 1 && save.pickupWordsData.lastPickedLetterIndex == 1);
        Assert.Contains("TutorialFinished\t1", File.ReadAllText(host.PrefsPath));
    }

    [Fact]
    public void OldSaveLoadsAndDamagedSaveIsReplaced()
    {
        Host old = Prepared(40, s => s.Highscore = 12);
        Shown(Play(old, null, "wait 3;show")[0], "Amount: 40");
        SaveData save = old.ReadSave();
        // The save written back after loading holds upgrade and word data, two objectives, and
        // Cube as the selected character.
        Assert.True(save.Highscore == 12 && save.gameUpgradesData != null && save.pickupWordsData != null && save.GameObjectives.Count == 2);
        Assert.Equal("Cube", save.playerCharacterData.CurrentSelectedCharacterID);
        Host damaged = Host.WithTutorialDone();
        // Plain text in place of the save must not stop the menu, and loading writes a fresh save
        // with 0 gems.
        File.WriteAllText(damaged.SavePath, "not a save");
        Shown(Play(damaged, null, "wait 3;show")[0], "UI_MainMenu", "Amount: 0");
        Assert.Equal(0, damaged.ReadSave().currencyDataList[0].balance);
    }
}

/// <summary>
/// Hook word "progress": prints, as they change, the shown player, the camera's size (whole units),
/// the mixer's master and music levels and the main-menu character icon, one "~ what value" a line.
/// </summary>
internal class ProgressWatch : MonoBehaviour
{
    /// <summary>
    /// Last reported value for each key; Report prints only when a value differs.
    /// </summary>
    readonly Dictionary<string, string> last = new Dictionary<string, string>();

    /// <summary>
    /// Registers a sceneLoaded handler that adds a new watcher on each load of the main level. Each
    /// new watcher starts with an empty dictionary, so every value is printed again after a load.
    /// </summary>
    static void OnHostStart(string[] words)
    {
        if (words.Contains("progress"))
        {
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                if (scene.name == GameLevels.MainLevel.ToString())
                {
                    new GameObject("ProgressWatch").AddComponent<ProgressWatch>();
                }
            };
        }
    }

    void Report(string what, string value)
    {
        // Null values are neither printed nor stored, so they do not reset the last value.
        if (value != null && (!last.TryGetValue(what, out string old) || old != value))
        {
            last[what] = value;
            Console.WriteLine("~ " + what + " " + value);
        }
    }

    void LateUpdate()
    {
        // All Player-tagged object names, joined by commas, for example "Car(Clone)".
        Report("player", string.Join(",", GameObject.FindGameObjectsWithTag("Player").Select(g => g.name)));
        float size = Camera.main.orthographicSize;
        // Only sizes within 0.001 of a whole number are reported. A camera moving from 4 to 3
        // prints "4" and "3" but nothing in between.
        Report("view", Math.Abs(size - Math.Round(size)) < 0.001f ? Math.Round(size).ToString() : null);
        AudioManager.Instance.masterMixer.GetFloat("masterVol", out float master);
        AudioManager.Instance.masterMixer.GetFloat("musicVol", out float music);
        Report("master", master.ToString());
        Report("music", music.ToString());
        // Reports the sprite name of the first active object with a UICurrentBallIcon, or nothing
        // when none is active.
        GameObject button = UnityHost.SceneObjects.FirstOrDefault(g => g.activeInHierarchy && g.GetComponent<UICurrentBallIcon>() != null);
        Report("icon", button == null ? null : button.GetComponent<UICurrentBallIcon>().BallIcon.sprite?.name);
    }
}
