/*
 * Builds the moving path the player walks on. An XML list maps level ids to block prefab names.
 * Pooled path blocks slide in from one side on LeanTween moves, and the player taps to stop each
 * one; a stop close to the centre builds a combo. Init subscribes to game events and parses the
 * XML. StartGame resets state and starts the StartDynamicEnvGeneration coroutine, which polls
 * every frame: CheckForLoadingNextBlock casts a ray ahead of the player, and once nothing is below
 * it a new block is generated. Update ramps gameSpeed with session time and boost mode overrides
 * that speed, while EndGame stops the coroutine and clears the tracking state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static Tags;
using System;
using System.Xml;
using Vectrosity;

/// <summary>
/// Singleton that owns block spawning, combo scoring, boost mode, the tutorial loop and the
/// character-selection spin.
/// </summary>
[System.Serializable]
public class EnvironmentGenerator : VELTEREL_WB_Singleton<EnvironmentGenerator>, IInitCallBack
{

    #region Events
    /// <summary>
    /// Raised at the end of ResetOriginOfActive, after every tracked block has been moved.
    /// </summary>
    public static event Action onOriginReset;
    /// <summary>
    /// Raised after EnableBoost has set the boost speed and started the audio.
    /// </summary>
    public static event Action onBoostStart;
    /// <summary>
    /// Raised when EndBoost starts ramping the speed down, about one second before onBoostEnded.
    /// </summary>
    public static event Action onBoostEnding;
    /// <summary>
    /// Raised from the completion of the speed ramp-down tween, after gameSpeed is back at
    /// initialGameSpeed.
    /// </summary>
    public static event Action onBoostEnded;
    /// <summary>
    /// Argument is true when entering character selection and false when leaving it.
    /// </summary>
    public static event Action<bool> onCharacterEnterExit;
    #endregion

    #region Public_Members
    /// <summary>
    /// Parsed by ReadInfEnvBlocksXML: its second top-level node's children carry an integer "id",
    /// and their children carry a "name".
    /// </summary>
    public TextAsset InfEnvBlocksXML;
    /// <summary>
    /// Layers the look-ahead raycast in CheckForLoadingNextBlock counts as ground.
    /// </summary>
    public LayerMask EnvMask;
    public Texture GlowTex;
    public Color startComboColor;
    public Color maxComboColor;
    public AudioSource boostAudioLoop;
    public const string EnvBlocksPath = "Prefabs/_Environment/ENV_BLOCKS";
    /// <summary>
    /// The block that is still sliding. It is cleared when its move tween completes, and
    /// StopBlockOnTap acts only while it is set.
    /// </summary>
    GameObject currentBlock;
    public GameObject defaultBlockObj;
    public GameObject lastSpawnedBlock;
    /// <summary>
    /// Compared with lastSpawnedBlock, so a new block is requested only when the player stands in
    /// the newest one.
    /// </summary>
    public GameObject currentBlockThePlayerIsIn;
    //Vector lines
    private VectorLine Outline;
    #endregion

    #region Private_Members
    /// <summary>
    /// Level id to block names. Repeated ids in the XML append to the same list.
    /// </summary>
    private Dictionary<int, List<string>> EnvBlocksForLevelDict = new Dictionary<int, List<string>>();
    public Dictionary<string, LevelMap> LevelsDataDict { get { return _LevelsDataDict; } }
    /// <summary>
    /// Read by GetLevelMapForLevelID and GetAllLevelNames.
    /// </summary>
    Dictionary<string, LevelMap> _LevelsDataDict = new Dictionary<string, LevelMap>();
    /// <summary>
    /// Blocks in the current perfect-stop streak. All of them are recoloured on each perfect stop,
    /// and the list empties on a miss.
    /// </summary>
    List<EnvironmentBlock> ComboPathsList = new List<EnvironmentBlock>();
    /// <summary>
    /// Spawned blocks in spawn order. DecideAndGenerateNextBlock spawns nothing once it holds
    /// maxBlocksInQ, and ReturnEnvBlock removes entries only from the front.
    /// </summary>
    private Queue<GameObject> _envBlockQ = new Queue<GameObject>();
    /// <summary>
    /// Outlines waiting to fade. HandleOutlineFadeOut drains all of them at once.
    /// </summary>
    private Queue<VectorLine> _outlineQ = new Queue<VectorLine>();
    /// <summary>
    /// Block-to-script map that ResetOriginOfActive walks. Entries are added with each block and
    /// removed in ReturnEnvBlock.
    /// </summary>
    private Dictionary<GameObject, EnvironmentBlock> _blkScriptsDict = new Dictionary<GameObject, EnvironmentBlock>();
    public string _startBlockName = "EB_DEF";
    private string _finishBlockName = "EB_FINISH";
    private int comboCount = 0;
    //generation related
    bool canGen = false;
    /// <summary>
    /// Set by CheckForLoadingNextBlock and the tutorial end, and consumed once per generated block
    /// by the coroutine.
    /// </summary>
    bool loadNext = false;
    /// <summary>
    /// Makes GetNextBlock choose the start or tutorial block on its first successful call.
    /// </summary>
    bool isFirst = true;
    bool isInfiniteLevel = true;
    bool isGameStarted;
    /// <summary>
    /// While true the look-ahead raycast is skipped, so only one block is requested until the
    /// current one finishes moving or is tapped.
    /// </summary>
    bool nextBlockOnTheWay = false;
    bool fadeOutOutline;
    bool isCharacterSelectionMode;
    private GameObject _prevQObj;
    /// <summary>
    /// Cap on _envBlockQ. Blocks are only dequeued by ReturnEnvBlock or a reset.
    /// </summary>
    private int maxBlocksInQ = 20;
    Coroutine CRenvGen;
    bool isFinish = false;
    LevelMap currLmap;
    /// <summary>
    /// One-based count of path blocks in this run. It drives the first-block special cases, boost
    /// length, width steps and alphabet timing.
    /// </summary>
    int blkCounter = 0;
    //timing related
    float timeElapsedSinceSessionStart = 0f;
    /// <summary>
    /// gameSpeed starts here and outside boost climbs to maxGameSpeed; GetBlockSpeed divides
    /// initialBlockSpeed by it, so 1 gives a 1.5 s slide and 2.5 gives 0.6 s.
    /// </summary>
    const float initialGameSpeed = 1f;
    const float maxGameSpeed = 2.5f;
    const float initialBlockSpeed = 1.5f;
    //Boost
    bool isBoostMode;
    bool isBoostModeEnding;
    /// <summary>
    /// Block count when the boost began; a boost ends relative to boostStartBlk +
    /// GameManager.BoostDefBlks + boostExtra.
    /// </summary>
    float boostStartBlk;
    float boostExtra;
    /// <summary>
    /// Boost speed factor from EnableBoost, capped at 1.2.
    /// </summary>
    float boostExtraMult;
    const float extraBoostTime = 5f;
    /// <summary>
    /// With boostExtraMult 1 the boost speed is 4, and at the 1.2 cap it is 4.8.
    /// </summary>
    const float boostModeSpeedMult = 4f;
    bool finalBoostBlkGenerated = false;
    //Alphabet
    int lastAlphabetShownBlkInterval;
    int nextAlphabetBlkCount;
    /// <summary>
    /// Each alphabet gap is drawn with Random.Range(22, 29), so it falls between 22 and 28 blocks.
    /// </summary>
    const int averageAlphabetBlockInterval = 25;
    const int firstSessionAlphabetMinBlkCounter = 8;
    const int firstSessionAlphabetMaxBlkCounter = 15;
    public const int maxCombo = 5;
    //path width
    const int widthChangeEveryBlkCount = 15;
    int lastWidthChangeBlkCounter;
    float currentBlockWidth = defaultBlockWidth;
    const float defaultBlockWidth = 1.5f;
    //tween
    int currentBlkTweenID = -24;
    //tutorial
    Coroutine tutorialCR;
    bool isTutorialInProgress;
    const float tutorialMovesSpeed = 1f;
    GameObject tutorialBlock;
    public Color CurrentEnvColor;

    public float gameSpeed = 1.5f;
    DesiredOutlineDimensions dodCache = null;
    Vector3 blkPosCache;
    EnvironmentBlock envBlkScriptCache;
    /// <summary>
    /// Set after the tutorial so the next block is forced to come from the left.
    /// </summary>
    bool isNextBlockFromLeft = false;

    /// <summary>
    /// After block 5 each block's slide uses one of these eases at random; before that it is
    /// linear.
    /// </summary>
    List<LeanTweenType> easeTypesForPathMovement = new List<LeanTweenType>()
        {
            LeanTweenType.linear,
            LeanTweenType.easeInSine,
        };
    #endregion

    #region EnvColorList
    /// <summary>
    /// One colour is picked into CurrentEnvColor each time generation starts.
    /// </summary>
    public List<Color> EnvColorList = new List<Color>()
    {
        new Color32(255, 122, 122, 255),
        new Color32(182, 255, 122, 255),
        new Color32(122, 238, 255, 255),
        new Color32(176, 122, 255, 255),
        new Color32(255, 163, 122, 255)
    };
    #endregion

    #region Init
    /// <summary>
    /// Subscribes to game events and draws the first alphabet gap. It restores the gap counter
    /// saved by EndGame, readies VectorLine, parses the block XML, then reports done through
    /// callBack.
    /// </summary>
    public void Init(Action callBack)
    {
        LevelLoader.beforeLevelLoad += LevelLoader_beforeLevelLoad;
        UIMainGame.onStopBlock += UIMainGame_onStopBlock;
        GameManager.onHideWorld += GameManager_onHideWorld;
        UITutorial.onTutorialStatus += UITutorial_onTutorialStatus;

        //read alphabet stats
        nextAlphabetBlkCount = UnityEngine.Random.Range(averageAlphabetBlockInterval - 3, averageAlphabetBlockInterval + 4);
        lastAlphabetShownBlkInterval = PlayerPrefs.GetInt("LastAlphabetBlkInterval", 0);
        FakeLineToInitializeVectorLines();
        ReadInfEnvBlocksXML();
        
        callBack();
        UISplashScreen.UnRegisterSingleton(this.gameObject);
    }

    /// <summary>
    /// Runs when the tutorial finishes. It resets the session clock so the speed ramp starts over,
    /// stops the tutorial loop and returns its block, fades outlines and requests a left-side
    /// block. Time.timeScale is raised from 0 to 1 over 2.5 s; the tween ignores time scale, so it
    /// runs while the scale is still low.
    /// </summary>
    private void UITutorial_onTutorialStatus(bool status)
    {
        if(!status)
        {
            timeElapsedSinceSessionStart = 0f;
            isTutorialInProgress = false;
            if (tutorialCR != null)
                StopCoroutine(tutorialCR);
            LeanTween.cancel(tutorialBlock);
            if(tutorialBlock!=null)
                VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(tutorialBlock);
            fadeOutOutline = true;
            VELTEREL_WB_Singleton<GameManager>.Instance.isTutorialLevel = false;
            loadNext = true;
            isNextBlockFromLeft = true;
            LeanTween.value(gameObject, 0f, 1f, 2.5f).setOnUpdate((float val) =>
            {
                Time.timeScale = val;
            }).setIgnoreTimeScale(true);
        }
    }

    private void UIMainGame_onStopBlock()
    {
        StopBlockOnTap();
    }

    /// <summary>
    /// Hiding slides the whole generator to (5, 0, 5). Showing tweens it back only if it has moved.
    /// </summary>
    private void GameManager_onHideWorld(bool isHide)
    {
        if (isHide)
        {
            LeanTween.move(gameObject, new Vector3(5f, 0f, 5f), 0.5f).setEase(LeanTweenType.easeInSine);
        }
        else
        {
            if (transform.position != Vector3.zero)
                LeanTween.move(gameObject, Vector3.zero, 0.25f).setEase(LeanTweenType.easeOutCubic);
        }
    }

    /// <summary>
    /// Any level load ends the current run first.
    /// </summary>
    void LevelLoader_beforeLevelLoad(string levelName)
    {
        EndGame();
    }
    #endregion

    #region level_functions
    /// <summary>
    /// Only GameType.infinite uses random blocks; every other type is treated as a fixed level.
    /// </summary>
    public void StartEnvironmentGen(GameType gameType)
    {
        canGen = true;
        isFirst = true;
        isFinish = false;

        currLmap = CurrentGame.currentLevelData;
        blkCounter = 0;

        if (gameType == GameType.infinite)
        {
            isInfiniteLevel = true;
        }
        else
        {
            isInfiniteLevel = false;
        }

        CRenvGen = StartCoroutine(StartDynamicEnvGeneration());
    }

    /// <summary>
    /// Example: an element with id="3" holding children named "A" and "B" yields entry 3 with ["A",
    /// "B"]. int.Parse throws if an id is not an integer.
    /// </summary>
    void ReadInfEnvBlocksXML()
    {
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.LoadXml(InfEnvBlocksXML.text);
        XmlNodeList nodeList = xmlDoc.ChildNodes[1].ChildNodes;

        for (int i = 0; i < nodeList.Count; i++)
        {
            int Id = int.Parse(nodeList[i].Attributes["id"].Value);
            if (!EnvBlocksForLevelDict.ContainsKey(Id))
            {
                EnvBlocksForLevelDict.Add(Id, new List<string>());
            }
            XmlNodeList childNodes = nodeList[i].ChildNodes;
            for (int j = 0; j < childNodes.Count; j++)
            {
                EnvBlocksForLevelDict[Id].Add(childNodes[j].Attributes["name"].Value);
            }
        }
    }

    /// <summary>
    /// Places the pooled "DefaultBlock" and makes it _prevQObj, so the first path block is
    /// positioned right after it. With no previous block its position is (0, -3, 0).
    /// </summary>
    public void InitializeDefaultBlock()
    {
        GameObject BlkObj = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(GameTags.EnvBlock, "DefaultBlock");
        defaultBlockObj = BlkObj;
        BlkObj.transform.position = GetNextBlockPosition(null);
        BlkObj.transform.SetParent(transform);
        EnvironmentBlock BlkScript = BlkObj.GetComponent<EnvironmentBlock>();
        BlkScript.Initialize(false, 0f, 1f, false);
        _prevQObj = BlkObj;
    }
    #endregion

    #region Update
    // Update is called once per frame
    void Update()
    {
        // The session clock only feeds SetGameSpeedBasedOnTime, and several paths reset it to 0 to
        // restart the ramp.
        timeElapsedSinceSessionStart += Time.deltaTime;
        SetGameSpeedBasedOnTime();

        if (isCharacterSelectionMode)
        {
            // Spins 25 degrees per second while character selection is active.
            transform.Rotate(new Vector3(0f, 25f * Time.deltaTime, 0f));
        }

        // Tween callbacks only raise the flag, and the fade itself runs here on the next frame.
        if (fadeOutOutline)
        {
            HandleOutlineFadeOut();
            fadeOutOutline = false;
        }
    }
    #endregion

    /// <summary>
    /// Generates one block straight away, even before the game starts, then waits for
    /// isGameStarted. Each frame it checks whether a block is needed. On a tutorial level, every
    /// block after the first hands over to the Tutorial coroutine instead of normal generation.
    /// </summary>
    IEnumerator StartDynamicEnvGeneration()
    {

        DecideAndGenerateNextBlock();
        CurrentEnvColor = GetRandomEnvColor();
        while (canGen)
        {
            if (!isGameStarted){ yield return null; continue; }
            CheckForLoadingNextBlock();

            if (!loadNext)
            { yield return null; continue; }
            loadNext = false;
            if (VELTEREL_WB_Singleton<GameManager>.Instance.isTutorialLevel && blkCounter>0)
            {
                isTutorialInProgress = true;
                tutorialCR = StartCoroutine(Tutorial());
            }
            else
            {
                DecideAndGenerateNextBlock();
            }
            yield return null;
        }
    }
    
    /// <summary>
    /// Takes a pooled path block, counts it, decides boost end, width and whether to carry a
    /// letter, places it and starts its slide, then records it in the queue and map.
    /// </summary>
    void DecideAndGenerateNextBlock()
    {
        //take the new block from pool and configure it
        if (_envBlockQ.Count >= maxBlocksInQ) return;
        GameObject BlkObj = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(GameTags.EnvBlock, "PathBlock");

        blkCounter++;
        lastAlphabetShownBlkInterval++;

        // Example: a boost begins at block 10 with extra 2. Ramp-down starts at block 10 +
        // BoostDefBlks + 1, and the block after that, at the full sum, sets
        // finalBoostBlkGenerated.
        if (isBoostMode && !isBoostModeEnding)
        {
            float totalBoostBlkCount = boostStartBlk + GameManager.BoostDefBlks + boostExtra;
            if (blkCounter == totalBoostBlkCount - 1)
            {
                EndBoost();
            }
        }

        BlkObj.transform.SetParent(transform);
        
        // Must run after blkCounter is incremented and before Initialize, which receives the
        // width.
        SetBlockWidth();

        #region GenerateBlock
        if (BlkObj != null)
        {
            currentBlock = BlkObj;
            lastSpawnedBlock = BlkObj;
            EnvironmentBlock BlkScript = BlkObj.GetComponent<EnvironmentBlock>();
            // Reads _prevQObj before it is updated below, so the position follows the previous
            // block.
            Vector3 pos = GetNextBlockPosition(BlkScript);
            blkPosCache = pos;
            envBlkScriptCache = BlkScript;
            MovePathBlockToPos(BlkObj, pos);

            bool spawnAlphabetBlock = false;

            // Letters only come while the current word is incomplete and after block 2. The gap
            // counter still grows on every block.
            if (!VELTEREL_WB_Singleton<GameManager>.Instance.isCurrentWordComplete())
            {
                if (lastAlphabetShownBlkInterval >= nextAlphabetBlkCount && blkCounter>2)
                {
                    spawnAlphabetBlock = true;
                    lastAlphabetShownBlkInterval = 0;
                }

                if (spawnAlphabetBlock)
                {
                    nextAlphabetBlkCount = UnityEngine.Random.Range(averageAlphabetBlockInterval - 3, averageAlphabetBlockInterval + 4);
                }
            }

            // The first block is initialised with 0.3 of the slide duration and later blocks with
            // 0.6.
            if (blkCounter == 1)
            {
                BlkScript.Initialize(true, GetBlockSpeed() * 0.3f, currentBlockWidth, spawnAlphabetBlock);
            }
            else
            {
                BlkScript.Initialize(true, GetBlockSpeed() * 0.6f, currentBlockWidth, spawnAlphabetBlock);
            }

            // The first block and boost blocks get no target outline.
            if (blkCounter > 1 && !isBoostMode)
            {
                DrawOutlineForPerfectPath(pos, BlkObj);
            }

            _envBlockQ.Enqueue(BlkObj);
            _prevQObj = BlkObj;
            // Dictionary.Add throws if this object is already a key; ReturnEnvBlock is what
            // removes the key.
            _blkScriptsDict.Add(BlkObj, BlkScript);

            if (blkCounter == (boostStartBlk + GameManager.BoostDefBlks + boostExtra))
            {
                finalBoostBlkGenerated = true;
            }
            #endregion
        }
    }
    
    /// <summary>
    /// The colour helper is given the points (1, 0) and (maxCombo, 1). A combo of 3 gives t = 0.5,
    /// halfway between the start and max colours, and every block in the streak is repainted with
    /// it.
    /// </summary>
    void ShowPerfectFitFeedback()
    {
        float t = VELTEREL_Utilities.GetLinearlyInterpolatedYForX(comboCount, 1f, 0f, (float)maxCombo, 1f);
        Color comboColor = Color.Lerp(startComboColor, maxComboColor, t);
        for (int i = 0; i < ComboPathsList.Count; i++)
        {
            ComboPathsList[i].ShowPerfectFitUX(comboCount, comboColor);
        }
    }

    /// <summary>
    /// Does nothing unless the block has a DesiredOutlineDimensions child. Otherwise it draws a
    /// white cube at the target position, fades its alpha from 0 to 50 of 255 over 0.5 s, and
    /// queues it for HandleOutlineFadeOut.
    /// </summary>
    void DrawOutlineForPerfectPath(Vector3 pos, GameObject currBlock)
    {
        dodCache = currBlock.GetComponentInChildren<DesiredOutlineDimensions>();
        if (dodCache != null)
        {
            Vector3 outlineSize = dodCache.GetDimensions();
            List<Vector3> linePoints = new List<Vector3>(24);
            VectorLine Outline = new VectorLine("Outline", linePoints, 2.0f);
            Outline.color = new Color32(255, 255, 255, 0);
            LeanTween.value(gameObject, 0f, 50f, 0.5f).setOnUpdate((float val) =>
            {
                Color32 c = Outline.color;
                c.a = (byte)val;
                Outline.color = c;
            });
            Outline.MakeCube(pos, outlineSize.x, outlineSize.y, outlineSize.z);
            Outline.Draw3DAuto();
            _outlineQ.Enqueue(Outline);
        }
    }

    /// <summary>
    /// Snapshots the count so each queued line is taken exactly once. Fades ignore time scale, and
    /// each line is destroyed when its fade ends.
    /// </summary>
    void HandleOutlineFadeOut()
    {
        int count = _outlineQ.Count;
        for (int i = 0; i < count; i++)
        {
            VectorLine ol = _outlineQ.Dequeue();
            LeanTween.value(gameObject, ol.color.a, 0f, 0.5f).setOnUpdate((float val) =>
            {
                Color32 c = ol.color;
                c.a = (byte)val;
                ol.color = c;
            }).setOnComplete(()=>
            {
                ol.StopDrawing3DAuto();
                VectorLine.Destroy(ref ol);
            }).setIgnoreTimeScale(true);
        }
    }

    /// <summary>
    /// Starts the block 3 units to one side of its target x (always 0) and slides it past the
    /// target. A block from the left runs from -3 to +1.25 and one from the right from +3 to -1.25,
    /// so an untapped block overshoots. During boost, until the final boost block, it stops exactly
    /// at 0.
    /// </summary>
    void MovePathBlockToPos(GameObject blk, Vector3 localpos)
    {
        float dist = 0f;
        LeanTweenType easeType = LeanTweenType.linear;

        if(blkCounter < 5)
            easeType = LeanTweenType.linear;
        else
            easeType = easeTypesForPathMovement[UnityEngine.Random.Range(0, easeTypesForPathMovement.Count)];

        if (blkCounter == 1)
        {
            blk.transform.localPosition = new Vector3(localpos.x + 3f, localpos.y, localpos.z);
        }
        else
        {
            // Without boost the side is random, using Random.Range(0, 11), and even values mean
            // left, so 6 of 11 come from the left. During boost the block count's parity
            // alternates sides.
            int spawnSideDecider = 0;
            if (isBoostMode)
                spawnSideDecider = blkCounter;
            else
            {
                if (isNextBlockFromLeft)
                {
                    isNextBlockFromLeft = false;
                    spawnSideDecider = 2;
                }
                else
                {
                    spawnSideDecider = UnityEngine.Random.Range(0, 11);
                }
            }
            

            if (spawnSideDecider % 2 == 0)
            {
                blk.transform.localPosition = new Vector3(localpos.x - 3f, localpos.y, localpos.z);
                if (isBoostMode && !finalBoostBlkGenerated)
                {
                    dist = 0f;
                }
                else
                {
                    dist = 1.25f;
                }
            }
            else
            {
                blk.transform.localPosition = new Vector3(localpos.x + 3f, localpos.y, localpos.z);
                if (isBoostMode && !finalBoostBlkGenerated)
                {
                    dist = 0f;
                }
                else
                {
                    dist = -1.25f;
                }
            }
        }

        float time = 0f;
        if (blkCounter > 1)
            time = GetBlockSpeed();
        else
            time = 0.5f;

        // Captured now so only blocks launched during boost score on arrival, even if the boost
        // ends mid-slide.
        bool isboostbeforetween = isBoostMode;
        // The completion also runs when StopBlockOnTap cancels with callbacks. It clears
        // currentBlock and the look-ahead lock and asks for an outline fade.
        currentBlkTweenID = LeanTween.moveLocalX(blk, localpos.x + dist, time).setOnComplete(() =>
        {
            if(isboostbeforetween)                    
                VELTEREL_WB_Singleton<ScoringSystem>.Instance.IncreaseScore(1, false);

            currentBlkTweenID = -24;
            nextBlockOnTheWay = false;
            currentBlock = null;
            fadeOutOutline = true;
        }).setEase(easeType).uniqueId;
    }

    /// <summary>
    /// Tutorial blocks always come from the left and stop exactly on target after 1 s.
    /// </summary>
    void MoveBlockTutorial(GameObject blk, Vector3 localpos){
        blk.transform.localPosition = new Vector3 (localpos.x - 3f, localpos.y, localpos.z);
        LeanTween.moveLocalX (blk, localpos.x, tutorialMovesSpeed).setEase (LeanTweenType.linear);
    }

    /// <summary>
    /// Skipped during the tutorial or while a block is already on its way.
    /// </summary>
    void CheckForLoadingNextBlock()
    {
        if (isTutorialInProgress) return;

        #region CheckIfPlayerIsInLastSpawnedBlock
        if (!nextBlockOnTheWay)
        {
            RaycastHit hit;
            hit = new RaycastHit();
            Vector3 pos = VELTEREL_WB_Singleton<GameManager>.Instance.LocalPlayer.transform.position;
            // The probe starts 5 units above the player and 1.5 × gameSpeed units ahead, so at
            // speed 2 it tests 3 units ahead, casting down up to 50 units.
            pos = new Vector3(pos.x, pos.y + 5f, pos.z + 1.5f*(gameSpeed/initialGameSpeed));
            Ray r = new Ray(pos, Vector3.down);
            if (Physics.Raycast(r, out hit, 50f, EnvMask))
            {
                loadNext = false;
            }
            else
            {
                // With no ground ahead, a block is requested only if the player is already in the
                // newest block; the lock then holds until that block stops.
                if (lastSpawnedBlock == currentBlockThePlayerIsIn)
                {
                    loadNext = true;
                    nextBlockOnTheWay = true;
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Chooses a prefab id. The first call gives the tutorial or start block. Infinite mode picks
    /// at random from the difficulty level's list. A fixed level follows its map's list until the
    /// count runs past it, then returns the finish block and stops generation.
    /// </summary>
    GameObject GetNextBlock()
    {
        string id = null;
        if (isFirst == false)
        {
            //if it is infinite level, get a random block for the level param of that block.
            if (isInfiniteLevel)
            {
                int lvl = VELTEREL_WB_Singleton<GameDifficultyManager>.Instance.GetDifficultyParam(blkCounter);
                id = GetRandomBlockForLvl(lvl);
            }
            //if we reach max count of blocks wanted for the level we use the finish block.
            else
            {
                if (blkCounter < currLmap._envBlocksList.Count)
                {
                    id = currLmap._envBlocksList[blkCounter]._ID;
                }
                else
                {
                    canGen = false;
                    isFinish = true;
                    id = _finishBlockName;
                }
            }
        }
        else
        {
            if (VELTEREL_WB_Singleton<GameManager>.Instance.isTutorialLevel)
                id = "EB_TUT";
            else
                id = _startBlockName;
        }

        if (id != null)
        {
            GameObject item = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(GameTags.EnvBlock, id);
            if (item != null)
            {

                if (isFirst == false && isFinish == false)
                {
                    blkCounter += 1;
                }
                else
                {
                    isFirst = false;
                    isFinish = false;
                }
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// Lays blocks end to end along z at the previous block's height, with x always 0. Example:
    /// previous z 10 and depth 4, next depth 2, gives z = 10 + 2 + 1 = 13.
    /// </summary>
    Vector3 GetNextBlockPosition(EnvironmentBlock nxtBlkScript)
    {
        Vector3 pos = new Vector3(0f, -3f, 0f);
        if (_prevQObj != null)
        {
            EnvironmentBlock prevBlkScript = _prevQObj.GetComponent<EnvironmentBlock>();
            Vector3 prevBlkPos = _prevQObj.transform.localPosition;
            pos = new Vector3(0, prevBlkPos.y, prevBlkPos.z + prevBlkScript.Size.z / 2f + nxtBlkScript.Size.z / 2f);
            return pos;
        }
        return pos;
    }

    /// <summary>
    /// Returns null for a level id missing from the XML.
    /// </summary>
    string GetRandomBlockForLvl(int l)
    {
        if (EnvBlocksForLevelDict.ContainsKey(l))
        {
            int count = EnvBlocksForLevelDict[l].Count;
            return EnvBlocksForLevelDict[l][UnityEngine.Random.Range(0, count)];
        }

        return null;
    }

    /// <summary>
    /// Only the oldest block can be released. A block that is not at the front of the queue is left
    /// tracked.
    /// </summary>
    public void ReturnEnvBlock(GameObject obj)
    {
        if (_envBlockQ.Count > 0 && _envBlockQ.Peek() == obj)
        {
            if (_blkScriptsDict.ContainsKey(obj))
            {
                _blkScriptsDict.Remove(obj);
            }
            _envBlockQ.Dequeue();
        }
    }

    /// <summary>
    /// Moves every tracked block to x 0, y 0 and the player's z plus the block's ZOffset, keeping
    /// their spacing relative to the player.
    /// </summary>
    public void ResetOriginOfActive()
    {
        List<EnvironmentBlock> scripts = new List<EnvironmentBlock>(_blkScriptsDict.Values);
        for (int i = 0; i < scripts.Count; i++)
        {
            scripts[i].transform.localPosition = new Vector3(0f, 0f, VELTEREL_WB_Singleton<GameManager>.Instance.LocalPlayer.transform.localPosition.z + scripts[i].ZOffset);
        }
        if (onOriginReset != null)
            onOriginReset();
    }

    public void StopEnvGen()
    {
        if (CRenvGen != null)
        {
            StopCoroutine(CRenvGen);
            CRenvGen = null;
        }
    }

    public LevelMap GetLevelMapForLevelID(string id)
    {
        if (_LevelsDataDict.ContainsKey(id))
        {
            return _LevelsDataDict[id];
        }
        return null;
    }

    public List<string> GetAllLevelNames()
    {
        return new List<string>(_LevelsDataDict.Keys);
    }

    Color GetRandomEnvColor()
    {
        int i = UnityEngine.Random.Range(0, EnvColorList.Count);
        return EnvColorList[i];
    }

    /// <summary>
    /// Entering rotates the generator 90 degrees and zooms the camera to size 3. The spin flag is
    /// set only when the turn finishes, so Update does not fight the tween. Leaving clears the flag
    /// first, then turns back and zooms to 4.
    /// </summary>
    public void EnterExitCharacterSelection()
    {
        if (!isCharacterSelectionMode)
        {
            LeanTween.cancel(gameObject);
            LeanTween.rotateY(gameObject, 90f, 0.5f).setEase(LeanTweenType.easeOutCubic).setOnComplete(()=> { isCharacterSelectionMode = true; });
            LeanTween.value(gameObject, Camera.main.orthographicSize, 3f, 0.5f).setEase(LeanTweenType.easeOutCubic).setOnUpdate((float val) => {
                Camera.main.orthographicSize = val;
            });

            if (onCharacterEnterExit != null)
                onCharacterEnterExit(true);
        }
        else
        {
            isCharacterSelectionMode = false;
            LeanTween.cancel(gameObject);
            LeanTween.rotateY(gameObject, 0f, 0.5f).setEase(LeanTweenType.easeOutCubic);
            LeanTween.value(gameObject, Camera.main.orthographicSize, 4f, 0.5f).setEase(LeanTweenType.easeOutCubic).setOnUpdate((float val) => {
                Camera.main.orthographicSize = val;
            });

            if (onCharacterEnterExit != null)
                onCharacterEnterExit(false);
        }

    }

    /// <summary>
    /// Starts a boost at the current block count. If a block is still sliding, it is snapped to the
    /// centre in 0.25 s and scored, and the boost start moves back one so that block counts toward
    /// the boost.
    /// </summary>
    public void EnableBoost(int extraBoost)
    {
        boostStartBlk = blkCounter;
        boostExtra = extraBoost;
        isBoostMode = true;
        // Each boost counts its own blocks and ends on its own, whatever an earlier one left set.
        isBoostModeEnding = false;
        finalBoostBlkGenerated = false;

        // The helper is given the points (0, 1) and (10, 1.2): extra 5 gives 1.1, so speed 4.4,
        // and anything above 10 is capped at 1.2.
        boostExtraMult = VELTEREL_Utilities.GetLinearlyInterpolatedYForX(boostExtra, 0f, 1f, 10f, 1.2f);
        if(boostExtraMult > 1.2f)
            boostExtraMult = 1.2f;
        gameSpeed = boostModeSpeedMult * boostExtraMult;

        if(currentBlkTweenID != -24)
        {
            boostStartBlk = blkCounter - 1;
            LeanTween.cancel(currentBlkTweenID);
            LeanTween.moveLocalX(currentBlock, 0f, 0.25f).setOnComplete(() =>
            {
                    VELTEREL_WB_Singleton<ScoringSystem>.Instance.IncreaseScore(1, false);
                    currentBlkTweenID = -24;
                    nextBlockOnTheWay = false;
                    currentBlock = null;
                    fadeOutOutline = true;
            });
        }

        
        VELTEREL_WB_Singleton<AudioManager>.Instance.PlayAudioClip("BoostStart", 0.5f, 1f, false, false);
        boostAudioLoop.Play();

        if (onBoostStart != null)
            onBoostStart();
    }

    /// <summary>
    /// Ramps gameSpeed down to 1 over 1 s and, on completion, leaves boost and restarts the session
    /// clock so the normal ramp begins again. The boost loop fades from 0.5 to 0 and is then
    /// stopped with its volume restored to 1.
    /// </summary>
    void EndBoost()
    {
        isBoostModeEnding = true;
        LeanTween.value(gameSpeed, initialGameSpeed, 1f).setOnComplete(() =>
        {
            isBoostMode = false;
            gameSpeed = initialGameSpeed;
            timeElapsedSinceSessionStart = 0f;
            
            if (onBoostEnded != null)
                onBoostEnded();

        }).setOnUpdate((float val)=> {
            gameSpeed = val;
        });
        LeanTween.value(gameObject, 0.5f, 0f, 1f).setOnUpdate((float val) =>
        {
            boostAudioLoop.volume = val;
        }).setOnComplete(()=> 
        {
            boostAudioLoop.Stop();
            boostAudioLoop.volume = 1f;
        });

        if (onBoostEnding != null)
            onBoostEnding();
    }

    /// <summary>
    /// Outside boost the speed is given the points (0 s, 1) and (75 s, 2.5), clamped at 2.5. At 30
    /// s it is 1 + 1.5 × 30 / 75 = 1.6.
    /// </summary>
    void SetGameSpeedBasedOnTime()
    {
        // While the boost ends, the ramp-down tween sets the speed.
        if (isBoostMode) { if (!isBoostModeEnding) gameSpeed = boostModeSpeedMult * boostExtraMult; return; }
        float gSpeed = VELTEREL_Utilities.GetLinearlyInterpolatedYForX(timeElapsedSinceSessionStart, 0f, 1f, 75f, maxGameSpeed);
        if (gSpeed > maxGameSpeed)
            gSpeed = maxGameSpeed;
        gameSpeed = gSpeed;
    }

    /// <summary>
    /// The result is a slide duration in seconds, not a speed: 1.5 / gameSpeed, so boost speed 4.8
    /// gives about 0.31 s.
    /// </summary>
    float GetBlockSpeed()
    {
        return (1f / gameSpeed) * initialBlockSpeed;
    }

    /// <summary>
    /// Steps the width when the count is 17 blocks past the last step's mark. With the mark at 0
    /// the first step is at block 17, which moves the mark to 15, so the next is at 32. Five steps
    /// take 1.5 to the floor of 1.
    /// </summary>
    void SetBlockWidth()
    {
        if(blkCounter - lastWidthChangeBlkCounter - 2 == widthChangeEveryBlkCount)
        {
            lastWidthChangeBlkCounter = blkCounter - 2;
            currentBlockWidth = currentBlockWidth - 0.1f;
            if (currentBlockWidth < 1f)
                currentBlockWidth = 1f;
        }
    }
    #region INPUT
    /// <summary>
    /// Ignored outside a running game, during the tutorial, during boost and for the first block.
    /// </summary>
    public void StopBlockOnTap()
    {
        if (!VELTEREL_WB_Singleton<GameManager>.Instance.isGameInProgress) return;
        if (isTutorialInProgress) return;
        if (isBoostMode) return;
        
        if (currentBlock != null && blkCounter > 1)
        {
            LeanTween.pause(currentBlock);
            nextBlockOnTheWay = false;
            bool isPerfect = false;
            // Perfect means world x within 0.1 of 0. The block is then snapped onto 0 and the
            // combo grows, up to maxCombo.
            if (Mathf.Abs(currentBlock.transform.position.x) < 0.1f)
            {
                currentBlock.transform.position = new Vector3(0f, currentBlock.transform.position.y, currentBlock.transform.position.z);
                isPerfect = true;
                comboCount++;
                if (comboCount>maxCombo)
                {
                    comboCount = maxCombo;
                }
                ComboPathsList.Add(envBlkScriptCache);
            }
            // Cancelling with callbacks runs the slide's completion, which clears currentBlock and
            // triggers the outline fade.
            LeanTween.cancel(currentBlock, true);
            if (isPerfect) ShowPerfectFitFeedback();
            if (!isPerfect)
            {
                comboCount = 0;
                ComboPathsList.Clear();
            }
            VELTEREL_WB_Singleton<ScoringSystem>.Instance.IncreaseScore(1, isPerfect);
        }
    }
    #endregion

    #region GameFlow
    /// <summary>
    /// Resets speed, width, combo and flags, mutes the boost loop, then starts generation for the
    /// current level's game type.
    /// </summary>
    public void StartGame()
    {
        timeElapsedSinceSessionStart = 0f;
        nextBlockOnTheWay = false;
        isGameStarted = true;
        gameSpeed = initialGameSpeed;
        fadeOutOutline = false;
        currentBlockWidth = defaultBlockWidth;
        lastWidthChangeBlkCounter = 0;
        comboCount = 0;
        boostAudioLoop.volume = 0.5f;
        boostAudioLoop.Stop();
        StartEnvironmentGen(CurrentGame.currentLevelData._gameType);
    }

    /// <summary>
    /// Cancels this object's tweens with their completions, then saves the alphabet gap counter so
    /// Init can restore the spacing next session.
    /// </summary>
    public void EndGame()
    {
        StopEnvGen();
        LeanTween.cancel(gameObject, true);
        ResetParams();

        PlayerPrefs.SetInt("LastAlphabetBlkInterval", lastAlphabetShownBlkInterval);
    }

    /// <summary>
    /// Draws and destroys an empty line once during Init, before any real outline is created.
    /// </summary>
    void FakeLineToInitializeVectorLines()
    {
        List<Vector3> fake = new List<Vector3>(24);
        VectorLine newOutline = new VectorLine("Fake", fake, 2.0f);
        newOutline.Draw3D();
        VectorLine.Destroy(ref newOutline);
    }

    /// <summary>
    /// Opens the tutorial UI and repeats a demo until UITutorial_onTutorialStatus(false) stops it.
    /// Each 1.5 s cycle slides in a block with its outline, plays a tap at 0.75 s, fades the
    /// outline at 1.0 s and returns the block at 1.5 s.
    /// </summary>
    IEnumerator Tutorial()
    {
        GameObject tutorialObj = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(GameTags.UI, "UI_Tutorial");
        UITutorial tutscript = tutorialObj.GetComponent<UITutorial>();
        tutscript.Inititalize();

        while (isTutorialInProgress)
        {
            tutorialBlock = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(GameTags.EnvBlock, "PathBlock");
            tutorialBlock.transform.SetParent(transform);
            SetBlockWidth();

            if (tutorialBlock != null)
            {
                EnvironmentBlock BlkScript = tutorialBlock.GetComponent<EnvironmentBlock>();
                Vector3 pos = GetNextBlockPosition(BlkScript);
                BlkScript.Initialize(true, 0.3f, currentBlockWidth, false);
                MoveBlockTutorial(tutorialBlock, pos);
                DrawOutlineForPerfectPath(pos, tutorialBlock);
                yield return new WaitForSeconds(0.75f);

                tutscript.Tap();
                yield return new WaitForSeconds(0.25f);

                fadeOutOutline = true;

                yield return new WaitForSeconds(0.5f);
                VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(tutorialBlock);
                
            }
        }
    }
    #endregion

    /// <summary>
    /// Clears block tracking and every run flag, including boost. It sets fadeOutOutline so the
    /// next Update fades any outlines still drawn.
    /// </summary>
    void ResetParams()
    {
        _envBlockQ.Clear();
        _blkScriptsDict.Clear();
        _prevQObj = null;
        canGen = false;
        isGameStarted = false;
        nextBlockOnTheWay = false;
        timeElapsedSinceSessionStart = 0f;
        isBoostMode = false;
        isBoostModeEnding = false;
        finalBoostBlkGenerated = false;
        blkCounter = 0;
        fadeOutOutline = true;
    }
}

/// <summary>
/// Holds three colour strings (top, bottom and tint) exactly as passed to the constructor.
/// </summary>
public class EnvironmentColor
{
    public string TopColor;
    public string BottomColor;
    public string TintColor;

    public EnvironmentColor(string tc, string bc, string tint)
    {
        TopColor = tc;
        BottomColor = bc;
        TintColor = tint;
    }
}
