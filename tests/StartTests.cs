/*
 * Opens a window on a deleted settings file and checks its title, the menu and game entries in
 * order, and the sensor and quality defaults.
 */
using System.Linq;
using System.Windows.Forms;
using ITCrowdGame;
using Xunit;

public class StartTests
{
    [Fact]
    public void WindowOpensWithMenuGamesAndDefaults()
    {
        ITCrowdStartForm form = Host.NewForm();
        string[] menu = null, games = null;
        // The window opens as "IT Crowd"; the picker, which has no name, then takes the title.
        string title = form.Text;
        Host.Run(form, delegate
        {
            menu = form.Menu.MenuItems[0].MenuItems.Cast<MenuItem>().Select(m => m.Text).ToArray();
            games = Host.Item(form, "&Games").MenuItems.Cast<MenuItem>().Select(m => m.Text).ToArray();
        });
        // The title is checked against the value read before Run showed the window and the picker
        // took the title.
        Assert.Equal("IT Crowd", title);
        Assert.Equal(new[] { "&Games", "&Pause", "-", "&Settings..", "&Highscores...", "-", "&About...", "&Quit" }, menu);
        Assert.Equal(new[] { "Fall", "Bubble Ploc", "Shape In" }, games);
        // The settings file was deleted, so these are the defaults of a first start.
        Assert.True(GameUserSettings.GSensor);
        Assert.Equal(GameUserSettings.Quality.Medium, GameUserSettings.ImageQuality);
    }
}
