// The start: does Unity's part for the Game scene. It builds what the scene holds, then runs frames of 1/60 s,
// with the pointer fed from standard input: "down X Y", "move X Y", "up X Y" (screen pixels), "wait S" (seconds).
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public const float FRAME = 1 / 60f;

    // What the Game scene holds: a camera above the board and the Director that holds it, the Game object,
    // and the mode's panel with its Text objects wired.
    public static Game BuildScene(Game.GameMode mode, int levelIndex = 0)
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene("Game");
        Game.gameMode = mode;
        Game.levelIndex = levelIndex;
        GameObject cam = new GameObject("Main Camera");
        cam.transform.position = new Vector3(0, 50, 0);
        cam.transform.eulerAngles = new Vector3(90, 0, 0);
        Director director = cam.AddComponent<Director>();
        director.gameCam = cam.AddComponent<Camera>();
        Game game = new GameObject("Game").AddComponent<Game>();
        game.director = director;
        if (mode == Game.GameMode.LEVEL)
        {
            Panel<GameLevelPanel>();
        }
        else if (mode == Game.GameMode.CLASSIC || mode == Game.GameMode.WHEELWHIRL)
        {
            Panel<GameEndlessPanel>();
        }
        else
        {
            Panel<GamePvPPanel>();
        }
        return game;
    }

    public static T Panel<T>() where T : BasePanel
    {
        T panel = new GameObject(typeof(T).Name).AddComponent<T>();
        foreach (FieldInfo f in typeof(T).GetFields())
        {
            if (f.FieldType == typeof(Text))
            {
                GameObject text = new GameObject(f.Name.Replace("Text", ""));
                text.transform.parent = panel.transform;
                f.SetValue(panel, text.AddComponent<Text>());
            }
        }
        return panel;
    }

    public static int Main(string[] args)
    {
        Game.GameMode mode;
        if (args.Length < 1 || !Enum.TryParse(args[0], out mode))
        {
            Console.Error.WriteLine("usage: MODE [LEVEL_INDEX], MODE one of LEVEL, CLASSIC, WHEELWHIRL, LM_CLASSIC, LM_WHIRL");
            return 1;
        }
        Game game = BuildScene(mode, args.Length > 1 ? int.Parse(args[1]) : 0);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            float x = 0, y = 0;
            if (w.Length == 2 && w[0] == "wait" && float.TryParse(w[1], out x))
            {
                for (float t = 0; t < x; t += FRAME)
                {
                    Engine.Frame(FRAME);
                }
            }
            else if (w.Length == 3 && (w[0] == "down" || w[0] == "move" || w[0] == "up") && float.TryParse(w[1], out x) && float.TryParse(w[2], out y))
            {
                Input.mousePosition = new Vector3(x, y, 0);
                Input.mouseHeld = w[0] != "up";
                Engine.Frame(FRAME);
            }
            else if (w.Length > 0)
            {
                Console.Error.WriteLine("cannot read: {0}", line);
            }
        }
        // Until the game has finished and shown its end, or 10 more seconds.
        for (float left = 10; left > 0; left -= FRAME)
        {
            Engine.Frame(FRAME);
            if (game.status == Game.Status.FINISH)
            {
                left = Mathf.Min(left, 2.5f);
            }
        }
        return 0;
    }
}
