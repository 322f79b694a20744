/*
 * Xunit tests that drive the game through a Host with a hook string (seed, taps and probe words)
 * and scripted commands, then check the text of each "show" snapshot, the save read back, and
 * lines printed by PickupProbe. The probe is switched on by the "pickupwatch" hook word in its
 * OnHostStart. It listens to game events, keeps shared timing state in static fields, and prints
 * "pickupwatch <what> <value>" lines from LateUpdate and its event handlers. The tests read those
 * lines back through Watched.
 */
using System;
using System.IO;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using UnityEngine;
using Xunit;

public class PickupTests
{
    /// <summary>
    /// Shared opening: three seconds on the main menu, then start a run; each test appends its own
    /// steps after these two.
    /// </summary>
    static readonly string[] Play = { "wait 3", "click UI_MainMenu PlayGame" };

    /// <summary>
    /// Writes the save only when one is given. With letterDue, it appends a prefs line setting
    /// LastAlphabetBlkInterval to 30; only the letter tests pass true, and they then expect a
    /// letter block in the run.
    /// </summary>
    static Host Prepared(SaveData save, bool letterDue)
    {
        Host host = Host.WithTutorialDone();
        if (save != null)
        {
            host.WriteSave(save);
        }
        if (letterDue)
        {
            // The prefs line is a tab-separated key and value ending in a newline; the same line
            // is appended again before the second run of the word-wrap test.
            File.AppendAllText(host.PrefsPath, "LastAlphabetBlkInterval\t30\n");
        }
        return host;
    }

    /// <summary>
    /// Reads the digits after "gems " in a snapshot; a snapshot without that text gives an empty
    /// group, and int.Parse then throws.
    /// </summary>
    static int Gems(string show)
    {
        return int.Parse(Regex.Match(show, @"gems (\d+)").Groups[1].Value);
    }

    /// <summary>
    /// Keeps the output lines that begin with "pickupwatch &lt;what&gt; " and returns the rest,
    /// trimmed; for example "pickupwatch pickup BigGem 5" with what = "pickup" gives "BigGem 5".
    /// </summary>
    static string[] Watched(Host host, string what)
    {
        string prefix = "pickupwatch " + what + " ";
        return host.Out.Split('\n').Where(l => l.StartsWith(prefix)).Select(l => l.Substring(prefix.Length).Trim()).ToArray();
    }

    [Fact]
    public void GemsPickedUpAddOneOrFiveAndAreSavedWithinFiveSeconds()
    {
        // No save is written, so the run starts from no stored balance; thirty P taps keep the
        // player going while the snapshots are taken.
        Host host = Prepared(null, false).Run("seed,pickupwatch,taps=" + new string('P', 30), Play.Concat(Host.Repeat(5, "wait 5", "show")).ToArray());
        string[] pickups = Watched(host, "pickup");
        Assert.Contains("SmallGems 1", pickups);
        Assert.Contains("BigGem 5", pickups);
        // Each pickup is named by the pickup's parent object, so this requires that only the
        // SmallGems and BigGem generators paid, at 1 and 5.
        Assert.All(pickups, p => Assert.True(p == "SmallGems 1" || p == "BigGem 5", p));
        int[] balances = host.Shows.Select(Gems).ToArray();
        // The last shown balance must equal the sum of all pickups; for example three small gems
        // and one big gem must end at 8.
        Assert.Equal(pickups.Sum(p => int.Parse(p.Split(' ')[1])), balances.Last());
        // Sorting must not change the sequence, so the balance never drops between snapshots.
        Assert.Equal(balances.OrderBy(b => b), balances);
        // The probe prints this line once: the balance in the save file 5.1 s after the first
        // in-game change, then the balance at that change. The saved value must be at least that
        // first balance.
        int[] saved = Watched(host, "saved").Single().Split(' ').Select(int.Parse).ToArray();
        Assert.True(saved[1] > 0 && saved[0] >= saved[1], "saved " + saved[0] + " of " + saved[1]);
    }

