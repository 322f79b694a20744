/*
 * Pooled pop-up for plain messages and yes/no questions. The overloads that take a callback start
 * a coroutine that waits until Confirm or Cancel records an answer, then passes it to the callback
 * and closes. The message-only overload starts no wait, so its buttons just close the pop-up.
 * ResetToDefaults clears the text, flags, callback and icon and restores the default title, so a
 * reused instance carries nothing over.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIPopUpHelper : MonoBehaviour, IResetToDefaults {
    bool isWaitingForAnswer;
    bool isConfirm;

    System.Action<bool> confirmCallback;

    public Text InfoText;
    public Text PopUpTitle;
    public Image OptionalIcon;

    string defaultTitle = "Are You Sure?";

    /// <summary>
    /// Message-only form: no coroutine starts, so Confirm, Ok and Cancel all go straight to
    /// CloseMenu.
    /// </summary>
    public void Initialize(string InfoMessage, string iconID = "") {
        InfoText.text = InfoMessage;

        if(OptionalIcon != null) {
            OptionalIcon.sprite = VELTEREL_WB_Singleton<SpritesManager>.Instance.GetUIIconFor(iconID);
        }
    }

    /// <summary>
    /// onConfirmAction must be non-null, because waitForConfirm calls it without a check.
    /// </summary>
    public void Initialize(string message, System.Action<bool> onConfirmAction) {
        confirmCallback = onConfirmAction;

        InfoText.text = message;

        StartCoroutine(waitForConfirm());
    }

    public void Initialize(string message, string title, System.Action<bool> onConfirmAction) {
        // The title is applied only if the prefab has a PopUpTitle; the shared callback overload
        // then does the rest.
        if(PopUpTitle != null) {
            PopUpTitle.text = title;
        }

        Initialize(message, onConfirmAction);
    }

    public void Initialize(string message, string title, System.Action<bool> onConfirmAction, string iconID) {
        if (PopUpTitle != null) {
            PopUpTitle.text = title;
        }

        if(OptionalIcon != null) {
            OptionalIcon.sprite = VELTEREL_WB_Singleton<SpritesManager>.Instance.GetUIIconFor(iconID);
        }

        Initialize(message, onConfirmAction);
    }

    /// <summary>
    /// isWaitingForAnswer stays true while waiting for an answer; Confirm or Cancel clears it, then the callback
    /// runs and the menu closes.
    /// </summary>
    IEnumerator waitForConfirm() {
        isWaitingForAnswer = true;

        while (isWaitingForAnswer) {
            yield return null;
        }

        // The callback receives the answer before the pop-up is returned to the pool.
        confirmCallback(isConfirm);
        CloseMenu();
    }


    public void Confirm() {
        // While a question is waiting, this only records the answer; the coroutine runs the
        // callback and closes on its next frame.
        if(isWaitingForAnswer) {
            isConfirm = true;
            isWaitingForAnswer = false;
        }
        else {
            isConfirm = true;
            CloseMenu();
        }
    }

    public void Cancel() {
        // Answers false to a waiting question; when no question is waiting, it simply closes.
        if (isWaitingForAnswer) {
            isConfirm = false;
            isWaitingForAnswer = false;
        }
        else {
            isConfirm = true;
            CloseMenu();
        }

    }

    /// <summary>
    /// Same as Confirm, for buttons labelled OK.
    /// </summary>
    public void Ok() {
        Confirm();
    }

    public void CloseMenu() {
        VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(gameObject);
    }

    public void ResetToDefaults() {
        InfoText.text = string.Empty;

        isConfirm = false;
        isWaitingForAnswer = false;

        confirmCallback = null;

        if(PopUpTitle != null) {
            PopUpTitle.text = defaultTitle;
        }

        if(OptionalIcon != null) {
            // Uses the empty sprite rather than leaving the last icon from a previous use.
            OptionalIcon.sprite = VELTEREL_WB_Singleton<SpritesManager>.Instance.GetEmptySprite();
        }
    }
}
