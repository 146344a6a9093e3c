/*
 * End-to-end tests that build a scene with Program.BuildScene (through Play.Start), advance it in
 * 1/60 s frames, touch the screen through Play, and then check wheels, balls, scores, panels and
 * scene state. Panel Text objects take their field names with "Text" removed, so a text prints as
 * "progress: …".
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class JobTests
{
    [Fact]
    public void LevelShotAtItsColourClearsTheWheelAndWins()
    {
        Game game = Play.Start(Game.GameMode.LEVEL);
        Segment seg = game.level.segs[0];
        Play.Run(6);
        Assert.Equal(7, seg.GetComponentsInChildren<BallBase>().Length);
        // Play.Shoot touches 10 units from the cannon at (0, -27) along 90 degrees, releases, and
        // runs 0.4 s; the wheel must be empty by then.
        Play.Shoot(90);
        Assert.Empty(seg.GetComponentsInChildren<BallBase>());
        Assert.Equal(0, seg.ballNum);
        Play.Run(1);
        Assert.Equal(Game.Status.FINISH, game.status);
        Assert.Equal("Victory", Object.FindObjectOfType<GameLevelPanel>().resultText.text);
    }

    [Fact]
    public void ClassicScoresCrashesAndBringsTheNextWheelAndLevel()
    {
        Game game = Play.Start(Game.GameMode.CLASSIC);
        LevelEndless level = (LevelEndless)game.level;
        GameEndlessPanel panel = Object.FindObjectOfType<GameEndlessPanel>();
        Assert.Equal(new[] { "P0auto0" }, level.emiterAutos.Where(e => e.gameObject.activeSelf).Select(e => e.name));
        // OneColour leaves one colour, so every ball matches and the shot clears the whole wheel.
        Play.OneColour(level);
        Segment first = level.segs[0];
        int balls = first.ballNum;
        Play.Run(1.5f);
        Play.Shoot(90);
        Play.Run(0.2f);
        // The score is the wheel's balls plus the fired one: 7 on the wheel would give 8, shown as
        // "8 (+8)".
        Assert.Equal(balls + 1, level.curScore);
        Assert.Equal(string.Format("{0} (+{0})", balls + 1), panel.scoreText.text);
        Play.Run(2);
        Assert.NotSame(first, level.segs[0]);
        Assert.Equal("2", panel.levelText.text);
        Assert.Equal(new[] { "P0auto1", "P0auto6" }, level.emiterAutos.Where(e => e.gameObject.activeSelf).Select(e => e.name));
        Assert.Equal(Game.Status.RUNNING, game.status);
    }

    [Fact]
    public void WheelWhirlTurnsSteadilyAroundItsCenterWheel()
    {
        Game game = Play.Start(Game.GameMode.WHEELWHIRL);
        Segment seg = game.level.segs[0];
        Assert.Equal("centerWheel", seg.transform.FindChild("0x0").GetComponent<Widget>().loadPath);
        float a = seg.transform.localEulerAngles.y;
        Play.Run(1);
        float b = seg.transform.localEulerAngles.y;
        Play.Run(1);
        float c = seg.transform.localEulerAngles.y;
        // Turned gives the signed change in (-180, 180]: from 350 to 20 it is (20 - 350 + 540) %
        // 360 - 180 = 30. Each second must turn 30 degrees, to zero decimals.
        Assert.Equal(30, Play.Turned(a, b), 0);
        Assert.Equal(30, Play.Turned(b, c), 0);
    }

    [Fact]
    public void TwoPlayersTakeTurnsAndScoreTheirOwnCrashes()
    {
        Game game = Play.Start(Game.GameMode.LM_WHIRL);
        LevelPvP level = (LevelPvP)game.level;
        GamePvPPanel panel = Object.FindObjectOfType<GamePvPPanel>();
        Assert.Equal("P1", panel.turnText.text);
        Play.OneColour(level);
        // With no shot, 30.1 s passes the turn to P2 on time alone.
        Play.Run(30.1f);
        Assert.Equal("P2", panel.turnText.text);
        Play.Shoot(90);
        Assert.Equal("P1", panel.turnText.text);
        Assert.Equal(0, level.p1Score);
        Assert.True(level.p2Score > 0);
        Play.Run(2.5f);
        Assert.Equal("P2 wins", panel.resultText.text);
    }

    [Fact]
    public void AWheelThatReachesAJudgeWallLoses()
    {
        Game game = Play.Start(Game.GameMode.LEVEL);
        // Placed at x = 16, the wheel reaches a judge wall within three seconds, and the level
        // ends in defeat.
        game.level.segs[0].transform.localPosition = new Vector3(16, 0, 0);
        Play.Run(3);
        Assert.Equal(Game.Status.FINISH, game.status);
        Assert.Equal("Defeat", Object.FindObjectOfType<GameLevelPanel>().resultText.text);
    }

    [Fact]
    public void PauseStopsBallsAndWheelsAndResumeGoesOn()
    {
        Game game = Play.Start(Game.GameMode.LEVEL);
        Transform wheel = game.level.segs[0].transform;
        Transform ball = game.level.players[0].emiter.waitBalls.Peek().transform;
        Play.Run(1);
        Play.Shoot(30);
        // The pause comes right after the shot, while the ball is still moving, so both ball and
        // wheel are seen held still.
        game.PauseGame();
        Vector3 pos = ball.position;
        float rot = wheel.localEulerAngles.y;
        Play.Run(0.5f);
        Assert.Equal(pos, ball.position);
        Assert.Equal(rot, wheel.localEulerAngles.y);
        game.ResumeGame();
        Play.Run(0.1f);
        Assert.NotEqual(pos, ball.position);
        Assert.NotEqual(rot, wheel.localEulerAngles.y);
    }

    [Fact]
    public void AimArrowsBendAtAWallAndTheBallBouncesOntoTheWheel()
    {
        Game game = Play.Start(Game.GameMode.LEVEL);
        GamePlayer player = game.level.players[0];
        player.emiter.ResetWaitBalls(new Queue<string>(new[] { "ball1" }));
        BallBase ball = player.emiter.waitBalls.Peek().GetComponent<BallBase>();
        Play.Run(6);
        // tan rot = 27/34. From the cannon at (0, -27), the path meets the wall at x = 17 when z =
        // -13.5. Its mirror covers the other 17 and reaches the board centre.
        float rot = Mathf.Atan2(27, 34) * Mathf.Rad2Deg;
        Play.Aim(rot);
        // The LINE widgets under cannon_user are the aim arrows. The second starts at the wall and
        // is turned to 180 + rot.
        Widget[] arrows = player.transform.Find("cannon_user").GetComponentsInChildren<Widget>().Where(w => w.type == Widget.Type.LINE).ToArray();
        Assert.Equal(new Vector3(0, -0.5f, -27).ToString(), arrows[0].transform.position.ToString());
        Assert.Equal(360 - rot, arrows[0].transform.eulerAngles.y, 1);
        Assert.Equal(17, arrows[1].transform.position.x, 1);
        Assert.Equal(180 + rot, arrows[1].transform.eulerAngles.y, 1);
        Input.mouseHeld = false;
        Play.Run(1.5f);
        Assert.Equal(BallBase.Status.LOCK, ball.status);
        Assert.Same(game.level.segs[0].transform, ball.transform.parent);
    }

    [Fact]
    public void SegmentEditingBuildsInsertsRethemesAndCopies()
    {
        Game game = Play.Start(Game.GameMode.LEVEL);
        Segment seg = game.level.segs[0];
        // A 2 by 2 size with theme 1 gives 13 widgets, named by cell: the centre at 0x0 and ball1
        // at -1x-1.
        seg.m_Col = seg.m_Row = 2;
        seg.CreateSegment(1);
        Assert.Equal(13, seg.GetComponentsInChildren<Widget>().Length);
        Assert.Equal("center", seg.transform.FindChild("0x0").GetComponent<Widget>().loadPath);
        Assert.Equal("ball1", seg.transform.FindChild("-1x-1").GetComponent<Widget>().loadPath);
        // Pos(0, 4) becomes child 4x0 at local (4, 0, 0), so Pos's second value is the x cell.
        seg.InsertOne(new Pos(0, 4), "ball3");
        Assert.Equal(new Vector3(4, 0, 0), seg.transform.FindChild("4x0").localPosition);
        seg.ReplaceTheme(0);
        Assert.Equal(13, seg.ballNum);
        Assert.Equal("ball3", seg.transform.FindChild("4x0").GetComponent<Widget>().loadPath);
        GameObject copy = seg.SimpleGameObject();
        Widget[] widgets = copy.GetComponentsInChildren<Widget>();
        Assert.Equal(seg.GetComponentsInChildren<Widget>().Select(w => w.name + w.loadPath + w.type), widgets.Select(w => w.name + w.loadPath + w.type));
        Assert.Empty(copy.GetComponentsInChildren<BallBase>());
    }

    [Fact]
    public void LoadingPanelSwitchesScenesAndShowsItsProgress()
    {
        LoadingPanel.NextScene("Game");
        Assert.Equal("Loading", SceneManager.GetActiveScene().name);
        LoadingPanel panel = Program.Panel<LoadingPanel>();
        StringWriter screen = new StringWriter();
        // Standard output comes back after the load, so later prints are not lost.
        System.Console.SetOut(screen);
        Play.Run(0.2f);
        System.Console.SetOut(new StreamWriter(System.Console.OpenStandardOutput()) { AutoFlush = true });
        // Each AsyncOperation.Step adds 0.3 until it reaches 0.9. With activation allowed, the
        // next Step loads Game and sets 1, so the prints are 30, 60, 90 and 100 percent.
        Assert.Equal("progress: 30%,progress: 60%,progress: 90%,progress: 100%", string.Join(",", screen.ToString().Split('\n', System.StringSplitOptions.RemoveEmptyEntries)));
        Assert.Null(Object.FindObjectOfType<LoadingPanel>());
        Assert.Equal("Game", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void EnvTillRepeatAndReplaceSortOrderSetWhatTheyOwn()
    {
        Game game = Play.Start(Game.GameMode.LEVEL);
        Play.Run(0.1f);
        // 34 is the camera size that Play.Pixel assumes.
        Assert.Equal(34, game.director.gameCam.orthographicSize);
        GameObject tiles = new GameObject();
        tiles.AddComponent<MeshRenderer>();
        TillRepeat till = tiles.AddComponent<TillRepeat>();
        till.shareMaterial = new Material();
        // With spriteScale (2, 0) and scale (6, 8), the texture scale must be (3, 1): x is 6 / 2,
        // and the zero y leaves 1.
        till.spriteScale = new Vector2(2, 0);
        tiles.transform.localScale = new Vector3(6, 8, 1);
        GameObject sorted = new GameObject();
        SpriteRenderer sprite = sorted.AddComponent<SpriteRenderer>();
        ReplaceSortOrder order = sorted.AddComponent<ReplaceSortOrder>();
        order.sortingLayer = "front";
        order.sortingOrderInLayer = 3;
        Play.Run(0.1f);
        Assert.Equal(new Vector2(3, 1).ToString(), tiles.GetComponent<MeshRenderer>().material.GetTextureScale("_MainTex").ToString());
        Assert.Equal("front", sprite.sortingLayerName);
        Assert.Equal(3, sprite.sortingOrder);
    }
}
