/*
 * Registers defaults for four user settings in the UserSettings store and wraps each in a typed
 * static property that reads and writes it under the same string key. Each getter casts the stored
 * object straight to its type, so keys here must match those in DefineUserSettings and stored
 * values must keep the type of their default. ImageQuality selects how Ball draws itself.
 */
using System;
using GCraoLib.Configuration;

namespace ITCrowdGame
{
    public class GameUserSettings
    {
        public static void DefineUserSettings()
        {
            UserSettings.DefineDefault("GSensor", true);
            UserSettings.DefineDefault("PlaySFX", true);
            UserSettings.DefineDefault("ImageQuality", Quality.Medium);

            UserSettings.DefineDefault("UserName", "Anonymmous");
        }

        public static bool GSensor
        {
            set { UserSettings.Set("GSensor", value); }
            get { return (bool)UserSettings.Get("GSensor"); }
        }

        public static Quality ImageQuality
        {
            set { UserSettings.Set("ImageQuality", value); }
            get { return (Quality)UserSettings.Get("ImageQuality"); }
        }

        public static bool PlaySFX
        {
            set { UserSettings.Set("PlaySFX", value); }
            get { return (bool)UserSettings.Get("PlaySFX"); }
        }

        public static String UserName
        {
            set { UserSettings.Set("UserName", value); }
            get { return (string)UserSettings.Get("UserName"); }
        }

        public enum Quality
        {
            Low = 00,
            Medium = 50,
            High = 100
        }
    }
}
