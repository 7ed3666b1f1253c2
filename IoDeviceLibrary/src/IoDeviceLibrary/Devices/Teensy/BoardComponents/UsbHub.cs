/*
 * Tracks whether the parent device's USB hub is working and queues USB reset commands. The hub
 * state is stored in the parent device's property store, not in the inherited dictionary, and it
 * is updated only from UsbCheckResponse replies.
 */
using CommonLibrary;
using IoDeviceLibrary.Devices.Teensy.TeensyCommon;
using IoDeviceLibrary.Protocol.Teensy.Commands.TeensyCommon;
using IoDeviceLibrary.Protocol.Teensy.Responses.TeensyCommon;
using IoDeviceLibrary.Protocol.Teensy.Responses.Status;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace IoDeviceLibrary.Devices.Teensy.BoardComponents
{
    [ComVisible(false)]
    public class UsbHub : BoardComponent
    {
        /// <summary>
        /// Trace messages from this class are prefixed with "BoardComponent", not "UsbHub".
        /// </summary>
        const string className = nameof(BoardComponent);

        public bool UsbHubOk
        {
            // If the parent's store has no entry for this key, the default value false is
            // returned.
            get { return ParentDevice.Properties.GetValueOrDefault<bool>(nameof(UsbHubOk)); }
            private set { ParentDevice.UpdatePropertyValue(nameof(UsbHubOk), value); }
        }

        public UsbHub(TeensyDevice parentDevice) : base(parentDevice)
        {
            string methodName = $"::";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_EVENT_ID_VERBOSE, className + methodName);

            // The hub counts as working from construction until a UsbCheckResponse reports a
            // failed check.
            UsbHubOk = true;
        }

        public void UsbReset()
        {
            string methodName = $"::{nameof(UsbReset)}";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_EVENT_ID_VERBOSE, className + methodName);
            // This only queues the command, so UsbHubOk stays the same until a later check
            // response arrives.
            ParentDevice.AddCommandToTransmitQueue(new UsbResetCommand());
        }

        /// <summary>
        /// Any other response type gives false, so the caller can pass it to other handlers.
        /// </summary>
        internal override bool ProcessCommandResponse(TeensyCommand command)
        {
            if (command.Response is UsbCheckResponse)
            {
                var usbCheckResponse = (UsbCheckResponse)command.Response;
                UsbHubOk = usbCheckResponse.CheckSuccess;
                return true;
            }

            return false;
        }
    }
}
