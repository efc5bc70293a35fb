using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GCraoLib.Configuration;
using GCraoLib.Utils.Forms;
using ITCrowdGame;
using ITCrowdGame.Games;
using ITCrowdGame.Games.BubblePloc;
using ITCrowdGame.Games.Fall;
using Sensors;
using Xunit;

public class WindowTests
{
    /// <summary>
    /// A single left or no-button event at x 10, with only the height changing between calls.
    /// </summary>
    static MouseEventArgs Mouse(MouseButtons button, int y)
    {
        return new MouseEventArgs(button, 1, 10, y, 0);
    }

    [Fact]
    public void ThePickerScrollsOnADragAndStartsTheGameUnderATap()
    {
        ITCrowdStartForm form = Host.NewForm();
        GameBase picker = null;
        Host.Run(form,
            delegate
            {
                picker = Host.Game(form);
                Assert.IsType<GameMenu>(picker);
                // The picker spans the whole width of the window's client area.
                Assert.Equal(form.ClientSize.Width, picker.Width);
                // A drag up by one row: the rows move with it.
                Host.Raise(picker, "OnMouseDown", Mouse(MouseButtons.Left, 200));
                Host.Raise(picker, "OnMouseMove", Mouse(MouseButtons.Left, 150));
                Host.Raise(picker, "OnMouseUp", Mouse(MouseButtons.Left, 150));
                // The press at 200 and the move to 150 shift the rows by the pointer's −50.
                Assert.Equal(-50f, (float)Host.Field(picker, "MenuOffset"));
                // Hovering is no drag.
                Host.Raise(picker, "OnMouseMove", Mouse(MouseButtons.None, 20));
                // A drag down that wraps the third row round to the top, where a tap starts it.
                Host.Raise(picker, "OnMouseDown", Mouse(MouseButtons.Left, 20));
                Host.Raise(picker, "OnMouseMove", Mouse(MouseButtons.Left, picker.Height - 30));
                Host.Raise(picker, "OnMouseUp", Mouse(MouseButtons.Left, picker.Height - 30));
                Host.Raise(picker, "OnMouseDown", Mouse(MouseButtons.Left, 20));
                // The press at y 20 marks the row at the top, and the click starts it, which the
                // next step expects to be Shape In.
                Host.Raise(picker, "OnClick", EventArgs.Empty);
            },
            delegate
            {
                Assert.IsType<ITCrowdGame.Games.ShapeIn.ShapeIn>(Host.Game(form));
                // Starting a game disposes the picker it replaced.
                Assert.True(picker.IsDisposed);
            });

        // A drag up that takes the first row above the top wraps it round to the bottom.
        form = Host.NewForm();
        Host.Run(form,
            delegate
            {
                picker = Host.Game(form);
                Host.Raise(picker, "OnMouseDown", Mouse(MouseButtons.Left, 200));
                Host.Raise(picker, "OnMouseMove", Mouse(MouseButtons.Left, 150));
                Host.Raise(picker, "OnMouseUp", Mouse(MouseButtons.Left, 150));
                Host.Raise(picker, "OnMouseDown", Mouse(MouseButtons.Left, picker.Height - 30));
                // After the −50 drag, the tap near the bottom edge lands on the wrapped first row
                // and starts Fall.
                Host.Raise(picker, "OnClick", EventArgs.Empty);
            },
            delegate { Assert.IsType<Fall>(Host.Game(form)); });
    }

    [Fact]
    public void AGameFromTheGamesMenuFillsTheWindowUnderItsName()
    {
        ITCrowdStartForm form = Host.NewForm();
        Host.Run(form, Host.Start(form, "Bubble Ploc"), delegate
        {
            GameBase game = Host.Game(form);
            Assert.IsType<BubblePloc>(game);
            Assert.Equal("Bubble Ploc", form.Text);
            Assert.Equal(form.ClientSize.Width, game.Width);
            // The started game holds the focus, so key presses go to it.
            Assert.True(game.Focused);
        });
    }

    [Fact]
    public void PauseFreezesTheGameAndResumesIt()
    {
        ITCrowdStartForm form = Host.NewForm();
        GameBase game = null;
        TimeSpan frozen = TimeSpan.Zero;
        Host.Run(form, Host.Start(form, "Fall"),
            delegate
            {
                game = Host.Game(form);
                Host.Item(form, "&Pause").PerformClick();
                Assert.True(game.Paused);
                Assert.Equal("&Resume", Host.Item(form, "&Resume").Text);
                // The playing time at the pause, which must not move until Resume.
                frozen = game.PlayingTime;
            },
            delegate
            {
                // A whole step later the paused clock still reads the same.
                Assert.Equal(frozen, game.PlayingTime);
                Host.Item(form, "&Resume").PerformClick();
                Assert.False(game.Paused);
                Assert.Equal("&Pause", Host.Item(form, "&Pause").Text);
            },
            delegate { Assert.True(game.PlayingTime > frozen); });
    }

