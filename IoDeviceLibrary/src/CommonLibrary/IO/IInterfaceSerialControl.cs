/*
 * Joins serial port settings with control-port command queueing.
 */
using System.Runtime.InteropServices;

namespace CommonLibrary.IO
{
    [ComVisible(false)]
    public interface IInterfaceSerialControl : IInterfaceSerial, IControlPort
    {
        /// <summary>
        /// Redeclared with new, hiding the member inherited through IInterfacePort.
        /// </summary>
        new int DelayBetweenTransmits { get; set; }
    }
}
