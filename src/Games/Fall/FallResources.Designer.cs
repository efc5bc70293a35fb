namespace ITCrowdGame.Games.Fall
{
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Resources;

    [DebuggerNonUserCode]
    internal class FallResources
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal FallResources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (ReferenceEquals(resourceMan, null))
                    resourceMan = new ResourceManager("ITCrowdGame.Games.Fall.FallResources", typeof(FallResources).Assembly);
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string FallLevel1
        {
            get { return ResourceManager.GetString("FallLevel1", resourceCulture); }
        }
    }
}