    /// <summary>Also: the word screen's onReturn opens the game-over screen once it closes.</summary>
    [Fact]
    public void LetterJoinsTheWordAndTheWordScreenLeadsToGameOver()
    {
        Host host = Prepared(null, true).Run("seed,pickupwatch,taps=PPPPP", Play.Concat(new[] { "wait 7", "show", "wait 2", "show", "wait 5.5", "show", "click UI_PickupWordProcessor CollectReward", "wait 1", "show", "wait 3", "show" }).ToArray());
        // The probe counts spawned blocks from 1, so the letter stood on the third block seen.
        Assert.Equal(new[] { "P on block 3" }, Watched(host, "letter"));
        string[] shows = host.Shows;
        // Timeline: 7 s into the run the word status shows P lit in PATH; 2 s later it is gone;
        // after 5.5 more the word screen is up without game over.
        Assert.Contains("UI_PickupWordStatusDuringGame", shows[0]);
        Assert.Contains("WordText: <color=lime>P</color>ATH", shows[0]);
        Assert.DoesNotContain("UI_PickupWordStatusDuringGame", shows[1]);
        Assert.Contains("UI_MainGame", shows[1]);
        Assert.Contains("UI_PickupWordProcessor", shows[2]);
        Assert.DoesNotContain("UI_GameOver", shows[2]);
        Assert.Contains("WordText: <color=lime>P</color>ATH", shows[3]);
        // Collecting an unfinished word adds no gems.
        Assert.Equal(Gems(shows[2]), Gems(shows[3]));
        Assert.DoesNotContain("UI_PickupWordProcessor", shows[4]);
        Assert.Contains("UI_GameOver", shows[4]);
        PickupWordsData words = host.ReadSave().pickupWordsData;
        // After the run, the save holds word 0 with letter index 0 and no completed word, which is
        // -1.
        Assert.Equal((0, 0, -1), (words.currentWordIndex, words.lastPickedLetterIndex, words.lastCompletedWordIndex));
    }

    [Fact]
    public void CompletedWordPaysTenALetterAndTheIndexWrapsPastTheLastWord()
    {
        SaveData airplaneBarE = Host.SaveWithGems(0);
        // The save starts at word 15 with letter index 6, and the first snapshot already shows
        // AIRPLANE fully lit.
        airplaneBarE.pickupWordsData = new PickupWordsData { currentWordIndex = 15, lastPickedLetterIndex = 6 };
        Host host = Prepared(airplaneBarE, true).Run("seed,taps=PPPPP", Play.Concat(new[] { "wait 19", "show", "click UI_PickupWordProcessor CollectReward", "wait 1", "show", "wait 1.5", "show",
            "click UI_PickupWordProcessor WatchAd", "wait 8", "show" }).ToArray());
        string[] shows = host.Shows;
        Assert.Contains("WordText: <color=lime>AIRPLANE</color>", shows[0]);
        // 80 is 10 gems for each of the 8 letters of AIRPLANE.
        Assert.Contains("RewardAmtText: 80", shows[0]);
        // Showing the reward pays nothing; the 80 only arrives after CollectReward, in the third
        // snapshot.
        Assert.Equal(Gems(shows[0]), Gems(shows[1]));
        Assert.Equal(Gems(shows[0]) + 80, Gems(shows[2]));
        Assert.Contains("RewardText: +80", shows[2]);
        // The 2x offer, watched, pays the word's reward again.
        Assert.Equal(Gems(shows[0]) + 160, Gems(shows[3]));
        Assert.Contains("UI_GameOver", shows[3]);
        // Completing word 15 moves the index to 16.
        Assert.Equal(16, host.ReadSave().pickupWordsData.currentWordIndex);
        // The letter interval is set again for the second run on the same host.
        File.AppendAllText(host.PrefsPath, "LastAlphabetBlkInterval\t30\n");
        host.Run("seed,taps=PPPPP", Play.Concat(new[] { "wait 7", "show" }).ToArray());
        Assert.Contains("WordText: <color=lime>P</color>ATH", host.Shows.Last());
        PickupWordsData words = host.ReadSave().pickupWordsData;
        // Word 16 was past the last word, so the index wrapped to 0 and PATH is shown again.
        Assert.Equal((0, 0), (words.currentWordIndex, words.lastPickedLetterIndex));
    }

