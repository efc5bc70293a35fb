/*
 * Plays each game through Host's timed steps and checks its rules from outside: tilt scoring and
 * ending in Fall, the launcher sweep, the launch, the drag push, bounces and explosions in Bubble
 * Ploc, and matches, misses and the countdown in Shape In. The next step's timer is set before a
 * step runs, so later steps still fire while a started game blocks in its frame loop. Each step
 * sees what the game did in between. Private state goes through Host.Field and Host.SetField. Best
 * scores are read from UserSettings after the window has closed.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GCraoLib.Configuration;
using ITCrowdGame;
using ITCrowdGame.Games;
using ITCrowdGame.Games.BubblePloc;
using ITCrowdGame.Games.ShapeIn;
using Microsoft.WindowsMobile.DirectX;
using Sensors;
using Xunit;

public class GameTests
{
    /// <summary>
    /// An empty step that only lets one more timer interval of play pass before the next step.
    /// </summary>
    static readonly Action Wait = delegate { };

    [Fact]
    public void FallScoresAStepInsideTheTunnelAndEndsOnAStepOut()
    {
        ITCrowdStartForm form = Host.NewForm();
        GameBase fall = null;
        int score = 0;
        Host.Run(form, Host.Start(form, "Fall"),
            delegate
            {
                fall = Host.Game(form);
                // A tilt along Y only, which the next step expects to have kept the player in and
                // scoring, in the same game.
                fall.SetGVector(new GVector(0, 3, 0));
            },
            delegate
            {
                score = fall.Score;
                Assert.True(score > 0);
                Assert.Same(fall, Host.Game(form));
                // A strong sideways tilt, which the next step expects to have ended the game and
                // emptied the window.
                fall.SetGVector(new GVector(30, 0, 0));
            },
            delegate { Assert.Null(Host.Game(form)); });
        // The saved best is the final score, and play between the steps can only have added to the
        // score read in the middle step.
        Assert.Equal(fall.Score, UserSettings.Get("Fall.BestScore"));
        Assert.True(fall.Score >= score);
    }

    [Fact]
    public void BubblePlocLaunchesOnReturnAndADragPushesTheBall()
    {
        ITCrowdStartForm form = Host.NewForm();
        Host.Run(form, Host.Start(form, "Bubble Ploc"), delegate
        {
            BubblePloc game = (BubblePloc)Host.Game(form);
            double low = double.MaxValue, high = double.MinValue;
            // Three hundred moves are enough for the launcher angle to reach both ends of its
            // sweep, and each end must fall inside the bounds below.
            for (int i = 0; i < 300; i++)
            {
                game.Launcher.Move();
                low = Math.Min(low, game.Launcher.LauncherAngle);
                high = Math.Max(high, game.Launcher.LauncherAngle);
            }
            Assert.InRange(low, 0.2094, 0.24);
            Assert.InRange(high, 2.90, 2.9322);

            // Return launches a single ball and pauses the launcher, so the angle stops while that
            // ball flies.
            Host.Raise(game, "OnKeyDown", new KeyEventArgs(Keys.Return));
            Ball ball = game.CurrentBall;
            Assert.Same(ball, game.Balls.Single());
            Assert.True(game.Launcher.Paused);
            float speedX = ball.Speed.X;
            Host.Raise(game, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 20, 100, 0));
            Host.Raise(game, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 120, 100, 0));
            // The drag runs from x 20 to x 120, so the push is 100 pixels times the catch-up
            // factor, compared to four decimals.
            Assert.Equal(speedX + 100 * BubblePloc.CATCHUP_INFLUENCE, ball.Speed.X, 4);
        });
    }

    [Fact]
    public void BubblePlocBallsBounceExplodeAndEndTheGameAtTheFloor()
    {
        ITCrowdStartForm form = Host.NewForm();
        BubblePloc game = null;
        Ball other = null;
        Host.Run(form, Host.Start(form, "Bubble Ploc"),
            delegate
            {
                game = (BubblePloc)Host.Game(form);
                Func<float, float, Vector2, Ball> ball = (x, y, speed) => new Ball(game) { Radius = 19, X = x, Y = y, Speed = speed, Color = Color.Red };

                // The radius is 19, and one move of −5 from x 20 puts the ball's left edge past x
                // 0, so it turns back from the wall.
                Ball wall = ball(20, 100, new Vector2(-5, 0));
                Assert.Equal(Ball.MoveResult.BounceWall, wall.Move());
                Assert.True(wall.Speed.X > 0);

                other = ball(100, 60, new Vector2());
                game.Balls.Add(other);
                // The centres are 40 apart, and after one move of 5 they are 35 apart, less than
                // the 38 of the two radii, so it bounces and counts one impact on the other ball.
                Ball hit = ball(100, 100, new Vector2(0, -5));
                Assert.Equal(Ball.MoveResult.BounceBall, hit.Move());
                Assert.True(hit.Speed.Y > 0);
                Assert.Equal(1, other.Impact);

                other.Impact = BubblePloc.INITIAL_BALL_RESISTANCE;
                hit = ball(100, 100, new Vector2(0, -5));
                // Once the other ball's impacts reach its resistance, the next hit explodes
                // instead of bouncing.
                Assert.Equal(Ball.MoveResult.Explode, hit.Move());

                // A ball grown past the first size keeps a kernel inside it as it explodes.
                Ball grown = ball(100, 200, new Vector2());
                grown.SetTargetRadius(40, 21);
                Graphics g = Graphics.FromImage(new Bitmap(game.Width, game.Height));
                grown.Paint(g);
                grown.StartExplode();
                grown.Paint(g);
                Assert.InRange(grown.KernelRadius, 1, grown.Radius);
            },
            Wait, Wait, Wait, Wait, Wait,
            delegate
            {
                // After the waits, the ball that reached its resistance has left Balls and given
                // the only point.
                Assert.DoesNotContain(other, game.Balls);
                Assert.Equal(1, game.Score);
                // A ball one pixel above the floor falling at 5, which the next step expects to
                // have ended the game.
                game.CurrentBall = new Ball(game) { Radius = 19, X = 30, Y = game.Height - 20, Speed = new Vector2(0, 5), Color = Color.Red };
            },
            delegate { Assert.Null(Host.Game(form)); });
        Assert.Equal(1, UserSettings.Get("Bubble Ploc.BestScore"));
    }

    static void Aim(GameBase game, double angle)
    {
        // A reading of length 5 pointing at the angle in the sensor's X/Y plane.
        game.SetGVector(new GVector(5 * Math.Cos(angle), 5 * Math.Sin(angle), 0));
    }

    [Fact]
    public void ShapeInScoresTheSecondsLeftOnAMatchAndTakesTwoOnAMiss()
    {
        ITCrowdStartForm form = Host.NewForm();
        GameBase game = null;
        double kept = 0;
        Host.Run(form, Host.Start(form, "Shape In"),
            delegate
            {
                game = Host.Game(form);
                // Tilting toward the shape's own angle makes the next Return a match.
                Aim(game, (double)Host.Field(game, "ShapeAngle"));
            },
            delegate
            {
                int chrono = (int)Host.Field(game, "Chrono");
                Host.Raise(game, "OnKeyDown", new KeyEventArgs(Keys.Return));
                Assert.Equal(chrono, game.Score);
                Assert.Equal(2, game.Level);
                // A match scores the seconds left, goes up a level and adds those seconds to a
                // fresh countdown.
                Assert.Equal(ShapeIn.INITIAL_CHRONO + chrono, (int)Host.Field(game, "Chrono"));
                // Two drags of almost a whole turn back: the rotation kept is beyond minus 2π.
                for (int i = 0; i < 2; i++)
                {
                    Host.Raise(game, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 20, game.Height / 2 + 5, 0));
                    Host.Raise(game, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 1, 20, game.Height / 2 - 5, 0));
                    Host.Raise(game, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 20, game.Height / 2 - 5, 0));
                }
                kept = (double)Host.Field(game, "UserCurrentDeltaAngle");
                Assert.True(kept < -2 * Math.PI);
                // The aim has the kept rotation taken off, and the next step expects the Return to
                // count as a match.
                Aim(game, (double)Host.Field(game, "ShapeAngle") - kept);
            },
            delegate
            {
                int level = game.Level;
                Host.Raise(game, "OnKeyDown", new KeyEventArgs(Keys.Return));
                Assert.Equal(level + 1, game.Level);
                // Half a turn away from the last match, so the Return after the wait is a miss.
                Aim(game, (double)Host.Field(game, "ShapeAngle") + Math.PI - kept);
            },
            Wait,
            delegate
            {
                game.Score = 1;
                Host.Raise(game, "OnKeyDown", new KeyEventArgs(Keys.Return));
                // From a score of 1, a miss takes two and leaves −1.
                Assert.Equal(-1, game.Score);
            },
            delegate { Assert.Null(Host.Game(form)); });
    }

    [Fact]
    public void ShapeInEndsWhenTheCountdownGoesBelowZero()
    {
        ITCrowdStartForm form = Host.NewForm();
        GameBase game = null;
        Action[] steps = new Action[] { Host.Start(form, "Shape In"), delegate
        {
            game = Host.Game(form);
            // The countdown starts at zero, and the twelve waits give it about 12 × 150 ms = 1.8 s
            // to go below zero and end the game.
            Host.SetField(game, "Chrono", 0);
        } }.Concat(Enumerable.Repeat(Wait, 12)).ToArray();
        Host.Run(form, steps.Concat(new Action[] { delegate { Assert.Null(Host.Game(form)); } }).ToArray());
        // The game stops at the first value below zero, −1, and does not go further.
        Assert.Equal(-1, (int)Host.Field(game, "Chrono"));
    }
}