    [Fact]
    public void AboutPausesTheGameAndShowsTitleVersionAndCopyright()
    {
        ITCrowdStartForm form = Host.NewForm();
        string text = null;
        bool paused = false;
        Host.Run(form, Host.Start(form, "Fall"),
            delegate { Host.Item(form, "&About...").PerformClick(); },
            delegate
            {
                // With About open, the game is paused.
                paused = Host.Game(form).Paused;
                // The step runs while the About window is open and finds it through
                // Application.OpenForms. Closing it here lets Run go on.
                FormAbout about = Application.OpenForms.OfType<FormAbout>().Single();
                text = about.Controls.OfType<Label>().Single().Text;
                about.Close();
            });
        System.Reflection.Assembly entry = System.Reflection.Assembly.GetEntryAssembly();
        Assert.True(paused);
        Assert.Contains(entry.GetCustomAttributes(false).OfType<System.Reflection.AssemblyTitleAttribute>().Single().Title, text);
        Assert.Contains("Version " + entry.GetName().Version, text);
        Assert.Contains(entry.GetCustomAttributes(false).OfType<System.Reflection.AssemblyCopyrightAttribute>().Single().Copyright, text);
    }

    [Fact]
    public void HighscoresShowsTheBestScoreOfEachGame()
    {
        ITCrowdStartForm form = Host.NewForm();
        string text = null;
        Host.Run(form,
            delegate
            {
                // Fall's best is set before the command, and no score is stored for the other
                // games.
                UserSettings.Set("Fall.BestScore", 7);
                Host.Item(form, "&Highscores...").PerformClick();
            },
            delegate
            {
                Form box = Application.OpenForms.Cast<Form>().Single(f => f.Text == "Highscores");
                // The text is read from the box's field of that name, which Host.Field finds by
                // walking up the base types.
                text = (string)Host.Field(box, "msgbox_text");
                box.Close();
            });
        // One line per game in menu order, with CRLF after each, and a game without a stored best
        // shows 0.
        Assert.Equal("Fall: 7\r\nBubble Ploc: 0\r\nShape In: 0\r\n", text);
    }

    [Fact]
    public void SettingsRebuildsTheGamesMenu()
    {
        ITCrowdStartForm form = Host.NewForm();
        Host.Run(form, delegate
        {
            MenuItem games = Host.Item(form, "&Games");
            MenuItem fall = games.MenuItems[0];
            Host.Item(form, "&Settings..").PerformClick();
            Assert.Equal(new[] { "Fall", "Bubble Ploc", "Shape In" }, games.MenuItems.Cast<MenuItem>().Select(m => m.Text));
            // The entries keep their texts but are new objects, so the menu was built again.
            Assert.NotSame(fall, games.MenuItems[0]);
        });
    }

    [Fact]
    public void QuitSavesTheSettingsAndClosesTheWindow()
    {
        ITCrowdStartForm form = Host.NewForm();
        Host.Run(form, delegate
        {
            GameUserSettings.UserName = "Jen";
            Host.Item(form, "&Quit").PerformClick();
        });
        // Quit has closed and disposed the window.
        Assert.True(form.IsDisposed);
        // The name set just before Quit is in the written settings file.
        Assert.Contains("Jen", File.ReadAllText(UserSettings.FileName));
    }

    [Fact]
    public void TiltReachesARunningGameAndNoPausedOne()
    {
        ITCrowdStartForm form = Host.NewForm();
        GameBase game = null;
        Host.Run(form, Host.Start(form, "Fall"),
            delegate
            {
                game = Host.Game(form);
                StandInGSensor.Reading = new GVector(0, 0.5, 0);
            },
            delegate
            {
                // The reading set in the last step reached the running game's GVector field.
                Assert.Equal(new GVector(0, 0.5, 0), Host.Field(game, "GVector"));
                Host.Item(form, "&Pause").PerformClick();
                // This reading is set only after the pause, so the paused game must not take it.
                StandInGSensor.Reading = new GVector(0, 0.7, 0);
            },
            delegate
            {
                // Zeroes the shared static reading so that later tests do not inherit it.
                StandInGSensor.Reading = new GVector();
                // The paused game still holds the reading taken before the pause.
                Assert.Equal(new GVector(0, 0.5, 0), Host.Field(game, "GVector"));
            });
    }
}
