using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;

namespace CommonLibrary.Protocol
{
    /// <summary>
    /// A message on a communications channel: the bytes (Data, of which the first DataLength
    /// belong to the message) and, for a text message (IsString), the text in Message; a binary
    /// message shows its bytes in hex in Message. Subclasses frame their protocol by overriding
    /// InitializeProperties (defaults, e.g. IsString) and UpdateProperties (reading received bytes).
    /// </summary>
    [ComVisible(false)]
    public class DeviceMessage : IDeviceMessage
    {
        #region Constants
        private const string className = "DeviceMessage";
        /// <summary>
        /// Replies of text protocols that acknowledge a command.
        /// </summary>
        public const string ACK = "ACK";
        public const string OK = "OK";
        #endregion

        #region Public properties
        public virtual byte[] Data { get; protected set; }
        public virtual int DataLength { get; protected set; }
        public bool IsString { get; protected set; }
        public string Message { get; protected set; }
        #endregion

        #region Construction
        public DeviceMessage()
        {
            InitializeProperties();
        }

        /// <summary>
        /// A message of the text; its bytes are the text's characters (one byte each).
        /// </summary>
        public DeviceMessage(string message)
        {
            InitializeProperties();
            setText(message);
        }

        /// <summary>
        /// A message of dataLength bytes read from dataBuffer at startIndex; the buffer is a ring,
        /// so a range that runs past its end goes on at its start.
        /// </summary>
        public DeviceMessage(byte[] dataBuffer, int startIndex, int dataLength)
        {
            InitializeProperties();
            UpdateProperties(dataBuffer, startIndex, dataLength);
        }

        /// <summary>
        /// A message of the received bytes, text or binary.
        /// </summary>
        internal DeviceMessage(byte[] dataBuffer, int startIndex, int dataLength, bool isString)
        {
            InitializeProperties();
            IsString = isString;
            UpdateProperties(dataBuffer, startIndex, dataLength);
        }

        /// <summary>
        /// A copy of another message's bytes, read as this (sub)class's kind of message (text or
        /// binary, as its InitializeProperties sets).
        /// </summary>
        public DeviceMessage(IDeviceMessage message)
        {
            if (message == null)
            {
                throw new ArgumentNullException("message", className + "::DeviceMessage");
            }
            InitializeProperties();
            UpdateProperties(message.Data, 0, message.DataLength);
        }
        #endregion

        #region Public methods
        public override string ToString()
        {
            return Message ?? string.Empty;
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// Sets the defaults: no data, text, empty message (binary protocols set IsString false).
        /// </summary>
        protected virtual void InitializeProperties()
        {
            Data = new byte[0];
            DataLength = 0;
            IsString = true;
            Message = string.Empty;
        }

        /// <summary>
        /// Copies dataLength bytes from dataBuffer at startIndex (wrapping at the end of the buffer)
        /// and builds Message from them.
        /// </summary>
        protected virtual void UpdateProperties(byte[] dataBuffer, int startIndex, int dataLength)
        {
            string methodName = "::UpdateProperties";
            if (dataBuffer == null)
            {
                throw new ArgumentNullException("dataBuffer", className + methodName + ": Invalid dataBuffer");
            }
            if ((dataLength < 0) || (dataLength > dataBuffer.Length))
            {
                throw new ArgumentOutOfRangeException("dataLength", className + methodName + ": Invalid data length: " + dataLength.ToString());
            }
            if ((startIndex < 0) || ((startIndex >= dataBuffer.Length) && (dataLength > 0)))
            {
                throw new ArgumentOutOfRangeException("startIndex", className + methodName + ": Invalid start index: " + startIndex.ToString());
            }

            byte[] data = new byte[dataLength];
            for (int i = 0; i < dataLength; i++)
            {
                data[i] = dataBuffer[(startIndex + i) % dataBuffer.Length];
            }
            DataLength = dataLength;
            Data = data;
            Message = createMessage(data, dataLength, IsString);
        }

        /// <summary>
        /// Builds Message again from the bytes (after a subclass wrote its fields into Data):
        /// the text of a text message, the bytes in hex of a binary one.
        /// </summary>
        protected virtual void UpdateDebugMessage()
        {
            Message = createMessage(Data ?? new byte[0], Math.Min(DataLength, (Data == null) ? 0 : Data.Length), IsString);
        }
        #endregion

        #region Private methods
        private void setText(string text)
        {
            text = text ?? string.Empty;
            IsString = true;
            byte[] data = new byte[text.Length];
            for (int i = 0; i < text.Length; i++)
            {
                data[i] = (byte)text[i];
            }
            DataLength = data.Length;
            Data = data;
            Message = text;
        }

        private static string createMessage(byte[] data, int dataLength, bool isString)
        {
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < dataLength; i++)
            {
                if (isString)
                {
                    builder.Append((char)data[i]);
                }
                else
                {
                    if (i > 0)
                    {
                        builder.Append(' ');
                    }
                    builder.Append(data[i].ToString("X2"));
                }
            }
            return builder.ToString();
        }
        #endregion
    }
}
