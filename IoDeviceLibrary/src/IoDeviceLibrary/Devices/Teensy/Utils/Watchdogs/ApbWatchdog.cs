using CommonLibrary;
using IoDeviceLibrary.Devices.Teensy.Apb;
using IoDeviceLibrary.Devices.Teensy.Mpb;
using static IoDeviceLibrary.Devices.Teensy.Mpb.Enums;
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace IoDeviceLibrary.Devices.Teensy.Utils.Watchdogs
{
    /// <summary>
    /// Apb Watchdog
    /// Watches an APB connected via MPB, if there are excessive errors or timeouts, it power-cycles the APB and USB switch.
    /// </summary>
    [ComVisible(false)]
	public class ApbWatchdog : IDisposable 
    {
        private const string className = nameof(ApbWatchdog);

        /// <summary>
        /// Is the watchdog enabled?
        /// Defaults to false.
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// Reference to the MPB device to be used for power switching when a watchdog is detected.
        /// </summary>
        public MpbDevice MpbDevice { get; private set; }

        private ApbSerialDevice _apbDevice = null;
        #region disposable code
        bool disposedValue = false;
        /// <summary>
        /// Constructor
        /// </summary>
        public ApbWatchdog()
        {
            string methodName = className + "::" ;
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, 8, methodName);
            Enabled = false;
        }

        public void AttachMpb(MpbDevice mpbDevice)
        {
            string methodName = className + "::AttachMpb";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, 8, methodName);
            MpbDevice = mpbDevice;
        }

        public void WatchApb(ApbSerialDevice apbDevice)
        {
            string methodName = className + "::WatchApb";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, 8, methodName);
            if (apbDevice == null) throw new ArgumentNullException("apbDevice");

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, methodName + $": starting to monitor APB on [{apbDevice.PortName}]");
            // The handler is attached on every call; watching a second device without disposing
            // first leaves the earlier subscription in place.
            apbDevice.PropertyChanged += apbDevice_PropertyChanged;
            _apbDevice = apbDevice;
        }

        private void apbDevice_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            string methodName = className + "::apbDevice_PropertyChanged";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, 8, methodName);

            /*******************
             * Perform Watchdog Logic
             * 
             */

            // Convert the sender to an ApbSerialDevice class object, we should always have one from the case.
            ApbSerialDevice apb = sender as ApbSerialDevice;
            if (apb == null)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 2, methodName + ":sender is not an ApbSerialDevice");
                return;
            }

            // If Watchdog is not enabled, someone is calling this method when they shouldn't be.
            if (!Enabled)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, methodName + ":watchdog is disabled.");
                return;
            }

            // Flag indicated watchdog should trigger power reset.
            bool ApbPowerCycle = false;

            // The propertyChanged Event Handler is designed to do a debug print out for property changes to the APB.
            // We have a local variable PropertyName.  If it is accurately set we will only see the property that has changed.
            // Otherwise, we might see all properties.
            // This occurs when a power-reset of APB is received without sending data first to the APB.
            if (e.PropertyName == "FailedConnects" && (apb.FailedConnects > 0))
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, methodName + $":FailedConnects incremented to {apb.FailedConnects} on APB on [{apb.PortName}].");

                // Triggers on every 4th failure (4, 8, 12...), not on every failure after the
                // fourth.
                if ((apb.FailedConnects % 4) == 0)
                {
                    ApbPowerCycle = true;
                }
            }


            if (e.PropertyName == "ResponseTimeouts" && (apb.ResponseTimeouts > 0))
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, methodName + $":ResponseTimeouts incremented to {apb.ResponseTimeouts} on APB on [{apb.PortName}].");

                // Same every-4th rule as for failed connects, counted separately; both checks can
                // set the flag on the same event.
                if ((apb.ResponseTimeouts % 4) == 0)
                {
                    ApbPowerCycle = true;
                }
            }

            if (ApbPowerCycle)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, methodName + ":Watchdog will trigger for APB on [" + apb.PortName + "].");

                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, methodName + ":Attempting power-cycle of APB on [" + apb.PortName + "].");

                // Without a usable MPB the trigger is only logged; the counters continue, so the
                // next multiple of 4 tries again.
                if (MpbDevice == null)
                {
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 2, methodName + $":Cannot power-cycle APB on [{apb.PortName}], MPB is null");
                    return;
                }

                if (MpbDevice.IsFatallyFaulted)
                {
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 2, methodName + $":Cannot power-cycle APB on [{apb.PortName}]: MPB is faulted: [{MpbDevice.FaultDescription}]");
                    return;
                }

                if (MpbDevice.ConnectionState != CommonLibrary.Devices.ConnectionStateType.Connected)
                {
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 2, methodName + $":Cannot power-cycle APB on [{apb.PortName}]: MPB is not connected.");
                    return;
                }

                // Power-cycle the 48v power on the APB1 and APB2 ports
                try
                {
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, methodName + ":Power cycling APB1 48v power output.");
                    // Both APB ports are cycled no matter which APB failed, with 3000 passed to
                    // each call. If the first call throws, the second is skipped.
                    MpbDevice.PowerCyclePeripheral(MpbPeripheralType.PERIPHERAL_APB1, 3000);
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, methodName + ":Power cycling APB2 48v power output.");
                    MpbDevice.PowerCyclePeripheral(MpbPeripheralType.PERIPHERAL_APB2, 3000);
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 2, methodName + $":Error power cycling APB: " + ex.ToString());
                }

                // Reset the USB Hub
                try
                {
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, methodName + ":Resetting MPB USB Hub.");
                    MpbDevice.UsbHub.UsbReset();
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 2, methodName + $":Error resetting USB Hub: " + ex.ToString());
                }
            }

        }


        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // This class might'a create the APB connection, or might'a had an existing APB connection --
                    // so when the class dies, we need to remove the event handler,
                    // but we don't want to issue a command to dispose of the APB.
                    if (_apbDevice != null)
                    {
                        _apbDevice.PropertyChanged -= apbDevice_PropertyChanged;
                        _apbDevice = null;
                    }
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // There is no finalizer, so GC.SuppressFinalize is not needed.
            Dispose(true);
        }
        #endregion
    }
}
