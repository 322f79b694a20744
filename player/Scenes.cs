// The host's scenes and prefabs: what the engine's editor would have set up for the game. Art and
// sound are blank placeholders; structure is built where the scripts depend on it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using VELTEREL.Store;

/// <summary>
/// Each scene builder runs when the host loads its scene; assets shared by both scenes are built
/// once into the static fields below and reused.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Blocks and their bounds children sit on layer 8, and the generator's mask is built from the
    /// same number, 1 &lt;&lt; 8 = 256, so both follow this constant.
    /// </summary>
    const int EnvLayer = 8;
    /// <summary>
    /// The z length shared by a block's trigger, bounds mesh, bounds collider and outline.
    /// </summary>
    const float BlockLength = 2f;

    /// <summary>
    /// Only the distinct letters of these words are used, each becoming one Alphabet prefab; PATH
    /// and PERFECT share a single P.
    /// </summary>
    static readonly string[] PickupWords = { "PATH", "BONUS", "WOW", "AWESOME", "GEMS", "PERFECT", "BOOST", "FALL", "JUMP", "SPEED", "POWER", "PETROL", "CAR", "BIKE", "TRUCK", "AIRPLANE" };
    static readonly string[] Vehicles = { "Car", "Truck" };

    /// <summary>
    /// Keeps a reloaded splash scene from rebuilding assets, which would also add duplicate sprites
    /// and clips to the static lists.
    /// </summary>
    static bool assetsBuilt;
    static TextAsset charactersXml;
    static TextAsset envBlocksXml;
    static AudioMixer mixer;
    static AudioMixerGroup musicGroup;
    static AudioMixerGroup effectsGroup;
    static Material pathMat;
    static Material bgMat;
    static readonly List<Sprite> sprites = new List<Sprite>();
    static readonly List<AudioClip> music = new List<AudioClip>();

    public static void Register()
    {
        // The scene names are the enum names, the same strings LevelLoader passes to SceneManager,
        // so a level loads whichever builder is registered under its name.
        UnityHost.RegisterScene(GameLevels.SplashScreen.ToString(), BuildSplashScreen);
        UnityHost.RegisterScene(GameLevels.MainLevel.ToString(), BuildMainLevel);
    }

    static void BuildSplashScreen()
    {
        // Assets come before any object below, since the singletons are given the XML, sprites,
        // mixer groups and materials they hold.
        if (!assetsBuilt)
        {
            BuildAssets();
            assetsBuilt = true;
        }
        MakeCamera("Main Camera", "MainCamera");

        // Each Singleton call adds one child in the order written; the splash screen initialises
        // IInitCallBack singletons in hierarchy order, so reordering these lines reorders
        // initialisation.
        GameObject parent = new GameObject("SingletonsParent") { tag = "PersistentObject" };
        parent.AddComponent<PersistentObject>();
        Singleton<CharacterDataManager>(parent).CharactersXML = charactersXml;
        Singleton<GameDataManager>(parent);
        Singleton<Store>(parent);
        Singleton<UnityIAPManager>(parent);
        Singleton<GameStatistics>(parent);
        Singleton<VELTEREL_DR_ObjectivesManager>(parent);
        Singleton<ScoringSystem>(parent);
        Singleton<GameDifficultyManager>(parent);
        Singleton<SpritesManager>(parent).allSprites = sprites;
        AudioManager audio = Singleton<AudioManager>(parent);
        audio.InitialPoolSize = 8;
        audio.masterMixer = mixer;
        audio.musicGroup = musicGroup;
        audio.soundEffectsGroup = effectsGroup;
        Singleton<ObjectPool>(parent);
        LevelLoader loader = Singleton<LevelLoader>(parent);
        // The loader's own object has a plain Transform, so the overlay asks for a RectTransform
        // explicitly; it stays inactive until LevelLoader shows it.
        GameObject overlay = Child(loader.gameObject, "UILevelLoading", true);
        loader.loadingScreen = overlay.AddComponent<UILevelLoading>();
        loader.loadingScreen.cg = overlay.AddComponent<CanvasGroup>();
        overlay.SetActive(false);
        Singleton<UISystem>(parent);
        Singleton<AdmobManager>(parent);
        Singleton<AdColonyManager>(parent);
        Singleton<VELTEREL_AdManager>(parent);
        Singleton<SocialPlatformManager>(parent);
        Singleton<VELTEREL_AchievementsManager>(parent);
        Singleton<VELTEREL_LocalNotificationsManager>(parent);
        EnvironmentGenerator generator = Singleton<EnvironmentGenerator>(parent);
        generator.InfEnvBlocksXML = envBlocksXml;
        // A mask of only layer 8, the layer every block is built on.
        generator.EnvMask = 1 << EnvLayer;
        generator.startComboColor = Color.white;
        generator.maxComboColor = new Color(1f, 0.85f, 0.2f);
        // A looping 2-second clip on its own child object.
        generator.boostAudioLoop = Child(generator.gameObject, "BoostAudioLoop").AddComponent<AudioSource>();
        generator.boostAudioLoop.clip = Clip("BoostLoop", 2f);
        generator.boostAudioLoop.loop = true;
        GameManager game = Singleton<GameManager>(parent);
        game.PathMat = pathMat;
        game.BGMat = bgMat;
        game.bgMusic = music;

        // The splash canvas is untagged, so the pool hands out UI items with no parent here; Fill
        // then gives UISplashScreen's other empty references blank children.
        GameObject canvas = new GameObject("SplashCanvas", typeof(RectTransform), typeof(Canvas));
        canvas.AddComponent<UISplashScreen>().SingletonsParent = parent;
        Fill(canvas);
    }

    static void BuildMainLevel()
    {
        GameObject main = MakeCamera("Main Camera", "MainCamera");
        main.AddComponent<CameraFollow>();
        main.AddComponent<CameraShake>();
        main.AddComponent<MatrixBlender>();
        MakeCamera("UI Camera", "UI");
        // This is the only canvas tagged UI, the one ObjectPool parents UI items under and show
        // prints; the UI camera shares the tag but has no Canvas, so both lookups skip it.
        GameObject canvas = new GameObject("UICanvas", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler)) { tag = "UI" };
        canvas.AddComponent<UIScreenSpaceCamera>();
    }

    static void BuildAssets()
    {
        // Data files are read from a Data folder beside the executable; a missing file stops the
        // build with an exception.
        string data = Path.Combine(AppContext.BaseDirectory, "Data");
        charactersXml = new TextAsset(File.ReadAllText(Path.Combine(data, "Characters.xml")));
        envBlocksXml = new TextAsset(File.ReadAllText(Path.Combine(data, "EnvBlocks.xml")));
        // Character ids are the id attributes of the root element's children, in document order;
        // they name the sprites and Player prefabs below.
        string[] characters = XDocument.Parse(charactersXml.text).Root.Elements().Select(e => (string)e.Attribute("id")).ToArray();

        mixer = new AudioMixer { name = "Master" };
        musicGroup = new AudioMixerGroup { name = "Music", audioMixer = mixer };
        effectsGroup = new AudioMixerGroup { name = "SFX", audioMixer = mixer };
        pathMat = new Material { name = "Path" };
        bgMat = new Material { name = "Background" };
        // One blank 1 x 1 sprite per fixed icon name and per character id; with three characters
        // that makes 7 sprites.
        foreach (string icon in new[] { "EmptyIcon", "StarIcon", "velterel_mp_remove_ads_1", "velterel_mp_gems_pack_1" }.Concat(characters))
        {
            Sprite sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
            sprite.name = icon;
            sprites.Add(sprite);
        }
        string[] effects = { "BlockStop1", "BoostStart", "ChaChing", "Coins", "ConfettiExplode", "GameOver", "GemExplode", "GemPickup", "ImpactMetal", "LetterPickup", "Thud", "UIClick", "UIError", "Welcome", "Whoosh", "WordComplete", "combo1", "combo2", "combo3", "combo4", "combo5" };
        foreach (string effect in effects)
        {
            // Each effect is registered as a one-second clip under Audio/ and its name; the Whoosh
            // used by the notifications below is one of them.
            UnityHost.RegisterResource("Audio/" + effect, Clip(effect, 1f));
        }
        music.Add(Clip("Music1", 60f));
        music.Add(Clip("Music2", 60f));

        // Block prefabs go to EnvironmentGenerator.EnvBlocksPath, the same folder ObjectPool uses
        // for the EnvBlock tag; DefaultBlock is the one holding the player placeholder.
        Prefab(EnvironmentGenerator.EnvBlocksPath, Block("PathBlock", false));
        Prefab(EnvironmentGenerator.EnvBlocksPath, Block("DefaultBlock", true));
        foreach (string id in characters)
        {
            // Registered as Prefabs/Player/ and the id, with wheels only for ids in Vehicles,
            // matched exactly.
            Prefab(Tags.GameTags.Player, Character(id, Vehicles.Contains(id)));
        }
        Prefab(Tags.GameTags.Pickup, Diamond());
        // SelectMany flattens the words into characters and Distinct drops repeats, so each letter
        // is registered once, as Prefabs/Alphabet/ and the letter.
        foreach (char letter in PickupWords.SelectMany(w => w).Distinct())
        {
            Prefab(Tags.GameTags.Alphabet, Letter(letter.ToString()));
        }
        BuildUIPrefabs();
    }

    static void BuildUIPrefabs()
    {
        GameObject menu = Panel("UI_MainMenu", typeof(UIMainMenu), typeof(GenericHelperMethods));
        // Each named child carries the script for one part of the menu; Fill later adds whatever
        // references those scripts still leave empty.
        Child(menu, "Gems").AddComponent<UICurrencyReader>();
        UIObjectivesOpener opener = Child(menu, "ObjectivesButton").AddComponent<UIObjectivesOpener>();
        opener.Indicator = Child(opener.gameObject, "Indicator");
        opener.Indicator.AddComponent<UIImageIndicator>();
        Child(menu, "CharacterButton").AddComponent<UICurrentBallIcon>();
        Child(menu, "RemoveAdsChecker").AddComponent<UINonConsumableChecker>();
        Child(menu, "Title").AddComponent<UIComponentAnimator>().animType = UIComponentAnimator.AnimType.SlideDown;
        Child(menu, "Background").AddComponent<UIBGEnvColor>();
        PrefabUI(menu);

        PrefabUI(Panel("UI_MainGame", typeof(UIMainGame)));

        GameObject gameOver = Panel("UI_GameOver", typeof(UIGameOver), typeof(GenericHelperMethods));
        // CurrentScoreObj is created here rather than by Fill because it needs an enter animator
        // added to it.
        gameOver.GetComponent<UIGameOver>().CurrentScoreObj = Child(gameOver, "CurrentScoreObj");
        gameOver.GetComponent<UIGameOver>().CurrentScoreObj.AddComponent<UIComponentEnterAnimator>();
        PrefabUI(gameOver);

        GameObject word = Panel("UI_PickupWordProcessor", typeof(UIPickupWordProcessor));
        word.GetComponent<UIPickupWordProcessor>().WatchAdFor2XObj = Child(word, "WatchAdFor2XObj");
        word.GetComponent<UIPickupWordProcessor>().WatchAdFor2XObj.AddComponent<UIWatchRewardedVideo>();
        PrefabUI(word);

        GameObject offline = Panel("UI_OfflineGemsMenu", typeof(UIOfflineGemsMenu));
        Child(offline, "TimeIcon").AddComponent<UITimeIconAnim>();
        // Fill runs here, before PrefabUI, because MaxObj is only created by it and must exist to
        // be deactivated; the later Fill in Prefab leaves set fields alone.
        Fill(offline);
        offline.GetComponent<UIOfflineGemsMenu>().MaxObj.SetActive(false);
        PrefabUI(offline);

        GameObject settings = Panel("UI_SettingsMenu", typeof(UISettingsMenu));
        settings.GetComponent<UISettingsMenu>().masterMixer = mixer;
        Child(settings, "PlayCount").AddComponent<UIStatValue>().StatID = GameStatistics.PLAY_COUNT;
        UISettings sliders = Child(settings, "Settings").AddComponent<UISettings>();
        // Filling first creates the two Slider components the loop sets up.
        Fill(sliders.gameObject);
        foreach (Slider volume in new[] { sliders.musicControl, sliders.soundEffectControl })
        {
            // Both volume sliders run from -40 at the bottom to 0 at the top.
            volume.minValue = -40f;
            volume.maxValue = 0f;
        }
        PrefabUI(settings);

        GameObject store = Panel("UI_IAPMenu", typeof(UIGemsIAPMenu), typeof(GenericHelperMethods));
        // Two product buttons, Product0 and Product1, with prodIDIndex 0 and 1.
        for (int i = 0; i < 2; i++)
        {
            Child(store, "Product" + i).AddComponent<StoreBuyHelper>().prodIDIndex = i;
        }
        PrefabUI(store);

        GameObject reward = Panel("UI_VirtualCurrencyReward", typeof(UIVirtualCurrencyReward));
        reward.GetComponent<UIVirtualCurrencyReward>().BigGem = Child(reward, "BigGem");
        reward.GetComponent<UIVirtualCurrencyReward>().BigGem.AddComponent<UIComponentEnterAnimator>().CG = reward.GetComponent<UIVirtualCurrencyReward>().BigGem.AddComponent<CanvasGroup>();
        PrefabUI(reward);

        foreach (string name in new[] { "UI_InfoNotification", "UI_InfoNotificationMiddle" })
        {
            GameObject notification = Panel(name, typeof(UIInfoNotification), typeof(UINotification), typeof(AudioHelper));
            notification.GetComponent<AudioHelper>().audioClipName = "Whoosh";
            PrefabUI(notification);
        }

        PrefabUI(Panel("UI_PickupWordStatusDuringGame", typeof(UIPickupWordProcessorBasic)));
        PrefabUI(Panel("UI_ResumeGame", typeof(UIResumeGame)));
        PrefabUI(Panel("UI_ObjectivesMenu", typeof(UIObjectivesMenu)));
        PrefabUI(Panel("UI_OfflineGemsRewardMenu", typeof(UIOfflineGemsRewardMenu)));
        PrefabUI(Panel("UI_BoostMenu", typeof(UIBoostMenu)));
        PrefabUI(Panel("UI_Credits", typeof(GenericHelperMethods)));
        PrefabUI(Panel("UI_CharacterSelector", typeof(UICharacterSelector)));
        PrefabUI(Panel("UI_Tutorial", typeof(UITutorial)));
        PrefabUI(Panel("UI_InfoPopUp", typeof(UIPopUpHelper)));
        PrefabUI(Panel("UI_ConfirmMenu", typeof(UIPopUpHelper)));
        PrefabUI(Panel("UI_GenericLoadingDisplay"));
        // Ui items, unlike panels, get no CanvasGroup, UIAnimator or click sound, so returning
        // them to the pool plays no exit animation.
        PrefabUI(Ui("UI_Objective", typeof(UIObjective)));
        PrefabUI(Ui("UI_BallSelector", typeof(UIBallSelector)));
        PrefabUI(Ui("UI_ScreenShot", typeof(UIScreenshot)));

        // The combo text's animator is given its CanvasGroup, the fade-out-moving-up type and its
        // auto-return flag.
        GameObject combo = Ui("UI_ComboText", typeof(CanvasGroup), typeof(UIDynamicText), typeof(UIComponentEnterAnimator));
        combo.GetComponent<UIComponentEnterAnimator>().animType = UIComponentEnterAnimator.AnimType.FadeOutMovingUp;
        combo.GetComponent<UIComponentEnterAnimator>().isAutoReturnToPoolAfterAnim = true;
        combo.GetComponent<UIComponentEnterAnimator>().CG = combo.GetComponent<CanvasGroup>();
        PrefabUI(combo);
    }

    /// <summary>
    /// A block sits at y = -3 with its solid top at y = 1.5, under the player, and its trigger where the
    /// player drives.
    /// </summary>
    static GameObject Block(string name, bool holdsPlayer)
    {
        // Centred 5 up with size 1.5 x 2 x 2, the trigger spans local y 4 to 6 and z -1 to 1, the
        // space above the solid top.
        GameObject block = new GameObject(name) { tag = "EnvBlock", layer = EnvLayer };
        BoxCollider trigger = block.AddComponent<BoxCollider>();
        trigger.isTrigger = true;
        trigger.center = new Vector3(0f, 5f, 0f);
        trigger.size = new Vector3(1.5f, 2f, BlockLength);

        GameObject bounds = Child(block, "BoundsGO");
        bounds.layer = EnvLayer;
        // The bounds child sits 4 up and its 1 x 1 x 2 collider spans local y 3.5 to 4.5; at the
        // block's y = -3 that puts the top at 1.5.
        bounds.transform.localPosition = new Vector3(0f, 4f, 0f);
        // The mesh has no vertices, only bounds matching the collider.
        bounds.AddComponent<MeshFilter>().sharedMesh = new Mesh { bounds = new Bounds(Vector3.zero, new Vector3(1f, 1f, BlockLength)) };
        bounds.AddComponent<MeshRenderer>().sharedMaterial = pathMat;
        bounds.AddComponent<BoxCollider>().size = new Vector3(1f, 1f, BlockLength);
        // The outline is scaled to the trigger's 1.5 width, not the 1-wide bounds.
        Child(block, "Outline").AddComponent<DesiredOutlineDimensions>().transform.localScale = new Vector3(1.5f, 1f, BlockLength);

        EnvironmentBlock script = block.AddComponent<EnvironmentBlock>();
        script.BoundsGO = bounds;
        script.PickupLetterHolder = Child(block, "PickupLetterHolder");
        // Letters are held at y 5, the centre of the trigger.
        script.PickupLetterHolder.transform.localPosition = new Vector3(0f, 5f, 0f);
        // Small gems: 1 to 3 with spawnProbability 40; the big gem: exactly 1 with
        // spawnProbability 5.
        AddPickupGenerator(block, "SmallGems", PickupAmount.Small, 1, 3, 40);
        AddPickupGenerator(block, "BigGem", PickupAmount.Big, 1, 1, 5);
        if (holdsPlayer)
        {
            PlayerPlaceholderBlock holder = block.AddComponent<PlayerPlaceholderBlock>();
            holder.placeholder = Child(block, "placeholder");
            // 4.75 is the 4.5 top plus half the player's 0.5 box, so a placed player rests on the
            // top: -3 + 4.75 = 1.75.
            holder.placeholder.transform.localPosition = new Vector3(0f, 4.75f, 0f);
        }
        // Filled now so the block is complete; the repeat Fill in Prefab changes nothing already
        // set.
        Fill(block);
        return block;
    }

    static void AddPickupGenerator(GameObject block, string name, PickupAmount amount, int min, int max, int probability)
    {
        // Each generator is its own named child, placed at trigger height y 5 like the letter
        // holder.
        PickupGenerator generator = Child(block, name).AddComponent<PickupGenerator>();
        generator.transform.localPosition = new Vector3(0f, 5f, 0f);
        generator.pickupType = PickupType.Gem;
        generator.pickupAmt = amount;
        generator.minCount = min;
        generator.maxCount = max;
        generator.spawnProbability = probability;
    }

    /// <summary>
    /// The player: a half-unit box resting on a block top at y = 1.75; vehicles carry wheels, the truck
    /// a hinged trailer.
    /// </summary>
    static GameObject Character(string id, bool isVehicle)
    {
        GameObject player = new GameObject(id) { tag = "Player" };
        player.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = id };
        player.AddComponent<Rigidbody>();
        player.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
        player.AddComponent<PlayerController>();
        if (isVehicle)
        {
            Child(player, "FrontWheels").AddComponent<VehicleWheels>();
            Child(player, "BackWheels").AddComponent<VehicleWheels>();
        }
        if (id == "Truck")
        {
            // The trailer child holds both the HingeJoint and its HingeJointBehaviour.
            Child(player, "Trailer").AddComponent<HingeJoint>().gameObject.AddComponent<HingeJointBehaviour>();
        }
        Fill(player);
        return player;
    }

    static GameObject Diamond()
    {
        GameObject diamond = new GameObject("DiamondPickup");
        BoxCollider box = diamond.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(0.5f, 0.5f, 0.5f);
        Pickup pickup = diamond.AddComponent<Pickup>();
        pickup.pickupObj = Child(diamond, "Gem");
        pickup.pickupObj.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "Gem" };
        return diamond;
    }

    static GameObject Letter(string letter)
    {
        // The object's name is the letter, so its resource path is Prefabs/Alphabet/ and the
        // letter, e.g. Prefabs/Alphabet/P.
        GameObject obj = new GameObject(letter);
        obj.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "Letter" };
        BoxCollider box = obj.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(0.5f, 0.5f, 0.5f);
        obj.AddComponent<AlphabetPickup>();
        Child(obj, "FX").AddComponent<ParticleSystem>();
        return obj;
    }

    static T Singleton<T>(GameObject parent) where T : Component
    {
        // Each singleton lives on its own child named after its type, e.g. GameManager, under the
        // given parent.
        return Child(parent, typeof(T).Name).AddComponent<T>();
    }

    static GameObject MakeCamera(string name, string tag)
    {
        GameObject cam = new GameObject(name) { tag = tag };
        cam.AddComponent<Camera>().orthographicSize = 4f;
        return cam;
    }

    static AudioClip Clip(string name, float seconds)
    {
        // Mono, 44100 samples a second, not streamed; 2 seconds gives 88200 samples, and the int
        // cast truncates any fraction.
        return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
    }

    static GameObject Child(GameObject parent, string name, bool rect = false)
    {
        // A child gets a RectTransform when asked or when its parent has one, so children of UI
        // objects stay UI objects; worldPositionStays false keeps its local position, rotation and
        // scale at their defaults.
        GameObject child = rect || parent.transform is RectTransform ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    static GameObject Ui(string name, params Type[] scripts)
    {
        GameObject obj = new GameObject(name, typeof(RectTransform));
        foreach (Type script in scripts)
        {
            obj.AddComponent(script);
        }
        return obj;
    }

    /// <summary>
    /// A pooled panel: a canvas group, its scripts, the animator that opens and closes it and the
    /// click sound of its buttons.
    /// </summary>
    static GameObject Panel(string name, params Type[] scripts)
    {
        GameObject panel = Ui(name, new[] { typeof(CanvasGroup) }.Concat(scripts).ToArray());
        panel.AddComponent<UIAnimator>();
        panel.AddComponent<UIPlayClickSound>();
        return panel;
    }

    static void PrefabUI(GameObject prefab)
    {
        Prefab(Tags.GameTags.UI, prefab);
    }

    static void Prefab(Tags.GameTags tag, GameObject prefab)
    {
        Prefab("Prefabs/" + tag, prefab);
    }

    static void Prefab(string folder, GameObject prefab)
    {
        // Filling before registering means the pool instantiates a prefab whose references are
        // already set.
        Fill(prefab);
        UnityHost.RegisterResource(folder + "/" + prefab.name, prefab);
    }

    /// <summary>
    /// Gives every empty reference of the game's scripts in the hierarchy a blank child of its own,
    /// named after the field; arrays get one element.
    /// </summary>
    static void Fill(GameObject root)
    {
        foreach (MonoBehaviour script in root.GetComponentsInChildren<MonoBehaviour>(true))
        {
            Fill(script);
        }
    }

    static void Fill(Component script)
    {
        // Only the game's own scripts are filled; engine components and the host's types are left
        // as they are.
        if (script.GetType().Assembly != typeof(GameManager).Assembly)
        {
            return;
        }
        // Walks the declared fields of the script's type and each base class, stopping before
        // MonoBehaviour, so fields inherited from game base classes are filled too.
        for (Type t = script.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // Only fields the engine would serialise, public or marked SerializeField, and
                // only while null; a field already set is kept, so Fill can run more than once on
                // the same object.
                if ((!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null) || field.GetValue(script) != null)
                {
                    continue;
                }
                Type type = field.FieldType;
                // An array of GameObjects or components becomes a one-element array; other
                // collection types, such as List, are neither arrays nor references and stay null.
                if (type.IsArray && IsReference(type.GetElementType()))
                {
                    Array array = Array.CreateInstance(type.GetElementType(), 1);
                    array.SetValue(Blank(script, field.Name, type.GetElementType()), 0);
                    field.SetValue(script, array);
                }
                else if (IsReference(type))
                {
                    field.SetValue(script, Blank(script, field.Name, type));
                }
            }
        }
    }

    static bool IsReference(Type type)
    {
        return type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
    }

    static object Blank(Component owner, string name, Type type)
    {
        // The blank child is named after the field, e.g. MaxObj, and gets a RectTransform if its
        // owner has one.
        GameObject child = Child(owner.gameObject, name);
        if (type == typeof(GameObject))
        {
            return child;
        }
        // A Transform can't be added as a second component, so the child's own transform is
        // returned.
        if (typeof(Transform).IsAssignableFrom(type))
        {
            return child.transform;
        }
        Component component = child.AddComponent(type);
        // The new component is filled in turn, so references inside it also get blank children.
        Fill(component);
        return component;
    }
}
