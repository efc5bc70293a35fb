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
        string title = null;
        Host.Run(form, delegate
        {
            title = form.Text;
            menu = form.Menu.MenuItems[0].MenuItems.Cast<MenuItem>().Select(m => m.Text).ToArray();
            games = Host.Item(form, "&Games").MenuItems.Cast<MenuItem>().Select(m => m.Text).ToArray();
        });
        Assert.Equal("IT Crowd", title);
        Assert.Equal(new[] { "&Games", "&Pause", "-", "&Settings..", "&Highscores...", "-", "&About...", "&Quit" }, menu);
        Assert.Equal(new[] { "Fall", "Bubble Ploc", "Shape In" }, games);
        Assert.True(GameUserSettings.GSensor);
        Assert.Equal(GameUserSettings.Quality.Medium, GameUserSettings.ImageQuality);
    }
}
