/*
 * Runs a launch-and-steer ball game: a Launcher produces balls one at a time, a tap or Return
 * launches one, and while the current ball moves a drag across the screen gives it a push. Each
 * game tick moves the launcher, moves the current ball and plays a sound chosen from the ball's
 * move result, ending the game when that result is an exit. Once the current ball reaches the
 * Waiting state it is released and the launcher is unpaused for the next one. The drag's start and
 * end points are shared by the mouse handlers, the tick and the painter, which draws them as a
 * green line.
 */
namespace ITCrowdGame.Games.BubblePloc
{
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Windows.Forms;
    using System.Collections.Generic;
    using GCraoLib.Media.Imaging;
    using Microsoft.WindowsMobile.DirectX;

	public class BubblePloc : GameBase
	{
		#region Properties
		protected internal static float CATCHUP_INFLUENCE = 2f / 1000;
		// The friction applied to the ball (whose speed is lowered by this coefficient)
		protected internal static float FRICTION = 0.987f;
		// The speed each time a ball is launch
		protected internal static float INITIAL_SPEED = 7;
		// The initial ball size
		protected internal static float INITIAL_BALL_RADIUS = 8;
		// The tallness of the tube, which evolves slightly with the deepness.
		protected internal static int TUBE_LENGTH = 20;
		// The initial width of the tube
		protected internal static int TUBE_WIDTH = 8;
		// The wideness of the base.
		protected internal static int BASE_LENGTH = 25;
		protected internal static int INITIAL_BALL_RESISTANCE = 3;

		/// <summary>
		/// Touch-only game: no G-sensor use and no mouse emulation of one.
		/// </summary>
		private static readonly GameProperties _properties =
            new GameProperties
				{
                    GSensor_EmulationByMouse = GameProperties.GSensor_Emulation.None,
					GSensorRequired = false,
					TouchCompatible = true,
					TouchRequired = false,
					GSensorCompatible = false,
					GSensorEqNavigation = false,
					Name = "Bubble Ploc"
				};
		
		public override GameProperties Properties
		{
			get { return _properties; }
		}
		#endregion
		
		#region Variables
		protected internal ImageAttributes TransparentAttributes;
        internal Launcher Launcher;
		// The current ball we can act on.
		internal Ball CurrentBall;

		private Vector2 StartCatchUp;
		private Vector2 EndCatchUp;
        private readonly Pen CatchUpPen = new Pen(Color.LimeGreen, 3);
        #endregion

        internal readonly List<Ball> Balls = new List<Ball>();
        
        /// <summary>
        /// Scales the static sizes from the primary screen area, overwriting the defaults above for
        /// every instance; e.g. a 240×320 screen gives 76800 / 4000 = 19 (integer division), so
        /// BASE_LENGTH 19, TUBE_LENGTH (int)18.05 = 18 and TUBE_WIDTH 19 / 4 + 1 = 5.
        /// </summary>
        public BubblePloc()
		{
            var bounds = Screen.PrimaryScreen.Bounds;
            INITIAL_BALL_RADIUS = (bounds.Width * bounds.Height) / 4000;
            BASE_LENGTH = (int)INITIAL_BALL_RADIUS;
            TUBE_LENGTH = (int)(BASE_LENGTH * .95);
            TUBE_WIDTH = (BASE_LENGTH / 4) + 1;
		}

		protected override void OnLoad(object sender, EventArgs e)
		{
			base.OnLoad(sender, e);

            Launcher = new Launcher(this);
            TransparentAttributes = new ImageAttributes();
            // Images drawn with these attributes skip pure black pixels, the same colour the
            // buffer is cleared to.
            TransparentAttributes.SetColorKey(Color.Black, Color.Black);
		}

        protected override void OnPaintInBuffer(Graphics gBuffer)
        {
            if (IsQuiting)
                return;

            gBuffer.Clear(Color.Black);

            // Painted from last to first, so balls earlier in the list end up on top.
            for (int i = Balls.Count - 1; i >= 0; i--)
                Balls[i].Paint(gBuffer);

            Launcher.Paint(gBuffer);

            // Vector2.Empty marks an unset drag end, so the push line only appears while a ball
            // moves and both ends of a drag are known.
            if (CurrentBall != null && CurrentBall.IsMoving && StartCatchUp != Vector2.Empty && EndCatchUp != Vector2.Empty)
                gBuffer.DrawLine(CatchUpPen, (int)StartCatchUp.X, (int)StartCatchUp.Y, (int)EndCatchUp.X, (int)EndCatchUp.Y);
        }
		
		/// <summary>
		/// A press doubles as the launch key, so a tap launches a ball when none is current, and it
		/// also records where a push drag begins.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
            base.OnMouseDown(e);
            if (Paused)
                return;
            OnKeyDown(new KeyEventArgs(Keys.Return));
            StartCatchUp = new Vector2(e.X, e.Y);
		}

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (Paused)
                return;
            EndCatchUp = new Vector2(e.X, e.Y);
        }

        protected override void OnMouseUp(MouseEventArgs e)
		{
            base.OnMouseUp(e);
            if (Paused)
                return;
            
			// The push runs from the press point to the release point; e.g. a press at (100,200)
			// and a release at (130,150) give (30,-50).
			if (CurrentBall != null && CurrentBall.IsMoving && StartCatchUp != Vector2.Empty)
			{
                Vector2 catchUpVector = new Vector2(e.X, e.Y);
                catchUpVector.Subtract(StartCatchUp);
				CurrentBall.CatchUp(catchUpVector);
			}
            // Both ends are cleared whatever happened, so the next drag starts fresh.
            StartCatchUp = Vector2.Empty;
            EndCatchUp = Vector2.Empty;
		}
		
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);

			// A ball is only launched when none is in play, so presses during a flight start
			// nothing.
			if (Paused == false
                && CurrentBall == null
                && (e.KeyCode == Keys.ProcessKey || e.KeyCode == Keys.Return))
				CurrentBall = Launcher.LaunchNewBall();
		}

        protected override void ProcessGameAndInvalidate()
		{
			base.ProcessGameAndInvalidate();
            if (Paused || IsQuiting)
                return;

            Launcher.Move();

            if (CurrentBall != null)
            {
                if (CurrentBall.IsMoving)
                {
                    // Get the move result so we can act on it.
                    var res = CurrentBall.Move();
                    switch (res)
                    {
                        case Ball.MoveResult.BounceBall:
                            GameHost.SoundPlayer.PlaySFX(BubblePlocResources.bzzzz);
                            break;
                        case Ball.MoveResult.Detect:
                            GameHost.SoundPlayer.PlaySFX(BubblePlocResources.Radar);
                            break;
                        case Ball.MoveResult.BounceWall:
                            GameHost.SoundPlayer.PlaySFX(BubblePlocResources.Rubbing);
                            break;
                        case Ball.MoveResult.Explode:
                            GameHost.SoundPlayer.PlaySFX(BubblePlocResources.bzzzzpeak);
                            break;
                        case Ball.MoveResult.Exit:
                            // Game over.
                            GameOver(true);
                            break;
                    }
                }
                else
                {
                    // A ball that has stopped can't be pushed, so any drag in progress is dropped.
                    StartCatchUp = Vector2.Empty;
                    EndCatchUp = Vector2.Empty;
                }
                // Clearing CurrentBall here is what lets OnKeyDown launch another ball.
                if (CurrentBall.State == Ball.BallState.Waiting)
                {
                    CurrentBall = null;
                    Launcher.Paused = false; // Launch next ball.
                }
            }
		}
	}
}
