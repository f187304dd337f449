/*
 * Connects a rewarded ad to the hint supply: ShowAd asks AdsManager to play one, and OnRewarded
 * resets the saved hints to 10 and refreshes any assigned game or menu screen.
 */
using UnityEngine;
using UnityEngine.Events;

public class HintManager : MonoBehaviour
{
    public static HintManager Instance { get; set; }

    [SerializeField] MenuController mc;
    [SerializeField] GameController gc;

    // Start is called before the first frame update
    void Start()
    {
        Instance = this;
    }

    public void ShowAd()
    {
        AdsManager.Instance.ShowRewardedAd();
    }

    public void OnRewarded()
    {
        PlayerPrefs.SetInt("TotalHint", 10);

        if(gc != null)
        {
            gc.InitHint();
        }

        if(mc != null)
        {
            mc.InitHint();
        }
    }
}
