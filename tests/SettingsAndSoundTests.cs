/*
 * Checks that saved settings come back typed after a new window loads them, and that a waited-for
 * sound returns.
 */
using System;
using System.Threading.Tasks;
using GCraoLib.Configuration;
using ITCrowdGame;
using ITCrowdGame.Games.Fall;
using Xunit;

public class SettingsAndSoundTests
{
    [Fact]
    public void SetValuesComeBackWithTheirTypesAfterARestart()
    {
        Host.NewForm().Dispose();
        GameUserSettings.GSensor = false;
        GameUserSettings.ImageQuality = GameUserSettings.Quality.High;
        GameUserSettings.UserName = "Roy";
        new Fall().UserBestScored = 42;
        UserSettings.Save();
        // This is set after the save, and the new window reloads the saved file, so "Roy" is read
        // back.
        UserSettings.Set("UserName", "Moss");

        new ITCrowdStartForm().Dispose();

        Assert.False(GameUserSettings.GSensor);
        Assert.Equal(GameUserSettings.Quality.High, GameUserSettings.ImageQuality);
        Assert.Equal("Roy", GameUserSettings.UserName);
        Assert.Equal(42, new Fall().UserBestScored);
    }

    [Fact]
    public void AWaitedForSoundReturnsWhenItEnds()
    {
        ITCrowdStartForm form = Host.NewForm();
        // The sound plays off the test thread, so a PlaySync that never returned fails the
        // ten-second wait instead of hanging the run.
        Task play = Task.Run(delegate { form.SoundPlayer.PlaySFX(ITCrowdGame.Properties.Resources.Ding, true); });
        Assert.True(play.Wait(TimeSpan.FromSeconds(10)));
        form.Dispose();
    }
}
