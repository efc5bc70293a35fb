/*
 * Models one bubble: it is launched, slows under friction, bounces off walls, the launcher and
 * other balls, then stops and inflates until it meets the nearest element, and a struck ball
 * explodes once its hits exceed the resistance. Move runs the physics each frame and reports what
 * happened as a MoveResult. Paint draws the ball and then calls ChangeRadius, which steps the
 * radius toward its target and advances the BallState flags. The Radius, X and Y setters keep
 * diameter, kernel radius and the top-left screen position in step, so radius changes are followed
 * by UpdateCenter. The nested Detector animates the pulsing perimeter, hit flash and hit-count
 * LEDs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Microsoft.WindowsMobile.DirectX;

using GCraoLib.Media.Imaging;

namespace ITCrowdGame.Games.BubblePloc
{
    public class Ball : IBall, IDisposable
    {
        private readonly BubblePloc Game;
        /// <summary>
        /// Displacement in pixels added to the centre on every BasicMove; friction scales it down
        /// each frame and it is zeroed when the ball stops.
        /// </summary>
        public Vector2 Speed;
        /// <summary>
        /// Per-ball animation state for the perimeter, hit flash and LEDs; every Impact assignment
        /// starts its flash.
        /// </summary>
        private readonly Detector perimeter = new Detector();
        private Rectangle Bounds;
        /// <summary>
        /// One brush per impact level, indexed by Impact and built by the Color setter.
        /// </summary>
        public SolidBrush[] Brushes;
        public Pen Pen;

        private readonly Font ImpactFont = new Font(FontFamily.GenericSansSerif, BubblePloc.INITIAL_BALL_RADIUS, FontStyle.Bold);
        /// <summary>
        /// Measured size of the impact number, cached and recomputed only when
        /// ForceUpdateImpactFont is set.
        /// </summary>
        private SizeF ImpactTextSize;

        /// <summary>
        /// Pixels the radius moves toward _targetRadius per frame in ChangeRadius.
        /// </summary>
        private float _growSpeed;

        private int _diameter;
        private float _radius;
        /// <summary>
        /// Radius of the filled inner disc drawn at Medium and High quality, kept by the Radius
        /// setter.
        /// </summary>
        private int _kernelRadius;

        private BallState _state = BallState.Moving;

        /// <summary>
        /// Growing is a bit that combines with other states. Exploding (0x21) carries the Growing
        /// bit, so IsGrowing holds while a ball shrinks away, and ChangeRadius relies on that to
        /// finish the explosion.
        /// </summary>
        [Flags]
        public enum BallState
        {
            Growing = 0x1,
            Moving = 0x2,
            MovingAndGrowing = 0x3,
            Detecting = 0x4,
            DetectingAndGrowing = 0x5,
            Delimiting = 0x8,
            DelimitingAndGrowing = 0x9,
            Waiting = 0x10,
            Exploding = 0x21,
            Exploded = 0x40
        }

        public bool IsGrowing
        {
            get { return (this.State & BallState.Growing) == BallState.Growing; }
        }

        public bool IsMoving
        {
            get { return (this.State & BallState.Moving) == BallState.Moving; }
        }

        private bool IsDetecting
        {
            get
            {
                // Waiting is matched exactly and the others by bit, so the perimeter animates
                // while detecting, delimiting or waiting but not while exploding.
                return (this.State & BallState.Detecting) == BallState.Detecting 
                || (this.State & BallState.Delimiting) == BallState.Delimiting
                || this.State == BallState.Waiting;
            }
        }

        public BallState State
        {
            get { return this._state; }
            set { this._state = value; }
        }

        public Color Color
        {
            // Builds a ramp from the given colour toward red, one brush per impact level. For
            // example, with four brushes, index 1 mixes 3/4 of the colour with 1/4 red; index 0 is
            // the plain colour and the last index never reaches pure red.
            set
            {
                this.Brushes = new SolidBrush[BubblePloc.INITIAL_BALL_RESISTANCE + 1];
                int NumCeldas = this.Brushes.Length;
                for (int i = 0; i < NumCeldas; i++)
                {
                    int c = NumCeldas - i;
                    this.Brushes[i] = new SolidBrush(Color.FromArgb(
                        (c * value.R + i * Color.Red.R) / NumCeldas,
                        (c * value.G + i * Color.Red.G) / NumCeldas,
                        (c * value.B + i * Color.Red.B) / NumCeldas));
                }

                // Only this pen's width lasts, since Paint recolours it from Brushes[Impact] every
                // frame.
                this.Pen = new Pen(value, 2);
            }
        }

        public int Diameter
        {
            get { return this._diameter; }
        }

        public float Radius
        {
            get
            {
                return this._radius;
            }
            set
            {
                this._radius = value;
                // The radius is truncated before doubling, so a radius of 2.5 gives a diameter of
                // 4.
                this._diameter = (int)value * 2;
                // At or below the initial size the kernel fills the whole ball.
                if (BubblePloc.INITIAL_BALL_RADIUS >= this._radius)
                {
                    this._kernelRadius = (int)this._radius;
                }
                else if (BubblePloc.INITIAL_BALL_RADIUS < this._radius && this._radius <= this._targetRadius)
                {
                    // Once past the initial size, the filled kernel shrinks from the initial
                    // radius toward half of it as the radius nears the target. A ball shrinking
                    // toward a smaller target keeps its kernel.
                    this._kernelRadius = (int)((1d - this._radius / this._targetRadius) * (BubblePloc.INITIAL_BALL_RADIUS - BubblePloc.INITIAL_BALL_RADIUS / 2d) + BubblePloc.INITIAL_BALL_RADIUS / 2d);
                }
            }
        }

        public int KernelRadius
        {
            get { return this._kernelRadius; }
        }

        private Vector2 _position;
        /// <summary>
        /// Position is read-only; move the ball through X and Y so the screen position follows.
        /// </summary>
        public Vector2 Position
        {
            get { return this._position; }
        }

        public float X
        {
            get { return this._position.X; }
            // The screen position is the top-left of the bounding box and uses the radius current
            // at this moment, so it lags behind a Radius change until X is set again.
            set
            {
                this._position.X = value;
                this._screenPosition.X = value - this.Radius;
            }
        }

        public float Y
        {
            get { return this._position.Y; }
            set
            {
                this._position.Y = value;
                this._screenPosition.Y = value - this.Radius;
            }
        }

        private readonly Brush ImpactBrush = new SolidBrush(Color.Blue);
        private int _impact;
        /// <summary>
        /// Impact indexes Brushes, so it must stay within 0 to INITIAL_BALL_RESISTANCE; every
        /// assignment restarts the Detector flash and sets the LEDs.
        /// </summary>
        public int Impact
        {
            get { return this._impact; }
            set
            {
                this._impact = value;
                perimeter.StartImpactAnimation(this._impact);
            }
        }

        private Vector2 _screenPosition;
        /// <summary>
        /// Starts true so the first Paint measures the impact text before drawing it.
        /// </summary>
        private bool ForceUpdateImpactFont = true;
        private float _targetRadius = BubblePloc.INITIAL_BALL_RADIUS;

        public Ball(BubblePloc Game)
        {
            this.Game = Game;
        }

        /// <summary>
        /// Reassigning X and Y to themselves recomputes the top-left screen position from the
        /// current radius; call it after any radius change.
        /// </summary>
        private void UpdateCenter()
        {
            this.X = this.X;
            this.Y = this.Y;
        }

        private void UpdateImpactFont(Graphics g)
        {
            this.ForceUpdateImpactFont = false;
            this.ImpactTextSize = g.MeasureString(this.Impact.ToString(), this.ImpactFont);
        }

        /// <summary>
        /// A ball whose radius has reached zero removes itself from Game.Balls and adds a point
        /// instead of drawing. ChangeRadius runs after drawing, so a radius change shows on the
        /// next frame.
        /// </summary>
        public void Paint(Graphics g)
        {

            if (this.Radius <= 0)
            {
                this.FinishExplode();
            }
            else
            {
                if (this.ForceUpdateImpactFont)
                    this.UpdateImpactFont(g);

                this.Pen.Color = this.Brushes[this.Impact].Color;
                this.Bounds = new Rectangle((int)this._screenPosition.X, (int)this._screenPosition.Y, this._diameter, this._diameter);

                // Low quality draws an outline and the impact number; Medium and High draw the
                // animated perimeter, the kernel disc and, while waiting, the LEDs.
                switch (GameUserSettings.ImageQuality)
                {
                    case GameUserSettings.Quality.Low:
                        g.DrawEllipse(this.Pen, this.Bounds);
                        g.DrawString(this.Impact.ToString(), this.ImpactFont, ImpactBrush, this.X - ImpactTextSize.Width / 2, this.Y - ImpactTextSize.Height / 2);
                        break;
                    case GameUserSettings.Quality.Medium:
                    case GameUserSettings.Quality.High:
                        this.perimeter.Paint(g, this);
                        g.FillEllipse(this.Brushes[this.Impact], (int)(this.X - this._kernelRadius), (int)(this.Y - this._kernelRadius), this._kernelRadius * 2, this._kernelRadius * 2);
                        this.perimeter.PaintLeds(g, this);
                        break;
                    default:
                        break; // Ignore.
                }
            }
            this.ChangeRadius();
        }

        /// <summary>
        /// No-op when the target equals the current radius. Growing adds the Growing bit to the
        /// present state; shrinking replaces the state with Exploding, which also carries that bit.
        /// </summary>
        public void SetTargetRadius(float radius, float speed)
        {
            if (radius != this.Radius)
            {
                this._growSpeed = speed;
                this._targetRadius = radius;

                this.ForceUpdateImpactFont = true;

                if (radius >= this.Radius)
                    this.State |= BallState.Growing;
                else 
                    this.State = BallState.Exploding;
            }
        }

        #region Detecting

        /// <summary>
        /// Draws a ball's detection effects: a perimeter that pulses over a 35-frame clock, a short
        /// flash after each hit and three LEDs showing the impact count. The clock advances only
        /// while the ball is detecting.
        /// </summary>
        private class Detector
        {
            Led _led1 = new Led();
            Led _led2 = new Led();
            Led _led3 = new Led();

            private const float ANIMATION_DURATION = 35;
            private const float ANIMATION_HALF_DURATION = ANIMATION_DURATION / 2;
            private const float FLASH_DURATION = 5;

            /// <summary>
            /// Frame counter for the pulse, kept within 0 to 34 by the modulo in Paint.
            /// </summary>
            private int _animationClock;

            private Color DetectorColor = Color.Red;
            private Color PerimeterColor = Color.Red;

            private class Led
            {
                public bool On;
                private static readonly Brush LedBrushOn = new SolidBrush(Color.Red);
                private static readonly Brush LedBrushOff = new SolidBrush(Color.DarkRed);
                private static readonly Pen LedPen = new Pen(Color.White);

                public void Paint(Graphics g, int X, int Y)
                {
                    // The LED's Radius is used as the box's width and height.
                    Rectangle boundingBox = new Rectangle(X, Y, (int)Radius, (int)Radius);
                    g.FillEllipse(this.On ? Led.LedBrushOn : Led.LedBrushOff, boundingBox);
                    g.DrawEllipse(Led.LedPen, boundingBox);
                }
                public float Radius = BubblePloc.INITIAL_BALL_RADIUS / 2f;
            }

            private static readonly Color COLOR_FLASH = Color.LightYellow;
            private static readonly Color COLOR_ON = Color.Red;
            private static readonly Color COLOR_OFF = Color.DarkRed;

            /// <summary>
            /// Frames of flash left; counts down in PaintPerimeter.
            /// </summary>
            public float _flashDuration;
            private bool _flash;
            public bool Flash
            {
                get { return this._flash; }
                // Any assignment, even false, resets the countdown to FLASH_DURATION.
                set
                {
                    this._flash = value;
                    this._flashDuration = FLASH_DURATION;
                }
            }

            public void PaintLeds(Graphics g, Ball ball)
            {
                // LEDs show only while Waiting: one above the centre and two side by side below
                // it.
                if (ball.State == BallState.Waiting)
                {
                    float halfLedRadius = this._led2.Radius / 2;
                    _led1.Paint(g, (int)(ball.X - halfLedRadius), (int)(ball.Y - 2 * halfLedRadius - 1));
                    _led2.Paint(g, (int)(ball.X - (2 * halfLedRadius) - 1), (int)(ball.Y + 1));
                    _led3.Paint(g, (int)(ball.X + 1), (int)(ball.Y + 1));
                }
            }

            private void PaintPerimeter(Graphics g, Ball ball)
            {
                if (ball.IsDetecting)
                {
                    // The inner rings expand from the centre to nearly the full radius over one
                    // clock cycle; at clock 17 they sit just under half the radius.
                    float percent = this._animationClock / ANIMATION_DURATION;
                    float r = ball.Radius * percent;

                    // Five rings, 2 pixels apart inward, fade from the perimeter colour toward
                    // black by factors 0, 0.2 up to 0.8.
                    for (float i = 0; i < 10; i += 2f)
                    {
                        float _r = r - i;
                        using (Pen pen = new Pen(Texture.Gradient(this.PerimeterColor, Color.Black, i / 10), 2))
                            g.DrawEllipse(pen, (int)(ball.X - _r), (int)(ball.Y - _r), (int)(_r * 2), (int)(_r * 2));
                    }

                    // The outline is drawn at full radius; during a flash it blends from the flash
                    // colour toward red as the countdown runs out.
                    using (Pen pen = new Pen(Flash ? Texture.Gradient(COLOR_FLASH, COLOR_ON, this._flashDuration / FLASH_DURATION) : this.PerimeterColor, 2))
                        g.DrawEllipse(pen, (int)(ball.X - ball.Radius), (int)(ball.Y - ball.Radius), ball.Diameter, ball.Diameter);

                    if (Flash)
                    {
                        this._flashDuration--;
                        if (this._flashDuration <= 0)
                            Flash = false;
                    }
                }
            }

            public void Paint(Graphics g, Ball ball)
            {
                if (ball.IsDetecting)
                {
                    // percent runs from 0 to about 1.94. The two halves mirror each other so the
                    // colours loop without a jump: at clock 0 the gradient factors are 1 and 0,
                    // midway they would be 0 and 1, and at clock 34 they are back near 1 and 0.
                    float percent = _animationClock / ANIMATION_HALF_DURATION;
                    if (this._animationClock < ANIMATION_HALF_DURATION)
                    {
                        DetectorColor = Texture.Gradient(COLOR_ON, COLOR_OFF, 1 - percent);
                        PerimeterColor = Texture.Gradient(COLOR_ON, COLOR_OFF, percent);
                    }
                    else
                    {
                        DetectorColor = Texture.Gradient(COLOR_ON, COLOR_OFF, percent - 1);
                        PerimeterColor = Texture.Gradient(COLOR_ON, COLOR_OFF,   2  - percent);
                    }

                    this.PaintPerimeter(g, ball);
                    this._animationClock++;
                    this._animationClock %= (int)ANIMATION_DURATION;
                }
            }

            /// <summary>
            /// Flashes on every hit and lights as many LEDs as the impact count; values outside 0
            /// to 3 flash but leave the LEDs as they were.
            /// </summary>
            public void StartImpactAnimation(int impact)
            {
                Flash = true;
                switch (impact)
                {
                    case 3:
                        _led3.On = true;
                        _led2.On = true;
                        _led1.On = true;
                        break;
                    case 2:
                        _led3.On = false;
                        _led2.On = true;
                        _led1.On = true;
                        break;
                    case 1:
                        _led3.On = false;
                        _led2.On = false;
                        _led1.On = true;
                        break;
                    case 0:
                        _led3.On = false;
                        _led2.On = false;
                        _led1.On = false;
                        break;
                    default:
                        break;
                }
            }
        }

        #endregion


        /// <summary>
        /// Returns the gap, in whole pixels, from the centre to the nearest thing: each side wall,
        /// the top, the launcher's horizontal line, the launcher base, or the surface of another
        /// ball. It becomes the target radius when the ball stops, so the ball inflates until it
        /// touches that thing. For example, a ball centred 30 pixels from the left wall with
        /// everything else farther away gets 30.
        /// </summary>
        private int FindClosestElementDistance()
        {
            List<float> list = new List<float>();

            Vector2 l = new Vector2(0, this.Y);
            Vector2 r = new Vector2(this.Game.Width, this.Y);
            Vector2 t = new Vector2(this.X, 0);
            Vector2 d = new Vector2(this.X, this.Game.Launcher.Position.Y);
            Vector2 p = new Vector2(this.Game.Launcher.Position.X, this.Game.Launcher.Position.Y);

            list.Add(Pixel.DistanceExact(this._position, l));
            list.Add(Pixel.DistanceExact(this._position, r));
            list.Add(Pixel.DistanceExact(this._position, t));
            list.Add(Pixel.DistanceExact(this._position, d));
            // Less BASE_LENGTH to measure to the edge of the launcher base rather than its centre.
            list.Add(Pixel.DistanceExact(this._position, p) - BubblePloc.BASE_LENGTH);
            foreach (Ball ball in this.Game.Balls)
            {
                if (ball == this)
                    continue;
                // Less the other ball's radius so the distance is to its surface; this ball's own
                // entry is skipped.
                list.Add(Pixel.DistanceExact(this._position, ball.Position) - ball.Radius);
            }

            list.Sort();

            // The five fixed entries keep the list from ever being empty; the smallest is
            // truncated toward zero.
            return (int)list[0];
        }

        /// <summary>
        /// Runs once per Paint: steps the radius toward the target by _growSpeed while more than
        /// one step remains, then snaps to the target and moves the state on. For example, from 10
        /// toward 15 at speed 2 it goes 12, 14, then snaps to 15.
        /// </summary>
        private void ChangeRadius()
        {
            float Diff = Math.Abs(this.Radius - this._targetRadius);
            if (Diff > this._growSpeed)
            {
                // Only exactly Moving or exactly Detecting gain the Growing bit here; other states
                // keep theirs.
                if (this.State == BallState.Moving)
                    this.State |= BallState.Growing;
                if (this.State == BallState.Detecting)
                    this.State |= BallState.Growing;

                this.ForceUpdateImpactFont = true;

                this.Radius += (this.Radius < this._targetRadius ? this._growSpeed : -this._growSpeed);
                this.UpdateCenter();
            }
            else
            {
                if (IsGrowing)
                {
                    this.Radius = this._targetRadius;
                    this.ForceUpdateImpactFont = true;
                    this.UpdateCenter();

                    // DetectingAndGrowing (0x5) is tested by mask, so a detecting ball that
                    // reached its size becomes Delimiting; Exploding (0x21) fails that mask and
                    // becomes Exploded, and with radius 0 the next Paint removes it.
                    if ((this.State & BallState.DetectingAndGrowing) == BallState.DetectingAndGrowing)
                        this.State = BallState.Delimiting;
                    else if (this.State == BallState.Exploding)
                        this.State = BallState.Exploded;
                    else if (this.IsGrowing)
                        this.State &= ~BallState.Growing;
                }
                else
                {
                    // A delimiting ball with no growth left moves to Waiting one frame later,
                    // which shows its LEDs.
                    if (this.State == BallState.Delimiting)
                    {
                        this.State = BallState.Waiting;
                    }
                    else if (this.State == BallState.Exploding)
                    {
                        this.State = BallState.Exploded;
                    }
                }
            }
        }

        /// <summary>
        /// Shrinks to radius 0 at 2 pixels per frame; SetTargetRadius switches the state to
        /// Exploding.
        /// </summary>
        public void StartExplode()
        {
            this.SetTargetRadius(0, 2);
        }

        private void FinishExplode()
        {
            Game.Balls.Remove(this);
            Game.Score++;
        }

        #region Moving

        public enum MoveResult
        {
            None,
            Move,
            BounceBall,
            BounceWall,
            Detect,
            Exit,
            Explode
        }

        /// <summary>
        /// Moves one step, then resolves at most one of: a left, right or top wall bounce, leaving
        /// past the launcher line, or a ball hit. Leaving returns Exit at once, skipping friction;
        /// otherwise friction runs last and a Detect from it overrides the bounce result.
        /// </summary>
        public MoveResult Move()
        {
            MoveResult pRes = MoveResult.Move;
            this.BasicMove();

            if (this.X - this.Radius < 0)
            {
                pRes = MoveResult.BounceWall;
                this.BounceHorizontal(this.Radius);
            }
            else if (this.X + this.Radius > this.Game.Width)
            {
                pRes = MoveResult.BounceWall;
                this.BounceHorizontal(this.Game.Width - this.Radius);
            }
            else if (this.Y - this.Radius < 0)
            {
                pRes = MoveResult.BounceWall;
                this.BounceVertical(this.Radius);
            }
            else if (this.Y + this.Radius > this.Game.Launcher.Position.Y)
                return MoveResult.Exit;
            else
            {
                IBall Ball = this.GetTouchedBall();
                if (Ball != null)
                    pRes = this.BounceAgainstBall(Ball);
            }

            MoveResult res = SlowDown();
            return res != MoveResult.None ? res : pRes;
        }

        private void BasicMove()
        {
            this.X += this.Speed.X;
            this.Y += this.Speed.Y;
        }

        private MoveResult SlowDown()
        {
            // Friction is multiplicative; once the speed drops below 1 pixel per frame (squared
            // length under 1) the ball stops. The Empty check keeps an already stopped ball from
            // stopping again each frame.
            this.Speed *= BubblePloc.FRICTION;
            if (this.Speed != Vector2.Empty && this.Speed.LengthSq() < 1)
            {
                StopAndDetect();
                return MoveResult.Detect;
            }

            return MoveResult.None;
        }

        private void StopAndDetect()
        {
            this.Speed = Vector2.Empty;
            this.State = BallState.Detecting;
            // The ball inflates until it meets the nearest element; if that element is already
            // closer than its radius, SetTargetRadius makes the ball explode instead.
            this.SetTargetRadius(this.FindClosestElementDistance(), 2);
            this.UpdateCenter();
        }

        public void CatchUp(Vector2 pCatchUp)
        {
            // pCatchUp is a copy, so scaling it leaves the caller's vector unchanged.
            pCatchUp *= BubblePloc.CATCHUP_INFLUENCE;
            this.Speed.Add(pCatchUp);
        }

        /// <summary>
        /// Returns the launcher if within reach, else the first ball in Game.Balls that overlaps
        /// this one, else null. Squared distances are compared, so no square root is taken.
        /// </summary>
        private IBall GetTouchedBall()
        {
            float needed_dist = this.Radius + BubblePloc.BASE_LENGTH;

            if (Pixel.DistanceSq(this._position, this.Game.Launcher.Position) <= (needed_dist * needed_dist))
                return this.Game.Launcher;
            else
            {
                IBall Ball = null;
                foreach (Ball ball in this.Game.Balls)
                {
                    if (ball == this)
                        continue;
                    needed_dist = this.Radius + ball.Radius;

                    if (Pixel.DistanceSq(this._position, ball.Position) <= (needed_dist * needed_dist))
                    {
                        Ball = ball;
                        break;
                    }
                }
                return Ball;
            }
        }

        private void BounceHorizontal(float newX)
        {
            this.X = newX;
            this.Speed.X = -this.Speed.X;
        }

        private void BounceVertical(float newY)
        {
            this.Y = newY;
            this.Speed.Y = -this.Speed.Y;
        }

        private MoveResult BounceAgainstBall(IBall ball)
        {
            MoveResult pRes = MoveResult.BounceBall;

            Vector2 D = this.Position - ball.Position;
            // The second argument is D turned a quarter turn, perpendicular to the line between
            // the two centres.
            this.Speed = Vector.Reflect(this.Speed, new Vector2(-D.Y, D.X));

            // Only a Ball takes damage; the launcher's Impact ignores writes.
            if (ball is Ball)
            {
                ball.Impact += 1;

                // Past the resistance the struck ball resets its impact, which also clears its
                // LEDs, and starts exploding.
                if (ball.Impact > BubblePloc.INITIAL_BALL_RESISTANCE)
                {
                    ball.Impact = 0;

                    ball.StartExplode();

                    pRes = MoveResult.Explode;
                }
            }
            // One extra step after the reflection moves the ball on with its new speed.
            this.BasicMove();
            return pRes;
        }
        #endregion

        #region IDisposable Members

        public void Dispose()
        {

        }

        #endregion
    }
}
