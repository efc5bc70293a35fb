// Stand-in for the phone's tilt sensor library: no device here, so the sensor reports Reading,
// all zeros until something sets it (GameBase ignores an all-zero reading).
namespace Sensors
{
    public static class GSensorFactory
    {
        public static IGSensor CreateGSensor()
        {
            return new StandInGSensor();
        }
    }

    public class StandInGSensor : IGSensor
    {
        public static GVector Reading;

        public GVector GetGVector()
        {
            return Reading;
        }

        public void Dispose()
        {
        }
    }
}
