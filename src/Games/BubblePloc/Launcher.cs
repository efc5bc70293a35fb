/*
 * Holds the launcher at the bottom centre of the game area, sweeping its aim back and forth on
 * each Move until a launch pauses it. LaunchNewBall turns the current angle into a direction,
 * creates a small randomly coloured Ball just outside the launcher base, adds it to Game.Balls and
 * sets it growing to the initial size. As an IBall the launcher is an obstacle that takes no
 * damage and never explodes.
 */
using System;
using System.Drawing;
using Microsoft.WindowsMobile.DirectX;
using GCraoLib.Media.Imaging;

namespace ITCrowdGame.Games.BubblePloc
{
    public class Launcher : IBall
    {
        private readonly BubblePloc Game;
        public bool Paused;
        private readonly Vector2 _position; 
        public Vector2 Position
        {
            get { return _position; }
        }

        /// <summary>
        /// Aim in radians; Move keeps it between MinimumAngle and MaximumAngle.
        /// </summary>
        public double LauncherAngle = Angle.HalfPI;
        private double RotationSpeed = Math.PI / 120;
        private const double MinimumAngle = Math.PI / 15;
        private const double MaximumAngle = Math.PI * 14 / 15;
        private readonly Pen _tubePen = new Pen(Color.White, BubblePloc.TUBE_WIDTH);
        private readonly Pen _basePen = new Pen(Color.White, 1);

        public Launcher(BubblePloc Game)
        {
            this.Game = Game;
            _position.X = (float)Game.Width / 2;
            _position.Y = Game.Height;

            _basePen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
        }

        public Ball LaunchNewBall()
        {
            Random rnd = new Random();
            Vector2 BulletDirection = Angle.ToVector(LauncherAngle);
            // Screen Y grows downward, so Y is flipped to aim up, as Paint also does.
            BulletDirection.Y = -BulletDirection.Y;
            Vector2 launcherPoint = BulletDirection * (BubblePloc.BASE_LENGTH + 2);
            Vector2 speed = BulletDirection * BubblePloc.INITIAL_SPEED;

            // Colour channels are random within 100–249, 75–199 and 100–249. Radius is set before
            // X and Y so their screen position uses it.
            Ball _ball = new Ball(this.Game) 
                { 
                    Radius = 2F, 
                    X = this.Position.X + launcherPoint.X, 
                    Y = this.Position.Y + launcherPoint.Y, 
                    Speed = speed, 
                    Color = Color.FromArgb(rnd.Next(150) + 100, rnd.Next(125) + 75, rnd.Next(150) + 100) 
                };

            _ball.X -= _ball.Radius;
            _ball.Y -= _ball.Radius;

            Game.Balls.Add(_ball);

            _ball.SetTargetRadius(BubblePloc.INITIAL_BALL_RADIUS, 1);
            // Stops the sweep; Move does nothing until Paused is cleared.
            Paused = true;
            return _ball;
        }

        public void Paint(Graphics pBuffer)
        {
            pBuffer.DrawEllipse(this._basePen, (int)(this.Position.X - BubblePloc.BASE_LENGTH), (int)(this.Position.Y - BubblePloc.BASE_LENGTH), BubblePloc.BASE_LENGTH + BubblePloc.BASE_LENGTH, BubblePloc.BASE_LENGTH + BubblePloc.BASE_LENGTH);

            Vector2 v = Angle.ToVector(LauncherAngle) * BubblePloc.TUBE_LENGTH;
            pBuffer.DrawLine(_tubePen, (int)this.Position.X, (int)this.Position.Y + 5, (int)(this.Position.X + v.X), (int)(this.Position.Y - v.Y + 5));
        }

        public void Move()
        {
            if (Paused)
                return;

            LauncherAngle += RotationSpeed;
            // Past either limit the step is reversed and undone. At π/120 per frame, a sweep from
            // the starting angle to MaximumAngle takes about 52 frames.
            if (LauncherAngle <= MinimumAngle || LauncherAngle > MaximumAngle)
            {
                RotationSpeed = -RotationSpeed;
                LauncherAngle += RotationSpeed;
            }
        }
 

        #region IBall Members

        /// <summary>
        /// Hits on the launcher never count: Impact is fixed at 1 and writes are dropped.
        /// </summary>
        public int Impact
        {
            get { return 1; }
            set { }
        }

        public void StartExplode()
        { }

        #endregion
    }
}
