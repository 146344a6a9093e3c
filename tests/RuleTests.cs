using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class RuleTests
{
    [Fact]
    public void FewerThanThreeStayAndTheHitTurnsAGravityWheelItsWay()
    {
        Game game = Scene.Start(Game.GameMode.LEVEL);
        Segment seg = game.level.segs[0];
        GamePlayer player = game.level.players[0];
        player.emiter.ResetWaitBalls(new Queue<string>(new[] { "ball1" }));
        BallBase ball = player.emiter.waitBalls.Peek().GetComponent<BallBase>();
        Scene.Run(6);
        float rot = seg.transform.localEulerAngles.y;
        Scene.Shoot(85);
        Scene.Run(0.2f);
        Assert.Equal(BallBase.Status.LOCK, ball.status);
        Assert.Same(seg.transform, ball.transform.parent);
        Assert.Equal(8, seg.ballNum);
        Assert.True(Scene.Turned(rot, seg.transform.localEulerAngles.y) < -1);
    }

    [Theory]
    [InlineData(Game.GameMode.LEVEL, 2, 3)]
    [InlineData(Game.GameMode.CLASSIC, 0, 5)]
    public void AutoEmitersFireOnTheShotAfterTheirCount(Game.GameMode mode, int levelIndex, int count)
    {
        Game game = Scene.Start(mode, levelIndex);
        BallBase next = game.level.emiterAutos[0].waitBalls.Peek().GetComponent<BallBase>();
        for (int i = 0; i < count; i++)
        {
            Scene.Shoot(90);
        }
        Assert.Equal(BallBase.Status.IDLE, next.status);
        Scene.Shoot(90);
        Assert.NotEqual(BallBase.Status.IDLE, next.status);
        Assert.Same(game.level.emiterAutos[0], next.emiterBase);
        Assert.Equal(0, game.level.players[0].emitNum);
    }

    [Fact]
    public void TouchesOutsideThePlayersHalfOrWithinTheShotsWaitDoNothing()
    {
        Game game = Scene.Start(Game.GameMode.LEVEL);
        GamePlayer player = game.level.players[0];
        Scene.Shoot(90, 27);
        Assert.Equal(0, player.emitNum);
        Vector3 pixel = Scene.Pixel(0, -17);
        Scene.Press(pixel);
        Input.mouseHeld = false;
        Scene.Run(0);
        Scene.Press(pixel);
        Input.mouseHeld = false;
        Scene.Run(0.4f);
        Assert.Equal(1, player.emitNum);
        Assert.Equal("4", Object.FindObjectOfType<GameLevelPanel>().shotsText.text);
    }
}
