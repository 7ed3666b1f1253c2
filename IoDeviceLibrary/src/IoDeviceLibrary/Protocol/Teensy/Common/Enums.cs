namespace IoDeviceLibrary.Protocol.Teensy.Common
{
    /// <summary>
    /// Teensy protocol enums
    /// </summary>
    internal static class Enums
    {
        /// <summary>
        /// ProtocolType enum
        /// </summary>
        public enum ProtocolType
        {
            /// <summary>
            /// CLI Protocol
            /// </summary>
            CliProtocol,

            /// <summary>
            /// Json Protocol
            /// </summary>
            JsonProtocol
        }
    }
}
