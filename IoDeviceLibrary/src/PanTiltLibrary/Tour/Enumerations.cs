/*
 * Column positions for the position-tour and velocity-tour tables. Both start with Enabled, Name
 * and Dwell at 0 to 2 and then differ.
 */
using System.Runtime.InteropServices;

namespace PanTiltLibrary.Tour
{
    [ComVisible(false)]
    public enum PositionTourTableColumnsType
    {
        Enabled = 0,
        Name = 1,
        Dwell = 2,
        Pan_Angle = 3,
        Tilt_Angle = 4,
        Speed = 5
    }

    [ComVisible(false)]
    public enum VelocityTourTableColumnsType
    {
        Enabled = 0,
        Name = 1,
        Dwell = 2,
        Pan_Jog = 3,
        Tilt_Jog = 4,
        Speed = 5,
        Duration = 6,
        Move_To_Coordinates = 7
    }
}
