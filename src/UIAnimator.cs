/*
 * Drives a UI panel's open and close transitions with LeanTween. In Animate mode it slides or
 * scales a container while tinting a background image; in any other mode it fades the whole
 * CanvasGroup. Awake captures the background colours and hides the group. Start runs a zero-length
 * exit to park the panel closed, then plays the enter animation, and each later OnEnable replays
 * the enter animation. Exits turn interaction off and return through the caller's callback;
 * finishing an enter turns it back on and raises the static animComplete event. Every tween uses
 * unscaled time, so it still runs when Time.timeScale is zero.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class UIAnimator : MonoBehaviour
{

    // events
    public delegate void UIAnimatorEvent(GameObject obj);
    /// <summary>
    /// Raised by AnimComplete with this object when an enter animation finishes; being static, one
    /// subscription hears every UIAnimator.
    /// </summary>
    public static event UIAnimatorEvent animComplete;
    /// <summary>
    /// Raised only by UIElementReturnedBack; UISystem subscribes to it to move its notification
    /// queue on.
    /// </summary>
    public static event Action<GameObject> uiElementReturnedBack;

    public OpenType openType;
    /// <summary>
    /// Animate uses MainUIContainer, focusBG and animType; any other value takes the fade path,
    /// which touches only the CanvasGroup and the fade speeds.
    /// </summary>
    public enum OpenType
    {
        Animate,
        Fade,
    }

    public LeanTweenType smoothingCurveType;
    /// <summary>
    /// Exit tweens use this curve, while enter tweens use smoothingCurveType.
    /// </summary>
    public LeanTweenType exitSmoothingCurve = LeanTweenType.easeInBack;

    [HideInInspector]
    [SerializeField]
    private AnimationType animType;
    /// <summary>
    /// The four From values slide the container between its resting position and offScreenPos;
    /// ScaleSmalToBig scales it between zero and one and also tweens the group alpha.
    /// </summary>
    public enum AnimationType
    {
        FromTop,
        FromLeft,
        FromRight,
        FromBottom,
        ScaleSmalToBig,
    }
    [SerializeField]
    [HideInInspector]
    private RectTransform MainUIContainer;

    CanvasGroup cg;

    [SerializeField]
    [HideInInspector]
    private Image focusBG;

    [HideInInspector]
    [SerializeField]
    private float fadeInSpeed;
    [HideInInspector]
    [SerializeField]
    private float fadeOutSpeed;

    /// <summary>
    /// Duration in seconds of every Animate-mode enter tween; the fade path uses fadeInSpeed
    /// instead.
    /// </summary>
    private float animSpeed = 0.4f;

    /// <summary>
    /// The resting anchored position, read in Start before any tween moves the container; enter
    /// slides return here.
    /// </summary>
    Vector3 defContainerPos;
    /// <summary>
    /// focusBG's colour with alpha 0, the target of exit tints; normalColor keeps the colour read
    /// in Awake for enter tints.
    /// </summary>
    Color zeroAlpha;
    Color normalColor;
    /// <summary>
    /// Not set for ScaleSmalToBig, whose branches never read it.
    /// </summary>
    Vector3 offScreenPos;

    /// <summary>
    /// OnEnable runs before Start on the first enable, so this flag keeps it from starting an enter
    /// animation before Start's exit-then-enter sequence.
    /// </summary>
    bool firstTime = true;

    void Awake()
    {

        cg = GetComponent<CanvasGroup>();

        switch (openType)
        {
            case OpenType.Animate:
                // Read here, before Start turns focusBG transparent, so enter tweens can restore
                // the inspector colour.
                normalColor = focusBG.color;
                zeroAlpha = new Color(focusBG.color.r, focusBG.color.g, focusBG.color.b, 0);
                break;
            default:
                // Falls back to 0.1 seconds for the fade-out; fadeInSpeed gets no such fallback.
                if (fadeOutSpeed == 0) fadeOutSpeed = 0.1f;
                break;
        }

        // Hidden from the start; Animate mode sets alpha back to 1 only once the container has
        // been snapped offscreen.
        cg.alpha = 0;
    }

    // Use this for initialization
    void Start()
    {

        switch (openType)
        {
            case OpenType.Animate:

                // Must be read before DecideOffScreenPos, which derives every slide position from
                // it.
                defContainerPos = MainUIContainer.anchoredPosition;
                DecideOffScreenPos();

                // Zero duration and delay snap the container to its closed state; the callback
                // then shows the group, forces the background transparent and starts the enter
                // animation.
                ExecuteExitAnim(() =>
                {
                    cg.alpha = 1;
                    focusBG.color = zeroAlpha;
                    // Cleared before the enter call, so every later OnEnable replays the enter
                    // animation.
                    firstTime = false;
                    ExecuteEnterAnim();
                }, 0, 0);

                break;

            default:

                // On the fade path the speed argument is ignored, so this first exit lasts
                // fadeOutSpeed; alpha is already 0 from Awake, so it tweens 0 to 0.
                ExecuteExitAnim(() =>
                {
                    firstTime = false;
                    ExecuteEnterAnim();
                }, 0, 0);

                break;
        }


    }

    private void OnEnable()
    {
        if (!firstTime)
        {
            ExecuteEnterAnim();
        }
    }

    void DecideOffScreenPos()
    {

        switch (animType)
        {
            case AnimationType.FromTop:
                // Screen.height / 2 is integer division: on a 1080-pixel-high screen y becomes 540
                // + 200 = 740. FromBottom uses a fixed y of -200, and FromLeft or FromRight shift
                // x by 600.
                offScreenPos = new Vector3(defContainerPos.x, Screen.height / 2 + 200, defContainerPos.z);
                break;
            case AnimationType.FromBottom:
                offScreenPos = new Vector3(defContainerPos.x, -200, defContainerPos.z);
                break;
            case AnimationType.FromLeft:
                offScreenPos = new Vector3(defContainerPos.x - 600, defContainerPos.y, defContainerPos.z);
                break;
            case AnimationType.FromRight:
                offScreenPos = new Vector3(defContainerPos.x + 600, defContainerPos.y, defContainerPos.z);
                break;
        }
    }

    
    /// <summary>
    /// Turns interaction off at once and runs callBack when the move, scale or fade tween ends.
    /// Interaction comes back only through AnimComplete after an enter. The speed argument applies
    /// to Animate mode only.
    /// </summary>
    public void ExecuteExitAnim(Action callBack, float speed = 0.35f, float delay = 0)
    {

        cg.interactable = false;

        switch (openType)
        {

            case OpenType.Animate:

                if (animType == AnimationType.FromBottom || animType == AnimationType.FromLeft || animType == AnimationType.FromRight || animType == AnimationType.FromTop)
                {
                    // Only the move tween carries the callback; the colour tween runs alongside it
                    // for the same duration.
                    LeanTween.move(MainUIContainer, offScreenPos, speed).setOnComplete(callBack).setEase(exitSmoothingCurve).setIgnoreTimeScale(true);

                    LeanTween.color(focusBG.rectTransform, zeroAlpha, speed).setEase(exitSmoothingCurve).setIgnoreTimeScale(true);
                }
                else if (animType == AnimationType.ScaleSmalToBig)
                {

                    LeanTween.scale(MainUIContainer, Vector3.zero, speed).setOnComplete(callBack).setEase(exitSmoothingCurve).setIgnoreTimeScale(true);

                    LeanTween.color(focusBG.rectTransform, zeroAlpha, speed).setEase(exitSmoothingCurve).setIgnoreTimeScale(true);

                    // Scale exits also fade the group alpha from its current value to 0.
                    LeanTween.value(gameObject, (float val) =>
                    {
                        cg.alpha = val;
                    }, cg.alpha, 0, speed).setEase(exitSmoothingCurve).setIgnoreTimeScale(true);
                }

                break;

            default:

                LeanTween.value(gameObject, (float val) =>
                {
                    cg.alpha = val;
                }, cg.alpha, 0, fadeOutSpeed).setOnComplete(callBack).setEase(exitSmoothingCurve).setIgnoreTimeScale(true);
                break;


        }

    }

    /// <summary>
    /// Tweens back toward the resting position or unit scale, the inspector colour and alpha 1; the
    /// one tween that carries AnimComplete decides when interaction returns.
    /// </summary>
    void ExecuteEnterAnim()
    {

        switch (openType)
        {
            case OpenType.Animate:

                if (animType != AnimationType.ScaleSmalToBig)
                {
                    LeanTween.color(focusBG.rectTransform, normalColor, animSpeed).setEase(smoothingCurveType).setIgnoreTimeScale(true);

                    // For the slide types, the move tween triggers AnimComplete.
                    LeanTween.move(MainUIContainer, defContainerPos, animSpeed).setEase(smoothingCurveType).setIgnoreTimeScale(true).setOnComplete(AnimComplete);
                }

                if (animType == AnimationType.ScaleSmalToBig)
                {
                    // For the scale type, the alpha tween rather than the scale tween triggers
                    // AnimComplete; it starts from the group's current alpha.
                    LeanTween.value(gameObject, (float val) =>
                    {
                        cg.alpha = val;
                    }, cg.alpha, 1, animSpeed).setEase(smoothingCurveType).setIgnoreTimeScale(true).setOnComplete(AnimComplete);

                    LeanTween.color(focusBG.rectTransform, normalColor, animSpeed).setEase(smoothingCurveType).setIgnoreTimeScale(true);

                    LeanTween.scale(MainUIContainer, Vector3.one, animSpeed).setEase(smoothingCurveType).setIgnoreTimeScale(true);
                }


                break;

            default:

                // The fade path tweens alpha to 1 over fadeInSpeed and completes through
                // AnimComplete.
                LeanTween.value(gameObject, (float val) =>
                {
                    cg.alpha = val;
                }, cg.alpha, 1, fadeInSpeed).setEase(smoothingCurveType).setIgnoreTimeScale(true).setOnComplete(AnimComplete);

                break;
        }


    }

    /// <summary>
    /// Public hook that raises uiElementReturnedBack with this object; nothing in this class calls
    /// it.
    /// </summary>
    public void UIElementReturnedBack()
    {
        if (uiElementReturnedBack != null)
        {
            uiElementReturnedBack(gameObject);
        }
    }

    void AnimComplete()
    {
        // Restores the interaction that ExecuteExitAnim turned off.
        cg.interactable = true;

        if (animComplete != null)
        {
            animComplete(gameObject);
        }
    }
}
