using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Drives the scene that the example builds, as its player would: frames of 1/60 s and touches on the screen.
public static class Play
{
    public static Game Start(Game.GameMode mode, int levelIndex = 0)
    {
        Game game = Program.BuildScene(mode, levelIndex);
        // Run always steps at least one frame, so even Run(0) advances the scene.
        Run(0);
        return game;
    }

    public static void Run(float seconds)
    {
        Engine.Frame(Program.FRAME);
        // The loop takes about seconds × 60 frames; float steps can add one.
        for (float t = Program.FRAME; t < seconds; t += Program.FRAME)
        {
            Engine.Frame(Program.FRAME);
        }
    }

    // The screen point over a spot of the board (the camera's size is the env's 34, the screen 720 x 1280).
    public static Vector3 Pixel(float x, float z)
    {
        // The board's half-width is 34 × 720 / 1280 = 19.125; for example, the cannon at (0, -27)
        // maps to about (360, 132).
        return new Vector3((x / (34f * 720 / 1280) + 1) * 360, (z / 34f + 1) * 640, 0);
    }

    public static void Press(Vector3 pixel)
    {
        Input.mousePosition = pixel;
        Input.mouseHeld = true;
        Engine.Frame(Program.FRAME);
    }

    // A touch 10 away from the cannon at (0, z) along the angle; Shoot releases it at once.
    public static void Aim(float rot, float z = -27)
    {
        Vector2 d = Utils.xAxleDTV(rot) * 10;
        Press(Pixel(d.x, z + d.y));
    }

    public static void Shoot(float rot, float z = -27)
    {
        Aim(rot, z);
        Input.mouseHeld = false;
        Run(0.4f);
    }

    // Leaves only the first colour on the wheel and in the cannon, so that a shot clears the wheel.
    public static void OneColour(LevelBase level)
    {
        level.useBalls.RemoveRange(1, level.useBalls.Count - 1);
        level.segs[0].RandomBall();
        foreach (GamePlayer p in level.players)
        {
            p.emiter.ResetWaitBalls();
        }
    }

    public static float Turned(float from, float to)
    {
        // The result lies in [-180, 180); from 350 to 10 it gives 20, not -340.
        return (to - from + 540) % 360 - 180;
    }
}
