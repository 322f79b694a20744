/*
 * Plays a one-shot entrance, or a fade-out while moving up, on a RectTransform and an optional
 * CanvasGroup each time the object is shown. Start caches rt, stores the current anchoredPosition
 * as the rest position, finds a CanvasGroup if none is assigned, and plays the animation. Later
 * enables replay it. AnimEnter hides the group, waits animDelay on an unscaled timer, and then
 * ExecuteAnim chooses the tween for animType. When the main tween finishes, the static
 * enterAnimComplete event is raised with this GameObject, and the object can then return itself to
 * the pool.
 */
using UnityEngine;


public class UIComponentEnterAnimator : MonoBehaviour {

	[HideInInspector]
	[SerializeField]private LeanTweenType easeType = LeanTweenType.easeOutSine;

	/// <summary>
	/// The scale tweens last (int)animSpeed / 4: 0.25 s for Fast, 0.5 s for Normal and 1 s for
	/// Slow. The move and fade tweens divide by 2 instead, giving 0.5, 1 and 2 s.
	/// </summary>
	const float speedFactorForScale = 4f;
	const float speedFactorForFade = 2f;
	
	public enum AnimType{
		BigToNormal = 0,
		SmallToNormal = 1,
		FadeOutMovingUp = 2,
		FadeInFromUp = 3,
		FadeInFromDown = 4,
		FadeInFromLeft = 5,
		FadeInFromRight = 6
	};
	
	public enum AnimSpeed{
		Normal = 2,
		Fast = 1,
		Slow = 4
	}
	
	public CanvasGroup CG;
	public AnimType animType = AnimType.BigToNormal;	
	public AnimSpeed animSpeed = AnimSpeed.Normal;
	public float animDelay = 0;
	/// <summary>
	/// When true, the object goes back to ObjectPool as soon as its main tween ends, after the
	/// completion event.
	/// </summary>
	public bool isAutoReturnToPoolAfterAnim =false;

	[HideInInspector]
	[SerializeField]private Vector3 fadeMoveValues = new Vector3(100f,100f,0f);
	
	private RectTransform rt ;
	/// <summary>
	/// Captured once in Start, so every replay returns to this spot even if the layout moves later.
	/// </summary>
	private Vector3 defPos;

	private float bigScale = 3f,smallScale=.5f;
	
	bool isFirst = true;

	/// <summary>
	/// Static, so every listener hears every instance finish and must filter by the GameObject
	/// passed in.
	/// </summary>
	public static event System.Action<GameObject> enterAnimComplete;

	void OnEnable () 
	{
		// Start plays the first run itself, so the enable that comes before Start is skipped here.
		if(!isFirst)
		{
			AnimEnter();
		}
	}

	void Start () {
		rt = ((RectTransform)transform);
		defPos = rt.anchoredPosition;
		if(CG == null)
		{
			CG = GetComponent<CanvasGroup>();
		}
		
		AnimEnter();
		isFirst = false;
	}

	void AnimEnter() {

		if(CG!= null)
		{
			// Hidden at once, so nothing shows during the delay.
			CG.alpha = 0;
		}

		if(animDelay != 0)
		{
			// A dummy value tween serves as an unscaled delay timer.
			LeanTween.value(gameObject,0f,1f,animDelay).setOnComplete(()=>{
				ExecuteAnim();			
			}).setIgnoreTimeScale(true);
		}
		else
		{
			ExecuteAnim();
		}
		
	}
	
