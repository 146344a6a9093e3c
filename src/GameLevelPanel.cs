/*
 * Shows the shots count from Init and later updates, and at the end shows Victory or Defeat from
 * the scene's LevelLevel.
 */
using UnityEngine.UI;

public class GameLevelPanel : BasePanel
{
    public Text shotsText;
    public Text resultText;

    public void Init(int emitJudge)
    {
        UpdateEmitNum(emitJudge);
    }

    public void UpdateEmitNum(int num)
    {
        shotsText.text = num.ToString();
    }

    public void GameEnd()
    {
        resultText.text = FindObjectOfType<LevelLevel>().isVictory ? "Victory" : "Defeat";
    }
}
