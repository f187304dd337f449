/*
 * Hides the GameObject it is attached to when OnClose is called.
 */
using UnityEngine;

public class PanelDeactive : MonoBehaviour
{
    void Start()
    {
        
    }

    public void OnClose()
    {
        gameObject.SetActive(false);
    }
}
