using System.Runtime.InteropServices;

namespace CommonLibrary.Protocol
{
    #region IDeviceMessage

    /// <summary>
    /// This interface includes the properties and methods that an application might
    /// in order to generate outgoing messages or receive incoming device messages.
    /// The device message class includes the properties to format outgoing device
    /// messages for a communications channel and to receive incoming data on the channel.
    /// </summary>
    [ComVisible(false)]
    public interface IDeviceMessage
    {
        /// <summary>
        /// Only the first DataLength bytes of Data belong to the message.
        /// </summary>
        byte[] Data { get; }
        int DataLength { get; }
        /// <summary>
        /// When true, Message holds the text form of the same data.
        /// </summary>
        bool IsString { get; }
        string Message { get; }
    }

    #endregion IDeviceMessage
}
