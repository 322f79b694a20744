/*
 * Toggles the master volume between muted and full through an AudioMixer parameter, keeps the
 * choice in PlayerPrefs, and shows the matching on or off icon. CloseMenu hands this menu back to
 * the object pool and then opens the main menu.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;
using System;

public class UISettingsMenu : MonoBehaviour {

    public AudioMixer masterMixer;
    public Image VolumeOn, VolumeOff;

    public void Initialize() {
        RefreshVolumeUI();
    }

    /// <summary>
    /// Toggles the sound on and off. Called by UI button.
    /// </summary>
    public void SetSoundOnOff() {
        // "MuteToggle" is 1 for muted and 0 or missing for unmuted.
        int muted = PlayerPrefs.GetInt("MuteToggle", 0);
        if (muted == 0) {
            // -80 is the mixer level for mute; 0 is full level.
            masterMixer.SetFloat("masterVol", -80);
            muted = 1;
        } else {
            masterMixer.SetFloat("masterVol", 0f);
            muted = 0;
        }

        PlayerPrefs.SetInt("MuteToggle", muted);
        RefreshVolumeUI();
    }

    /// <summary>
    /// Refreshs the volume UI.
    /// </summary>
    private void RefreshVolumeUI() {
        // The icons follow the stored flag and not the mixer, so they show the saved choice.
        int muted = PlayerPrefs.GetInt("MuteToggle", 0);
        if (muted == 1) {
            VolumeOn.enabled = false;
            VolumeOff.enabled = true;
        } else {
            VolumeOn.enabled = true;
            VolumeOff.enabled = false;
        }
    }


    /// <summary>
    /// Closes the menu. Called by UI button.
    /// </summary>
    public void CloseMenu() {
        // The main menu is taken from the pool only in the callback, after this menu has been
        // returned.
        VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(gameObject, new Action(() => {
            GameObject mm = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI, "UI_MainMenu", null);
            mm.GetComponent<UIMainMenu>().Initialize();
        }));
        
    }
}
