/*
 * Declares an empty class with no members, fields or behavior.
 */
using System.Timers;
using CommonLibrary;
using CommonLibrary.Protocol;
using CommonLibrary.Devices;
using SpotlightLibrary.Protocol;


namespace SpotlightLibrary.Devices
{
    class CymeRenLaserDevice
    {
    }
}
