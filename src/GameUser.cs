/// <summary>
/// One shared instance holding theme indexes, a line count of 3 and pIndex.
/// </summary>
public class GameUser
{
    public static GameUser Instance = new GameUser();

    public int curEnvTheme = 0;
    public int curBallTheme = 0;
    public int curLineTheme = 0;
    public int lines = 3;
    public string pIndex = "P0";
}
