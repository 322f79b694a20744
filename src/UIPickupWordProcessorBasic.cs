/*
 * Shows saved progress on the current pickup word, refreshed each time the object is enabled. The
 * first lastPickedLetterIndex + 1 letters are shown in lime, and the optional reward text and fill
 * image show the word's reward and the fraction picked. For example, with index 1 in a four-letter
 * word, two letters are lit and the fill is 0.5.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPickupWordProcessorBasic : MonoBehaviour {
    public Text WordText;
    public Text RewardAmtText;
    public Image RewardFillImage;

    string currPickupWord;

    private void OnEnable() {
        ProcessWord();
    }

    void ProcessWord() {
        PickupWordsData pwd = VELTEREL_WB_Singleton<GameDataManager>.Instance.GetPickupWordsData();

        currPickupWord = VELTEREL_WB_Singleton<GameManager>.Instance.GetCurrentPickupWord();
        WordText.text = GetFormattedText(pwd.lastPickedLetterIndex + 1);

        // Both fields are optional, so a prefab without a reward text or fill image still works.
        if (RewardAmtText != null) {
            RewardAmtText.text = (currPickupWord.Length * GameManager.PickupLetterValue).ToString();
        }

        if (RewardFillImage != null) {
            RewardFillImage.fillAmount = (float)(pwd.lastPickedLetterIndex + 1)/currPickupWord.Length;
        }

    }
    string GetFormattedText(int lettersPicked) {
        if (lettersPicked == 0) {
            return currPickupWord;
        }

        return "<color=lime>" + currPickupWord.Substring(0, lettersPicked) + "</color>" + currPickupWord.Substring(lettersPicked, currPickupWord.Length - (lettersPicked));
    }
}
