/*
 * Points the canvas at the camera passed to Inititalize and fills the score text with the saved
 * high score.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIScreenshot : MonoBehaviour {
    public Canvas canvas;
    public Text scoreText;
    
    public void Inititalize(Camera renderCam) {
        canvas.worldCamera = renderCam;

        scoreText.text = VELTEREL_WB_Singleton<GameDataManager>.Instance.GetHighscore().ToString();
    }
}
