/*
 * Fades a full-screen Image around scene changes. LoadScene starts a coroutine that raises the
 * image's alpha from 0 to 1 over transitionTime seconds, then loads the scene. StartScene makes
 * Update lower the alpha back to 0. The static LoadingScene flag is set by LoadScene and cleared
 * only when that fade-out ends, so load requests in between are ignored.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SceneFading : MonoBehaviour
{
    public static SceneFading instance;
    public float transitionTime = 1.1f;
    private Image fadeImg;
    private bool sceneStarting;
    public static bool LoadingScene;

    private float alphatime;

    private void Awake()
    {
        fadeImg = GetComponent<Image>();
        fadeImg.enabled = true;
        instance = this;
    }

    public void StartScene()
    {
        sceneStarting = true;
        alphatime = 1;

        // Sets a physics step of 0.0133334 s, about 75 fixed updates per second.
        Time.fixedDeltaTime = 0.0133334f;
    }

    public void LoadScene(string level)
    {
        if (LoadingScene)
            return;
        LoadingScene = true;

        Dialog.Script.DialogInstance = null;
        StartCoroutine(EndScene(level));
    }

    public void LoadScene(int level)
    {
        if (LoadingScene)
            return;
        LoadingScene = true;

        Dialog.Script.DialogInstance = null;
        StartCoroutine(EndScene(level));
    }

    private IEnumerator EndScene(string level)
    {
        fadeImg.enabled = true;

        alphatime = 0;
        yield return null;
        // Each frame adds deltaTime/transitionTime, about 0.015 at 60 fps with the default 1.1 s,
        // so the fade takes roughly 1.1 s.
        while (alphatime <= 1)
        {
            fadeImg.color = new Color(fadeImg.color.r, fadeImg.color.g, fadeImg.color.b, alphatime);
            alphatime += Time.deltaTime*(1/transitionTime);
            yield return null;
        }

        // Any other name must be five characters followed by an integer, e.g. Level12 sets
        // CurrentLevel to 12; otherwise Convert.ToInt32 throws before the load.
        if (level != "LoadingScreen")
            Main.CurrentLevel = System.Convert.ToInt32(level.Substring(5 /*"Level".Length*/));
        SceneManager.LoadScene(level);
    }

    private IEnumerator EndScene(int level)
    {
        fadeImg.enabled = true;

        alphatime = 0;
        yield return null;
        while (alphatime <= 1)
        {
            fadeImg.color = new Color(fadeImg.color.r, fadeImg.color.g, fadeImg.color.b, alphatime);
            alphatime += Time.deltaTime*(1/transitionTime);
            yield return null;
        }

        Main.CurrentLevel = level;
        SceneManager.LoadScene(level);
    }


    private void Update()
    {
        if (sceneStarting)
        {
            // With Mainmenu.On the image is hidden at once, with no fade.
            if (Mainmenu.On)
            {
                fadeImg.enabled = false;
                sceneStarting = false;
                LoadingScene = false;
            }
            else
            {
                fadeImg.color = new Color(fadeImg.color.r, fadeImg.color.g, fadeImg.color.b, alphatime);
                alphatime -= Time.deltaTime*(1/transitionTime);

                // The alpha tested is the one just written, before the decrement. At or below 0.03
                // the image is cleared and hidden instead of stepping further.
                if (fadeImg.color.a <= 0.03f)
                {
                    fadeImg.color = Color.clear;
                    fadeImg.enabled = false;
                    sceneStarting = false;
                    LoadingScene = false;
                }
            }
        }
    }
}
