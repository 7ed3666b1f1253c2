/*
 * Wraps an error reply as a device message: the raw message goes to the base class, and the
 * description and optional exception are kept for callers; ToString returns only the description,
 * so it is null if none was given.
 */
namespace IoDeviceLibrary.Protocol.Teensy.Responses.TeensyCommon
{
    using CommonLibrary.Protocol;
    using System;
    using System.Runtime.CompilerServices;

    internal class ErrorResponse : DeviceMessage
    {
        public string ErrorDescription { get; set; }

        public Exception Exception { get; set; }

        public ErrorResponse(string message, string errorString, Exception exception = null) : base(message)
        {
            this.ErrorDescription = errorString;
            this.Exception = exception;
        }

        public override string ToString()
        {
            return this.ErrorDescription;
        }
    }
}
