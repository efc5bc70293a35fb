/*
 * Hosts one game at a time in a maximized form and connects it to the menu, the sensor and the
 * user settings. On load the Games menu is filled with one item per game type, and a GameMenu is
 * started as the first game; choosing a game builds a fresh instance, adds it as a child control
 * (which loads it) and calls Start, which blocks until the game quits. A 50 ms timer polls the
 * sensor and either hands the vector to the game or turns it into arrow key presses. When a game
 * raises QuitGame, the settings are saved and the game is removed and disposed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Reflection;

using GCraoLib.Media.Sound;
using Sensors;
using GCraoLib.Configuration;
using GCraoLib.Utils.Forms;

using ITCrowdGame.Games;
using ITCrowdGame.Games.BubblePloc;
using ITCrowdGame.Games.Fall;
using ITCrowdGame.Games.ShapeIn;
using OpenNETCF.Reflection;

namespace ITCrowdGame
{
    public class ITCrowdStartForm : Form
    {
        /// <summary>
        /// The directory of the executing assembly's CodeBase, with a trailing backslash so file
        /// names can be appended.
        /// </summary>
        public static readonly string ApplicationFolder = new FileInfo(Assembly.GetExecutingAssembly().GetName().CodeBase).Directory.FullName + "\\";

        public static readonly string ResourcesFolder = ApplicationFolder + @"Resources\";

        private IContainer components;
        
        private MainMenu mainMenu;
        private MenuItem menuItemGames;
        private Timer timerGSensor;
        private MenuItem menuItemPause;
        private MenuItem menuItemSeparator;
        private MenuItem menuItemAbout;
        private MenuItem menuItemMenu;
        private MenuItem menuItemQuit;
        private MenuItem menuItemSettings;
        private MenuItem menuItemHighScores;
        private MenuItem menuItemSeparatorAbout;
        /// <summary>
        /// The code checks for null before using it in the timer and on closing.
        /// </summary>
        private readonly IGSensor _sensor = GSensorFactory.CreateGSensor();

        /// <summary>
        /// Public so games can play sounds through GameHost.
        /// </summary>
        public SoundPlayer SoundPlayer = new SoundPlayer(ResourcesFolder);

        private GameBase _currentGame;

        public ITCrowdStartForm()
        {
            InitializeComponent();
            UserSettings.Load();
            GameUserSettings.DefineUserSettings();

        }

        private void _currentGame_QuitGame(object sender, EventArgs e)
        {
            // Settings are saved on every quit so a new best score survives.
            UserSettings.Save();

            this.timerGSensor.Enabled = false;

            // Removing the game brings back the form's own background painting, and Refresh
            // repaints it at once.
            this.Controls.Remove(_currentGame);

            if (_currentGame != null) _currentGame.Dispose();
            _currentGame = null;

            this.Refresh();
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (_currentGame == null)
            {
                base.OnPaintBackground(e);
            }
        }

        private void EmulateNavKeyFromGVector(GVector gv)
        {
            // Values within ±2 send nothing; beyond that, the repeat count is 1 + |g| / 3
            // truncated: X = 7.5 sends 3 RIGHT presses, and X = −4 sends 2 LEFT presses.
            if (gv.X > 2)
            {
                SendKeys.Send("{RIGHT " + (int)(1 + gv.X / 3) + "}");
            }
            if (gv.X < -2)
            {
                SendKeys.Send("{LEFT " + (int)(1 - gv.X / 3) + "}");
            }
            if (gv.Y > 2)
            {
                SendKeys.Send("{DOWN " + (int)(1 + gv.Y / 3) + "}");
            }
            if (gv.Y < -2)
            {
                SendKeys.Send("{UP " + (int)(1 - gv.Y / 3) + "}");
            }
        }

        private void ITCrowdStartForm_Load(object sender, EventArgs e)
        {
            GenerateGamesMenu(this.menuItemGames);
            // GameMenu is itself started as a game; its selection is handled by menuGame_Click,
            // which expects a GameMenuItem as sender.
            GameMenu _gameMenu = new GameMenu(this.menuItemGames);
            _gameMenu.OnSelectGame += new EventHandler(menuGame_Click);
            // StartGame blocks in the picker's frame loop, so it runs once the window is shown.
            this.BeginInvoke(new MethodInvoker(delegate { StartGame(_gameMenu); }));
        }

        /// <summary>
        /// Each game type is instantiated once through its parameterless constructor only to read
        /// its display name, then disposed; the menu item keeps the Type so a fresh instance is
        /// built on click.
        /// </summary>
        private void GenerateGamesMenu(Menu ParentMenu)
        {
            List<Type> gamemenu = new List<Type>(new Type[] { typeof(Fall), typeof(BubblePloc), typeof(ShapeIn) });
            GameBase tempGame;
            GameMenuItem menuitem;

            // menuItemGames is the ParentMenu at both call sites, so clearing it keeps a rebuild
            // from adding the items twice.
            menuItemGames.MenuItems.Clear();
            
            foreach (Type tGame in gamemenu)
            {
                tempGame = (GameBase)tGame.GetConstructor(new Type[] { }).Invoke(null);
                menuitem = new GameMenuItem() { Text = tempGame.Properties.Name, Game = tGame };
                tempGame.Dispose();
                menuitem.Click += new EventHandler(menuGame_Click);
                ParentMenu.MenuItems.Add(menuitem);
            }
        }

        private void ITCrowdStartForm_Closing(object sender, CancelEventArgs e)
        {
            if (_currentGame != null) _currentGame.Dispose();
            if (_sensor != null) _sensor.Dispose();
        }

        private void timerGSensor_Tick(object sender, EventArgs e)
        {
            if (_sensor != null && _currentGame != null)
            {
                // No vector and no key presses are sent while the game is paused or its play clock
                // is stopped.
                if (!_currentGame.Paused)
                {
                    if (_currentGame.Properties.GSensorEqNavigation)
                    {
                        this.EmulateNavKeyFromGVector(_sensor.GetGVector());
                    }
                    else
                    {
                        _currentGame.SetGVector(_sensor.GetGVector());
                    }
                }
            }
        }

        private void menuItemPause_Click(object sender, EventArgs e)
        {
            if (_currentGame != null)
            {
                _currentGame.PauseResume();
                // The label shows the action that is now available.
                menuItemPause.Text = (_currentGame.Paused ? "&Resume" : "&Pause");
            }
        }

        private void menuItemAbout_Click(object sender, EventArgs e)
        {
            if (_currentGame != null && !_currentGame.Paused)
            {
                // The game stays paused after the dialog closes, until Pause/Resume is chosen.
                menuItemPause_Click(sender, e);
            }
            FormAbout aboutForm = new FormAbout(Assembly2.GetEntryAssembly());
            aboutForm.ShowDialog();
        }

        /// <summary>
        /// Shows the best score of each game in the Games menu, pausing a running game first as
        /// About does.
        /// </summary>
        private void menuItemHighScores_Click(object sender, EventArgs e)
        {
            if (_currentGame != null && !_currentGame.Paused)
            {
                menuItemPause_Click(sender, e);
            }
            string scores = "";
            foreach (MenuItem item in menuItemGames.MenuItems)
            {
                // The menu text is the game's Name, so this builds the same key as
                // GameBase.UserBestScored; a missing value shows as 0.
                scores += item.Text + ": " + (UserSettings.Get(item.Text + ".BestScore") ?? 0) + "\r\n";
            }
            MessageBox.Show(scores, "Highscores");
        }

        private void menuGame_Click(object sender, EventArgs e)
        {
            // Each click builds a new instance from the stored Type.
            StartGame((GameBase)((GameMenuItem)sender).Game.GetConstructor(new Type[] { }).Invoke(null));
        }

        private void StartGame(GameBase game)
        {
            // Disposing sets the old game's IsQuiting, so its frame loop exits once control
            // returns to it.
            if (this._currentGame != null) this._currentGame.Dispose();

            this._currentGame = game;
            this._currentGame.QuitGame += new EventHandler(_currentGame_QuitGame);

            this.Text = this._currentGame.Properties.Name;

            // The sensor is polled only for games that support it and when the user setting allows
            // it.
            this.timerGSensor.Enabled = _currentGame.Properties.GSensorCompatible && GameUserSettings.GSensor;

            this.Controls.Add(_currentGame);

            // Only a control that has a parent can take the focus.
            this._currentGame.Focus();

            // Does not return until the game quits or is disposed.
            this._currentGame.Start();
        }

        private void menuItemQuit_Click(object sender, EventArgs e)
        {
            UserSettings.Save();
            this.Close();
        }

        private void menuItemSettings_Click(object sender, EventArgs e)
        {
            // Rebuilds the Games menu from the fixed list of game types.
            GenerateGamesMenu(menuItemGames);
        }

        #region Code généré par le Concepteur Windows Form

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// timerGSensor starts enabled with a 50 ms interval; StartGame and _currentGame_QuitGame
        /// switch it later.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu = new System.Windows.Forms.MainMenu();
            this.menuItemMenu = new System.Windows.Forms.MenuItem();
            this.menuItemGames = new System.Windows.Forms.MenuItem();
            this.menuItemPause = new System.Windows.Forms.MenuItem();
            this.menuItemSeparator = new System.Windows.Forms.MenuItem();
            this.menuItemSettings = new System.Windows.Forms.MenuItem();
            this.menuItemHighScores = new System.Windows.Forms.MenuItem();
            this.menuItemSeparatorAbout = new System.Windows.Forms.MenuItem();
            this.menuItemAbout = new System.Windows.Forms.MenuItem();
            this.menuItemQuit = new System.Windows.Forms.MenuItem();
            this.timerGSensor = new System.Windows.Forms.Timer();
            this.SuspendLayout();
            // 
            // mainMenu
            // 
            this.mainMenu.MenuItems.Add(this.menuItemMenu);
            // 
            // menuItemMenu
            // 
            this.menuItemMenu.MenuItems.Add(this.menuItemGames);
            this.menuItemMenu.MenuItems.Add(this.menuItemPause);
            this.menuItemMenu.MenuItems.Add(this.menuItemSeparator);
            this.menuItemMenu.MenuItems.Add(this.menuItemSettings);
            this.menuItemMenu.MenuItems.Add(this.menuItemHighScores);
            this.menuItemMenu.MenuItems.Add(this.menuItemSeparatorAbout);
            this.menuItemMenu.MenuItems.Add(this.menuItemAbout);
            this.menuItemMenu.MenuItems.Add(this.menuItemQuit);
            this.menuItemMenu.Text = "&Menu";
            // 
            // menuItemGames
            // 
            this.menuItemGames.Text = "&Games";
            // 
            // menuItemPause
            // 
            this.menuItemPause.Text = "&Pause";
            this.menuItemPause.Click += new System.EventHandler(this.menuItemPause_Click);
            // 
            // menuItemSeparator
            // 
            this.menuItemSeparator.Text = "-";
            // 
            // menuItemSettings
            // 
            this.menuItemSettings.Text = "&Settings..";
            this.menuItemSettings.Click += new System.EventHandler(this.menuItemSettings_Click);
            // 
            // menuItemHighScores
            // 
            this.menuItemHighScores.Text = "&Highscores...";
            this.menuItemHighScores.Click += new System.EventHandler(this.menuItemHighScores_Click);
            // 
            // menuItemSeparatorAbout
            // 
            this.menuItemSeparatorAbout.Text = "-";
            // 
            // menuItemAbout
            // 
            this.menuItemAbout.Text = "&About...";
            this.menuItemAbout.Click += new System.EventHandler(this.menuItemAbout_Click);
            // 
            // menuItemQuit
            // 
            this.menuItemQuit.Text = "&Quit";
            this.menuItemQuit.Click += new System.EventHandler(this.menuItemQuit_Click);
            // 
            // timerGSensor
            // 
            this.timerGSensor.Enabled = true;
            this.timerGSensor.Interval = 50;
            this.timerGSensor.Tick += new System.EventHandler(this.timerGSensor_Tick);
            // 
            // ITCrowdStartForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.ControlBox = false;
            this.Location = new System.Drawing.Point(0, 0);
            this.Menu = this.mainMenu;
            this.MinimizeBox = false;
            this.Name = "ITCrowdStartForm";
            this.Text = "IT Crowd";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.ITCrowdStartForm_Load);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.ITCrowdStartForm_Closing);
            this.ResumeLayout(false);

        }

        #endregion
    }

    /// <summary>
    /// Holds the game's Type instead of an instance, so each selection starts a fresh game.
    /// </summary>
    internal class GameMenuItem : MenuItem 
    {
        private Type _game;

        public Type Game
        {
            get { return _game; }
            set { _game = value; }
        }
    }
}
