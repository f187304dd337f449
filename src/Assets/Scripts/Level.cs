/*
 * One level button on the level-select screen: Init collects its three star images, SetLevel shows
 * its number and its locked or unlocked look from PlayerPrefs, SetStar fills the stars, and Select
 * opens the level through LevelSelector only if it is unlocked. Init must run before SetStar,
 * since stars is null until then.
 */
using UnityEngine;
using UnityEngine.UI;

public class Level : MonoBehaviour {

    [SerializeField] private Text levelNumberText;
    private int levelNumber;

    private Image[] stars;

    [SerializeField] private Image panelImage;

    [SerializeField] private Sprite starSprite;
    [SerializeField] private Sprite emptySprite;

    [SerializeField] private Sprite lockedSprite;
    [SerializeField] private Sprite unlockedSprite;

    public void Init()
    {
        stars = new Image[3];

        for (int i = 0; i < 3; i++)
        {
            // The star images are the first three children of the button's second child.
            stars[i] = transform.GetChild(1).GetChild(i).GetComponent<Image>();
        }
    }

    public void SetLevel(int levelNumber)
    {
        this.levelNumber = levelNumber;

        int isUnlocked = PlayerPrefs.GetInt("IsUnlocked" + levelNumber, 0);

        if(isUnlocked == 1)
        {
            panelImage.sprite = unlockedSprite;
        }
        else
        {
            panelImage.sprite = lockedSprite;
            levelNumberText.color = Color.gray;
        }

        //level number
        if (levelNumber < 9)
        {
            levelNumberText.text = "0" + (levelNumber + 1);
        }
        else
        {
            levelNumberText.text = (levelNumber + 1) + string.Empty;
        }
    }

    public void SetStar(int totalStar)
    {
        for (int i = 0; i < totalStar; i++)
        {
            stars[i].sprite = starSprite;
        }

        for (int i = totalStar; i < 3; i++)
        {
            stars[i].sprite = emptySprite;
        }
    }
    
    public void Select()
    {
        int isUnlocked = PlayerPrefs.GetInt("IsUnlocked" + levelNumber, 0);
        // The click sound plays even when the level is locked.
        SoundManager.Instance.Play(0);

        if (isUnlocked == 1)
        {
            LevelSelector.Instance.SelectLevel(levelNumber);
        }
    }

}
