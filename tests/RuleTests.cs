/*
 * Rule tests driven through Play: what a short hit leaves on a gravity wheel, when auto emitters
 * fire, and which touches the cannon ignores.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class RuleTests
{
    [Fact]
    public void FewerThanThreeStayAndTheHitTurnsAGravityWheelItsWay()
    {
        Game game = Play.Start(Game.GameMode.LEVEL);
        Segment seg = game.level.segs[0];
        GamePlayer player = game.level.players[0];
        player.emiter.ResetWaitBalls(new Queue<string>(new[] { "ball1" }));
        BallBase ball = player.emiter.waitBalls.Peek().GetComponent<BallBase>();
        Play.Run(6);
        float rot = seg.transform.localEulerAngles.y;
        Play.Shoot(85);
        Play.Run(0.2f);
        Assert.Equal(BallBase.Status.LOCK, ball.status);
        Assert.Same(seg.transform, ball.transform.parent);
        // Eight is the wheel's seven plus the lone ball1, which is too few to clear. The
        // off-centre 85 degree hit must turn the wheel more than one degree negatively.
        Assert.Equal(8, seg.ballNum);
        Assert.True(Play.Turned(rot, seg.transform.localEulerAngles.y) < -1);
    }

    [Theory]
    [InlineData(Game.GameMode.LEVEL, 2, 3)]
    [InlineData(Game.GameMode.CLASSIC, 0, 5)]
    public void AutoEmitersFireOnTheShotAfterTheirCount(Game.GameMode mode, int levelIndex, int count)
    {
        Game game = Play.Start(mode, levelIndex);
        BallBase next = game.level.emiterAutos[0].waitBalls.Peek().GetComponent<BallBase>();
        for (int i = 0; i < count; i++)
        {
            Play.Shoot(90);
        }
        // After count shots, the auto emitter's next ball still waits. The shot after them fires
        // it, and the player's emitNum reads 0.
        Assert.Equal(BallBase.Status.IDLE, next.status);
        Play.Shoot(90);
        Assert.NotEqual(BallBase.Status.IDLE, next.status);
        Assert.Same(game.level.emiterAutos[0], next.emiterBase);
        Assert.Equal(0, game.level.players[0].emitNum);
    }

    [Fact]
    public void TouchesOutsideThePlayersHalfOrWithinTheShotsWaitDoNothing()
    {
        Game game = Play.Start(Game.GameMode.LEVEL);
        GamePlayer player = game.level.players[0];
        Play.Shoot(90, 27);
        Assert.Equal(0, player.emitNum);
        // Pixel(0, -17) is (360, 320). Run(0) still runs one frame, so the first tap fires and the
        // second falls within the shot's wait.
        Vector3 pixel = Play.Pixel(0, -17);
        Play.Press(pixel);
        Input.mouseHeld = false;
        Play.Run(0);
        Play.Press(pixel);
        Input.mouseHeld = false;
        Play.Run(0.4f);
        Assert.Equal(1, player.emitNum);
        Assert.Equal("4", Object.FindObjectOfType<GameLevelPanel>().shotsText.text);
    }
}
