/*
 * Measures a pooled environment segment's world size from a bounds mesh at Awake, then Initialize
 * sets its width, shader colors, pickups or a single letter pickup, and an optional alpha tween.
 * While initialized, Update tracks the block's z distance to the local player and returns the
 * block to ObjectPool once it is far enough behind. ResetToDefaults raises envBlockReturned,
 * returns the checkpoint, weather trigger, pickups and letter to the pool, and finally hands the
 * block to EnvironmentGenerator. PickupGenerator children add themselves through
 * RegisterPickupGenerator, so InitPickupGens only reaches generators registered before Initialize
 * runs.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class EnvironmentBlock : MonoBehaviour, IResetToDefaults
{
    /// <summary>
    /// Supplies the mesh and scale used for Size; Initialize overwrites its x scale with the block
    /// width.
    /// </summary>
    public GameObject BoundsGO;
    public GameObject PickupLetterHolder;
    /// <summary>
    /// ShowPerfectFitUX rewrites burst 0 of every entry but plays only the first.
    /// </summary>
    public ParticleSystem[] perfectFitFXS;

    [HideInInspector]
    public Vector3 _size;
    /// <summary>
    /// Unscaled mesh bounds size.
    /// </summary>
    private Vector3 _sizeLocal;
    /// <summary>
    /// Block z minus player z; a negative value means the block is behind the player.
    /// </summary>
    private float _zOffsetFromPlayer;

    private GameObject _checkPointObj;
    private GameObject _weatherChangeTriggerObj;

    /// <summary>
    /// Burst count is 6 + 3 × combo, so a combo of 2 gives 12 particles.
    /// </summary>
    private const int baseFXCount = 6;
    private const int increaseFXCount = 3;

    /// <summary>
    /// Filled by LoadSizeAndScale from the active child renderers; the color, fade and perfect-fit
    /// steps only touch these.
    /// </summary>
    private List<MeshRenderer> meshRends = new List<MeshRenderer>();

    /// <summary>
    /// Keeps track of BlockName : ZSize for all blocks including children blocks
    /// Especially useful for finding the size of a block while spawning checkpoints
    /// </summary>
    public static Dictionary<string, float> EnvBlocksZSizes = new Dictionary<string, float>();

    /// <summary>
    /// Generators registered by their own Awake; duplicates are ignored.
    /// </summary>
    private List<PickupGenerator> pugs = new List<PickupGenerator>();

    /// <summary>
    /// Raised from ResetToDefaults before the checkpoint and other attachments are released, so
    /// listeners can still read them.
    /// </summary>
    public static event System.Action<GameObject> envBlockReturned;

    public Vector3 Size { get
        {
            return _size;
        }
        set
        {
            _size = value;
        }
    }
    public Vector3 SizeLocal { get { return _sizeLocal; } }
    public float ZOffset { get { return _zOffsetFromPlayer; } }
    public GameObject CheckPointObj { get {return _checkPointObj; } set { _checkPointObj = value; } }
    public GameObject WeatherChangeTriggerObj { get {return _weatherChangeTriggerObj;} set {_weatherChangeTriggerObj = value; } } 

    private DesiredOutlineDimensions dodCache;
    private MeshFilter mf;

    void Awake()
    {
        dodCache = GetComponentInChildren<DesiredOutlineDimensions>();
        LoadSizeAndScale();
    }

    /// <summary>
    /// Size is bounds size times only the chosen transform's localScale. For example, bounds
    /// (2,1,10) with scale (1.5,1,2) gives Size (3,1,20) and SizeLocal (2,1,10). Size keeps the
    /// scale present at this call, not the width later set by Initialize.
    /// </summary>
    public void LoadSizeAndScale()
    {
        MeshRenderer[] mrs = GetComponentsInChildren<MeshRenderer>();
        for (int i = 0; i < mrs.Length; i++)
        {
            meshRends.Add(mrs[i]);
        }

        Vector3 scale = Vector3.one;
        if (BoundsGO != null)
        {
            mf = BoundsGO.GetComponent<MeshFilter>();
            scale = BoundsGO.transform.localScale;
        }
        else
        {
            mf = GetComponent<MeshFilter>();
            scale = transform.localScale;
        }

        _size = mf.sharedMesh.bounds.size;
        _sizeLocal = new Vector3(_size.x, _size.y, _size.z);
        _size = new Vector3(_size.x * scale.x, _size.y * scale.y, _size.z * scale.z);
    }

    GameObject alphabet = null;
    bool isInit = false;
    /// <summary>
    /// Setting isInit enables the despawn check in Update. An alphabet block gets one letter pickup
    /// instead of running its generators.
    /// </summary>
    public void Initialize(bool fadeIn=false, float fadeInTime=0.5f, float blkWidth = 1.5f, bool isAlphabetBlock = false)
    {
        // Unlike LoadSizeAndScale, this line requires BoundsGO to be assigned.
        BoundsGO.transform.localScale = new Vector3(blkWidth, BoundsGO.transform.localScale.y, BoundsGO.transform.localScale.z);

        isInit = true;
        SetEnvColor();

        if (!isAlphabetBlock)
        {
            InitPickupGens();
        }
        else
        {
            InitPickupAlphabet();
        }
        
        if (fadeIn)
        {
            FadeIn(fadeInTime);
        }
    }

    void SetEnvColor()
    {
        EnvironmentColor ec = GameManager.Instance.CurrentEnvColor;
        for (int i = 0; i < meshRends.Count; i++)
        {
            // Accessing .material gives each renderer its own material instance, so colors are set
            // per block.
            meshRends[i].material.SetColor("_FogColor", VELTEREL_Utilities.hexToColor(ec.BottomColor));
            meshRends[i].material.SetColor("_LightTint", VELTEREL_Utilities.hexToColor(ec.TintColor));
        }
    }

    /// <summary>
    /// Sets _Alpha to 1 and tweens it down to exactly 0 over the given time with easeInQuad. Each
    /// tween belongs to this GameObject.
    /// </summary>
    void FadeIn(float time)
    {
        if(meshRends != null)
        {
            for(int i=0;i< meshRends.Count; i++)
            {
                meshRends[i].material.SetFloat("_Alpha", 1);

                // Captured per iteration so each callback updates its own renderer's material.
                Material mat = meshRends[i].material;
                LeanTween.value(gameObject, 1f, 0f, time)
                    .setOnUpdate((float val) =>
                    {
                        mat.SetFloat("_Alpha", val);
                    }).setOnComplete(()=>
                    {
                        mat.SetFloat("_Alpha", 0);
                    }).setEase(LeanTweenType.easeInQuad);
            }
        }
    }


    private void Update()
    {
        if (isInit)
        {
            // With no local player, the offset is left unchanged and no despawn happens.
            if (GameManager.Instance.LocalPlayer == null)
            {
                return;
            }

            _zOffsetFromPlayer = this.transform.position.z - GameManager.Instance.LocalPlayer.transform.position.z;

            if (_zOffsetFromPlayer < 0)
            {
                // The block is returned once its center is more than half its length plus 15 units
                // behind. With Size.z 20, the threshold is 25: a player 26 units ahead triggers
                // the return, and one 24 units ahead does not. isInit is cleared first, so the
                // block is returned only once.
                if (Mathf.Abs(_zOffsetFromPlayer) > (Size.z/2) + 15)
                {
                    isInit = false;
                    ObjectPool.Instance.ReturnItemToPool(this.gameObject, null);
                }
            }
        }
    }

    /// <summary>
    /// Stores the letter in alphabet so ResetToDefaults can return it; the letter sits at the
    /// holder's origin.
    /// </summary>
    void InitPickupAlphabet()
    {
        char ch = GameManager.Instance.GetCurrentCharacterToBePickedUp();
        alphabet = ObjectPool.Instance.GetItemFromPool(Tags.GameTags.Alphabet, ch.ToString());
        alphabet.transform.SetParent(PickupLetterHolder.transform);
        alphabet.transform.localPosition = Vector3.zero;
        alphabet.GetComponent<AlphabetPickup>().Initialize();
    }

    void InitPickupGens()
    {
        // Tutorial levels get no generated pickups.
        if (GameManager.Instance.isTutorialLevel)
            return;

        for (int i=0;i<pugs.Count;i++)
        {
            pugs[i].GeneratePickups();
        }
    }

    /// <summary>
    /// Renderers whose world x is below 0.1 blend _LightTint to col over 0.25 s, then back over
    /// another 0.25 s. The starting tint is read at call time, so a call made during a running
    /// blend restores to the partly blended color.
    /// </summary>
    public void ShowPerfectFitUX(int comboCount, Color col)
    {
        for(int i=0;i<meshRends.Count; i++)
        {
            if (meshRends[i].gameObject.transform.position.x < 0.1f)
            {
                Material mat = meshRends[i].sharedMaterial;
                Color defCol = mat.GetColor("_LightTint");

                LeanTween.value(this.gameObject, 0f, 1f, 0.25f)
                    .setOnUpdate((float val) => 
                {
                    mat.SetColor("_LightTint", Color.Lerp(defCol, col, val));
                })
                    .setOnComplete(() =>
                {
                    LeanTween.value(this.gameObject, 0f, 1f, 0.25f)
                    .setOnUpdate((float val) =>
                    {
                        mat.SetColor("_LightTint", Color.Lerp(col, defCol, val));
                    });
                });
            }
        }

        // A combo of 0 or less skips the particles. For example, a combo of 1 gives a burst of 9.
        if (comboCount > 0)
        {
            for (int i = 0; i < perfectFitFXS.Length; i++)
            {
                ParticleSystem.EmissionModule em = perfectFitFXS[i].emission;
                ParticleSystem.Burst b = em.GetBurst(0);
                b.count = (baseFXCount + (comboCount * increaseFXCount));
                em.SetBurst(0, b);
            }
            perfectFitFXS[0].Play();
        }
    }

    public void RegisterPickupGenerator(PickupGenerator pug)
    {
        if (!pugs.Contains(pug))
        {
            pugs.Add(pug);
        }
    }

    /// <summary>
    /// Clearing isInit first stops Update from returning the block again while it is being reset.
    /// The block is handed to EnvironmentGenerator only after all attachments are back in the pool.
    /// </summary>
    public void ResetToDefaults()
    {
        isInit = false;

        if(envBlockReturned != null)
        {
            envBlockReturned(this.gameObject);
        }

        _zOffsetFromPlayer = 0;

        if(_checkPointObj != null)
        {
            ObjectPool.Instance.ReturnItemToPool(_checkPointObj, null);
            _checkPointObj = null;
        }

        if(_weatherChangeTriggerObj != null)
        {
            ObjectPool.Instance.ReturnItemToPool(_weatherChangeTriggerObj, null);
            _weatherChangeTriggerObj = null;
        }

        for (int i = 0; i < pugs.Count; i++)
        {
            pugs[i].ReturnPickupsToPool();
        }

        if (alphabet != null)
            ObjectPool.Instance.ReturnItemToPool(alphabet, null);

        alphabet = null;

        EnvironmentGenerator.Instance.ReturnEnvBlock(this.gameObject);
    }
}
