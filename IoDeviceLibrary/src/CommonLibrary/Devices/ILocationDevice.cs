/*
 * Declares a network device that is also a 3D spatial coordinate with a settable heading.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;
using CommonLibrary.BaseTypes;
using CommonLibrary.Protocol.JSON;

namespace CommonLibrary.Devices
{
    [ComVisible(false)]
    public interface ILocationDevice : INetworkDevice, ISpatialCoordinate3d, ICommunicationsDevice, IJsonSerializable, INotifyPropertyChanged
    {
        double Heading { get; set; }
    }
}
