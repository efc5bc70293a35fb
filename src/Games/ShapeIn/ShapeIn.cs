/*
 * Runs a shape-matching game against a countdown: a random polygon drifts around the screen while
 * its outline is drawn rotated about the screen centre by the player's angle minus the shape's
 * hidden angle, turning green when they nearly agree. The player's angle comes from the tilt
 * vector or a screen drag, and the last four rounded angles are kept; a confirm that finds the
 * rounded target among them scores the seconds left, raises the level and adds time, while a wrong
 * one costs points. A one-second timer counts down, sounds alerts in the last seconds and ends the
 * game below zero. The timer tick and the paint work on shared state under a lock on the instance.
 */
namespace ITCrowdGame.Games.ShapeIn
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;
    using GCraoLib.Media.Imaging;
    using Microsoft.WindowsMobile.DirectX;

    public class ShapeIn : GameBase
    {
        /// <summary>
        /// Seconds given per shape; a solved shape adds this on top of what is left.
        /// </summary>
        protected internal static int INITIAL_CHRONO = 10;
        /// <summary>
        /// From this many seconds down to 0, each tick plays an alert and shows the big countdown.
        /// </summary>
        protected internal static int CHRONO_ALERT = 3;
        protected internal static int MINIMUM_SHAPE_SIDES = 3;
        /// <summary>
        /// Points lost per wrong confirm; the game ends once the score is below zero.
        /// </summary>
        protected internal static int MISTAKE_MALUS = 2;

        private static readonly GameProperties _properties = new GameProperties
                                                                 {
                                                                     Name = "Shape In",
                                                                     GSensorEqNavigation = false,
                                                                     GSensor_EmulationByMouse = GameProperties.GSensor_Emulation.XY,
                                                                     GSensorRequired = false,
                                                                     GSensorCompatible = true,
                                                                     TouchCompatible = true,
                                                                     TouchRequired = true
                                                                 };

        private readonly Timer _timerChrono = new Timer();
        private int Chrono = INITIAL_CHRONO;
        private int ChronoAlertFontSize = 50;
        private readonly Color BonusColorOK = Color.LimeGreen;
        private readonly Color BonusColorKO = Color.Red;
        private readonly SolidBrush ChronoBrush = new SolidBrush(Color.LimeGreen);
        private readonly SolidBrush ShapeBrush = new SolidBrush(Color.Orange);

        private Point Center;
        private double ShapeAngle;
        private Polygon Shape;
        private bool ShowChronoAlert;
        /// <summary>
        /// The last four player angles, rounded to one decimal, so a confirm is accepted if any
        /// recent angle matched the target.
        /// </summary>
        private readonly List<double> UserAngleHistory = new List<double>();
        private double UserStartAngleViaScreen;
        private double UserCurrentDeltaAngle;

        private Color BackgroundColor = Color.DarkGreen;
		
		public override GameProperties Properties
		{
			get { return _properties; }
		}

        /// <summary>
        /// Drift of the filled shape: added to its offset each paint and reversed on an axis when
        /// the shape touches that screen edge.
        /// </summary>
        private Vector2 movingShapeSpeed = new Vector2(0, 0);
        private Vector2 movingShapePosition = new Vector2(0, 0);
		
		/// <summary>
		/// NewShape and Center read Width and Height, so they are set after base.OnLoad.
		/// </summary>
		protected override void OnLoad(object sender, EventArgs e)
		{
		    Level = 1;
            _timerChrono.Interval = 1000;
            _timerChrono.Enabled = true;
            _timerChrono.Tick += _timerChrono_Tick;
		    base.OnLoad(sender, e);
            NewShape();
            Chrono = INITIAL_CHRONO;
            Center = new Point(Width / 2, Height / 2);
		}

        /// <summary>
        /// Counts down once per second. With CHRONO_ALERT 3: at 3, 2 and 1 the Dong sounds; at 0
        /// both the glass-break sound and the Dong play; the next tick takes Chrono to -1 and ends
        /// the game. Each tick resets the alert font to 50 so the big number shrinks from full size
        /// again.
        /// </summary>
        void _timerChrono_Tick(object sender, System.EventArgs e)
        {
            if (Paused)
                return;

            lock (this)
            {
                Chrono--;
                if (Chrono < 0)
                    GameOver(true);
                if (Chrono == 0)
                {
                    GameHost.SoundPlayer.PlaySFX(ShapeInResources.GlassBreak);
                    ShowChronoAlert = true;
                }
                if (Chrono >= 0 && Chrono <= CHRONO_ALERT)
                {
                    GameHost.SoundPlayer.PlaySFX(ITCrowdGame.Properties.Resources.Dong);
                    ShowChronoAlert = true;
                }
                ChronoAlertFontSize = 50;
            }
        }
		
		/// <summary>
		/// The point count grows with the level, MINIMUM_SHAPE_SIDES + Level / 2 + 1: level 1 gives
		/// 4 points, level 4 gives 6, each at least 15 px inside every edge.
		/// </summary>
		private void NewShape()
		{
            var random = new Random();
		    Shape = new Polygon();
		    for (int i = 0; i < MINIMUM_SHAPE_SIDES + (Level / 2) + 1 ; i++)
                Shape.Add(new Point(random.Next(Width - 30) + 15, random.Next(Height - 30) + 15));
            
            // Each axis speed is a random whole number in [-Level + 1, Level - 1) divided by 4; at
            // level 1 the range is empty and Next returns 0, so the shape does not drift, and at
            // level 3 the values -2..1 give -0.5 to 0.25.
            movingShapeSpeed = new Vector2(random.Next(-Level + 1, Level - 1) / 4f, random.Next(-Level + 1, Level - 1) / 4f);
			// Hidden target angle in [0, 2π).
			ShapeAngle = random.NextDouble() * Angle.TwoPI;
	        ShowChronoAlert = false;
		}
		
		protected override void OnPaintInBuffer(PaintEventArgs e)
		{
			if (Paused)
				return;

            lock (this)
            {
                var angle = HandleUserInput();

                e.Graphics.Clear(BackgroundColor);



                movingShapePosition.Add(movingShapeSpeed);

                // On touching a side edge the X speed is reversed and one step is applied at once
                // to move the shape back inside before drawing; the Y check below does the same
                // for the top and bottom.
                if ((Shape.MostLeftPoint.X + movingShapePosition.X <= 0)
                    || (Shape.MostRightPoint.X + movingShapePosition.X >= Width))
                {
                    movingShapeSpeed.X = -movingShapeSpeed.X;
                    movingShapePosition.X += movingShapeSpeed.X;
                }

                if ((Shape.LowestPoint.Y + movingShapePosition.Y <= 0)
                    || (Shape.HighestPoint.Y + movingShapePosition.Y >= Height))
                {
                    movingShapeSpeed.Y = -movingShapeSpeed.Y;
                    movingShapePosition.Y += movingShapeSpeed.Y;
                }

                e.Graphics.FillPolygon(ShapeBrush, Shape.Shift(movingShapePosition));

                var pen = new Pen(Color.White, 3);
                // Green within one fortieth of a turn (9 degrees) of the target.
                if (Math.Abs(angle - ShapeAngle) < Angle.TwoPI / 40)
                    pen.Color = Color.Green;
                e.Graphics.DrawPolygon(pen, Polygon.Rotate(Shape.ToArray(), Center, angle - ShapeAngle));
                pen.Dispose();

                var chrono = "Chrono:" + Chrono;
                SizeF sizeMeasure = e.Graphics.MeasureString(chrono, ScoreFont);
                e.Graphics.DrawString(chrono, ScoreFont, PlayingTimeBrush, Width - sizeMeasure.Width - 5, Height - sizeMeasure.Height - 5);
                e.Graphics.DrawString("Level:" + Level, ScoreFont, PlayingTimeBrush, 5, Height - sizeMeasure.Height - 5);

                // The big centred countdown shrinks every frame, by 5 pt while seconds remain and
                // by 3 pt at zero, where it shows the crack text instead of a number, and it is
                // hidden once the size reaches 0; it is red at or below CHRONO_ALERT.
                if (ShowChronoAlert)
                {
                    var fontChrono = new Font(FontFamily.GenericMonospace, ChronoAlertFontSize, FontStyle.Bold);
                    chrono = Chrono > 0 ? Chrono.ToString() : "C R A C K !";
                    sizeMeasure = e.Graphics.MeasureString(chrono, fontChrono);
                    ChronoBrush.Color = Chrono > CHRONO_ALERT ? BonusColorOK : BonusColorKO;
                    e.Graphics.DrawString(chrono, fontChrono, ChronoBrush, Width / 2f - (sizeMeasure.Width / 2), Height / 2f - (sizeMeasure.Height / 2));
                    fontChrono.Dispose();
                    ChronoAlertFontSize -= Chrono > 0 ? 5 : 3;
                    if (ChronoAlertFontSize <= 0)
                        ShowChronoAlert = false;
                }
                
                // The green or red flash set by a confirm lasts one frame; the next paint uses
                // dark green again.
                BackgroundColor = Color.DarkGreen;
            }
		}
		
		/// <summary>
		/// A Z reading of 7 or more counts as a confirm: the tilt is reset, Return is simulated,
		/// and the angle stays 0 for that frame. Otherwise the angle comes from X and Y when |Z| is
		/// under 8.5, and stays 0 when Z is -8.5 or lower.
		/// </summary>
		private double HandleUserInput()
		{
            var angle = 0.0;

            if (GVector.Z >= 7)
		    {
		        GVector = new Sensors.GVector();
                OnKeyDown(new KeyEventArgs(Keys.Return));
		    }
            else
            if (Math.Abs(GVector.Z) < 8.5)
                angle = GetUserAngle();
			return angle;
		}

        private double GetUserAngle()
		{
            // Tilt direction minus the angle where the current drag started, plus the turn left by
            // earlier drags; e.g. -0.5 rad becomes 2π - 0.5 ≈ 5.78.
            var angle = Math.Atan2(GVector.Y, GVector.X) - UserStartAngleViaScreen + UserCurrentDeltaAngle;
            // Negative results, however many turns below zero, are moved into [0, 2π) before the
            // modulo, because % keeps the sign of the dividend.
            if (angle < 0)
                angle = Angle.TwoPI + angle % Angle.TwoPI;
			angle %= Angle.TwoPI;
            // One-decimal rounding lets a confirm compare by equality with the rounded target;
            // e.g. a target of 2.46 matches a recorded 2.5.
            UserAngleHistory.Add(Math.Round(angle, 1));
            if (UserAngleHistory.Count > 4)
                UserAngleHistory.RemoveAt(0);
            return angle;
		}
		
        protected override void OnDoubleClick(EventArgs e)
		{
			base.OnDoubleClick(e);
			// A double tap confirms as well.
			OnKeyDown(new KeyEventArgs(Keys.Return));
		}

        /// <summary>
        /// A confirm succeeds when the rounded target is among the last four recorded angles;
        /// otherwise it counts as a mistake.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);

		    if (Paused == false
                && (e.KeyCode == Keys.ProcessKey || e.KeyCode == Keys.Return))
		        if (UserAngleHistory.IndexOf(Math.Round(ShapeAngle, 1)) >= 0)
		        {
                    _timerChrono.Enabled = false;
                    ValidateShape();
                    _timerChrono.Enabled = true;
		        }
		        else
		            InvalidateShape();
		}
		
		/// <summary>
		/// A hit scores the seconds left and adds a level and a fresh 10 seconds on top of the
		/// remainder; e.g. 4 seconds left gives +4 points and 14 seconds for the next shape.
		/// </summary>
		private void ValidateShape()
		{
		    BackgroundColor = Color.Green;
		    this.Refresh();
            GameHost.SoundPlayer.PlaySFX(ShapeInResources.Squeak, true);
			Score += Chrono;
			Level++;
			Chrono = INITIAL_CHRONO + Chrono;
			NewShape();
		}

        /// <summary>
        /// A miss costs MISTAKE_MALUS points; a score of 1 drops to -1 and ends the game.
        /// </summary>
        private void InvalidateShape()
		{
		    BackgroundColor = Color.Red;
		    this.Refresh();
		    GameHost.SoundPlayer.PlaySFX(ShapeInResources.ReverseSqueak, true);
			Score -= MISTAKE_MALUS;
			if (Score < 0)
				GameOver(true);
		}
		
		/// <summary>
		/// A drag starts from the angle of the press point in G-vector terms, which GetUserAngle
		/// subtracts.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
		    base.OnMouseDown(e);
            var pScreen = ConvertScreenToGVector(e);
            UserStartAngleViaScreen = Angle.FromVector(new Vector2((float) pScreen.X, (float)pScreen.Y));
		}
		
		/// <summary>
		/// A release confirms first, then folds this drag's turn into the running delta and clears
		/// the tilt, so the next drag continues from the angle reached.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
		    base.OnMouseUp(e);
			OnKeyDown(new KeyEventArgs(Keys.Return));
            UserCurrentDeltaAngle += Math.Atan2(GVector.Y, GVector.X) - UserStartAngleViaScreen;
            UserStartAngleViaScreen = 0;
            GVector = new Sensors.GVector();
        }

        /// <summary>
        /// The countdown timer is stopped before disposal so it raises no more ticks.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            _timerChrono.Enabled = false;
            base.Dispose(disposing);
        }
    }
}
