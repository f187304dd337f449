/*
 * Drives the level-select screen. Awake restores the list's saved scroll offset and sets up each
 * child of levelContainer as a level button. Choosing a level saves the current offset before
 * MenuController loads it, so the list reopens where it was left.
 */
using UnityEngine;

public class LevelSelector : MonoBehaviour
{
    [SerializeField] private Transform levelContainer;
    public static LevelSelector Instance { get; set; }

    [SerializeField] private Transform container;

    private void Awake()
    {
        Instance = this;
        container.localPosition = new Vector3(0, PlayerPrefs.GetFloat("LastLevelPosition", 21015));
        InitLevelButton();
    }

    private void InitLevelButton()
    {
        int totalLevel = levelContainer.GetChildCount();
        for (int i = 0; i < totalLevel; i++)
        {

            // Init runs before SetLevel and SetStar on each child; stars are read from the key
            // Level<i>TotalStar and default to 0.
            levelContainer.GetChild(i).GetComponent<Level>().Init();
            levelContainer.GetChild(i).GetComponent<Level>().SetLevel(i);
            levelContainer.GetChild(i).GetComponent<Level>().SetStar(PlayerPrefs.GetInt("Level" + i + "TotalStar", 0));
        }
    }

    public void SelectLevel(int level)
    {
        PlayerPrefs.SetFloat("LastLevelPosition", container.localPosition.y);
        MenuController.Instance.LoadLevel(level);
    }
}
