/*
 * Sends the /login command and, once the base MikroTikCommand has read a whole reply, wraps that
 * reply in a LoginHashResponse.
 */
using System;
using System.Diagnostics;

using CommonLibrary;

namespace RouterLibrary.Protocol.MikroTik
{
    internal class LoginHashRequestCommand : MikroTikCommand
    {
        private const string className = "LoginHashRequestCommand";

        private const string COMMAND_LOGIN = "/login";

        public LoginHashRequestCommand() : base(COMMAND_LOGIN, true)
        {
            string MethodName = "::" + "LoginHashRequestCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (short)TraceEventType.Verbose, className + MethodName);
        }

        /// <summary>
        /// Returns 0 whenever the base reports zero or fewer bytes, even a negative count, and
        /// otherwise returns the base's byte count unchanged.
        /// </summary>
        public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
        {
            string MethodName = "::" + "CreateResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (short)TraceEventType.Verbose, className + MethodName);

            int bytesRead = base.CreateResponse(dataBuffer, startIndex, dataLength);

            if (bytesRead <= 0)
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, (short)TraceEventType.Information, className + MethodName + ": Partial response received");
                return 0;
            }

            // WaitingForResponse is false only after the base has finished a reply, so the
            // LoginHashResponse is built just then.
            if (WaitingForResponse == false)
            {
                try
                {
                    Response = new LoginHashResponse(Response);
                    Debugging.TRACE_EVENT(TraceEventType.Information, (short)TraceEventType.Information, className + MethodName + ": Response created: " + Response.Message);
                }
                catch (Exception)
                {
                    // When the LoginHashResponse constructor throws, no assignment happens and
                    // Response stays the base reply. The command goes back to waiting, yet the
                    // bytes read are still returned.
                    WaitingForResponse = true;
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (short)TraceEventType.Warning, className + MethodName + ": Failed to create response: " + Response.Message);
                }
            }
            return bytesRead;
        }
    }
}
