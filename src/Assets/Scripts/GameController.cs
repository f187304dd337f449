/*
 * Runs one level: Start shows the level label, builds the level through LevelGenerator from a
 * config chosen by level number, starts a 120-second countdown and loads the hint count.
 * ElapsedTimer reports each second to CheckTimer, which drops stars at 80 and 40 seconds, blinks
 * the star about to go five seconds earlier, and times out at 0. ShowResult saves best stars, and
 * on a win the next unlock, in PlayerPrefs, then animates the result screen. Hints are spent
 * through PipeFactory and mirrored to the saved TotalHint.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameController : MonoBehaviour {

    public static GameController Instance { get; set; }

    public LevelScriptableObject myLevelScriptableObject;

    [SerializeField] private GameObject resultUI;

    private int totalHint;

    [SerializeField] private Text currentLevelText;
    [SerializeField] private Text timeSpentText;
    [SerializeField] private Text hintLeft;
    [SerializeField] private Text currentLevelText_Result;

    [SerializeField] private Transform starHolder;
    [SerializeField] private Transform starHolder_ResultUI;

    [SerializeField] private Transform hintOfferPanel;

    private bool isGameOver;
    private bool isBlinking;

    private int totalStar = 3;

    [SerializeField] private Transform nextButton;
    [SerializeField] private Transform retryButton;

    [SerializeField] private Sprite noStarSprite;


    /// <summary>
    /// Starts at a value the 120-second countdown never reaches, so the first CheckTimer call
    /// passes the duplicate check.
    /// </summary>
    private int lastSecond = 1050;

	// Use this for initialization
	void Start () {
        Instance = this;

        Application.targetFrameRate = 60;

        // The saved level index is zero-based; the label shows it one-based and padded to two
        // digits, e.g. index 4 gives LEVEL 05 and index 9 gives LEVEL 10.
        int currentLevel = PlayerPrefs.GetInt("CurrentLevel", 0) + 1;
        currentLevelText.text = "LEVEL ";
        if(currentLevel < 10)
        {
            currentLevelText.text += "0";
        }
        currentLevelText.text += currentLevel;

        currentLevelText_Result.text = currentLevelText.text;

        Prepare();

        InitHint();

        PlayMusic();
    }

    public void InitTutorial(Solution solution)
    {
        Tutorial.Instance.Init(solution);
    }

    public void PlayMusic()
    {
        SoundManager.Instance.PlayMusic(4);
    }

    public void InitHint()
    {
        // The saved count defaults to 10 for a new player and is capped at 10 to match the /10
        // label.
        this.totalHint = Mathf.Min(PlayerPrefs.GetInt("TotalHint", 10), 10);
        hintLeft.text = totalHint + "/10";
    }

    public void ShowHintOffer()
    {
        // Opening the offer pauses the countdown; ContinueTimer resumes it.
        hintOfferPanel.gameObject.active = true;

        ElapsedTimer.Instance.Pause();
    }

    public void ContinueTimer()
    {
        ElapsedTimer.Instance.UnPause();
    }

    public void Retry()
    {
        SceneLoader.Instance.Load("Game");
    }

    public void ToHome()
    {
        SceneLoader.Instance.Load("Menu");
    }

    public void NextLevel()
    {
        PlayerPrefs.SetInt("CurrentLevel", PlayerPrefs.GetInt("CurrentLevel", 0) + 1);
        SceneLoader.Instance.Load("Game");
    }

    public void ShowResult(string type)
    {
        if(type.Equals("Lose"))
        {
        }
        else
        {
            // A win unlocks the next level; the key uses the zero-based index plus one, the same
            // number Level.SetLevel and Level.Select read.
            PlayerPrefs.SetInt("IsUnlocked" + (PlayerPrefs.GetInt("CurrentLevel", 0) + 1), 1);
            SoundManager.Instance.Play(2);
        }

        ElapsedTimer.Instance.StopTimer();

        // Best stars are kept per level, and a lower result never overwrites a higher saved one.
        int savedStar = PlayerPrefs.GetInt("Level" + PlayerPrefs.GetInt("CurrentLevel", 0) + "TotalStar", 0);

        if(savedStar < totalStar)
        {
            PlayerPrefs.SetInt("Level" + PlayerPrefs.GetInt("CurrentLevel", 0) + "TotalStar", totalStar);
        }

        StartCoroutine(TimeSpentCounter());
        resultUI.active = true;
    }

    IEnumerator TimeSpentCounter()
    {
        // Elapsed seconds out of the 120-second limit; each step waits 1/timeSpent seconds, so the
        // count-up takes about one second overall. With 0 seconds spent the loop body never runs.
        int timeSpent = 120 - ElapsedTimer.Instance.GetTime();
        timeSpentText.text = "0S";
        yield return new WaitForSeconds(0.5f);
        int timer = 0;

        WaitForSeconds wait = new WaitForSeconds(1f / timeSpent);
        while (timer < timeSpent)
        {
            timer++;
            timeSpentText.text = string.Empty;
            // Padding is chosen from the final total, not the running count, so a total of 45
            // shows 01S up to 045S.
            if (timeSpent < 10)
            {
                timeSpentText.text = "00";
            }
            else if (timeSpent < 100)
            {
                timeSpentText.text = "0";
            }
            timeSpentText.text += timer + "S";
            yield return wait;
        }

        // After the count, earned stars appear one by one, half a second apart.
        for (int i = 0; i < totalStar; i++)
        {
            starHolder_ResultUI.GetChild(i).gameObject.active = true;
            SoundManager.Instance.Play(5);
            yield return new WaitForSeconds(0.5f);
        }

    }

    public void SetTimer(int second)
    {
        ElapsedTimer.Instance.SetTimer(second);
    }

    public void TimeOut()
    {
        // Losing on time shows zero stars and hides the next button, moving retry to the center.
        SetStar(0);
        //retry button to center
        nextButton.gameObject.active = false;
        retryButton.localPosition = new Vector3(0f, retryButton.localPosition.y);
        ShowResult("Lose");
    }

    public void SetStar(int totalStar)
    {
        this.totalStar = totalStar;

        // Stars are greyed from the first child onward: SetStar(2) greys child 0, SetStar(1) greys
        // children 0 and 1, so the earned stars are the last children.
        for (int i = 0; i < (3 - totalStar); i++)
        {
            starHolder.GetChild(i).GetComponent<Image>().sprite = noStarSprite;
        }
    }

    public void BlinkStar(int totalStar)
    {
        // Only one blink runs at a time; a request made during a blink is dropped.
        if(isBlinking)
        {
            return;
        }

        isBlinking = true;

        bool playSFX = true;

        if (totalStar == 3)
        {
            playSFX = false;
        }

        // Blinks the star lost next: 1 at 85 seconds picks child 0, greyed at 80; 3 at 5 seconds
        // picks child 2 and blinks silently.
        StartCoroutine(Blink(starHolder.GetChild(totalStar - 1).GetComponent<Image>(), playSFX));
    }

    IEnumerator Blink(Image star, bool playSFX)
    {
        // Blinks for 5 seconds; the toggle interval starts at 0.5 s and shrinks by 0.025 s, then
        // slightly more each toggle as rate turns negative, never going below 0.08 s.
        float timer = 5f;
        float delta = 0.5f;
        float blinkTimer = 0.5f;

        float rate = 0f;

        while (timer > 0)
        {
            if (blinkTimer < 0)
            {
                if(star.enabled)
                {
                    star.enabled = false;

                }
                else
                {
                    star.enabled = true;
                }
                delta -= Mathf.Max(0.025f - rate, 0.01f);
                delta = Mathf.Max(delta, 0.08f);
                blinkTimer = delta;
                rate = rate - 0.0005f;
                
                if(playSFX)
                {
                    SoundManager.Instance.Play(6);
                }

            }

            blinkTimer -= Time.deltaTime;

            timer -= Time.deltaTime;

            // GameOver ends the blink early.
            if (isGameOver)
            {
                break;
            }

            yield return null;
        }

        // The star is left visible afterward, even if the loop stopped while it was hidden.
        star.enabled = true;

        isBlinking = false;
    }

    public void CheckTimer(int second)
    {
        // The timer calls this every frame, so repeats of the same second are ignored.
        if(lastSecond == second)
        {
            return;
        }

        lastSecond = second;

        // Blinks start five seconds before each star loss at 80, 40 and 0; 10 seconds left plays a
        // warning sound.
        if(second == 85)
        {
            BlinkStar(1);
        }
        else if(second == 45)
        {
            BlinkStar(2);
        }
        else if(second == 5)
        {
            BlinkStar(3);
        }
        else if(second == 10)
        {
            SoundManager.Instance.Play(7);
        }

        if(second == 80)
        {
            SetStar(2);
        }
        else if(second == 40)
        {
            SetStar(1);
        }
        else if(second == 0)
        {
            // Reaching 0 runs TimeOut, which shows the lose screen.
            TimeOut();
        }
    }

    public void GameOver()
    {
        isGameOver = true;
        ElapsedTimer.Instance.StopTimer();

        SoundManager.Instance.StopSFX();
    }

    private void Prepare()
    {
        int currentLevelNumber = PlayerPrefs.GetInt("CurrentLevel", 0);
        // Five levels share one config, and levels past the list reuse its last entry, e.g. index
        // 12 gives config 2 if the list has at least three.
        int fileIndex = currentLevelNumber / 5;

        fileIndex = Mathf.Min(fileIndex, myLevelScriptableObject.configList.Count - 1);

        LevelConfig levelConfig = myLevelScriptableObject.configList[fileIndex];
        int totalSource = levelConfig.totalSource;
        int totalPoint = levelConfig.totalPoint;
        int maxTurn = levelConfig.maxTurn;
        int maxStep = levelConfig.maxStep;
        int maxIntersection = levelConfig.maxIntersection;
        int totalPipe = levelConfig.totalFixedPipe;

        LevelGenerator.Instance.Prepare(totalSource, totalPoint, maxTurn, maxStep, maxIntersection, totalPipe, levelConfig);

        SetTimer(120);
    }

    void Update()
    {
        // The escape key, which is also the Android back button, returns to the menu.
        if(Input.GetKeyDown("escape"))
        {
            ToHome();
        }
    }

    public void UseHint()
    {
        // The tutorial is notified first, whether or not any hints are left.
        if(Tutorial.Instance != null)
        {
            Tutorial.Instance.UseHint();
        }

        // A hint counts only when PipeFactory.UseHint reports success; the saved count is lowered
        // too, but never below zero.
        if (totalHint > 0)
        {
            if (PipeFactory.Instance.UseHint())
            {
                totalHint--;
                int currentTotalHint = PlayerPrefs.GetInt("TotalHint", 10);
                
                if(currentTotalHint > 0)
                {
                    PlayerPrefs.SetInt("TotalHint", currentTotalHint - 1);
                }

                hintLeft.text = totalHint + "/10";
            }
        }
    }

    /// <summary>
    /// Spends a hint like UseHint without notifying the tutorial, and returns whether one was used.
    /// </summary>
    public bool UseHintTutorial()
    {
        if (totalHint > 0)
        {
            if (PipeFactory.Instance.UseHint())
            {
                totalHint--;

                int currentTotalHint = PlayerPrefs.GetInt("TotalHint", 10);

                if (currentTotalHint > 0)
                {
                    PlayerPrefs.SetInt("TotalHint", currentTotalHint - 1);
                }

                hintLeft.text = totalHint + "/10";

                return true;
            }

            return false;
        }

        return false;
    }

}
