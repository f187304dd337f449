using UnityEngine;

public class Tutorial : MonoBehaviour
{
    public static Tutorial Instance { get; set; }

    [SerializeField] private GameObject panel;

    void Awake()
    {
        Instance = this;
    }

    public void Init(Solution solution)
    {
        if (PlayerPrefs.GetInt("CurrentLevel", 0) == 0)
        {
            //First level: show how it goes with one pipe of the solution
            panel.SetActive(true);
            GameController.Instance.UseHintTutorial();
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public void UseHint()
    {
        gameObject.SetActive(false);
    }
}
