/*
 * A letter pickup that bobs in place until the local player's rigidbody enters its trigger during
 * a run. It then fires onAlphabetPickup with its letter, plays a sound, fades and rises for 1.5
 * seconds, and goes back to the object pool. The _isCollected flag stops both the bobbing and any
 * second trigger. Initialize clears that flag for reuse, and ResetToDefaults cancels the tween and
 * resets _Alpha.
 */
using UnityEngine;

public class AlphabetPickup : MonoBehaviour, IResetToDefaults
{
    private Material mat;

    private const float maxAngleRotate	                = 30f;

    private bool _isCollected                           = false;

    private ParticleSystem fx;

    public static event System.Action<char> onAlphabetPickup;
    
    void Awake()
	{
		// The material property gives this object its own material instance, so the _Alpha fade
		// changes only this letter.
		mat 											= GetComponent<MeshRenderer>().material;
        fx                                              = GetComponentInChildren<ParticleSystem>();
	}

    public void Initialize()
    {
        _isCollected                                    = false;
    }

    void Update()
    {
        if(!_isCollected)
            transform.localPosition                             = new Vector3(transform.localPosition.x, Mathf.Sin(Time.time * 3f) * 0.016f, transform.localPosition.z);
    }

    void OnTriggerEnter(Collider col)
    {
        if(col.attachedRigidbody != null && col.attachedRigidbody.gameObject == VELTEREL_WB_Singleton<GameManager>.Instance.LocalPlayer && !_isCollected && VELTEREL_WB_Singleton<GameManager>.Instance.isGameInProgress)
        {
            _isCollected                                    = true;
            
            if(onAlphabetPickup != null)
                onAlphabetPickup(gameObject.name[0]);
            
            VELTEREL_WB_Singleton<AudioManager>.Instance.PlayAudioClip("LetterPickup", 0.25f);
            LeanTween.value(gameObject, 0, 1, 1.5f).setOnUpdate((float val) => 
                {
                    if(mat != null)
                        mat.SetFloat("_Alpha", val);
                    transform.localPosition                     = new Vector3(transform.localPosition.x, val * 1.5f, transform.localPosition.z);
                }).setOnComplete(()=>
                {
                    VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(gameObject);
                }).setEase(LeanTweenType.easeOutCubic);
            fx.Stop();
        }
    }

    public void ResetToDefaults()
    {
        LeanTween.cancel(gameObject);
        if(mat != null)
            mat.SetFloat("_Alpha", 0);
    }
}