    /// <summary>Also: gems given and taken are saved and come back on the next start, where fewer than 20 cannot boost.</summary>
    [Fact]
    public void BoostTakesTwentyGemsLandsTenBlocksThenSlowsDown()
    {
        // 20 gems buy exactly one boost, leaving 0.
        Host host = Prepared(Host.SaveWithGems(20), false).Run("seed,pickupwatch", Play.Concat(new[] { "wait 1", "click UI_MainGame BoostClick", "show", "wait 12", "show" }).ToArray());
        string[] shows = host.Shows;
        Assert.Matches("BoostStatusText: (WOOOOO!|AW YEAH!|SPEEEED!|POWERRR!)\n", shows[0]);
        Assert.Equal(0, Gems(shows[0]));
        // Twelve seconds after the boost the score is 10, so the boost placed ten blocks.
        Assert.Matches("CurrScoreText: 10\n", shows[1]);
        // The probe measures forward speed 0.5 s after onBoostEnding; it must lie between 1.5 and
        // 3.5 units a second.
        Assert.InRange(float.Parse(Watched(host, "ramp").Single(), CultureInfo.InvariantCulture), 1.5f, 3.5f);
        int saved = host.ReadSave().currencyDataList.Single(c => c.virtualCurrencyID == "Gems").balance;
        Assert.Equal(Gems(shows[1]), saved);
        // Gems picked up after the boost are saved, but fewer than 20, so the next start cannot
        // boost.
        Assert.InRange(saved, 1, 19);
        // A second start on the same host: the menu shows the saved amount, and the boost is
        // refused without spending.
        host.Run(new[] { "wait 3", "show", "click UI_MainMenu PlayGame", "wait 1", "click UI_MainGame BoostClick", "show" });
        Assert.Contains("Amount: " + saved + "\n", host.Shows[0]);
        Assert.Contains("BoostStatusText: NOT ENOUGH GEMS!", host.Shows.Last());
        Assert.Equal(saved, Gems(host.Shows.Last()));
    }

    [Fact]
    public void BoostLastsFiveMoreBlocksALevel()
    {
        SaveData save = Host.SaveWithGems(20);
        // Boost level 2 gives 10 + 5 × 2 = 20 blocks, which is the score after 14 seconds.
        save.gameUpgradesData = new GameUpgradesData { BoostLevel = 2 };
        Host host = Prepared(save, false).Run(Play.Concat(new[] { "wait 1", "click UI_MainGame BoostClick", "wait 14", "show" }).ToArray());
        Assert.Matches("CurrScoreText: 20\n", host.Shows.Last());
    }

    /// <summary>
    /// A boost asked for past the tenth block, and another after it, each land their blocks on the
    /// line and slow down at their end.
    /// </summary>
    [Fact]
    public void ALateBoostAndASecondOneLandTheirBlocksAndEnd()
    {
        // 40 gems pay for two boosts; 150 taps keep the player alive. The first boost is asked for
        // 22 s into the run, the second 10 s later.
        Host host = Prepared(Host.SaveWithGems(40), false).Run("seed,pickupwatch,taps=" + new string('P', 150), Play.Concat(new[] { "wait 22", "click UI_MainGame BoostClick",
            "wait 10", "click UI_MainGame BoostClick", "wait 10", "show" }).ToArray());
        // rampStart is reset after each print, so two ramp lines mean both boosts reached their
        // slow-down.
        Assert.Equal(2, Watched(host, "ramp").Length);
        Assert.Contains("UI_MainGame", host.LastShow);
        Assert.DoesNotContain("UI_GameOver", host.LastShow);
    }
}

