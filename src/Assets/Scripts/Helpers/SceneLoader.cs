/*
 * Covers scene changes with a full-screen image. Load fades the image in while the next scene
 * loads in the background, and FadeOut fades it away again. A static flag stops a second Load from
 * starting while one is still pending.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SceneLoader : MonoBehaviour {

    public static SceneLoader Instance { get; set; }

    /// <summary>
    /// Static, so every loader shares it; it is cleared only once the pending scene is allowed to
    /// activate.
    /// </summary>
    private static bool isLoading = false;

    [SerializeField]
    private GameObject loadingImage;

    void Awake()
    {
        Instance = this;
    }

    public void FadeOut()
    {
        StartCoroutine(Fade());
    }

    IEnumerator Fade()
    {
        loadingImage.SetActive(true);
        loadingImage.GetComponent<Image>().CrossFadeAlpha(0, 0.4f, true);
        yield return new WaitForSeconds(0.4f);
        loadingImage.SetActive(false);
    }

    public void Load(string scene)
    {
        if (isLoading == true)
        {
            return;
        }

        isLoading = true;

        StartCoroutine(FadeIn(scene));
                
    }

    IEnumerator FadeIn(string scene)
    {
        loadingImage.SetActive(true);

        loadingImage.GetComponent<Image>().CrossFadeAlpha(0, 0, true);

        yield return null;

        loadingImage.GetComponent<Image>().CrossFadeAlpha(1, 0.4f, true);
        AsyncOperation async = SceneManager.LoadSceneAsync(scene);

        async.allowSceneActivation = false;
        float fadeTimer = 0f;
        // With allowSceneActivation false, Unity holds progress at 0.9, so this loop waits for the
        // load itself; the next loop then tops the time up to 0.4 s so the fade-in finishes before
        // the switch.
        while (async.progress < 0.9f)
        {
            fadeTimer += Time.deltaTime;
            yield return null;
        }

        while (fadeTimer < 0.4f)
        {
            fadeTimer += Time.deltaTime;
            yield return null;
        }

        async.allowSceneActivation = true;

        isLoading = false;

        Debug.Log("LOADED");
    }

}
