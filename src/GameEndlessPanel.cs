/*
 * Writes the endless modes' shots, level, score and final result into its Text fields; Init shows
 * the starting shots, level 1 and a zero score.
 */
using UnityEngine.UI;

public class GameEndlessPanel : BasePanel
{
    public Text shotsText;
    public Text levelText;
    public Text scoreText;
    public Text resultText;

    public void Init(int maxIndicator)
    {
        UpdateEmitNum(maxIndicator);
        UpdateLevel(0);
        UpdateScore(0, 0);
    }

    public void UpdateEmitNum(int num)
    {
        shotsText.text = num.ToString();
    }

    public void UpdateLevel(int level)
    {
        // Levels are zero-based, so level 0 shows as 1.
        levelText.text = (level + 1).ToString();
    }

    public void UpdateScore(int add, int score)
    {
        // A score of 120 after adding 20 shows as "120 (+20)".
        scoreText.text = string.Format("{0} (+{1})", score, add);
    }

    public void GameEnd()
    {
        // Reads the first LevelEndless found in the scene.
        resultText.text = string.Format("Final score {0}", FindObjectOfType<LevelEndless>().curScore);
    }
}
