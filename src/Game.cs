/*
 * Runs one game session. Start builds the level chosen by the static gameMode and then marks the
 * game RUNNING. Update advances timestamp and the level only while RUNNING. Pause and resume
 * switch only between the RUNNING and PAUSE states, while EndGame sets FINISH from any state. The
 * static fields are shared by all instances and keep their values across Game objects.
 */
using UnityEngine;

public class Game : MonoBehaviour {
    public enum Status {
        IDLE,
        RUNNING,
        PAUSE,
        FINISH
    }

    public enum GameMode {
        LEVEL,
        CLASSIC,
        WHEELWHIRL,
        LM_CLASSIC,
        LM_WHIRL
    }

    public static GameMode gameMode = GameMode.LEVEL;
    public static int levelIndex = 0;
    public static int envXIndex = 0;

    [HideInInspector]
    public float timestamp = 0;
    [HideInInspector]
    public Status status = Status.IDLE;
    [HideInInspector]
    public LevelBase level;

    public Director director;
    public int envThemeIndex;
    public int ballThemeIndex;
    public int lineThemeIndex;
    public static bool playOnce = false;

    public int testIndex = -1;

    void Start () {
        playOnce = true;
        InitGame();
        StartGame();
    }

    public void InitGame()
    {
        envThemeIndex = GameUser.Instance.curEnvTheme;
        ballThemeIndex = GameUser.Instance.curBallTheme;
        lineThemeIndex = GameUser.Instance.curLineTheme;
        // The clock is cleared here, so a rebuilt session starts counting from 0.
        timestamp = 0;
        if (gameMode == GameMode.LEVEL)
        {
            // A testIndex of -1 selects levelIndex; the ad call below still reports levelIndex.
            level = LevelLevel.Create(this, testIndex == -1 ? levelIndex : testIndex);
            com.vector.VectorAds.invokeAds(110, string.Format("level{0}", levelIndex));
        }
        else if (gameMode == GameMode.CLASSIC)
        {
            // The third argument works out to envXIndex + 4, e.g. 2 gives 6.
            level = LevelEndless.Create(this, envXIndex, envXIndex + 6 - 3 + 1, testIndex, Segment.WheelMode.WheelGravity);
        }
        else if (gameMode == GameMode.WHEELWHIRL)
        {
            level = LevelEndless.Create(this, envXIndex, envXIndex + 6 - 3 + 1, testIndex, Segment.WheelMode.WheelWhirl);
        }
        else if (gameMode == GameMode.LM_CLASSIC)
        {
            level = LevelPvP.Create(this, envXIndex, envXIndex + 6 - 3 + 1, testIndex, Segment.WheelMode.WheelGravity);
        }
        else if(gameMode == GameMode.LM_WHIRL)
        {
            level = LevelPvP.Create(this, envXIndex, envXIndex + 6 - 3 + 1, testIndex, Segment.WheelMode.WheelWhirl);
        }
    }

    public void StartGame() {
        status = Status.RUNNING;
        FmodAudioSystem.PlayOneShot("event:/Game begin");
    }

    public void PauseGame() {
        if(status == Status.RUNNING)
        {
            status = Status.PAUSE;
        }
    }
    public void ResumeGame() {
        if(status == Status.PAUSE)
        {
            status = Status.RUNNING;
        }
    }

    public void EndGame() {
        status = Status.FINISH;
    }

    void Update () {
        if(status == Status.RUNNING)
        {
            timestamp += Time.smoothDeltaTime;
            if(level != null)
            {
                // The level gets the same smoothed frame time that was added to timestamp.
                level.InvokeUpdate(Time.smoothDeltaTime);
            }
        }
    }
}
