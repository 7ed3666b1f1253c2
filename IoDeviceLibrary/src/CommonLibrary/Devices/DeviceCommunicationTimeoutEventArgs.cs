using System;

namespace CommonLibrary.Devices
{
    /// <summary>
    /// Kept out of COM so this event data is used only by .NET code; removing the attribute would
    /// expose the type and its public members to COM clients.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class DeviceCommunicationTimeoutEventArgs : EventArgs
    {
        /// <summary>
        /// Trace prefix only; it differs from the type name, so trace output shows
        /// "DeviceCommunicationsTimeoutEventArgs" rather than the real class name.
        /// </summary>
        private const string className = "DeviceCommunicationsTimeoutEventArgs";
        /// <summary>
        /// Despite the "Timeout" name, these values cover any failed link, including closed sockets
        /// and socket errors, not only elapsed waits.
        /// </summary>
        public enum CommunicationTimeoutTypes
        {
            /// <summary>
            /// Failed on creating or initializing of the socket
            /// </summary>
            Socket_Open_Failure, 
            /// <summary>
            /// The Open command timeout
            /// </summary>
            Device_Initialization_Failure, 
            /// <summary>
            /// Command-Response protocol, did not receive a timely response from open command
            /// </summary>
            Response_Timeout,
            /// <summary>
            /// Remote socket disconnected 
            /// </summary>
            Remote_Socket_Connection_Closed, 
            ///<summary>
            ///Generic socket exception
            ///</summary>
            Socket_Exception,
            /// <summary>
            /// We don't know what the heck just happened.
            /// </summary>
            Unknown
                        
        }

        /// <summary>
        /// All three properties are set once in the constructor and never change afterwards, so
        /// handlers see the same values.
        /// </summary>
        public CommunicationTimeoutTypes CommunicationTimeoutType { get; private set; }
        public ICommunicationsDevice CommunicationsDevice { get; private set; }
        public Exception Exception { get; private set; }

        public DeviceCommunicationTimeoutEventArgs(CommunicationTimeoutTypes communicationTimeoutType, 
                                                    ICommunicationsDevice communicationsDevice,
                                                    Exception exception)
        {
            const string methodName = "::DeviceCommunicationsTimeoutEventArgs";
            // Logged at Verbose level under the constructor/destructor debug category, so it
            // appears only when that tracing is enabled.
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.DebugTypes.DebugConstructorDestructor, className + methodName);

            CommunicationTimeoutType = communicationTimeoutType;
            CommunicationsDevice = communicationsDevice;
            Exception = exception;
        }
    }
}