/// <summary>
/// "pickupwatch" prints what the tests watch: each gem pickup with its generator and amount, the block a
/// letter stood on, the saved gem balance 5.1 s after the first change, and the player's speed
/// 0.5 s into the boost's ramp-down.
/// </summary>
internal class PickupProbe : MonoBehaviour
{
    /// <summary>
    /// -1 means no in-game balance change yet; set to the time of the first one, then to
    /// float.MaxValue once the save is read, so the read happens once. These fields are static
    /// because the static event handlers write them.
    /// </summary>
    static float firstChange = -1f;
    static int firstBalance;
    /// <summary>
    /// Time of onBoostEnding, or -1 when no ramp measurement is pending.
    /// </summary>
    static float rampStart = -1f;
    /// <summary>
    /// The last spawned block seen, how many new blocks were seen, and the player's z in the
    /// previous frame.
    /// </summary>
    GameObject block;
    int blocks;
    float lastZ;

    /// <summary>
    /// Does nothing unless the hook words include "pickupwatch"; otherwise it adds the probe and
    /// subscribes its handlers.
    /// </summary>
    static void OnHostStart(string[] words)
    {
        if (!words.Contains("pickupwatch"))
        {
            return;
        }
        StartupHook.AddOnMainLevel<PickupProbe>();
        Pickup.onPickup += (type, amount, obj) => Console.WriteLine("pickupwatch pickup " + obj.transform.parent.name + " " + amount);
        RalraTo.VirtualItem.onItemBalanceUpdated += (item, balance, added) =>
        {
            // Changes outside a game are ignored, so the 5.1 s timer only starts from an in-game
            // change.
            if (firstChange < 0f && GameManager.Instance.isGameInProgress)
            {
                firstChange = Time.time;
                firstBalance = balance;
            }
        };
        EnvironmentGenerator.onBoostEnding += () => rampStart = Time.time;
    }

    void LateUpdate()
    {
        EnvironmentGenerator generator = EnvironmentGenerator.Instance;
        // Each new, non-null last spawned block counts once, so the count follows spawn order
        // starting at 1.
        if (generator.lastSpawnedBlock != block && generator.lastSpawnedBlock != null)
        {
            block = generator.lastSpawnedBlock;
            blocks++;
            AlphabetPickup letter = block.GetComponentInChildren<AlphabetPickup>();
            if (letter != null)
            {
                // Prints the first character of the letter object's name, for example "P on block
                // 3".
                Console.WriteLine("pickupwatch letter " + letter.name[0] + " on block " + blocks);
            }
        }
        if (firstChange >= 0f && Time.time >= firstChange + 5.1f)
        {
            firstChange = float.MaxValue;
#pragma warning disable CS0618 // the game's own save format
            using (FileStream stream = File.OpenRead(Path.Combine(Application.persistentDataPath, "MPData.MPS")))
            using (BsonReader reader = new BsonReader(stream))
#pragma warning restore CS0618
            {
                SaveData save = new JsonSerializer().Deserialize<SaveData>(reader);
                Console.WriteLine("pickupwatch saved " + save.currencyDataList.Single(c => c.virtualCurrencyID == "Gems").balance + " " + firstBalance);
            }
        }
        // Without a local player, z counts as 0.
        float z = GameManager.Instance.LocalPlayer == null ? 0f : GameManager.Instance.LocalPlayer.transform.position.z;
        if (rampStart >= 0f && Time.time >= rampStart + 0.5f)
        {
            rampStart = -1f;
            // Speed is the z change since the previous frame over that frame's time; for example
            // 0.05 units in 0.02 s gives 2.5. lastZ is updated only after this line, so the
            // measurement uses the previous frame.
            Console.WriteLine("pickupwatch ramp " + (z - lastZ) / Time.deltaTime);
        }
        lastZ = z;
    }
}
