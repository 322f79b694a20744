/*
 * Settings menu that loads music, sound-effect, sensitivity, mute and invert-Y values from
 * PlayerPrefs into its controls on every enable, and applies the volumes and mute to the master
 * AudioMixer. SaveSettings writes the control values back to PlayerPrefs and then raises
 * settingsChanged. The mixer is taken from the AudioManager in Awake, so that instance must exist
 * before this menu wakes.
 */
using UnityEngine;
using UnityEngine.UI;
using static Tags;
using UnityEngine.Audio;

public class UISettings : MonoBehaviour {
    public Slider musicControl;
    public Slider soundEffectControl;
    public Slider SensitivitySlider;

    public Toggle muteToggle;
    public Toggle invertYToggle;

    AudioMixer masterMixer;

    /// <summary>
    /// A static event, so handlers stay attached across menu instances until they are removed.
    /// </summary>
    public static event System.Action settingsChanged;

    private void Awake() {
        masterMixer = VELTEREL_WB_Singleton<AudioManager>.Instance.masterMixer;
    }

    private void OnEnable() {
        InitSensitivity();
        InitInvertToggle();

        InitSound();
    }

    void InitInvertToggle() {
        // Stored as 1 or 0; any value other than 1 reads as off.
        int tog = PlayerPrefs.GetInt("InvertY", 0);

        if(tog == 1) {
            invertYToggle.isOn = true;
        }
        else {
            invertYToggle.isOn = false;
        }
    }

    void InitSensitivity() {
        SensitivitySlider.value = PlayerPrefs.GetFloat("ControlSensitivity", 1f);
    }

    void InitSound() {
        float savedMusicVol; float savedSFXVol; int muteToggle;

        // Both volumes default to 0 when nothing has been saved.
        savedMusicVol = PlayerPrefs.GetFloat("MusicVolume", 0f);
        savedSFXVol = PlayerPrefs.GetFloat("SFXVolume", 0f);
        muteToggle = PlayerPrefs.GetInt("MuteToggle", 0);

        musicControl.value = savedMusicVol;
        soundEffectControl.value = savedSFXVol;

        // Applies the volumes directly, since setting a slider to the value it already holds does
        // not raise its change event.
        SetMusicVolume(savedMusicVol);
        SetSoundEffectsVolume(savedSFXVol);

        this.muteToggle.isOn = (muteToggle == 1) ? true : false;
        // Mute sets masterVol to -80 when on and 0 when off, the same mapping SetSoundOnOff uses.
        masterMixer.SetFloat("masterVol", (muteToggle == 1) ? -80 : 0);
    }

    public void SetMusicVolume(float vol) {
        // Exactly -40 is sent to the mixer as -80; every other value passes through unchanged, so
        // -20 stays -20.
        if (vol == -40) {
            masterMixer.SetFloat("musicVol", -80);
        }
        else {
            masterMixer.SetFloat("musicVol", vol);
        }
    }

    public void SetSoundEffectsVolume(float vol) {
        if (vol == -40) {
            masterMixer.SetFloat("sfxVol", -80);
        }
        else {
            masterMixer.SetFloat("sfxVol", vol);
        }
    }

    /// <summary>
    /// The toggle being on means muted. Saving at once keeps the mute state even if the menu is
    /// never closed through CloseMenu.
    /// </summary>
    public void SetSoundOnOff(Toggle tg) {
        if (tg.isOn) {
            masterMixer.SetFloat("masterVol", -80);
        }
        else {
            masterMixer.SetFloat("masterVol", 0);
        }

        SaveSettings();
    }

    public void CloseMenu() {
        SaveSettings();
        VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(gameObject);
    }

    //save settings info
    public void SaveSettings() {
        // Slider changes reach PlayerPrefs only here, which runs on a mute toggle or on CloseMenu.
        PlayerPrefs.SetFloat("MusicVolume", musicControl.value);
        PlayerPrefs.SetFloat("SFXVolume", soundEffectControl.value);
        PlayerPrefs.SetFloat("ControlSensitivity", SensitivitySlider.value);

        PlayerPrefs.SetInt("MuteToggle", (muteToggle.isOn) ? 1 : 0);
        PlayerPrefs.SetInt("InvertY", (invertYToggle.isOn)?1:0);

        // Writes the prefs to disk now instead of waiting for the application to quit.
        PlayerPrefs.Save();

        if(settingsChanged != null) {
            settingsChanged();
        }
    }

    public void OpenCredits() {
        VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(GameTags.UI, "UI_Credits");
    }
}
