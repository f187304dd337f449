/*
 * Snaps one shared marker onto a 5×5 grid of 228-unit cells, and keeps it hidden until Show is
 * called.
 */
using UnityEngine;

public class RotateIconCtr : MonoBehaviour
{

    public static RotateIconCtr Instance { get; set; }

    void Start()
    {
        Instance = this;
        gameObject.SetActive(false);
    }

    public void Show(Vector3 pos)
    {
        // (300, -100) gives ratios 3.3 and 2.4, which round to cell (3, 2) at (228, 0); any index
        // outside 0..4 returns without moving or showing the marker.
        float xRatio = (pos.x+456)/ 228;
        float yRatio = (-pos.y+456)/228;

        int x = Mathf.RoundToInt(xRatio);
        int y = Mathf.RoundToInt(yRatio);

        if(x > 4 || x < 0 || y > 4 || y < 0)
        {
            return;
        }

        transform.localPosition = new Vector3(-456 + x * 228, 456 - y * 228, 0);

        gameObject.SetActive(true);
    }

    public void OnClose()
    {
        gameObject.SetActive(false);
    }

}
