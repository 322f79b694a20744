/*
 * Positions the main camera for each game phase and moves it forward with the player during a run.
 * Event handlers are subscribed in OnEnable and removed in OnDisable. They tween position,
 * rotation and field of view on game start and end, on level load, and when a character enters or
 * exits; each of these except level load first cancels every tween on this object so the tweens
 * don't fight. LateUpdate then advances z, either by the player's per-frame step or, in boost
 * mode, by easing toward a fixed gap behind the player.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    /// <summary>
    /// Static so the player can set it: PlayerController.Initialize assigns its transform, and
    /// ResetToDefaults sets it back to null, which makes LateUpdate return at once.
    /// </summary>
    public static Transform target;

    /// <summary>
    /// Gap kept behind the player only while boosting; for a player at z 100, the camera eases
    /// toward z 91.5.
    /// </summary>
    private float minDistanceFromPlayer                 = 8.5f;
    private float wantedRotationAngle;
    private float currentRotationAngle;
    private float rotationDamping                       = 3.0f;

    private Vector3 defCamPos                           = new Vector3(6.25f, 6f, -6.25f);
    private Vector3 defCamEuler                         = new Vector3(25, -45f, 0);

    private Vector3 targetPos;
    private GameManager gm;

    private const float defHeight                       = 13f;

    private Vector3 gameStartCamPos                     = new Vector3(1.9f, 7f, -10f);
    private Vector3 gameEndCamPos                       = new Vector3(9f, 8.5f, 0);

    private Vector3 gameSartCamEuler                    = new Vector3(25, -10f, 0);
    private Vector3 gameEndCamEuler                     = new Vector3(25, -57.5f, 0);
    /// <summary>
    /// Added to the camera's current z at game end, because the run has carried the camera forward
    /// and the end pose fixes only x and y.
    /// </summary>
    private float gameEndZAdd                           = 2.7f;

    EnvironmentGenerator envGen;
    bool isBoostLerp                                    = false;

    private float defCamFOV                             = 40f;
    private float gameEndCamFOV                         = 65f;

    /// <summary>
    /// Set to 0 while the tutorial is shown and 1 otherwise, which freezes the forward step the
    /// same way PlayerController's own multiplier freezes the player.
    /// </summary>
    private float extraOperationMult                    = 1f;

    private float characterMenuFOV                      = 32f;

	void Awake ()
	{
        // Starts in the game-start pose; after the main level loads, LevelLoader_afterLevelLoad
        // snaps it to the default pose instead.
        transform.position                              = gameStartCamPos;
        transform.localEulerAngles                      = gameSartCamEuler;
        envGen                                          = VELTEREL_WB_Singleton<EnvironmentGenerator>.Instance;
        gm                                              = VELTEREL_WB_Singleton<GameManager>.Instance;
        extraOperationMult                              = 1f;
    }

    void OnEnable()
    {
        GameManager.onGameStart                         += GameManager_onGameStart;
        GameManager.onGameEnd                           += GameManager_onGameEnd;
        EnvironmentGenerator.onBoostStart               += EnvironmentGenerator_onBoostStart;
        EnvironmentGenerator.onBoostEnded               += EnvironmentGenerator_onBoostEnded;
        UITutorial.onTutorialStatus                     += UITutorial_onTutorialStatus;
        LevelLoader.afterLevelLoad                      += LevelLoader_afterLevelLoad;
        EnvironmentGenerator.onCharacterEnterExit       += EnvironmentGenerator_onCharacterEnterExit;
    }
    
    void OnDisable()
    {
        GameManager.onGameStart                         -= GameManager_onGameStart;
        GameManager.onGameEnd                           -= GameManager_onGameEnd;
        EnvironmentGenerator.onBoostStart               -= EnvironmentGenerator_onBoostStart;
        EnvironmentGenerator.onBoostEnded               -= EnvironmentGenerator_onBoostEnded;
        UITutorial.onTutorialStatus                     -= UITutorial_onTutorialStatus;
        LevelLoader.afterLevelLoad                      -= LevelLoader_afterLevelLoad;
        EnvironmentGenerator.onCharacterEnterExit       -= EnvironmentGenerator_onCharacterEnterExit;
    }

    void EnvironmentGenerator_onCharacterEnterExit (bool isEnter)
    {
        LeanTween.cancel(gameObject);

        if(isEnter)
        {
            LeanTween.value(gameObject, val => 
                {
                    Camera.main.fieldOfView             = val;
                }, Camera.main.fieldOfView, characterMenuFOV, 0.5f).setEase(LeanTweenType.easeOutCubic);
        }
        else
        {
            LeanTween.value(gameObject, val => 
                {
                    Camera.main.fieldOfView             = val;
                }, Camera.main.fieldOfView, defCamFOV, 0.5f).setEase(LeanTweenType.easeOutCubic);
        }
    }

    void LevelLoader_afterLevelLoad (string levelName)
    {
        // Only a level whose name equals the MainLevel enum's text resets the pose; other levels
        // leave the camera as it is.
        if(levelName == GameLevels.MainLevel.ToString())
        {
            transform.position                          = defCamPos;
            transform.localEulerAngles                  = defCamEuler;
            Camera.main.fieldOfView                     = defCamFOV;
        }
    }

    void GameManager_onGameEnd ()
    {
        LeanTween.cancel(gameObject);
        // Move and rotation wait 0.25 seconds and the field of view waits 0.2 seconds, then each
        // takes 0.25 seconds.
        LeanTween.move(gameObject, new Vector3(gameEndCamPos.x, gameEndCamPos.y, transform.position.z + gameEndZAdd), 0.25f).setDelay(0.25f);
        LeanTween.rotate(gameObject, gameEndCamEuler, 0.25f).setDelay(0.25f);
        LeanTween.value(gameObject, Camera.main.fieldOfView, gameEndCamFOV, 0.25f).setOnUpdate((float val) =>
            {
                Camera.main.fieldOfView                 = val;
            }).setDelay(0.2f);
    }

    void UITutorial_onTutorialStatus (bool status)
    {
        if(status)
            extraOperationMult                          = 0f;
        else
            extraOperationMult                          = 1f;
    }

    void EnvironmentGenerator_onBoostEnded ()
    {
        // A 0-to-1 tween used only as a one-second timer, so easing toward the player continues
        // for a second after the boost ends before frame stepping takes over.
        LeanTween.value(gameObject, 0, 1, 1f).setOnComplete(() => 
            { 
                isBoostLerp = false; 
            });
    }

    void EnvironmentGenerator_onBoostStart ()
    {
        isBoostLerp                                     = true;
    }

    void GameManager_onGameStart ()
    {
        LeanTween.cancel(gameObject);
        // The cancel drops a pending boost-end reset, so a new run starts without catch-up.
        isBoostLerp                                     = false;
        LeanTween.move(gameObject, gameStartCamPos, 0.5f).setEase(LeanTweenType.easeOutQuad);
        LeanTween.rotate(gameObject, gameSartCamEuler, 0.5f).setEase(LeanTweenType.easeOutQuad);
        LeanTween.value(gameObject, Camera.main.fieldOfView, defCamFOV, 0.5f).setOnUpdate((float val) =>
            {
                Camera.main.fieldOfView                 = val;
            });

    }

	void LateUpdate()
	{
        if (target == null)
            return;
		
        // Outside a run, the camera is moved only by the tweens above.
        if(gm.isGameInProgress)
        {
            if(isBoostLerp)
            {
                float _z                                = target.localPosition.z - minDistanceFromPlayer;
                // The lerp factor is 5 times the frame time, so at 60 frames per second about 8
                // percent of the remaining gap closes each frame.
                transform.position                      = new Vector3(transform.position.x, transform.position.y, Mathf.Lerp(transform.position.z, _z, Time.deltaTime * 5f));

            }
            else
            {
                // Matches the player's step, its start ramp included.
                transform.position                      += Vector3.forward * envGen.gameSpeed * Time.deltaTime * extraOperationMult * target.GetComponent<PlayerController>().SpeedMult;
            }
        }
	}
}
