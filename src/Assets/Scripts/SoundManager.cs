/*
 * Plays clips from one list by index: Play puts the clip on the effects source and PlayMusic puts
 * it on the music source, each only when Settings allows it; otherwise the call does nothing.
 * Awake registers the latest instance as Instance, so callers need a scene where one has awoken.
 * Stop, pause and continue act on whatever clip each source holds.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public static SoundManager Instance { get; set; }

    //0 click, 2 win, 3 menu music, 4 game music, 5 star or hint, 6 blink, 7 ten seconds left, 8 pick up a pipe
    [SerializeField] private List<AudioClip> clips;
    [SerializeField] private AudioSource musicSource;
    [SerializeField] private AudioSource sfxSource;

    void Awake()
    {
        Instance = this;
    }

    public void Play(int index)
    {
        if (Settings.Instance.IsSFXEnabled())
        {
            sfxSource.clip = clips[index];
            sfxSource.Play();
        }
    }

    public void PlayMusic(int index)
    {
        if (Settings.Instance.IsMusicEnabled())
        {
            musicSource.clip = clips[index];
            musicSource.Play();
        }
    }

    public void StopSFX()
    {
        sfxSource.Stop();
    }

    public void PauseMusic()
    {
        musicSource.Pause();
    }

    public void ContinueMusic()
    {
        musicSource.UnPause();
    }
}
