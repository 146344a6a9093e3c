/*
 * Shows whose turn it is, each player's countdown and score, and the PvP result taken from the
 * scene's LevelPvP. Init sets the turn and zeroes both scores; the countdowns appear only once the
 * UpdateCount methods are called.
 */
using UnityEngine;
using UnityEngine.UI;

public class GamePvPPanel : BasePanel
{
    public Text turnText;
    public Text countP1Text;
    public Text countP2Text;
    public Text scoreP1Text;
    public Text scoreP2Text;
    public Text resultText;

    public void Init(bool isP1Turn)
    {
        TurnSwitch(isP1Turn);
        UpdateScoreP1(0, 0);
        UpdateScoreP2(0, 0);
    }

    public void TurnSwitch(bool isP1Turn)
    {
        turnText.text = isP1Turn ? "P1" : "P2";
    }

    public void UpdateCountP1(float time)
    {
        // Rounds up: 2.1 seconds left shows as 3, and 0 shows as 0.
        countP1Text.text = Mathf.CeilToInt(time).ToString();
    }

    public void UpdateCountP2(float time)
    {
        countP2Text.text = Mathf.CeilToInt(time).ToString();
    }

    public void UpdateScoreP1(int add, int score)
    {
        scoreP1Text.text = string.Format("{0} (+{1})", score, add);
    }

    public void UpdateScoreP2(int add, int score)
    {
        scoreP2Text.text = string.Format("{0} (+{1})", score, add);
    }

    public void GameEnd()
    {
        LevelPvP lp = FindObjectOfType<LevelPvP>();
        // Equal scores give Draw.
        resultText.text = lp.p1Score > lp.p2Score ? "P1 wins" : lp.p2Score > lp.p1Score ? "P2 wins" : "Draw";
    }
}
