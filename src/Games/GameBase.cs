/*
 * Runs a single game as a child control that fills its parent form, drives it with a blocking
 * frame loop and draws each frame through an off-screen bitmap. The control only becomes usable
 * once it has a parent: OnParentChanged calls OnLoad, which creates the timers and raises Resize,
 * and Game_Resize builds the bitmap buffer. Start enables the timers and then stays in DoGame,
 * which pumps window messages, advances the game and paints until IsQuiting is set by OnQuitGame
 * or Dispose. Input arrives as a GVector, either from the host's sensor through SetGVector or from
 * the mouse mapped onto two of the vector's axes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Sensors;
using GCraoLib.Configuration;

namespace ITCrowdGame.Games
{
    public abstract class GameBase : ScrollableControl, IGame
    {
        /// <summary>
        /// Subclasses update the score; GameOver and Win store it as the best score when it beats
        /// the saved one.
        /// </summary>
        public int Score = 0;
        public int Level = 0;
        /// <summary>
        /// Grows by 100 ms on each TimerPlayingTime tick and is shown in the top-right corner by
        /// OnPaint.
        /// </summary>
        public TimeSpan PlayingTime = new TimeSpan(0, 0, 0);
        /// <summary>
        /// Once true, DoGame leaves its loop and OnPaint stops after the subclass has drawn.
        /// </summary>
        public bool IsQuiting = false;
        private System.Windows.Forms.Timer TimerPlayingSpeed;
        private System.Windows.Forms.Timer TimerPlayingTime;
        /// <summary>
        /// Last non-default input vector, kept until SetGVector gets another one.
        /// </summary>
        protected GVector GVector = new GVector();
        /// <summary>
        /// Set in OnLoad by casting Parent, so the parent must be an ITCrowdStartForm.
        /// </summary>
        public ITCrowdStartForm GameHost;
        protected readonly Font PlayingTimeFont = new Font(FontFamily.GenericSansSerif, 10.0f, FontStyle.Regular);
        protected readonly Brush PlayingTimeBrush = new SolidBrush(Color.White);
        protected readonly Font ScoreFont = new Font(FontFamily.GenericSansSerif, 10.0f, FontStyle.Bold);
        /// <summary>
        /// Half the control's size, recomputed in Game_Resize; ConvertScreenToGVector measures
        /// mouse offsets from it.
        /// </summary>
        protected Point ScreenCenter = new Point();
        /// <summary>
        /// Off-screen frame, rebuilt on every resize to the control's size, which DoGame and
        /// OnPaint both draw into.
        /// </summary>
        private Bitmap _imgBuffer;
        private Graphics GraphicBuffer;

        public int UserBestScored
        {
            // The setting key is the game's Name plus ".BestScore", the same key the form's High
            // scores dialog reads.
            get { return (int)UserSettings.Get(Properties.Name + ".BestScore"); }
            set { UserSettings.Set(Properties.Name + ".BestScore", value); }
        }

        public int UserBestLevel
        {
            get { return (int)UserSettings.Get(Properties.Name + ".BestLevel"); }
            set { UserSettings.Set(Properties.Name + ".BestLevel", value); }
        }

        public bool Paused
        {
            // True before Start, after GameOver or Win stop the play clock, and while paused; the
            // timer exists only after OnLoad.
            get { return !TimerPlayingTime.Enabled; }
        }

        public void SetGVector(GVector pGVector)
        {
            if (Paused) return;
            // The default vector is what ConvertScreenToGVector returns for an unknown emulation
            // mode, so such input leaves the previous vector in place.
            if (!pGVector.Equals(new GVector()))
            {
                this.GVector = pGVector;
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (Paused) return;
            SetGVector(ConvertScreenToGVector(e));
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (Paused) return;
            SetGVector(ConvertScreenToGVector(e));
        }

        protected GVector ConvertScreenToGVector(MouseEventArgs e)
        {
            switch (this.Properties.GSensor_EmulationByMouse)
            {
                case GameProperties.GSensor_Emulation.XY:
                    // Each offset is scaled so the control's edge gives ±9.8: with a width of 240,
                    // the center X is 120 and a click at X = 180 gives (180 − 120) / 120 × 9.8 =
                    // 4.9.
                    return new GVector((double)(e.X - this.ScreenCenter.X) / this.ScreenCenter.X * 9.8, (double)(e.Y - this.ScreenCenter.Y) / this.ScreenCenter.Y * 9.8, 0);
                case GameProperties.GSensor_Emulation.YZ:
                    return new GVector(0, (double)(e.X - this.ScreenCenter.X) / this.ScreenCenter.X * 9.8, (double)(e.Y - this.ScreenCenter.Y) / this.ScreenCenter.Y * 9.8);
                case GameProperties.GSensor_Emulation.XZ:
                    return new GVector((double)(e.X - this.ScreenCenter.X) / this.ScreenCenter.X * 9.8, 0, (double)(e.Y - this.ScreenCenter.Y) / this.ScreenCenter.Y * 9.8);
                default:
                    base.OnMouseMove(e);
                    return new GVector();
            }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // With double buffering the whole surface is redrawn from the bitmap, so the
            // background pass is skipped.
            if (!this.Properties.DoubleBuffer)
            {
                base.OnPaintBackground(e);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            lock (this)
            {
                if (this.Properties.DoubleBuffer)
                {
                    string txt;

                    // The subclass draws the frame first; it may end the game, hence the IsQuiting
                    // check before using the buffer again.
                    this.OnPaintInBuffer(new PaintEventArgs(GraphicBuffer, e.ClipRectangle));
                    if (IsQuiting) return;
                    // Whole seconds, a colon and hundredths: 75.34 s reads "75:34".
                    txt = ((int)PlayingTime.TotalSeconds).ToString() + ':' + (PlayingTime.Milliseconds / 10).ToString("00");
                    // Right-aligned 5 px from the right edge by measuring the text; the score goes
                    // at the top-left.
                    GraphicBuffer.DrawString(txt, PlayingTimeFont, PlayingTimeBrush, this.Width - GraphicBuffer.MeasureString(txt, PlayingTimeFont).Width - 5, 5);
                    GraphicBuffer.DrawString(this.Score.ToString(), ScoreFont, PlayingTimeBrush, 5, 5);
                    e.Graphics.DrawImage(_imgBuffer, 0, 0);
                }
            }
        }

        /// <summary>
        /// Called by DoGame once per frame with the buffer's Graphics.
        /// </summary>
        protected virtual void OnPaintInBuffer(Graphics gBuffer)
        {
        }

        /// <summary>
        /// Called by OnPaint with a PaintEventArgs that wraps the buffer.
        /// </summary>
        protected virtual void OnPaintInBuffer(PaintEventArgs e)
        {
        }

        /// <summary>
        /// Called from OnLoad; the speed timer's interval comes from Properties.FPS and the
        /// play-clock timer keeps its default interval.
        /// </summary>
        protected virtual void InitializeComponent()
        {
            this.TimerPlayingTime = new System.Windows.Forms.Timer();
            this.TimerPlayingSpeed = new System.Windows.Forms.Timer();
            this.SuspendLayout();

            this.TimerPlayingSpeed.Tick += new System.EventHandler(this.TimerPlayingSpeed_Tick);
            this.TimerPlayingSpeed.Interval = Properties.FPS;

            this.TimerPlayingTime.Tick += new System.EventHandler(this.TimerPlayingTime_Tick);

            this.Resize += new EventHandler(Game_Resize);
            this.ResumeLayout(false);
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            if (this.Parent != null)
            {
                // Runs only when a parent is attached; removing the control from its parent does
                // not reload it.
                OnLoad(this.Parent, e);
            }
        }

        protected virtual void OnLoad(object sender, EventArgs e)
        {
            // Gives the best-score setting a value of 0 so UserBestScored's cast does not fail
            // before any game is saved.
            UserSettings.DefineDefault(this.Properties.Name + ".BestScore", 0);

            this.InitializeComponent();
            if (this.Parent != null)
            {
                this.GameHost = (ITCrowdStartForm)this.Parent;
                if (this.GameHost.TopLevelControl != null)
                {
                    this.GameHost.TopLevelControl.Text = this.Properties.Name;
                }
                // Raises Resize so Game_Resize sizes the control and creates the buffer before the
                // first frame.
                this.OnResize(e);
            }
        }

        /// <summary>
        /// Blocks in DoGame until the game quits; it needs the timers and buffer that OnLoad
        /// creates.
        /// </summary>
        public void Start()
        {
            TimerPlayingTime.Enabled = true;
            TimerPlayingSpeed.Enabled = true;
            DoGame();
        }

        protected override void Dispose(bool disposing)
        {
            // Set first so a DoGame loop still running stops before it touches the disposed
            // buffer.
            IsQuiting = true;
            if (TimerPlayingSpeed != null) TimerPlayingSpeed.Dispose();
            if (TimerPlayingTime != null) TimerPlayingTime.Dispose();

            if (GraphicBuffer != null) GraphicBuffer.Dispose();
            if (_imgBuffer != null) _imgBuffer.Dispose();
            base.Dispose(disposing);
        }

        private void Game_Resize(object sender, EventArgs e)
        {
            Top = 0;
            Left = 0;
            Width = Parent.ClientSize.Width;
            Height = Parent.ClientSize.Height;
            // The old buffer is released before a new one is made at the new size.
            if (GraphicBuffer != null) GraphicBuffer.Dispose();
            if (_imgBuffer != null) _imgBuffer.Dispose();
            _imgBuffer = new System.Drawing.Bitmap(Width, Height);
            GraphicBuffer = Graphics.FromImage(_imgBuffer);
            ScreenCenter.X = Width / 2;
            ScreenCenter.Y = Height / 2;
        }

        public virtual void GameOver(bool quitGame)
        {
            // Only the play clock stops, which makes Paused true; the speed timer keeps running.
            TimerPlayingTime.Enabled = false;

            GameHost.SoundPlayer.PlaySFX(new System.IO.MemoryStream(ITCrowdGame.Properties.Resources.Ding));

            // Both GameOver and Win save a new best only when the score is higher than the stored
            // one.
            if (Score > UserBestScored) UserBestScored = Score;

            if (quitGame) this.OnQuitGame(this, new EventArgs());
        }

        public virtual void Win(bool quitGame)
        {
            TimerPlayingTime.Enabled = false;
            GameHost.SoundPlayer.Stop();
            GameHost.SoundPlayer.PlaySFX(ITCrowdGame.Properties.Resources.Tada);
            if (Score > UserBestScored) UserBestScored = Score;
            if (quitGame) this.OnQuitGame(this, new EventArgs());
        }

        public event EventHandler QuitGame;
        /// <summary>
        /// IsQuiting is set before the handlers run, so the host can dispose the game and DoGame
        /// will still exit cleanly.
        /// </summary>
        protected void OnQuitGame(object sender, EventArgs e)
        {
            this.IsQuiting = true;
            if (QuitGame != null)
            {
                QuitGame(sender, e);
            }
        }

        private void TimerPlayingTime_Tick(object sender, EventArgs e)
        {
            // Adds a fixed 100 ms per tick, independent of the timer's real interval.
            this.PlayingTime = this.PlayingTime.Add(new TimeSpan(0, 0, 0, 0,  100));
        }

        public void PauseResume()
        {
            // Both timers are toggled together, so Paused follows the play clock.
            TimerPlayingTime.Enabled = !TimerPlayingTime.Enabled;
            TimerPlayingSpeed.Enabled = !TimerPlayingSpeed.Enabled;
        }

        private void TimerPlayingSpeed_Tick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Subclasses override this to advance the game state; it is called once per frame before
        /// the buffer is painted.
        /// </summary>
        protected virtual void ProcessGameAndInvalidate()
        {
            this.Invalidate();
        }

        /// <summary>
        /// Frame loop running on the UI thread; window messages are handled only inside
        /// Application.DoEvents.
        /// </summary>
        private void DoGame()
        {
            int lastTick = Environment.TickCount, currTick;
            int sleep;
            // Must be nonzero since it divides 1000.
            int fps = Properties.FPS;

            while (!IsQuiting)
            {
                Application.DoEvents();
                // Events may have disposed the game and its buffer.
                if (IsQuiting) break;
                this.ProcessGameAndInvalidate();
                this.OnPaintInBuffer(GraphicBuffer);
                currTick = Environment.TickCount;
                // Fills each frame up to 1000 / fps ms: with fps = 25 and 15 ms spent, it sleeps
                // 40 − 15 = 25 ms; a slow frame gives no sleep.
                sleep = lastTick + (1000 / fps) - currTick;

                if (sleep > 0)
                {
                    System.Threading.Thread.Sleep(sleep);
                }

                lastTick = Environment.TickCount;
            }
        }

        /// <summary>
        /// Every subclass supplies its name, frame rate, buffering and sensor options here.
        /// </summary>
        public abstract GameProperties Properties { get; }
    }
}
