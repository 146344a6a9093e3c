/*
 * Shows load progress between scenes: NextScene stores the target name and opens the "Loading"
 * scene, whose panel then loads the target asynchronously, prints percent progress and activates
 * it only after showing 100%.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class LoadingPanel : BasePanel
{
    /// <summary>
    /// Static so the name outlives the switch to the Loading scene; NextScene must set it before
    /// Start reads it.
    /// </summary>
    private static string nextScene = string.Empty;

    [HideInInspector]
    public AsyncOperation async_operation;
    public Text progressText;
    public static void NextScene(string nextScene)
    {
        LoadingPanel.nextScene = nextScene;
        UnityEngine.SceneManagement.SceneManager.LoadScene("Loading");
    }

    private void Start()
    {
        base.Start();

        StartCoroutine("LoadScene", nextScene);
    }

    IEnumerator LoadScene(string scene_name)
    {
        async_operation = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(scene_name);
        // While activation is held back, Unity stops progress at 0.9, which is why the loop below
        // ends there.
        async_operation.allowSceneActivation = false;

        while (async_operation.progress < 0.9f)
        {
            yield return new WaitForEndOfFrame();
            UpdateProgress(async_operation.progress);
        }
        yield return new WaitForEndOfFrame();
        UpdateProgress(1);
        yield return new WaitForEndOfFrame();
        async_operation.allowSceneActivation = true;
    }

    void UpdateProgress(float pec)
    {
        // Truncates rather than rounds, so 0.456 shows as "45%".
        progressText.text = string.Format("{0}%", (int)(pec * 100));
    }

    private void OnEnable()
    {
        base.OnEnable();
    }
    private void OnDisable()
    {
        base.OnDisable();
    }

    private void Update()
    {
        base.Update();
    }
}