	void ExecuteAnim()
	{

		switch(animType)
		{
		case AnimType.BigToNormal:
			easeType = LeanTweenType.easeInCubic;
			// Scale goes from 3 down to 1; at Normal speed this takes 0.5 s. Only this tween
			// carries the completion callback.
			LeanTween.value(gameObject,(val)=>{rt.localScale = new Vector3(val,val,val);},bigScale,1f, (int)animSpeed/speedFactorForScale).setIgnoreTimeScale(true).setEase(easeType).setOnComplete(()=>{
				if(enterAnimComplete!= null)
					enterAnimComplete(gameObject);
				if(isAutoReturnToPoolAfterAnim)
					VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(gameObject);
			});
			
			if(CG!=null)
			{
				CG.alpha = 0;
				// The fade runs alongside the scale tween for the same length and has no callback
				// of its own.
				LeanTween.value(gameObject,(val)=>{CG.alpha = val;},0f,1f, (int)animSpeed/speedFactorForScale).setIgnoreTimeScale(true).setEase(easeType);
			}
			break;
		case AnimType.SmallToNormal:
			easeType = LeanTweenType.easeInCubic;
			// Scale grows from 0.5 up to 1 with the same timing and completion steps as
			// BigToNormal.
			LeanTween.value(gameObject,(val)=>{rt.localScale = new Vector3(val,val,val);},smallScale,1f, (int)animSpeed/speedFactorForScale).setIgnoreTimeScale(true).setEase(easeType).setOnComplete(()=>{
				if(enterAnimComplete!= null)
					enterAnimComplete(gameObject);
				if(isAutoReturnToPoolAfterAnim)
					VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(gameObject);
			});
			
			if(CG!=null)
			{
				CG.alpha = 0;
				LeanTween.value(gameObject,(val)=>{CG.alpha = val;},CG.alpha,1f, (int)animSpeed/speedFactorForScale).setIgnoreTimeScale(true).setEase(easeType);
			}
			break;
		case AnimType.FadeOutMovingUp:
			
			// Rises by fadeMoveValues.y while fading from 1 to 0. For example, a rest y of 50 with
			// the default offset of 100 ends at 150 after 1 s at Normal speed.
			LeanTween.value(gameObject,(val)=>{rt.anchoredPosition = new Vector3(defPos.x,val,defPos.z);},
			                defPos.y,defPos.y+fadeMoveValues.y, (int)animSpeed/speedFactorForFade)
				.setIgnoreTimeScale(true).setEase(easeType).setOnComplete(()=>{
				if(enterAnimComplete!= null)
					enterAnimComplete(gameObject);
				if(isAutoReturnToPoolAfterAnim)
					VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(gameObject);
			});
			
			if(CG!=null)
			{
				CG.alpha = 1f;
				LeanTween.value(gameObject,(val)=>{CG.alpha = val;},CG.alpha,0f, (int)animSpeed/speedFactorForFade).setIgnoreTimeScale(true).setEase(easeType);
			}
			break;
		case AnimType.FadeInFromUp:

			// The position is set before the tween starts, so the first frame already shows the
			// raised start point. The object then slides down into place.
			Vector3 pos = new Vector3(defPos.x,defPos.y+fadeMoveValues.y,defPos.z);
			rt.anchoredPosition = pos;
			LeanTween.value(gameObject,(val)=>{rt.anchoredPosition = new Vector3(defPos.x,val,defPos.z);},
			                pos.y,defPos.y,(int)animSpeed/speedFactorForFade).setIgnoreTimeScale(true).setEase(easeType).setOnComplete(()=>{
				if(enterAnimComplete!= null)
					enterAnimComplete(gameObject);
				if(isAutoReturnToPoolAfterAnim)
					VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(gameObject);
			});
			
			if(CG!=null)
			{
				CG.alpha = 0f;
				LeanTween.value(gameObject,(val)=>{CG.alpha = val;},CG.alpha,1f, (int)animSpeed/speedFactorForFade).setIgnoreTimeScale(true).setEase(easeType);
			}
			break;
		case AnimType.FadeInFromDown:
			

			// The object starts below its rest position by the y offset and slides up into place.
			Vector3 pos1 = new Vector3(defPos.x,defPos.y-fadeMoveValues.y,defPos.z);
			rt.anchoredPosition = pos1;
			LeanTween.value(gameObject,(val)=>{rt.anchoredPosition = new Vector3(defPos.x,val,defPos.z);},
			                pos1.y,defPos.y,(int)animSpeed/speedFactorForFade).setIgnoreTimeScale(true).setEase(easeType).setOnComplete(()=>{
				if(enterAnimComplete!= null)
					enterAnimComplete(gameObject);
				if(isAutoReturnToPoolAfterAnim)
					VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(gameObject);
			});
			
			if(CG!=null)
			{
				CG.alpha = 0f;
				LeanTween.value(gameObject,(val)=>{CG.alpha = val;},CG.alpha,1f, (int)animSpeed/speedFactorForFade).setIgnoreTimeScale(true).setEase(easeType);
			}
			break;
		case AnimType.FadeInFromLeft:

			// The object starts left of its rest position by the x offset, 100 by default, and
			// slides right.
			Vector3 pos2 = new Vector3(defPos.x-fadeMoveValues.x,defPos.y,defPos.z);
			rt.anchoredPosition = pos2;
			LeanTween.value(gameObject,(val)=>{rt.anchoredPosition = new Vector3(val,defPos.y,defPos.z);},
			                pos2.x,defPos.x,(int)animSpeed/speedFactorForFade).setIgnoreTimeScale(true).setEase(easeType).setOnComplete(()=>{
				if(enterAnimComplete!= null)
					enterAnimComplete(gameObject);
				if(isAutoReturnToPoolAfterAnim)
					VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(gameObject);
			});
			
			if(CG!=null)
			{
				CG.alpha = 0f;
				LeanTween.value(gameObject,(val)=>{CG.alpha = val;},CG.alpha,1f, (int)animSpeed/speedFactorForFade).setIgnoreTimeScale(true).setEase(easeType);
			}
			break;
		case AnimType.FadeInFromRight:

			// The object starts right of its rest position by the x offset and slides left into
			// place, fading in as it moves.
			Vector3 pos3 = new Vector3(defPos.x+fadeMoveValues.x,defPos.y,defPos.z);
			rt.anchoredPosition = pos3;
			LeanTween.value(gameObject,(val)=>{rt.anchoredPosition = new Vector3(val,defPos.y,defPos.z);},
			                pos3.x,defPos.x,(int)animSpeed/speedFactorForFade).setIgnoreTimeScale(true).setEase(easeType).setOnComplete(()=>{
				if(enterAnimComplete!= null)
					enterAnimComplete(gameObject);
				if(isAutoReturnToPoolAfterAnim)
					VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(gameObject);
			});
			
			if(CG!=null)
			{
				CG.alpha = 0f;
				LeanTween.value(gameObject,(val)=>{CG.alpha = val;},CG.alpha,1f, (int)animSpeed/speedFactorForFade).setIgnoreTimeScale(true).setEase(easeType);
			}
			break;
		}
	}
}
