/*
 * Holds the sound-effect and music switches: it reads them from PlayerPrefs in Awake, writes them
 * back on each toggle, and swaps the sound icon to match. Awake calls MenuController.Instance when
 * music is on, so that instance must already be set; the toggles also rely on
 * SoundManager.Instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class Settings : MonoBehaviour {

    public static Settings Instance { get; set; }


    [SerializeField]
    private Image soundImage;
    [SerializeField]
    private Sprite muteSprite;
    [SerializeField]
    private Sprite unMuteSprite;


    private bool isSFXEnabled = true;
    private bool isMusicEnabled = true;
    /// <summary>
    /// Records that PlayMusic has been called once, so turning music back on does not start it a
    /// second time.
    /// </summary>
    private bool isMusicPlayed;

    void Awake()
    {
        Instance = this;

        Init();
    }

    private void Init()
    {
        // Missing keys default to 1, so both switches are on at first run.
        if (PlayerPrefs.GetInt("Sound", 1) == 0)
        {
            isSFXEnabled = false;

            soundImage.sprite = muteSprite;
        }
        else
        {
            isSFXEnabled = true;
            soundImage.sprite = unMuteSprite;
        }
        if (PlayerPrefs.GetInt("Music", 1) == 0)
        {
            isMusicEnabled = false;
        }
        else
        {
            isMusicEnabled = true;
            isMusicPlayed = true;
            MenuController.Instance.PlayMusic();  //Play music on menu only.
        }
    }

    public bool IsSFXEnabled()
    {
        return isSFXEnabled;
    }

    public bool IsMusicEnabled()
    {
        return isMusicEnabled;
    }

    public void SFXToggle()
    {
        if (isSFXEnabled)
        {

            isSFXEnabled = false;
            soundImage.sprite = muteSprite;
            // Turning effects off also stops any that are playing now; turning them on starts
            // nothing.
            SoundManager.Instance.StopSFX();
            PlayerPrefs.SetInt("Sound", 0);
        }
        else
        {
            isSFXEnabled = true;
            soundImage.sprite = unMuteSprite;
            PlayerPrefs.SetInt("Sound", 1);
        }
    }

    public void MusicToggle()
    {
        if (isMusicEnabled)
        {

            isMusicEnabled = false;
            PlayerPrefs.SetInt("Music", 0);

            // Music is paused rather than stopped, so ContinueMusic can resume it.
            SoundManager.Instance.PauseMusic();
        }
        else
        {
            PlayerPrefs.SetInt("Music", 1);
            isMusicEnabled = true;
            SoundManager.Instance.ContinueMusic();
            // Play music, only if it wasn't played  
            // We do that so music will be played on menu, not game
            if (!isMusicPlayed)
            {
                isMusicPlayed = true;
                MenuController.Instance.PlayMusic();
            }

        }
    }
}
