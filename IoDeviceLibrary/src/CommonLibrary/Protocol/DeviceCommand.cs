using System;
using System.Runtime.InteropServices;

namespace CommonLibrary.Protocol
{
    /// <summary>
    /// A message sent to a device that expects a response. CreateResponse reads the response from
    /// received bytes: it ends at the first byte for which IsEndOfResponseIndex is true.
    /// </summary>
    [ComVisible(false)]
    public class DeviceCommand : DeviceMessage, IDeviceCommand
    {
        #region Constants
        private const string className = "DeviceCommand";
        #endregion

        #region Public properties
        public bool IsUserCommand { get; set; }
        public virtual IDeviceMessage Response { get; protected set; }
        public bool WaitingForResponse { get; protected set; }
        #endregion

        #region Construction
        public DeviceCommand()
            : base()
        {
            WaitingForResponse = true;
        }

        public DeviceCommand(string text, bool isUserCommand)
            : base(text)
        {
            IsUserCommand = isUserCommand;
            WaitingForResponse = true;
        }

        public DeviceCommand(byte[] dataBuffer, int startIndex, int dataLength)
            : base(dataBuffer, startIndex, dataLength)
        {
            WaitingForResponse = true;
        }

        public DeviceCommand(IDeviceMessage message)
            : base(message)
        {
            IDeviceCommand command = message as IDeviceCommand;
            IsUserCommand = (command != null) && command.IsUserCommand;
            WaitingForResponse = true;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Looks for the end of the response in dataLength bytes of dataBuffer from startIndex
        /// (a ring buffer). When found, Response holds the bytes up to and including the end byte,
        /// WaitingForResponse turns false, and the response's length is returned; otherwise 0.
        /// </summary>
        public virtual int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
        {
            string methodName = "::CreateResponse";
            if (dataBuffer == null)
            {
                throw new ArgumentNullException("dataBuffer", className + methodName);
            }
            if ((dataBuffer.Length == 0) || (dataLength <= 0))
            {
                return 0;
            }
            for (int i = 0; (i < dataLength) && (i < dataBuffer.Length); i++)
            {
                if (IsEndOfResponseIndex(dataBuffer[(startIndex + i) % dataBuffer.Length]))
                {
                    Response = new DeviceMessage(dataBuffer, startIndex, i + 1, IsString);
                    WaitingForResponse = false;
                    return i + 1;
                }
            }
            return 0;
        }

        /// <summary>
        /// True for the byte that ends a response; the base command knows no end byte.
        /// </summary>
        public virtual bool IsEndOfResponseIndex(byte responseByte)
        {
            return false;
        }

        /// <summary>
        /// Clears the response so the command can be sent again.
        /// </summary>
        public virtual void Reset()
        {
            Response = null;
            WaitingForResponse = true;
        }
        #endregion
    }
}
