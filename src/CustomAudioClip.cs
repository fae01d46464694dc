/*
 * Picks one clip from a set and plays it with a random volume, pitch and start delay. It can play
 * the clip as an audio source's own clip, as a one-shot on that source, or at a world position
 * with no source. The public entry points choose the index and mode and hand off to the private
 * Play. That method stores the source for the parameterless Play and passes this object to
 * AudioManager when the delay is positive.
 */
using System;
using UnityEngine;

[Serializable]
public class CustomAudioClip
{
    public AudioClip[] audioClips;
    public bool playOnAwake;
    public bool sound3D = true;
    public float startDelayMin;

    public float startDelayMax;
    private bool initialized;
    private AudioSource audio;
    public float volumeMin = 1f;
    public float volumeMax = 1f;
    public float pitchMin = 1f;
    public float pitchMax = 1f;

    public void Play()
    {
        if (audio && audio.clip && audio.enabled)
        {
            audio.Play();
            Debug.Log("Play: " + audio.clip.name + " / " + audio.clip.length);
        }
    }

    private void OneShot(AudioClip clip)
    {
        if (audio && clip && audio.enabled)
        {
            audio.PlayOneShot(clip);
            Debug.Log("OneShot: " + clip.name);
        }
    }

    private void Play(AudioSource audio_source, int index, AudioClipPlayType type, Vector3 position)
    {
        audio = audio_source;

        // Point playback needs no enabled source; the other modes do nothing without one.
        if ((audio && audio.enabled) || type == AudioClipPlayType.ClipAtPoint)
        {
            if (!initialized)
                Init(audio);
            AudioClip clip = null;
            if (audioClips.Length > 0)
            {
                clip = audioClips[index];
            }
            else if (audio)
            {
                // With no clips listed the source's own clip is used; without a source nothing plays.
                clip = audio.clip;
            }
            if (clip)
            {
                // Only Default replaces the source's clip; OneShot leaves it in place and plays
                // the chosen clip over it.
                if (type == AudioClipPlayType.Default)
                {
                    audio.clip = clip;
                }
                // Each range is drawn from uniformly; e.g. volumeMin 0.8 and volumeMax 1 give any
                // volume between them.
                float volume = UnityEngine.Random.Range(volumeMin, volumeMax);
                float pitch = UnityEngine.Random.Range(pitchMin, pitchMax);
                float delay = UnityEngine.Random.Range(startDelayMin, startDelayMax);
                if (audio && type != AudioClipPlayType.ClipAtPoint)
                {
                    audio.volume = volume;
                    audio.pitch = pitch;
                }
                // Point mode applies only the drawn volume. Default mode plays at once when
                // playOnAwake is set or the drawn delay is about zero; a positive delay hands the
                // object to AudioManager.
                if (type == AudioClipPlayType.ClipAtPoint)
                {
                    AudioSource.PlayClipAtPoint(clip, position, volume);
                    Debug.Log("PlayClipAtPoint: " + clip.name);
                }
                else if (type == AudioClipPlayType.OneShot)
                {
                    OneShot(clip);
                }
                else if (playOnAwake || (delay <= Mathf.Epsilon))
                {
                    Play();
                }
                else if (delay > 0f)
                {
                    AudioManager.AddDelayed(this, delay);
                }
            }
        }
    }

    public void PlayRandom(AudioSource audio_source)
    {
        // The integer Range excludes its upper bound, so indices run from 0 to Length - 1.
        Play(audio_source, UnityEngine.Random.Range(0, audioClips.Length), AudioClipPlayType.Default, Vector3.zero);
    }

    public void PlayIndex(AudioSource audio_source, int idx)
    {
        // Out-of-range indices clamp to the ends; e.g. 7 with three clips plays index 2.
        Play(audio_source, Mathf.Clamp(idx, 0, audioClips.Length - 1), AudioClipPlayType.Default, Vector3.zero);
    }

    public void PlayOneShot(AudioSource audio_source)
    {
        Play(audio_source, UnityEngine.Random.Range(0, audioClips.Length), AudioClipPlayType.OneShot, Vector3.zero);
    }

    public void PlayClipAtPoint(Vector3 position)
    {
        Play(null, UnityEngine.Random.Range(0, audioClips.Length), AudioClipPlayType.ClipAtPoint, position);
    }

    public void Init(AudioSource audio_source)
    {
        audio = audio_source;
        initialized = true;
    }
}
