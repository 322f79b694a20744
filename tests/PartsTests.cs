/*
 * Tests game components in two ways. Some write a save with Start, run the player in a process of
 * its own through Host with hook words, and check the "probe" and "tiles" lines that PartsProbe
 * and PartsTiles print inside it. Others build GameObjects in this process, advance frames with
 * UnityHost.Step and read transforms, bodies, audio sources and statics directly. In-process tests
 * share one engine, so each removes its objects through Destroy, which steps a frame, and the
 * trigger test restores Time.timeScale, PlayerPrefs and its event subscription in a finally block.
 * Watch prints a value only when it changes, so one probe never prints the same value twice in a
 * row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

/// <summary>
/// xUnit runs the tests of one collection one at a time, so these never overlap in the shared
/// engine state.
/// </summary>
[Collection("InProcess")]
public class PartsTests
{
    /// <summary>
    /// Prepares a host whose save holds the given gem balance, selects `selected` and marks only
    /// `bought` unlocked among the four characters; its prefs already mark the tutorial finished.
    /// The highscore objective's single target is stored as Completed with its 50-gem reward.
    /// Nothing runs until the caller calls Run.
    /// </summary>
    static Host Start(int gems, string selected, string bought)
    {
        SaveData save = Host.SaveWithGems(gems);
        // Example: bought = "Truck" gives Cube false, Car false, Truck true, Airplane false; the
        // tiles test still shows Cube as bought, at cost 0.
        save.playerCharacterData = new PlayerCharacterData { CurrentSelectedCharacterID = selected, CharacterUnlockDataDict = new[] { "Cube", "Car", "Truck", "Airplane" }.ToDictionary(c => c, c => c == bought) };
        save.GameObjectives = new Dictionary<string, VELTEREL_DR_Objective> { ["STAT_HIGHSCORE"] = new VELTEREL_DR_Objective("STAT_HIGHSCORE", "STAT_HIGHSCORE", VELTEREL_DR_ObjectiveType.Progressive,
            new List<VELTEREL_DR_ObjectiveTarget> { new VELTEREL_DR_ObjectiveTarget("highscore_10", 10, 10, "", VELTEREL_DR_ObjectiveStatus.Completed, new VELTEREL_DR_ObjectiveReward("Gems", 50)) }) };
        Host host = Host.WithTutorialDone();
        // WriteSave puts BSON at SavePath inside this host's own DataPath, which Run hands to the
        // game as PERSISTENT_DATA_PATH, so each test starts from its own files.
        host.WriteSave(save);
        return host;
    }

    /// <summary>
    /// What the "parts" hook printed for one part, each value with the time it changed to it.
    /// </summary>
    static List<(string Value, float Time)> Probe(Host host, string part)
    {
        // Reads every "probe part: value @time" line of the output. The greedy (.*) backtracks to
        // the last " @", so a value may hold spaces; the time is Time.unscaledTime as Print wrote
        // it, with two decimals, parsed in the invariant culture. Example: "probe menu: True 1
        // False off @0.52" gives ("True 1 False off", 0.52). part goes into the pattern as it is,
        // so it must hold no regex metacharacters.
        return Regex.Matches(host.Out, "^probe " + part + ": (.*) @(\\S+)$", RegexOptions.Multiline).Select(m => (m.Groups[1].Value, float.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture))).ToList();
    }

    static List<string> Values(Host host, string part)
    {
        return Probe(host, part).Select(p => p.Value).ToList();
    }

    /// <summary>
    /// Passes when expected is a subsequence of values: i moves on only when the current value
    /// equals expected[i], so other values may sit in between. Example: values a, x, b with
    /// expected a, b end at i = 2 and pass; with expected b, a, i stops at 1 and the message names
    /// "a" as missing.
    /// </summary>
    static void InOrder(List<string> values, params string[] expected)
    {
        int i = 0;
        values.ForEach(v => i += i < expected.Length && v == expected[i] ? 1 : 0);
        Assert.True(i == expected.Length, expected.ElementAtOrDefault(i) + " missing from " + string.Join(" | ", values));
    }

    [Fact]
    public void ScreenPartsAnimateSoundAndFollowTheGame()
    {
        // "parts" makes OnHostStart add PartsProbe; "seed" and "taps=PP" reach the hook as they
        // are. The commands open and close the offline gems menu, play until the game-over screen,
        // restart, then open and close the tutorial, so the menu and title appear more than once.
        Host host = Start(0, "Truck", "Truck").Run("parts,seed,taps=PP", new[] { "wait 6", "click UI_MainMenu OpenOfflineGemsMenu", "wait 4.5", "click UI_OfflineGemsMenu Upgrade", "wait 1",
            "click UI_OfflineGemsMenu CloseMenu", "wait 2", "click UI_MainMenu PlayGame", "wait 16", "click UI_GameOver RestartGame", "wait 3",
            "click UI_MainMenu LoadTutorialLevel", "wait 5", "click UI_Tutorial CloseMenu", "wait 2" });
        // UIAnimator: in from off screen in 0.4 s, input once in place, out and parked; UIPlayClickSound.
        var menu = Probe(host, "menu");
        // Each menu value reads active, alpha, interactable and where MainUIContainer is. It
        // starts off screen, moves, and is interactable only once in place; on the next click it
        // leaves non-interactable and ends inactive and parked off screen.
        Assert.Equal(new[] { "True 1 False off", "True 1 False moving", "True 1 True in", "True 1 False moving", "False 1 False off" }, menu.Take(5).Select(p => p.Value));
        // From the first "off" to "in" is the 0.4 s slide; the 0.02 tolerance covers Print's
        // two-decimal rounding and frame steps.
        Assert.Equal(0.4f, menu[2].Time - menu[0].Time, 0.02f);
        var clips = Probe(host, "clip");
        // The tuple comparison matches the printed times exactly, so the click sound must start in
        // the same frame as the menu begins to move out.
        Assert.Equal(("UIClick", menu[3].Time), clips[0]);
        // UIComponentAnimator: the title slides down in 1 s, parked off screen while the menu is away.
        var title = Probe(host, "title");
        // "False off" is the title inactive and parked while the menu is away; it slides in again
        // when the menu returns.
        Assert.Equal(new[] { "True off", "True moving", "True in", "False off", "True off", "True moving", "True in" }, title.Take(7).Select(p => p.Value));
        Assert.Equal(1f, title[2].Time - title[0].Time, 0.05f);
        // UIImageIndicator: hidden, then 6 blinks from 1.25 s on, again each time the menu opens.
        var blinks = Probe(host, "indicator");
        // Sixteen values: the first "off", six "on off" pairs, then "hidden" while the menu is
        // away and "off", "on" once it is back. Joining them checks the whole order at once.
        Assert.Equal("off" + string.Concat(Enumerable.Repeat(" on off", 6)) + " hidden off on", string.Join(" ", blinks.Take(16).Select(p => p.Value)));
        // blinks[1] is the first "on", 1.25 s after the indicator was first seen off.
        Assert.Equal(1.25f, blinks[1].Time - blinks[0].Time, 0.03f);
        // UIBGEnvColor: the gradient takes the environment's colours, the next theme after a reload.
        Assert.All(Values(host, "bg"), b => Assert.Matches("^(\\S+ \\S+) env \\1$", b));
        // Exactly two distinct lines: one theme before the reload and another after it.
        Assert.Equal(2, Values(host, "bg").Distinct().Count());
        // UITimeIconAnim: drains in 2 s, refills mirrored in 2 s. AudioHelper: the notification whooshes.
        var icon = Probe(host, "timeicon");
        // Watch prints every change, so these three consecutive values mean localScale.x jumps
        // between 1 and -1 with no values in between.
        Assert.Equal(new[] { "True 1", "True -1", "True 1" }, icon.Take(3).Select(p => p.Value));
        // Each flip comes 2 s after the previous one: the drain, then the mirrored refill.
        Assert.Equal(2f, icon[1].Time - icon[0].Time, 0.05f);
        Assert.Equal(2f, icon[2].Time - icon[1].Time, 0.05f);
        // The whoosh only has to start at some point of the run.
        Assert.Contains(clips, c => c.Value == "Whoosh");
        // UIComponentEnterAnimator: combo texts rise, fade out (checked last) and go back to the pool;
        // the game-over score shrinks to size in 0.5 s, then the new record's confetti.
        Assert.Equal("0", Values(host, "combo").Last());
        // Only the order is checked; other clips such as UIClick may come between.
        InOrder(clips.Select(c => c.Value).ToList(), "combo1", "combo2", "GameOver", "ConfettiExplode");
        // The last "entered" line, the score, comes 0.5 s after the GameOver clip started.
        Assert.Equal(0.5f, Probe(host, "entered").Last().Time - clips.First(c => c.Value == "GameOver").Time, 0.03f);
        // VehicleWheels: still on the menu, turning in the run, reset once the truck is back in the
        // pool, frozen under the tutorial overlay. HingeJointBehaviour: limits off while out.
        var wheels = Probe(host, "wheels");
        // Wheel values read active, canRotate and whether the local rotation changed since the
        // previous frame: still on the menu, turning in the run, inactive and still once back in
        // the pool, still on the next menu, turning again.
        InOrder(wheels.Select(w => w.Value).ToList(), "True False still", "True True turning", "False False still", "True False still", "True True turning");
        // closed is the last UIClick, which the command list places at the tutorial's CloseMenu.
        // Before it the wheels may rotate but stand still; after it they turn.
        float closed = clips.Last(c => c.Value == "UIClick").Time;
        Assert.Equal(("True True still", "True True turning"), (wheels.Last(w => w.Time < closed).Value, wheels.Last().Value));
        // Hinge values read active and useLimits: limits on while active, off while inactive, on
        // again when back.
        Assert.Equal(new[] { "True False", "False True", "True False" }, Values(host, "hinge").Take(3));
        // UIScreenSpaceCamera: each level's canvas 5 in front of its main camera. PersistentObject:
        // the singletons survive every load and an extra persistent object is destroyed.
        Assert.Equal(Enumerable.Repeat("5 True", 3), Values(host, "canvas"));
        // Values are the number of objects tagged PersistentObject and whether SingletonsParent
        // was found. The count falls from 2 to 1 once the ExtraPersistent object is gone, and the
        // static singletons reference stays found across loads.
        Assert.Equal(new[] { "2 True", "2 True", "1 True", "1 True" }, Values(host, "persistent"));
        // Both combo texts finish fully faded, alpha 0; CurrentScoreObj has no CanvasGroup, hence
        // "-".
        Assert.Equal(new[] { "UI_ComboText(Clone) 0", "UI_ComboText(Clone) 0", "CurrentScoreObj -" }, Values(host, "entered"));
    }

    [Fact]
    public void TilesListSelectAndUnlockCharacters()
    {
        // 300 gems with Truck selected and bought; PartsTiles runs all its steps in one frame
        // about 1 s into the main level, before the "show".
        Host host = Start(300, "Truck", "Truck").Run("tiles", new[] { "wait 3", "show" });
        // After the tiles each line gives gem balance and selected id, then unlocked ids and the
        // better-to-buy and available-to-unlock flags, then the UI_BallSelector(Clone) count and
        // new clips. Selecting unbought Car and unlocking Airplane at 1000 with 300 gems give
        // UIError and change nothing; unlocking Car costs 250, leaves 50 and selects it; after
        // reset the list is empty yet 4 selectors remain, and reopening keeps the count at 4.
        Assert.Equal(new[]
        {
            "open: Cube0b Car250+ Truck500b* Airplane1000- | 300 Truck | Cube,Truck False True | 4",
            "select Car: Cube0b Car250+ Truck500b* Airplane1000- | 300 Truck | Cube,Truck False True | 4 UIError",
            "select Cube: Cube0b* Car250+ Truck500b Airplane1000- | 300 Cube | Cube,Truck True True | 4 UIClick",
            "unlock Airplane: Cube0b* Car250+ Truck500b Airplane1000- | 300 Cube | Cube,Truck True True | 4 UIError",
            "unlock Car: Cube0b Car250b* Truck500b Airplane1000- | 50 Car | Cube,Car,Truck False False | 4 ChaChing UIClick",
            "reset:  | 50 Car | Cube,Car,Truck False False | 4",
            "reopen: Cube0b Car250b* Truck500b Airplane1000- | 50 Car | Cube,Car,Truck False False | 4",
        }, host.Out.Split('\n').Where(l => l.StartsWith("tiles ")).Select(l => l.Substring(6)));
        // The final show lists UI_BallSelector four times, matching the count in the tiles lines.
        Assert.Equal(4, host.LastShow.Split('\n').Count(l => l.Trim() == "UI_BallSelector"));
        SaveData saved = host.ReadSave();
        // The purchase reached the save on disk: Car selected and unlocked, 50 gems left.
        Assert.Equal(("Car", true, 50), (saved.playerCharacterData.CurrentSelectedCharacterID, saved.playerCharacterData.CharacterUnlockDataDict["Car"], saved.currencyDataList[0].balance));
    }

    /// <summary>
    /// Each UnityHost.Step is one frame; the in-process tests count time in frames.
    /// </summary>
    static void Step(int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            UnityHost.Step();
        }
    }

    static void Destroy(params UnityEngine.Object[] objects)
    {
        objects.ToList().ForEach(UnityEngine.Object.Destroy);
        // In Unity, Object.Destroy takes effect at the end of the frame; the step lets it happen
        // before the next test uses the same engine.
        UnityHost.Step();
    }

    static GameObject Box(string name, Vector3 position, bool trigger = false)
    {
        GameObject obj = new GameObject(name);
        obj.transform.position = position;
        obj.AddComponent<BoxCollider>().isTrigger = trigger;
        // Solid boxes get a kinematic Rigidbody so they can be moved by position and still raise
        // trigger events; trigger boxes get none, as Unity needs a Rigidbody on only one side of a
        // trigger contact.
        if (!trigger)
        {
            obj.AddComponent<Rigidbody>().isKinematic = true;
        }
        return obj;
    }

    [Fact]
    public void AlignObjectMovesUnderItsUIElementAfterTwoTenths()
    {
        // A RectTransform, so it can be assigned as AlignToUIElement.
        GameObject target = new GameObject("Target", typeof(RectTransform));
        target.transform.position = new Vector3(3f, 4f, 0f);
        GameObject obj = new GameObject("Aligned");
        ScreenToWorldAlignObject align = obj.AddComponent<ScreenToWorldAlignObject>();
        // AddComponent on an active object runs Awake and OnEnable at once, before the field below
        // is set; deactivating and reactivating makes OnEnable run again with the target in place.
        obj.SetActive(false);
        align.AlignToUIElement = (RectTransform)target.transform;
        obj.SetActive(true);
        Step(6);
        // After 6 frames it is not aligned yet; by frame 14 it is parented to the target at (3, 4,
        // 0).
        Assert.Null(obj.transform.parent);
        Step(8);
        Assert.Same(target.transform, obj.transform.parent);
        Assert.Equal(new Vector3(3f, 4f, 0f), obj.transform.position);
        // obj is the target's child by now, so destroying the target removes both.
        Destroy(target);
    }

    [Fact]
    public void ExplosionFragmentScalesPushesOutAndResets()
    {
        GameObject letter = new GameObject("Letter");
        GameObject piece = Box("Piece", new Vector3(0f, 0.5f, 0f));
        piece.transform.SetParent(letter.transform);
        Rigidbody body = piece.GetComponent<Rigidbody>();
        // The chained assignment turns off both kinematics and gravity, so only the fragment moves
        // the piece.
        body.isKinematic = body.useGravity = false;
        ExplosionFragment fragment = piece.AddComponent<ExplosionFragment>();
        // Adding ExplosionFragment has already given the piece a random uniform scale between 0.8
        // and 1.2.
        float scale = piece.transform.localScale.x;
        Assert.InRange(scale, 0.8f, 1.2f);
        Assert.Equal(new Vector3(scale, scale, scale), piece.transform.localScale);
        Step(30);
        // After 30 frames the piece has been pushed out from local y 0.5 to 1, to three decimals.
        Assert.Equal(1f, piece.transform.localPosition.y, 3);
        fragment.ResetToDefaults();
        // ResetToDefaults returns the piece to the local position it started from.
        Assert.Equal(new Vector3(0f, 0.5f, 0f), piece.transform.localPosition);
        Destroy(letter);
    }

    [Fact]
    public void FragmentsFlyOffAfterASecondAndGoBackToThePool()
    {
        // Tagged MainCamera so Camera.main finds it.
        GameObject cam = new GameObject("PartsCamera") { tag = "MainCamera" };
        cam.AddComponent<Camera>();
        ObjectPool pool = new GameObject("PartsPool").AddComponent<ObjectPool>();
        // The root holds the gems and is not one of them: it has no renderer or body and stays put.
        GameObject prefab = new GameObject("PartsGems");
        foreach (GameObject gem in new[] { new GameObject("A"), new GameObject("B") })
        {
            gem.transform.SetParent(prefab.transform);
            // Renderers start off and bodies kinematic, so the checks below see Initialize and the
            // return to the pool change them.
            gem.AddComponent<MeshRenderer>().enabled = false;
            gem.AddComponent<Rigidbody>().isKinematic = true;
        }
        prefab.AddComponent<Fragments>().GeneratePoints();
        // Registered under the path GetItemFromPool reads for an FX item named PartsGems, so the
        // pool can load this prefab.
        UnityHost.RegisterResource("Prefabs/FX/PartsGems", prefab);
        GameObject gems = pool.GetItemFromPool(Tags.GameTags.FX, "PartsGems");
        gems.GetComponent<Fragments>().Initialize();
        Assert.All(gems.GetComponentsInChildren<MeshRenderer>(), r => Assert.True(r.enabled));
        // By frame 55 every body is dynamic, by frame 65 every one is kinematic again.
        Step(55);
        Assert.All(gems.GetComponentsInChildren<Rigidbody>(), b => Assert.False(b.isKinematic));
        Step(10);
        Assert.All(gems.GetComponentsInChildren<Rigidbody>(), b => Assert.True(b.isKinematic));
        // By frame 130 the root is back at the origin and inactive, returned to the pool.
        Step(65);
        Assert.Equal(Vector3.zero, gems.transform.position);
        Assert.False(gems.activeSelf);
        // true includes inactive children; without it nothing is found under the inactive root and
        // Assert.All passes on an empty array.
        Assert.All(gems.GetComponentsInChildren<MeshRenderer>(true), r => Assert.False(r.enabled));
        Destroy(cam, pool.gameObject);
    }

    [Fact]
    public void PlayerTriggersScoreOnceAndPauseOrEndTheTutorial()
    {
        GameManager game = new GameObject("PartsGame").AddComponent<GameManager>();
        ScoringSystem scoring = new GameObject("PartsScoring").AddComponent<ScoringSystem>();
        GameObject services = new GameObject("PartsServices", typeof(AudioManager), typeof(ObjectPool));
        // Player and stranger start far out on x, so no trigger fires until move puts them at x 0.
        GameObject player = Box("Player", new Vector3(50f, 0f, 0f));
        GameObject stranger = Box("Stranger", new Vector3(60f, 0f, 0f));
        // The private _localPlayer field is set by reflection so the game takes this box as its
        // player.
        typeof(GameManager).GetField("_localPlayer", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(game, player);
        ScoreCheckpoint checkpoint = Box("Checkpoint", Vector3.zero, true).AddComponent<ScoreCheckpoint>();
        TutorialTrigger pause = Box("Pause", new Vector3(0f, 0f, 5f), true).AddComponent<TutorialTrigger>();
        // Pause keeps the default trigger type; only end is switched to End.
        TutorialTrigger end = Box("End", new Vector3(0f, 0f, 10f), true).AddComponent<TutorialTrigger>();
        end.type = TutorialTrigger.TriggerType.End;
        int updates = 0;
        Action counted = () => updates++;
        ScoreCheckpoint.scoreUpdated += counted;
        // Teleports the object and steps one frame, so trigger enter and exit events run.
        Action<GameObject, float> move = (who, z) =>
        {
            who.transform.position = new Vector3(0f, 0f, z);
            UnityHost.Step();
        };
        try
        {
            // The stranger entering scores nothing; the player entering scores once, and leaving
            // to z 2 and coming back does not score again.
            move(stranger, 0f);
            move(player, 0f);
            move(player, 2f);
            move(player, 0f);
            Assert.Equal((1, 1), (scoring.SessionScore, updates));
            // ResetToDefaults re-arms the checkpoint, so the next re-entry counts: 2 points and 2
            // scoreUpdated events.
            checkpoint.ResetToDefaults();
            move(player, 2f);
            move(player, 0f);
            Assert.Equal((2, 2), (scoring.SessionScore, updates));
            // Reaching the pause trigger at z 5 stops time and lets the tutorial level be touched.
            move(player, 5f);
            Assert.Equal((0f, true), (Time.timeScale, game.canTouchTutorialLevel));
            // Nothing in src raises UIMainGame.onStopBlock (OnTapScreen is empty): raised here for the trigger.
            Delegate stop = (Delegate)typeof(UIMainGame).GetField("onStopBlock", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // Only delegates whose target is the pause trigger run, so other subscribers of the
            // static event are left alone; DynamicInvoke with no arguments fits a parameterless
            // handler.
            stop.GetInvocationList().Where(d => d.Target == (object)pause).ToList().ForEach(d => d.DynamicInvoke());
            Assert.Equal((1f, false), (Time.timeScale, game.canTouchTutorialLevel));
            // Both flags are set by hand before the end trigger, which clears them and stores
            // TutorialFinished = 1.
            game.isTutorialLevel = game.canTouchTutorialLevel = true;
            move(player, 10f);
            Assert.Equal((false, false, 1), (game.isTutorialLevel, game.canTouchTutorialLevel, PlayerPrefs.GetInt("TutorialFinished")));
        }
        finally
        {
            // The event, Time.timeScale and PlayerPrefs outlive this test in the process, so they
            // are restored even when a check fails.
            ScoreCheckpoint.scoreUpdated -= counted;
            Time.timeScale = 1f;
            PlayerPrefs.SetInt("TutorialFinished", 0);
            Destroy(game.gameObject, scoring.gameObject, services, player, stranger, checkpoint.gameObject, pause.gameObject, end.gameObject);
        }
    }

    [Fact]
    public void TransformManipulatorMovesToAndFroAndResetsWhenDisabled()
    {
        GameObject obj = new GameObject("Mover");
        obj.transform.position = new Vector3(1f, 2f, 3f);
        VELTEREL_TransformManipulator mover = obj.AddComponent<VELTEREL_TransformManipulator>();
        // Same pattern as the alignment test: OnEnable runs again once the settings below are in
        // place.
        obj.SetActive(false);
        mover._type = VELTEREL_TransformManipulator.ManipulationType.Move;
        mover._axis = VELTEREL_TransformManipulator.OnAxis.Y;
        mover._speed = VELTEREL_TransformManipulator.Speed.Medium;
        mover._moveAmt = VELTEREL_TransformManipulator.MoveAmount.Small;
        obj.SetActive(true);
        // Move on Y at Medium speed by a Small amount from y 2: after 90 frames y nears 9, after
        // 180 it is back near 2, and at 225 it is on the way up again.
        Step(90);
        Assert.InRange(obj.transform.position.y, 8.9f, 9f);
        Step(90);
        Assert.InRange(obj.transform.position.y, 2f, 2.1f);
        Step(45);
        Assert.InRange(obj.transform.position.y, 4f, 7f);
        // Deactivating puts the object back at its start at once.
        obj.SetActive(false);
        Assert.Equal(new Vector3(1f, 2f, 3f), obj.transform.position);
        // Nothing it started moves it while it is away, and turning the script off stops its loop.
        Step(30);
        Assert.Equal(new Vector3(1f, 2f, 3f), obj.transform.position);
        obj.SetActive(true);
        Step(45);
        // Unity keeps a script's coroutines running when only enabled is set false, unlike
        // deactivating the object, so this checks that the component stops its own loop.
        mover.enabled = false;
        Step(90);
        Assert.Equal(new Vector3(1f, 2f, 3f), obj.transform.position);
        // Step moves with no step count move nothing and hold up no frame.
        GameObject stepper = new GameObject("Stepper");
        VELTEREL_TransformManipulator steps = stepper.AddComponent<VELTEREL_TransformManipulator>();
        stepper.SetActive(false);
        steps._type = VELTEREL_TransformManipulator.ManipulationType.Move;
        steps._moveType = VELTEREL_TransformManipulator.MoveType.Step;
        steps._moveAmt = VELTEREL_TransformManipulator.MoveAmount.Small;
        stepper.SetActive(true);
        // Step runs on another task with a 5-second limit, so a frame that never returns makes the
        // check fail instead of hanging the test.
        Assert.True(System.Threading.Tasks.Task.Run(() => Step(10)).Wait(5000), "a step move with no steps holds up the frame");
        Destroy(obj, stepper);
    }

    /// <summary>
    /// Effect sources are tracked even when the pool had none; a list without looping plays once;
    /// the music volume is a share of the full one; a second list asked for while the first fades
    /// out replaces it, so nothing plays on once the music stops.
    /// </summary>
    [Fact]
    public void MusicListsAndEffectSourcesStayUnderTheManager()
    {
        AudioManager audio = new GameObject("PartsAudio").AddComponent<AudioManager>();
        // Each clip is one second long: 44100 samples, one channel, at 44100 Hz, named after the
        // argument.
        Func<string, List<AudioClip>> list = name => new List<AudioClip> { AudioClip.Create(name, 44100, 1, 44100, false) };
        AudioSource effect = audio.PlayAudioClip(list("Effect")[0]);
        Assert.Contains(effect, audio.playingSources);
        audio.SetMusicVolume(0.5f);
        audio.PlayPlayList(list("Once"), 0.75f, false);
        Step(2);
        Assert.True(audio.IsMusicPlaying());
        // Music volume 0.5 times the list volume 0.75 gives 0.375; setting 0.5 twice more must
        // leave 0.375, so the share is taken of the full volume, not of the current one.
        audio.SetMusicVolume(0.5f);
        audio.SetMusicVolume(0.5f);
        Assert.Equal(0.375f, audio.GetComponents<AudioSource>().Single(s => s.isPlaying && s.clip.name == "Once").volume);
        // After 150 frames the one-second clip has ended and, without looping, nothing starts
        // again.
        Step(150);
        Assert.False(audio.IsMusicPlaying());
        audio.PlayPlayList(list("A"));
        Step(5);
        // B is asked for 5 frames after A, while A is still fading out.
        audio.PlayPlayList(list("B"));
        Step(60);
        Assert.Equal(new[] { "B" }, audio.GetComponents<AudioSource>().Where(s => s.isPlaying).Select(s => s.clip.name));
        audio.StopMusic(() => { });
        Step(150);
        // After StopMusic nothing plays, not even B.
        Assert.DoesNotContain(audio.GetComponents<AudioSource>(), s => s.isPlaying);
        Destroy(audio.gameObject);
    }

    [Fact]
    public void MainCameraShakesSidewaysAndBlendsItsProjection()
    {
        GameObject cam = new GameObject("PartsCamera") { tag = "MainCamera" };
        cam.transform.position = new Vector3(0f, 5f, -10f);
        cam.AddComponent<Camera>();
        // Camera at (0, 5, -10) with a 0.5 s shake.
        cam.AddComponent<CameraShake>().ShakeCam(0.5f);
        float widest = 0f;
        for (int i = 0; i < 30; i++)
        {
            UnityHost.Step();
            widest = Mathf.Max(widest, Mathf.Abs(cam.transform.position.x));
            // Only x moves; y and z must stay exactly where they were.
            Assert.Equal((5f, -10f), (cam.transform.position.y, cam.transform.position.z));
        }
        // The widest sideways offset lies between 0.6 and 1.2.
        Assert.InRange(widest, 0.6f, 1.2f);
        Step(5);
        float settled = cam.transform.position.x;
        Step(10);
        Assert.Equal(settled, cam.transform.position.x);
        // After the shake x stops changing and sits within 0.02 of 0.
        Assert.InRange(settled, -0.02f, 0.02f);

        MatrixBlender blender = cam.AddComponent<MatrixBlender>();
        Matrix4x4 first = new Matrix4x4(), second = new Matrix4x4();
        for (int i = 0; i < 16; i++)
        {
            // Through the column-major indexer, first holds 1 to 16, so its index 15 (m33) is 16;
            // second is -10 everywhere.
            first[i] = i + 1;
            second[i] = -10f;
        }
        blender.BlendToMatrix(first, 1f);
        Step(30);
        // 8 is halfway from 0 to first's 16, when the camera's own matrix has 0 there, as a
        // perspective projection does.
        Assert.Equal(8f, Camera.main.projectionMatrix[15], 0.4f);
        blender.BlendToMatrix(second, 0.25f);
        Step(40);
        // Blending from the current mix to second over 0.25 s ends exactly on second; Assert.Equal
        // compares all 16 fields.
        Assert.Equal(second, Camera.main.projectionMatrix);
        Destroy(cam);
    }

    [Fact]
    public void UtilitiesReadColoursInterpolateShuffleAndFindParents()
    {
        Color32 colour = VELTEREL_Utilities.hexToColor("#65CCFF80");
        // "#" with eight digits reads r, g, b, a; "0x" with six reads r, g, b and leaves alpha at
        // 255.
        Assert.Equal((0x65, 0xCC, 0xFF, 0x80, 255), (colour.r, colour.g, colour.b, colour.a, ((Color32)VELTEREL_Utilities.hexToColor("0x004263")).a));
        // The line through (25, 1.2) and (-25, -1.2) has slope 2.4 / 50 = 0.048: x 12.5 gives 0.6
        // and x 50 gives 2.4, so x beyond the two points extrapolates rather than clamping.
        Assert.Equal(0.6f, VELTEREL_Utilities.GetLinearlyInterpolatedYForX(12.5f, 25f, 1.2f, -25f, -1.2f), 4);
        Assert.Equal(2.4f, VELTEREL_Utilities.GetLinearlyInterpolatedYForX(50f, 25f, 1.2f, -25f, -1.2f), 4);
        // GetChance(100) holds 300 times out of 300 and GetChance(-1) never does.
        Assert.True(Enumerable.Range(0, 300).All(_ => VELTEREL_Utilities.GetChance(100)) && !Enumerable.Range(0, 300).Any(_ => VELTEREL_Utilities.GetChance(-1)));
        List<int> list = Enumerable.Range(0, 20).ToList();
        // ShuffleList reorders the list it is given and returns that same instance with every
        // element kept.
        Assert.Same(list, VELTEREL_Utilities.ShuffleList(list));
        Assert.Equal(Enumerable.Range(0, 20), list.OrderBy(i => i));
        // Unique picks come from minRange on, and asking for more than that holds gives none.
        Assert.Equal(new[] { 2, 3, 4, 5 }, VELTEREL_Utilities.GetRandomUniqueValues(2, 4, Enumerable.Range(0, 6).ToList()).OrderBy(i => i));
        Assert.Null(VELTEREL_Utilities.GetRandomUniqueValues(2, 5, Enumerable.Range(0, 6).ToList()));

        GameObject block = new GameObject("Block", typeof(RectTransform), typeof(Canvas));
        GameObject child = new GameObject("Child", typeof(RectTransform));
        child.transform.SetParent(block.transform);
        // The search starts above the object: from child it finds block's Canvas, while from
        // block, which has no parent, it finds nothing even though block holds a Canvas itself.
        Assert.Same(block.GetComponent<Canvas>(), VELTEREL_Utilities.GetComponentForTypeInParent<Canvas>(child));
        Assert.Same(block.GetComponent<Canvas>(), VELTEREL_Utilities.GetParentCanvas(child));
        Assert.Null(VELTEREL_Utilities.GetComponentForTypeInParent<Canvas>(block));
        Assert.Null(VELTEREL_Utilities.GetParentCanvas(block));
        Destroy(block);
    }

    [Fact]
    public void SerializablesConvertAndLevelMapCopiesItsBlockList()
    {
        Quaternion rotation = Quaternion.Euler(10f, 20f, 30f);
        QuaternionSerializable stored = JsonConvert.DeserializeObject<QuaternionSerializable>(JsonConvert.SerializeObject((QuaternionSerializable)rotation));
        // The JSON round trip is compared with Quaternion ==, which allows small float error.
        Assert.True((Quaternion)stored == rotation);
        // ToString lists x, y, z, w in that order.
        Assert.Equal("[0, 0, 0, 1]", ((QuaternionSerializable)Quaternion.identity).ToString());
        // Vector3 Equals is exact, so the round trip must lose nothing.
        Assert.Equal(new Vector3(1f, -2f, 3f), (Vector3)(Vector3Serializable)new Vector3(1f, -2f, 3f));

        LevelMap map = new LevelMap { _levelID = "L1", _levelName = "One", _unlockReqLevelID = "L0", _envBlocksList = new List<EnvBlockData> { new EnvBlockData() } };
        LevelMap copy = new LevelMap(map);
        copy._envBlocksList.Add(new EnvBlockData());
        // The copy takes the scalar fields, and _gameType keeps its default of infinite.
        Assert.Equal((GameType.infinite, "L1", "One", "L0"), (copy._gameType, copy._levelID, copy._levelName, copy._unlockReqLevelID));
        Assert.Single(map._envBlocksList);
        // The copy gets a list of its own that holds the same EnvBlockData objects: adding to it
        // leaves map's list at one entry, and the first element is shared.
        Assert.Same(map._envBlocksList[0], copy._envBlocksList[0]);
        // Copying a map built with no fields set throws ArgumentNullException.
        Assert.Throws<ArgumentNullException>(() => new LevelMap(new LevelMap()));
    }
}

/// <summary>
/// Hook words: "parts" prints each watched part's state when it changes (probe part: value @time);
/// "tiles" opens the tiles screen on an object of its own once the main menu is up, then selects
/// and unlocks, printing the tiles and CharacterDataManager's answers after each call.
/// </summary>
internal class PartsProbe : MonoBehaviour
{
    /// <summary>
    /// Static, so the first probe's LateUpdate sets it once per process, and that is the only time
    /// ExtraPersistent is made.
    /// </summary>
    static GameObject singletons;
    /// <summary>
    /// Per instance: each new probe starts empty and prints every part once again.
    /// </summary>
    readonly Dictionary<string, string> last = new Dictionary<string, string>();
    /// <summary>
    /// Audio sources seen playing in the previous frame.
    /// </summary>
    HashSet<AudioSource> playing = new HashSet<AudioSource>();
    /// <summary>
    /// The wheels' local rotation in the previous frame.
    /// </summary>
    Quaternion wheel = Quaternion.identity;

    /// <summary>
    /// Called with the hook's words; "parts" and "tiles" may both be given, each adding its own
    /// component.
    /// </summary>
    static void OnHostStart(string[] words)
    {
        if (words.Contains("parts"))
        {
            StartupHook.AddOnMainLevel<PartsProbe>();
        }
        if (words.Contains("tiles"))
        {
            StartupHook.AddOnMainLevel<PartsTiles>();
        }
    }

    void OnEnable()
    {
        // Subscribed while enabled and removed on disable, so a disabled or destroyed probe no
        // longer gets the static event.
        UIComponentEnterAnimator.enterAnimComplete += Entered;
    }

    void OnDisable()
    {
        UIComponentEnterAnimator.enterAnimComplete -= Entered;
    }

    void Entered(GameObject obj)
    {
        CanvasGroup cg = obj.GetComponent<CanvasGroup>();
        // Alpha in the "0.#" format: 0 gives "0", 0.5 gives "0.5", 1 gives "1"; "-" when there is
        // no CanvasGroup.
        Print("entered", obj.name + " " + (cg == null ? "-" : cg.alpha.ToString("0.#", CultureInfo.InvariantCulture)));
    }

    static void Print(string part, string value)
    {
        // unscaledTime keeps running while Time.timeScale is 0, so lines printed during a pause
        // still carry distinct times.
        Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "probe {0}: {1} @{2:0.00}", part, value, Time.unscaledTime));
    }

    static string Place(GameObject obj)
    {
        float y = ((RectTransform)obj.transform).anchoredPosition.y;
        // y is compared exactly: 0 is "in", Screen.height / 2 + 200 is "off", anything else
        // "moving". The int division truncates: a height of 1920 gives 1160.
        return y == 0f ? "in" : y == Screen.height / 2 + 200 ? "off" : "moving";
    }

    static GameObject Child(GameObject root, string name)
    {
        // Searches the root and its inactive descendants and returns the first match; null for a
        // null root or no match.
        return root == null ? null : root.GetComponentsInChildren<Transform>(true).Where(t => t.name == name).Select(t => t.gameObject).FirstOrDefault();
    }

    void Watch(string part, string value)
    {
        // A null value prints nothing and is not recorded; otherwise only a change from the part's
        // last printed value prints.
        if (value != null && (!last.TryGetValue(part, out string old) || old != value))
        {
            last[part] = value;
            Print(part, value);
        }
    }

    void LateUpdate()
    {
        // LateUpdate runs after every Update of the frame, so it sees each frame's final state;
        // scene objects are listed once and matched by exact name.
        List<GameObject> all = UnityHost.SceneObjects.ToList();
        Func<string, GameObject> find = n => all.FirstOrDefault(g => g.name == n);
        if (singletons == null)
        {
            singletons = find("SingletonsParent");
            new GameObject("ExtraPersistent") { tag = "PersistentObject" }.AddComponent<PersistentObject>();
        }
        Watch("persistent", GameObject.FindGameObjectsWithTag("PersistentObject").Length + " " + (singletons != null));
        // Every level must hold a UICanvas: find would give null and GetComponent would throw.
        Canvas canvas = find("UICanvas").GetComponent<Canvas>();
        Watch("canvas", canvas.planeDistance + " " + (canvas.worldCamera != null && canvas.worldCamera == Camera.main));
        GameObject menu = find("UI_MainMenu(Clone)");
        if (menu != null)
        {
            CanvasGroup cg = menu.GetComponent<CanvasGroup>();
            Watch("menu", menu.activeSelf + " " + cg.alpha + " " + cg.interactable + " " + Place(Child(menu, "MainUIContainer")));
            Watch("title", Child(menu, "Title").activeInHierarchy + " " + Place(Child(menu, "Title")));
            GameObject indicator = Child(menu, "Indicator");
            Watch("indicator", !indicator.activeInHierarchy ? "hidden" : indicator.GetComponent<UIImageIndicator>().indicator.enabled ? "on" : "off");
            UIGradient grad = Child(menu, "Background").GetComponent<UIGradient>();
            EnvironmentColor env = GameManager.Instance.CurrentEnvColor;
            // null while the background is inactive, so nothing prints; the environment colours
            // are cut to six characters for the test's comparison with colorToHex.
            Watch("bg", !grad.gameObject.activeInHierarchy ? null : VELTEREL_Utilities.colorToHex(grad.m_color1) + " " + VELTEREL_Utilities.colorToHex(grad.m_color2)
                + " env " + env.TopColor.Substring(0, 6) + " " + env.BottomColor.Substring(0, 6));
        }
        // Child of a null root is null, so nothing prints while the gems menu is absent.
        GameObject icon = Child(find("UI_OfflineGemsMenu(Clone)"), "TimeIcon");
        Watch("timeicon", icon == null ? null : icon.activeInHierarchy + " " + icon.transform.localScale.x);
        Watch("combo", all.Count(g => g.name == "UI_ComboText(Clone)" && g.activeInHierarchy).ToString());
        GameObject player = GameManager.Instance.LocalPlayer;
        // true finds the wheels even while the vehicle is inactive, as the "False False still"
        // value needs.
        VehicleWheels wheels = player == null ? null : player.GetComponentInChildren<VehicleWheels>(true);
        if (wheels != null)
        {
            // != is the approximate quaternion comparison, so only a change beyond its tolerance
            // reads as turning.
            Watch("wheels", wheels.gameObject.activeInHierarchy + " " + wheels.canRotate + " " + (wheels.transform.localRotation != wheel ? "turning" : "still"));
            wheel = wheels.transform.localRotation;
            // Expects a HingeJoint in the player whenever it has VehicleWheels.
            HingeJoint hinge = player.GetComponentInChildren<HingeJoint>(true);
            Watch("hinge", hinge.gameObject.activeInHierarchy + " " + hinge.useLimits);
        }
        HashSet<AudioSource> now = new HashSet<AudioSource>(AudioManager.Instance.playingSources);
        // Each source new since the previous frame prints its clip once; a source that stays
        // listed prints nothing more, and one that leaves and returns prints again.
        now.Where(s => !playing.Contains(s)).ToList().ForEach(s => Print("clip", s.clip.name));
        playing = now;
    }
}

internal class PartsTiles : MonoBehaviour
{
    UIBallSelectMenu menu;

    void Start()
    {
        StartCoroutine(Open());
    }

    IEnumerator Open()
    {
        // WaitForSeconds runs on scaled time, so a timeScale of 0 would hold the opening back.
        yield return new WaitForSeconds(1f);
        GameObject obj = new GameObject("UI_BallSelectMenu", typeof(RectTransform));
        // false keeps the object's local values under UICanvas; the empty Balls child receives the
        // tiles.
        obj.transform.SetParent(UnityHost.SceneObjects.First(g => g.name == "UICanvas").transform, false);
        menu = obj.AddComponent<UIBallSelectMenu>();
        menu.BallsTransform = new GameObject("Balls", typeof(RectTransform)).transform;
        menu.BallsTransform.SetParent(obj.transform, false);
        // The Act calls run in one frame with no yield between them, so each line shows the state
        // straight after its call.
        Act("open", menu.Initialize);
        Act("select Car", () => Tile("Car").SelectBall());
        Act("select Cube", () => Tile("Cube").SelectBall());
        Act("unlock Airplane", () => Tile("Airplane").UnlockBall());
        Act("unlock Car", () => Tile("Car").UnlockBall());
        Act("reset", menu.ResetToDefaults);
        Act("reopen", menu.Initialize);
    }

    IEnumerable<UIBallSelector> Tiles()
    {
        // Children of BallsTransform in sibling order; a child without UIBallSelector gives null.
        return menu.BallsTransform.Cast<Transform>().Select(t => t.GetComponent<UIBallSelector>());
    }

    UIBallSelector Tile(string id)
    {
        // Matched by icon sprite name; First throws when no tile has that id.
        return Tiles().First(t => t.BallIcon.sprite.name == id);
    }

    /// <summary>
    /// Each tile as id, cost and b (bought), + (buy button usable) or -, * when selected.
    /// </summary>
    void Act(string name, Action action)
    {
        // Sources already playing, so only sounds the action started are listed.
        HashSet<AudioSource> before = new HashSet<AudioSource>(AudioManager.Instance.playingSources);
        action();
        CharacterDataManager characters = CharacterDataManager.Instance;
        string tiles = string.Join(" ", Tiles().Select(t => t.BallIcon.sprite.name + t.BallCostText.text
            + (t.BoughtIcon.activeSelf ? "b" : t.BuyButton.interactable ? "+" : "-") + (t.SelectedIndicator.enabled ? "*" : "")));
        // "Nobody" is appended so the unlocked list also checks an unknown id, which never appears
        // in the expected lines. TrimEnd drops the trailing space when no clip started.
        Console.WriteLine(("tiles " + name + ": " + tiles + " | " + RalraTo.VirtualStorage.GetItemBalance("Gems") + " " + GameDataManager.Instance.GetCurrentSelectedCharacter()
            + " | " + string.Join(",", characters.GetAllCharacterNames().Append("Nobody").Where(characters.IsCharacterUnlocked))
            + " " + characters.IsBetterCharacterAvailableToBuy() + " " + characters.IsACharacterAvailableToUnlock()
            + " | " + UnityHost.SceneObjects.Count(g => g.name == "UI_BallSelector(Clone)")
            + " " + string.Join(" ", AudioManager.Instance.playingSources.Where(s => !before.Contains(s)).Select(s => s.clip.name))).TrimEnd());
    }
}
