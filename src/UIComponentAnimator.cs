/*
 * Slides a RectTransform between an off-screen point and defaultPos with LeanTween, or in
 * Continuous mode runs an endless coroutine that rotates, shakes, pulses in scale or bobs. For
 * slide types, Start caches rt, works out offScreenPos, snaps there through a zero-time exit, then
 * tweens in. Each later enable repeats the exit-then-enter. OnDisable cancels the tweens and parks
 * the object off-screen so the next enable starts hidden. ExecuteAnimExit is public, so other code
 * can slide the object out and act in the callback.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(RectTransform))]
public class UIComponentAnimator : MonoBehaviour {

	public enum AnimType{
		SlideDown = 0,
		SlideUp = 1,
		SlideRight = 2,
		SlideLeft = 3,
		Continuous = 4
	};

	public enum ContinuousAnimType{
		RotateLeft = 0,
		RotateRight = 1,
		IntervalShake = 2,
		SinScale = 3,
		SinMove = 4
	};
	
	/// <summary>
	/// The values are duration multipliers. Halved by animSpeedFactor they give 0.5 s for Fast, 1 s
	/// for Normal and 2 s for Slow slides.
	/// </summary>
	public enum AnimSpeed{
		Normal = 2,
		Fast = 1,
		Slow = 4
	}	
	
	public AnimType animType = AnimType.SlideUp;	
	[HideInInspector]
	[SerializeField]private ContinuousAnimType contAnimType = ContinuousAnimType.RotateLeft;
	public Vector3 defaultPos;
	[HideInInspector]
	[SerializeField]private float ShakeDuration = 1f;
	[HideInInspector]
	[SerializeField]private float ShakeInterval = 1f;
	public float animDelay = 0;
	[HideInInspector]
	[SerializeField]private float ScaleFactor = 1.2f;
	[HideInInspector]
	[SerializeField]private Vector2 MoveValues = new Vector2(0.5f,0f);

	public AnimSpeed animSpeed = AnimSpeed.Normal;
	
	RectTransform rt ;
	Vector3 offScreenPos;

	/// <summary>
	/// Continuous mode never clears this, so its animation restarts on every enable. The first
	/// enable of a slide type is left to Start.
	/// </summary>
	bool isFirst = true;

	/// <summary>
	/// Multiplies the shake angle. The value 1 means ready to start a new shake, and it decays
	/// toward 0 during a shake.
	/// </summary>
	float shakeDamper = 0;

	const float animSpeedFactor = 2f;


	void OnEnable () 
	{	
		// The first enable comes before Start, when rt and offScreenPos are not yet set.
		if(!isFirst)
		{		
			ExecuteAnimExit(()=>{						
				ExecuteAnimEnter();
				isFirst = false;
			},0f);				
		}

		if(animType == AnimType.Continuous)
		{
			if(isFirst)
				ExecuteContinuousAnim();
		}
	}

	void OnDisable()
	{
		LeanTween.cancel(gameObject);
		if(animType!= AnimType.Continuous)
		{
			if(rt!= null)
			{
				rt.transform.localPosition = offScreenPos;
			}
		}
	}

	void Start () 
	{
		
		rt = ((RectTransform)transform);
		
		// Continuous mode is not given an off-screen position or a slide; its animation starts
		// from OnEnable.
		if(animType!= AnimType.Continuous)
		{
			DecideOffScreenPos();
			
			ExecuteAnimExit(()=>{				
				
				ExecuteAnimEnter();
				isFirst = false;
			},0f);	
		}		
	}
	
	void ExecuteContinuousAnim()
	{
		shakeDamper = 1f;
		if(animDelay != 0)
		{
			// A dummy value tween serves as an unscaled delay timer, so the delay still runs when
			// the game is paused.
			LeanTween.value(gameObject,0f,1f,animDelay).setOnComplete(()=>{
				StartCoroutine(ContinuousAnimUpdate());
			}).setIgnoreTimeScale(true);
		}
		else
		{
			StartCoroutine(ContinuousAnimUpdate());
		}
	}
	
	void DecideOffScreenPos()
	{
		switch(animType)
		{
		case AnimType.SlideDown:
			// Screen.height / 2 is integer division. For example, a height of 1920 places the
			// start point at y 1160, above the visible area.
			offScreenPos = new Vector3(defaultPos.x,Screen.height/2 + 200,defaultPos.z);
			break;
		case AnimType.SlideUp:
			offScreenPos = new Vector3(defaultPos.x,-200,defaultPos.z);
			break;
		case AnimType.SlideRight:
			// It starts 600 units to the left, so the object enters moving right. SlideLeft
			// mirrors this.
			offScreenPos = new Vector3(defaultPos.x - 600f,defaultPos.y,defaultPos.z);
			break;
		case AnimType.SlideLeft:
			offScreenPos = new Vector3(defaultPos.x + 600f,defaultPos.y,defaultPos.z);
			break;
		}
	}
	
	void ExecuteAnimEnter()
	{
		ResetOutOfScreen();		
		LeanTween.cancel(gameObject);
		LeanTween.cancel(rt);
		if(animDelay != 0)
		{
			LeanTween.value(gameObject,0f,1f,animDelay).setOnComplete(()=>{
				// The slide ignores the time scale, so menus still animate while gameplay is
				// paused.
				LeanTween.move(rt,defaultPos,(int)animSpeed/animSpeedFactor).setEase(LeanTweenType.easeOutQuad).setIgnoreTimeScale(true);
			}).setIgnoreTimeScale(true);
		}
		else
		{
			LeanTween.move(rt,defaultPos,(int)animSpeed/animSpeedFactor).setEase(LeanTweenType.easeOutQuad).setIgnoreTimeScale(true);
		}
	}
	
	public void ExecuteAnimExit(System.Action callback,float animTime=0.3f)
	{
		if(animType!= AnimType.Continuous)
		{			
			LeanTween.cancel(gameObject);
			LeanTween.cancel(rt);
			// The callback runs when the slide-out finishes. Continuous mode never calls it.
			LeanTween.move(rt,offScreenPos,animTime).setEase(LeanTweenType.easeInQuad).setIgnoreTimeScale(true).setOnComplete(callback);
		}
	}
	
	void ResetOutOfScreen()
	{
		LeanTween.move(rt,offScreenPos,0).setIgnoreTimeScale(true);
	}
	
	IEnumerator ContinuousAnimUpdate()
	{

		while(true)
		{
			switch(contAnimType)
			{
			case ContinuousAnimType.RotateLeft:
				// Rotates at 100 degrees per second of scaled time, so it stops while the time
				// scale is 0.
				transform.Rotate(0f,0f,(100* Time.deltaTime));
				yield return null;
				break;
			case ContinuousAnimType.RotateRight:
				transform.Rotate(0f,0f,(-100* Time.deltaTime));
				yield return null;
				break;
			case ContinuousAnimType.IntervalShake:				
				// The raw swing reaches about ±28.6 degrees, is clamped to ±15, and is then scaled
				// by the damper.
				float AngleAmount = Mathf.Cos(Time.time * 40f) * 180f / Mathf.PI * 0.5f; 
				AngleAmount = Mathf.Clamp(AngleAmount, -15, 15)*shakeDamper;				
				// Lowering the damper at once to 0.99 stops this block from starting a new cycle
				// every frame. The damper falls to 0 over ShakeDuration, then a timer of
				// ShakeInterval resets it to 1 to start the next shake.
				if(shakeDamper == 1)
				{
					shakeDamper = 0.99f;					
					LeanTween.value(gameObject,0.99f,0f,ShakeDuration).setOnUpdate(
						(float val)=>{
							shakeDamper = val;							
					}).setOnComplete(()=>{						
						LeanTween.value(gameObject,1f,0f,ShakeInterval).setOnComplete(()=>{
							shakeDamper = 1f;						
						});						
					});
				}
				transform.localRotation = Quaternion.Euler(0f, 0f, AngleAmount);
				yield return null;
				break;
			case ContinuousAnimType.SinScale:
				// Scale stays between 1 and ScaleFactor. At Normal speed this is |sin(3t)|, which
				// repeats about every 1.05 s.
				float sinVal = Mathf.Sin(Time.time*6f* (1f/(int)animSpeed));
				sinVal = Mathf.Abs(sinVal) * (ScaleFactor - 1);
				transform.localScale = new Vector3(1+sinVal,1+sinVal,1+sinVal);
				yield return null;
				break;
			case ContinuousAnimType.SinMove:			
				if(rt!=null)
				{
					float sinTime = Mathf.Sin(Time.time*6f* (1f/(int)animSpeed));
					// The offset is always non-negative, so the object bobs from defaultPos toward
					// defaultPos + MoveValues and back.
					Vector3 setVal = Mathf.Abs(sinTime) * MoveValues;					
					rt.anchoredPosition = new Vector3(defaultPos.x + setVal.x,defaultPos.y + setVal.y);
				}
				yield return null;
				break;
			}
		}
	}

}
