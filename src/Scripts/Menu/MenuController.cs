/*
 * Main-menu controller reached through the static Instance. Awake caps the frame rate at 60 and
 * shows the hint balloon only when fewer than 10 hints are stored, with 10 as the default.
 * LoadLevel saves the chosen index under CurrentLevel, then waits 0.7 seconds before loading the
 * Game scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MenuController : MonoBehaviour
{
    [SerializeField] private GameObject mainMenuPanel;
    [SerializeField] private GameObject levelSelectorPanel;
    [SerializeField] private GameObject adOfferPanel;
    [SerializeField] private GameObject balloon;
    public static MenuController Instance { get; set; }

    private void Awake()
    {
        Instance = this;
        // Written on every start, so the first level is always unlocked.
        PlayerPrefs.SetInt("IsUnlocked" + 0, 1);
        Application.targetFrameRate = 60;
        InitHint();
    }

    public void PlayMusic()
    {
        SoundManager.Instance.PlayMusic(3);
    }

    public void ShowHintAd()
    {   
        HintManager.Instance.ShowAd();
    }

    public void InitHint()
    {
        int totalHint = PlayerPrefs.GetInt("TotalHint", 10);
        if (totalHint < 10)
        {
            balloon.SetActive(true);
        }
        else
        {
            balloon.SetActive(false);
        }
    }
    public void SelectLevel()
    {
        mainMenuPanel.SetActive(false);
        levelSelectorPanel.SetActive(true);
    }
    public void LoadLevel(int level)
    {
        
        PlayerPrefs.SetInt("CurrentLevel", level);
        StartCoroutine(LoadFX());

    }

    private IEnumerator LoadFX()
    {
        yield return new WaitForSeconds(0.7f);
        SceneLoader.Instance.Load("Game");
    }


}
