// Stand-in for the phone's tilt sensor library: the sensor the host window polls.
using System;

namespace Sensors
{
    public interface IGSensor : IDisposable
    {
        GVector GetGVector();
    }
}
