using System.Runtime.InteropServices;

namespace CommonLibrary.Protocol
{
    #region IDeviceCommand

    /// <summary>
    /// This interface covers message packets that an application sends to a remote
    /// host on a communications with a response expected from the remote device. 
    /// The device command class inherits the properties and methods from the 
    /// communications device message class and is used to handle messages that are
    /// sent to a device via a communications port with a response from the remote device.
    /// </summary>
    [ComVisible(false)]
    public interface IDeviceCommand : IDeviceMessage
    {
        /// <summary>
        /// Separates commands the user entered from those the application issued itself.
        /// </summary>
        bool IsUserCommand { get; }
        IDeviceMessage Response { get; }
        bool WaitingForResponse { get; }
        /// <summary>
        /// Builds Response from dataLength bytes starting at startIndex and returns an int.
        /// </summary>
        int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength);
        /// <summary>
        /// Checks one received byte against the end marker for this command's response.
        /// </summary>
        bool IsEndOfResponseIndex(byte responseByte);
        /// <summary>
        /// Clears the response state so the same command can be sent again.
        /// </summary>
        void Reset();
    }

    #endregion IDeviceCommand
}
