/*
 * Holds a game's settings as plain public fields: its name, frame rate (25 by default), double
 * buffering (on by default), tilt-sensor and touch requirements, and a GSensor_Emulation choice
 * naming an axis pair or None.
 */
using System;

namespace ITCrowdGame.Games
{
    public class GameProperties
    {
        public String Name;
        public Int32 FPS = 25;
        public bool DoubleBuffer = true;
        public bool GSensorRequired;
        public bool GSensorCompatible;
        public bool TouchRequired;
        public bool TouchCompatible;

        public bool GSensorEqNavigation;
        public GSensor_Emulation GSensor_EmulationByMouse;

        public enum GSensor_Emulation
        {
            None,
            XY,
            YZ,
            XZ
        }
    }
}
