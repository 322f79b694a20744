/*
 * Spins the wheel about its local X axis each frame once the game has started, at 800 degrees per
 * second times dir, EnvironmentGenerator's gameSpeed and a multiplier that the tutorial status
 * sets to 0 while active and 1 otherwise. ResetToDefaults stops the spin and sets the multiplier
 * back to 1.
 */
using UnityEngine;



// This script is to rotate vehicle wheels

public class VehicleWheels : MonoBehaviour, IResetToDefaults
{



    public bool canRotate;

    Rigidbody rb;

    public int dir = 1;

    private float extraOperationMult = 1f;


    void Awake()
    {

        rb = GetComponent<Rigidbody>();

    }



    void OnEnable()

    {

        GameManager.onGameStart += GameManager_onGameStart;
        UITutorial.onTutorialStatus += UITutorial_onTutorialStatus;

    }



    void OnDisable()

    {

        GameManager.onGameStart -= GameManager_onGameStart;
        UITutorial.onTutorialStatus -= UITutorial_onTutorialStatus;

    }


    private void UITutorial_onTutorialStatus(bool status)
    {
        if (status)
        {
            // A true status stops the wheels without clearing canRotate, so they resume when it
            // turns false.
            extraOperationMult = 0f;
        }
        else
        {
            extraOperationMult = 1f;
        }
    }

    private void GameManager_onGameStart()

    {

        canRotate = true;

    }



    void Update()

    {

        if (canRotate)

        {

            RotateWheels();

        }

    }



    void RotateWheels()

    {

        // For example, dir -1 and gameSpeed 1.5 give -1200 degrees per second.
        transform.Rotate(dir * 800 * Time.deltaTime * VELTEREL_WB_Singleton<EnvironmentGenerator>.Instance.gameSpeed * extraOperationMult, 0, 0);

    }



    public void ResetToDefaults()

    {

        canRotate = false;
        extraOperationMult = 1f;

    }

}
