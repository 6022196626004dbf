/*
 * Controls game audio through the GameManager's AudioSource: looping background music, its volume,
 * and short clips spawned under an "Audios" holder object. The sound setting saved in PlayerPrefs
 * decides whether music plays and whether FairyGUI stage sound is at full volume or muted.
 * StopAudio and PlayAudio pause and resume the music together with the last spawned clip.
 * OnPlayClip spawns clips only while music is playing, so a paused track also silences new clips.
 * GameManager.audioSource must be assigned before any method here runs.
 */
using UnityEngine;
using FairyGUI;
public class AudioSourceManager
{
    Transform parent;

    GameManager _gameManager;


    /// <summary>
    /// Last source made by OnPlayClip; each call replaces it, and once its object is destroyed at
    /// clip end, Unity's null comparison treats it as null, so StopAudio and PlayAudio skip it.
    /// </summary>
    AudioSource audioSourceClip;


    public AudioSourceManager(GameManager gameManager)
    {
        _gameManager = gameManager;

        parent = new GameObject("Audios").transform;

    }

    #region  音频的控制
    public void ReadAudioState()
    {
        // Only a stored 1 means on; a key that was never saved reads as 0 and pauses audio.
        if (PlayerPrefs.GetInt(DataEvents.Data_audio_state) == 1)
        {
            PlayAudio();
        }
        else
        {
            StopAudio();
        }
    }


    public void ChangeVolume(int value)
    {
        // Maps a 0-100 value to the 0-1 range, e.g. 40 gives 0.4; dividing by 100.0f keeps the
        // fraction that integer division would drop.
        _gameManager.audioSource.volume = value / 100.0f;
    }

    public void ChangeBGM(int index)
    {
        // Guards only against an empty array; index must still be within AudioClips.
        if (_gameManager.AudioClips.Length > 0)
        {
            _gameManager.audioSource.clip = _gameManager.AudioClips[index];
            _gameManager.audioSource.loop = true;
            // Plays only while the sound setting is on; otherwise the clip waits for PlayAudio.
            if (PlayerPrefs.GetInt(DataEvents.Data_audio_state) == 1)
            {
                _gameManager.audioSource.Play();
            }
        }
    }

    // 是否关闭
    public void StopAudio()
    {
        // Pausing rather than stopping lets PlayAudio resume the track where it left off.
        if (_gameManager.audioSource.isPlaying)
        {
            _gameManager.audioSource.Pause();

            if (audioSourceClip != null)
            {
                audioSourceClip.Pause();
            }
        }

        // Muted even when nothing was playing, so UI sounds stay silent while the setting is off.
        Stage.inst.soundVolume = 0f;
    }

    public void PlayAudio()
    {
        if (!_gameManager.audioSource.isPlaying)
        {
            _gameManager.audioSource.Play();

            if (audioSourceClip != null)
            {
                audioSourceClip.Play();
            }
        }

        Stage.inst.soundVolume = 1f;
    }
    #endregion
    public void OnPlayClip(string clipPath,float volume)
    {
        // A playing track doubles as the sound-on flag here; while it is paused, clip requests are
        // dropped.
        if (_gameManager.audioSource.isPlaying)
        {
            GameObject audioObj = new GameObject();
            audioSourceClip = audioObj.AddComponent<AudioSource>();

            audioSourceClip.volume = volume;

            audioSourceClip.clip = Resources.Load<AudioClip>(clipPath);

            audioSourceClip.Play();

            audioObj.transform.SetParent(parent);

            // The object removes itself after the clip's length in seconds; clipPath must load a
            // clip from Resources, since its length is read here.
            GameObject.Destroy(audioObj, audioSourceClip.clip.length);
        }
    }
}
