/*
 * Each time the object is enabled, plays a named clip through the audio manager after startDelay
 * seconds, so a pooled object replays its sound on every reuse.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioHelper : MonoBehaviour {

    public string audioClipName;
    public float startDelay;
    public float volume                 = 1f;

    void OnEnable()
    {
        StartCoroutine(PlayAudioClip());
    }

    IEnumerator PlayAudioClip()
    {
        yield return new WaitForSeconds(startDelay);

        VELTEREL_WB_Singleton<AudioManager>.Instance.PlayAudioClip(audioClipName, volume);
    }

}
