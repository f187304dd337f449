/*
 * Counts a level timer down once per frame in a coroutine, updating a text label, a fill bar and a
 * sliding tip, and passing the whole seconds left to GameController.CheckTimer each frame.
 * SetTimer starts the countdown; Pause and UnPause hold it without ending the coroutine, while
 * StopTimer ends the loop for good because nothing sets isRunning back to true.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ElapsedTimer : MonoBehaviour{

    [SerializeField] private Image timeBar;
    private Text timerText;

    private float second;

    [SerializeField] private Transform tip;

    public static ElapsedTimer Instance { get; set; }

    private float timer;

    private bool isRunning = true;
    private bool isPaused;

	void Awake () {
        Instance = this;

        timerText = GetComponentInChildren<Text>();
	}

    public int GetTime()
    {
        return (int)second;
    }
	
    public void SetTimer(int second)
    {
        this.second = second;
        StartCoroutine(Counter());
    }

    public void StopTimer()
    {
        isRunning = false;
    }

    public void Pause()
    {
        isPaused = true;
    }

    public void UnPause()
    {
        isPaused = false;
    }

    IEnumerator Counter()
    {
        Vector3 vel = new Vector3 (0f, 0f);
        while (isRunning)
        {
            if(isPaused)
            {
                yield return null;
            }
            else
            {
                timerText.text = (int)second + string.Empty;
                // The bar shows the fraction of 120 seconds left, e.g. 60 seconds left gives 0.5.
                timeBar.fillAmount = second / 120;

                second -= Time.deltaTime;
                vel.x = 5f * Time.deltaTime;

                tip.localPosition -= vel;
                
                GameController.Instance.CheckTimer((int)second);

                // CheckTimer has already seen 0 by the time this triggers, because the int cast
                // truncates values such as 0.3 or -0.2 to 0.
                if (second < 0)
                {
                    //GameOver reach
                    break;
                }

                yield return null;
            }
        }
    }




}
