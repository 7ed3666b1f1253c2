/*
 * Holds the NxtDevice members for drive current and health readings, the factory origin, sound
 * pressure level, firmware update and configuration file deletion, restoring defaults, option
 * settings, and legacy string-array persistence. The factory origin is kept in two linked forms:
 * degrees as floats and a raw integer pair in hundredths, and each setter refreshes the other. The
 * firmware update and file delete flows ask the user through message boxes, then run a
 * BackgroundWorker and pump the WinForms message loop until it finishes. Both flows then read the
 * shared firmwareUpdateResult field to pick the final message. ToStringArray appends stow and home
 * coordinates after the base fields, and InitializeProperties reads them back in that same order.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using System.Xml.Serialization;
using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using CommonLibrary.Protocol;
using Ionic.Zip;
using Newtonsoft.Json.Linq;
using PanTiltLibrary;
using PanTiltLibrary.Devices;
using PanTiltLibrary.Protocol.Telvotec;

namespace ObneVex.Devices
{
    public partial class NxtDevice : NxtBoardControlledDevice, IPanTiltDevice
    {
        #region Properties

        /// <summary>
        /// Gets the current property.
        /// </summary>
        /// <value>The current.</value>
        [XmlIgnore]
        public double PanDriveCurrent
        {
            get { return panDriveCurrent; }
            // Only this class can change the reading, so bindings see it as read-only.
            private set
            {
                // PropertyChanged is raised only when the value really changes, so repeated
                // identical readings do not refresh bound views. The exact double comparison means
                // any difference at all counts as a change. The other property setters in this
                // region follow the same pattern.
                if (panDriveCurrent != value)
                {
                    panDriveCurrent = value;
                    OnPropertyChanged("PanDriveCurrent");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [monitor tilt drive current].
        /// </summary>
        /// <value><c>true</c> if [monitor tilt drive current]; otherwise, <c>false</c>.</value>
        [XmlIgnore]
        public bool MonitorTiltDriveCurrent
        {
            get { return monitorTiltDriveCurrent; }
            set
            {
                if (monitorTiltDriveCurrent != value)
                {
                    monitorTiltDriveCurrent = value;
                    OnPropertyChanged("MonitorTiltDriveCurrent");
                }
            }
        }

        /// <summary>
        /// Gets the current property.
        /// </summary>
        /// <value>The current.</value>
        [XmlIgnore]
        public double TiltDriveCurrent
        {
            get { return tiltDriveCurrent; }
            private set
            {
                if (tiltDriveCurrent != value)
                {
                    tiltDriveCurrent = value;
                    OnPropertyChanged("TiltDriveCurrent");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [monitor pan drive health].
        /// </summary>
        /// <value><c>true</c> if [monitor pan drive health]; otherwise, <c>false</c>.</value>
        [XmlIgnore]
        public bool MonitorPanDriveHealth
        {
            get { return monitorPanDriveHealth; }
            set
            {
                if (monitorPanDriveHealth != value)
                {
                    monitorPanDriveHealth = value;
                    OnPropertyChanged("MonitorPanDriveHealth");
                }
            }
        }

        /// <summary>
        /// Gets the current property.
        /// </summary>
        /// <value>The current.</value>
        [XmlIgnore]
        public double PanDriveHealth
        {
            get { return panDriveHealth; }
            private set
            {
                if (panDriveHealth != value)
                {
                    panDriveHealth = value;
                    OnPropertyChanged("PanDriveHealth");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [monitor tilt drive health].
        /// </summary>
        /// <value><c>true</c> if [monitor tilt drive health]; otherwise, <c>false</c>.</value>
        [XmlIgnore]
        public bool MonitorTiltDriveHealth
        {
            get { return monitorTiltDriveHealth; }
            set
            {
                if (monitorTiltDriveHealth != value)
                {
                    monitorTiltDriveHealth = value;
                    OnPropertyChanged("MonitorTiltDriveHealth");
                }
            }
        }

        /// <summary>
        /// Gets the current property.
        /// </summary>
        /// <value>The current.</value>
        [XmlIgnore]
        public double TiltDriveHealth
        {
            get { return tiltDriveHealth; }
            private set
            {
                if (tiltDriveHealth != value)
                {
                    tiltDriveHealth = value;
                    OnPropertyChanged("TiltDriveHealth");
                }
            }
        }

        /// <summary>
        /// Gets the factory origin.
        /// </summary>
        /// <value>The factory origin.</value>
        [XmlIgnore]
        public PanTiltTuple<float, float> FactoryOrigin
        {
            get { return factoryOrigin; }
            private set
            {
                if (factoryOrigin != value)
                {
                    factoryOrigin = value;
                    // Keeps the raw copy in step, storing hundredths truncated toward zero by the
                    // int cast. For example, Pan 12.345F times 100F is about 1234.5, which becomes
                    // 1234, and Tilt -3.456F becomes -345. The float form is not rounded, so the
                    // two forms can differ by up to one hundredth.
                    factoryOriginRaw = new CoordinatesRawType((int)(factoryOrigin.Pan * 100F), (int)(factoryOrigin.Tilt * 100F));
                    OnPropertyChanged("FactoryOrigin");
                }
            }
        }

        /// <summary>
        /// Gets the factory origin raw.
        /// </summary>
        /// <value>The factory origin raw.</value>
        [XmlIgnore]
        public CoordinatesRawType FactoryOriginRaw
        {
            get { return factoryOriginRaw; }
            private set
            {
                if (!factoryOriginRaw.Equals(value))
                {
                    factoryOriginRaw = value;
                    // This is the reverse conversion: raw 1234 becomes 12.34F. The notification
                    // uses the FactoryOrigin name, the same as the float setter, so listeners on
                    // that name hear changes made through either property.
                    factoryOrigin = new PanTiltTuple<float, float>((int)factoryOriginRaw.Pan / 100F, (int)factoryOriginRaw.Tilt / 100F);
                    OnPropertyChanged("FactoryOrigin");
                }
            }
        }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Initializes the <see cref="NxtDevice"/> class.
        /// </summary>
        public NxtDevice()
        {
            const string METHOD = "::NxtDevice()";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Converters.ToInt32(TraceEventIdForApp.OP_STARTING), className + METHOD);
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Releases unmanaged resources and performs other cleanup operations before the
        /// <see cref="NxtDevice"/> is reclaimed by garbage collection.
        /// </summary>
        public override void Dispose()
        {
            const string METHOD = "::Dispose";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Converters.ToInt32(TraceEventIdForApp.OP_STARTING), className + METHOD);

            // The limits test is stopped before its timer is disposed. Clearing the field
            // afterwards makes a repeated Dispose skip the timer block, and base disposal always
            // runs last.
            stopLimitsTest();

            if (limitSwitchTestTimer != null)
            {
                limitSwitchTestTimer.Dispose();
                limitSwitchTestTimer = null;
            }

            base.Dispose();
        }

        /// <summary>
        /// Gets the current device Spl at the target distance in dB(A) assuming the device
        /// is aimed at the target.
        /// </summary>
        /// <returns></returns>
        public override double GetSpl()
        {
            const string METHOD = "::GetSpl";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Converters.ToInt32(TraceEventIdForApp.OP_STARTING), className + METHOD);

            // The instance overload checks SplTargetDistance itself, so its exception reports the
            // property value before the static overload repeats the check.
            if (SplTargetDistance <= 0)
            {
                throw new ArgumentOutOfRangeException(className + METHOD + ": distance out of range: " + SplTargetDistance.ToString());
            }

            return GetSpl(SplTargetDistance, Gain, MaximumSplAtOneMeter);
        }

        /// <summary>
        /// Gets the device Spl at the specified distance in dB(A).
        /// </summary>
        /// <param name="distance">The distance.</param>
        /// <param name="gain"></param>
        /// <param name="maximumSplAtOneMeter"></param>
        /// <returns></returns>
        public static double GetSpl(double distance, int gain = 0, double maximumSplAtOneMeter = 151d)
        {
            const string METHOD = "::GetSpl";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Converters.ToInt32(TraceEventIdForApp.OP_STARTING), className + METHOD);

            // Gain is an attenuation in dB and must lie in -100..0 inclusive; any positive gain is
            // rejected.
            if ((gain < -100) || (gain > 0))
            {
                throw new ArgumentOutOfRangeException(className + METHOD + ": gain < " + (-100).ToString() + " || gain > " + 0.ToString());
            }
            // Distance must be strictly positive; zero is rejected here instead of being passed to
            // the logarithm.
            if (distance <= 0)
            {
                throw new ArgumentOutOfRangeException(className + METHOD + ": distance out of range: " + distance.ToString());
            }

            // Free-field spreading loses 20·log10(distance) dB. For example, distance 10, gain -6
            // and maximum 151 give 151 - 6 - 20 = 125. Distance 1 gives exactly maximum + gain,
            // and distances below 1 give more than that (0.5 adds about 6.02 dB).
            return maximumSplAtOneMeter + gain - 20d * Math.Log10(distance);
        }

        /// <summary>
        /// Updates the firmware.
        /// </summary>
        /// <param name="parentForm">The parent form.</param>
        public void UpdateFirmware(Form parentForm)
        {
            const string METHOD = "::UpdateFirmware";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Converters.ToInt32(TraceEventIdForApp.OP_STARTING), className + METHOD);

            // Being disconnected is only a warning; the user may still continue to pick and send a
            // file.
            if (NotConnected)
            {
                string messageBoxText = "The pan-tilt is not connected. Do you wish to proceed?";
                string messageBoxCaption = "pan-tilt Firmware Update";
                MessageBoxIcon messageBoxIcon = MessageBoxIcon.Exclamation;
                MessageBoxButtons messageBoxButton = MessageBoxButtons.YesNo;
                DialogResult result = MessageBox.Show(messageBoxText, messageBoxCaption, messageBoxButton, messageBoxIcon);
                if (result != DialogResult.Yes)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Converters.ToInt32(TraceEventIdForApp.OP_FAILURE_ANTICIPATED), className + METHOD + ": pan-tilt not connected. User elected to quit.");
                    return;
                }
            }

            // The FileName set here is replaced in the switch below. FilterIndex is 1-based, so it
            // selects the second or third entry of DEFAULT_OPEN_FILE_DIALOG_FILTER.
            var openFileDialog = new OpenFileDialog()
            {
                FileName = "openMoxaFirmwareFileDialog",
                CheckFileExists = true,
                Multiselect = false,
                Filter = DEFAULT_OPEN_FILE_DIALOG_FILTER,
            };
            switch (PanTiltServoDrive)
            {
                case PanTiltServoDriveType.Amc:
                    openFileDialog.FilterIndex = 3;
                    openFileDialog.FileName = AMC_OPEN_FILE_DIALOG_FILE;
                    break;

                case PanTiltServoDriveType.Elmo:
                // Any drive type other than Amc is treated like Elmo for the default filter and
                // file name.
                default:
                    openFileDialog.FilterIndex = 2;
                    openFileDialog.FileName = ELMO_OPEN_FILE_DIALOG_FILE;
                    break;
            }

            var buttonResult = openFileDialog.ShowDialog();
            if (buttonResult != DialogResult.OK)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Converters.ToInt32(TraceEventIdForApp.OP_FAILURE_ANTICIPATED), className + METHOD + ": Open file dialog cancelled.");
                return;
            }

            // A file whose version string is null or empty is shown as "unknown". A version string
            // is recognized only if it contains "rev_" or "rxd-", compared case-insensitively. An
            // unrecognized file still proceeds if the user answers Yes.
            var newFirmwareVersionString = getVersionStringFromMoxaFirmwareFile(openFileDialog.FileName);
            var firmwareFileUnrecognized = false;
            if (string.IsNullOrEmpty(newFirmwareVersionString))
            {
                newFirmwareVersionString = "unknown";
                firmwareFileUnrecognized = true;
            }
            else if (!(newFirmwareVersionString.ToLower().Contains("rev_") || newFirmwareVersionString.ToLower().Contains("rxd-")))
            {
                firmwareFileUnrecognized = true;
            }
            if (firmwareFileUnrecognized)
            {
                string messageBoxText = "The pan-tilt firmware file is not recognized. Do you wish to proceed?";
                string messageBoxCaption = "pan-tilt Firmware Update";
                MessageBoxIcon messageBoxIcon = MessageBoxIcon.Exclamation;
                MessageBoxButtons messageBoxButton = MessageBoxButtons.YesNo;
                DialogResult result = MessageBox.Show(messageBoxText, messageBoxCaption, messageBoxButton, messageBoxIcon);
                if (result != DialogResult.Yes)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Converters.ToInt32(TraceEventIdForApp.OP_FAILURE_ANTICIPATED), className + METHOD + ": pan-tilt firmware file is not recognized. User elected to quit.");
                    return;
                }
            }

            // A "rev_" file on an Amc drive, or an "rxd-" file on an Elmo drive, raises the
            // incompatibility prompt. So "rev_" files pair with Elmo and "rxd-" files with Amc.
            // The string "unknown" matches neither, so an unrecognized file never triggers this
            // prompt.
            if (((newFirmwareVersionString.ToLower().Contains("rev_")) && (PanTiltServoDrive == PanTiltServoDriveType.Amc)) ||
                ((newFirmwareVersionString.ToLower().Contains("rxd-")) && (PanTiltServoDrive == PanTiltServoDriveType.Elmo)))
            {
                string messageBoxText = "The pan-tilt firmware file is not compatible with the current hardware. Do you wish to proceed?";
                string messageBoxCaption = "pan-tilt Firmware Update";
                MessageBoxIcon messageBoxIcon = MessageBoxIcon.Exclamation;
                MessageBoxButtons messageBoxButton = MessageBoxButtons.YesNo;
                DialogResult result = MessageBox.Show(messageBoxText, messageBoxCaption, messageBoxButton, messageBoxIcon);
                if (result != DialogResult.Yes)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Converters.ToInt32(TraceEventIdForApp.OP_FAILURE_ANTICIPATED), className + METHOD + ": pan-tilt firmware file is not compatible. User elected to quit.");
                    return;
                }
            }

            var oldFirmwareVersionString = DeviceVersion;
            if (string.IsNullOrEmpty(oldFirmwareVersionString))
            {
                oldFirmwareVersionString = "unknown";
            }

            {
                string messageBoxText = "Are you sure you want to overwrite pan-tilt firmware version " + oldFirmwareVersionString + " with " + newFirmwareVersionString + "? This is your last chance to quit before the pan-tilt firmware is updated.";
                string messageBoxCaption = "pan-tilt Firmware Update";
                MessageBoxIcon messageBoxIcon = MessageBoxIcon.Question;
                MessageBoxButtons messageBoxButton = MessageBoxButtons.YesNo;
                DialogResult result = MessageBox.Show(messageBoxText, messageBoxCaption, messageBoxButton, messageBoxIcon);
                if (result != DialogResult.Yes)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Converters.ToInt32(TraceEventIdForApp.OP_FAILURE_ANTICIPATED), className + METHOD + ": Last chance. User elected to quit.");
                    return;
                }
            }
            // The longer update interval is assigned before the worker starts.
            DeviceResetTimerInterval = DEFAULT_UPDATE_DURATION;
            Debugging.TRACE_EVENT(TraceEventType.Start, Converters.ToInt32(TraceEventIdForApp.OP_PROGRESS), className + METHOD + ": pan-tilt firmware update: old firmware=" + oldFirmwareVersionString + ", new firmware=" + newFirmwareVersionString);

            // Only Success afterwards gives the success message. Starting from Unknown_failure
            // means a run that never changes the field is reported as an unknown error.
            firmwareUpdateResult = MoxaFirmwareUpdateResultType.Unknown_failure;
            backgroundWorkerFirmwareUpdate.RunWorkerAsync(openFileDialog.FileName);
            // The worker's completion is posted back to this UI thread, and IsBusy stays true
            // until that posted message is handled. Application.DoEvents lets it be processed;
            // without it this loop would never end. Other UI events can also run during the 100 ms
            // polling.
            while (backgroundWorkerFirmwareUpdate.IsBusy)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(100);
            }
            if (backgroundWorkerFirmwareUpdate.IsBusy)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Converters.ToInt32(TraceEventIdForApp.OP_FAILURE_ANTICIPATED), className + METHOD + ": backgroundWorkerFirmwareUpdate is not finished... cancelling.");
                backgroundWorkerFirmwareUpdate.CancelAsync();
                System.Threading.Thread.Sleep(500);
            }

            string messageBoxText2;
            string messageBoxCaption2;
            MessageBoxIcon messageBoxIcon2;
            MessageBoxButtons messageBoxButton2;
            if (firmwareUpdateResult == MoxaFirmwareUpdateResultType.Success)
            {
                messageBoxCaption2 = "Update Complete";
                messageBoxIcon2 = MessageBoxIcon.Asterisk;
                // DeviceVersion is read again here, so the message shows the version the device
                // reports after the update, not the file's version string.
                messageBoxText2 = "The pan-tilt firmware was successfully updated to version " + DeviceVersion;
            }
            else
            {
                messageBoxCaption2 = "Update Failed";
                messageBoxIcon2 = MessageBoxIcon.Error;

                string prefix = string.Empty;
                // Maps each failure kind to the phrase that starts the error text; any value not
                // listed becomes "An unknown".
                switch (firmwareUpdateResult)
                {
                    case MoxaFirmwareUpdateResultType.File_transfer_failure:
                        prefix = "An FTP";
                        break;

                    case MoxaFirmwareUpdateResultType.Reconnect_failure:
                        prefix = "A connection";
                        break;

                    case MoxaFirmwareUpdateResultType.Success:
                        prefix = "A successful";
                        break;

                    case MoxaFirmwareUpdateResultType.Telnet_failure:
                        prefix = "A Telnet";
                        break;

                    case MoxaFirmwareUpdateResultType.Unknown_failure:
                    default:
                        prefix = "An unknown";
                        break;
                }
                messageBoxText2 = prefix + " error occurred during the pan-tilt firmware update process. The pan-tilt firmware was probably not updated successfully. Try resetting the pan-tilt or updating the firmware again to fix the problem.";
            }
            Debugging.TRACE_EVENT(TraceEventType.Stop, Converters.ToInt32(TraceEventIdForApp.OP_COMPLETE), className + METHOD + ": " + messageBoxText2);
            messageBoxButton2 = MessageBoxButtons.OK;
            MessageBox.Show(messageBoxText2, messageBoxCaption2, messageBoxButton2, messageBoxIcon2);
        }

        /// <summary>
        /// Deletes the configuration file.
        /// </summary>
        /// <param name="parentForm">The parent form.</param>
        public void DeleteConfigFile(Form parentForm)
        {
            const string METHOD = "::DeleteConfigFile";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Converters.ToInt32(TraceEventIdForApp.OP_STARTING), className + METHOD);

            if (NotConnected)
            {
                string messageBoxText = "The pan-tilt is not connected. Do you wish to proceed?";
                string messageBoxCaption = "Delete Configuration File";
                MessageBoxIcon messageBoxIcon = MessageBoxIcon.Exclamation;
                MessageBoxButtons messageBoxButton = MessageBoxButtons.YesNo;
                DialogResult result = MessageBox.Show(messageBoxText, messageBoxCaption, messageBoxButton, messageBoxIcon);
                if (result != DialogResult.Yes)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Converters.ToInt32(TraceEventIdForApp.OP_FAILURE_ANTICIPATED), className + METHOD + ": pan-tilt not connected. User elected to quit.");
                    return;
                }
            }

            {
                string messageBoxText = "Are you sure you want to delete the pan-tilt configuration file? This is your last chance to quit before the pan-tilt configuration file is deleted.";
                string messageBoxCaption = "pan-tilt Configuration File Delete";
                MessageBoxIcon messageBoxIcon = MessageBoxIcon.Question;
                MessageBoxButtons messageBoxButton = MessageBoxButtons.YesNo;
                DialogResult result = MessageBox.Show(messageBoxText, messageBoxCaption, messageBoxButton, messageBoxIcon);
                if (result != DialogResult.Yes)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Converters.ToInt32(TraceEventIdForApp.OP_FAILURE_ANTICIPATED), className + METHOD + ": Last chance. User elected to quit.");
                    return;
                }
            }
            // The delete flow reuses the firmware update's result field and result enum, so it
            // follows the same success and failure rules as UpdateFirmware.
            DeviceResetTimerInterval = DEFAULT_FILE_DELETE_DURATION;
            Debugging.TRACE_EVENT(TraceEventType.Start, Converters.ToInt32(TraceEventIdForApp.OP_PROGRESS), className + METHOD + ": Deleting pan-tilt Configuration File");

            firmwareUpdateResult = MoxaFirmwareUpdateResultType.Unknown_failure;
            // Unlike the firmware update, no argument is passed; the worker gets no file name.
            backgroundWorkerFileDelete.RunWorkerAsync();
            // DoEvents is needed here for the same reason as in UpdateFirmware: the worker's
            // completion must be processed on this thread before IsBusy turns false.
            while (backgroundWorkerFileDelete.IsBusy)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(100);
            }
            if (backgroundWorkerFileDelete.IsBusy)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Converters.ToInt32(TraceEventIdForApp.OP_FAILURE_ANTICIPATED), className + METHOD + ": backgroundWorkerFileDelete is not finished... cancelling.");
                backgroundWorkerFileDelete.CancelAsync();
                System.Threading.Thread.Sleep(500);
            }

            string messageBoxText2;
            string messageBoxCaption2;
            MessageBoxIcon messageBoxIcon2;
            MessageBoxButtons messageBoxButton2;
            if (firmwareUpdateResult == MoxaFirmwareUpdateResultType.Success)
            {
                messageBoxCaption2 = "Delete Complete";
                messageBoxIcon2 = MessageBoxIcon.Asterisk;
                messageBoxText2 = "The pan-tilt configuration file was successfully deleted";
            }
            else
            {
                messageBoxCaption2 = "Delete Failed";
                messageBoxIcon2 = MessageBoxIcon.Error;

                string prefix = string.Empty;
                // Uses the same failure-to-phrase mapping as the firmware update message.
                switch (firmwareUpdateResult)
                {
                    case MoxaFirmwareUpdateResultType.File_transfer_failure:
                        prefix = "An FTP";
                        break;

                    case MoxaFirmwareUpdateResultType.Reconnect_failure:
                        prefix = "A connection";
                        break;

                    case MoxaFirmwareUpdateResultType.Success:
                        prefix = "A successful";
                        break;

                    case MoxaFirmwareUpdateResultType.Telnet_failure:
                        prefix = "A Telnet";
                        break;

                    case MoxaFirmwareUpdateResultType.Unknown_failure:
                    default:
                        prefix = "An unknown";
                        break;
                }
                messageBoxText2 = prefix + " error occurred during the pan-tilt configuration file delete process. The pan-tilt configuration file was probably not deleted successfully. Try resetting the pan-tilt or deleting the configuration file again to fix the problem.";
            }
            Debugging.TRACE_EVENT(TraceEventType.Stop, Converters.ToInt32(TraceEventIdForApp.OP_COMPLETE), className + METHOD + ": " + messageBoxText2);
            messageBoxButton2 = MessageBoxButtons.OK;
            MessageBox.Show(messageBoxText2, messageBoxCaption2, messageBoxButton2, messageBoxIcon2);
        }


        /// <summary>
        /// Moves to stow.
        /// </summary>
        public void MoveToStow()
        {
            const string METHOD = "::MoveToStow";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Converters.ToInt32(TraceEventIdForApp.OP_STARTING), className + METHOD);

            // RestoreDefaults resets StowCoordinates to (0, -90), so after defaults this targets
            // that position.
            MoveToCoordinates(StowCoordinates.Pan, StowCoordinates.Tilt);
        }

        /// <summary>
        /// Moves to home.
        /// </summary>
        public void MoveToHome()
        {
            const string METHOD = "::MoveToHome";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Converters.ToInt32(TraceEventIdForApp.OP_STARTING), className + METHOD);

            // RestoreDefaults resets HomeCoordinates to (0, 0).
            MoveToCoordinates(HomeCoordinates.Pan, HomeCoordinates.Tilt);
        }

        /// <summary>
        /// Restores all program defaults to their factory state.
        /// </summary>
        public void RestoreDefaults()
        {
            string METHOD = "::RestoreDefaults";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Converters.ToInt32(TraceEventIdForApp.OP_STARTING), className + METHOD);

            // The flag is set here and is not cleared anywhere in this method.
            restoringDefaults = true;

            Debugging.TRACE_EVENT(TraceEventType.Start, Converters.ToInt32(TraceEventIdForApp.OP_PROGRESS), className + METHOD + ": restoring defaults.");

            // Motion is stopped first, so the new limits, inversion, offset, setpoints and jog
            // settings are applied while the device is still. Deceleration limits reuse the
            // acceleration default constants.
            ImmediateStop(); // would prefer to allow the device to decelerate at a controlled rate...
            SetSpeedLimits(new SpeedLimitsType(DEFAULT_MAXIMUM_PAN_SPEED, DEFAULT_MAXIMUM_TILT_SPEED));
            SetAccelerationLimits(new AccelerationLimitsType(DEFAULT_MAXIMUM_PAN_ACCELERATION, DEFAULT_MAXIMUM_TILT_ACCELERATION));
            SetDecelerationLimits(new AccelerationLimitsType(DEFAULT_MAXIMUM_PAN_ACCELERATION, DEFAULT_MAXIMUM_TILT_ACCELERATION));
            SetPanAndTiltAxisInversion(false);
            ClearOffsetCenter();
            ClearAllSetpoints();
            ClearAllSoftLimits();
            SetJog(new JogType());
            // Stow and home are reset last, after all axis settings have been cleared.
            StowCoordinates = new CoordinatesFloatType(0F, -90F);
            HomeCoordinates = new CoordinatesFloatType(0F, 0F);
        }

        /// <summary>
        /// Sends the custom command.
        /// </summary>
        /// <param name="text">The text.</param>
        public override bool SendCustomCommand(string text)
        {
            const string METHOD = "::SendCustomCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Converters.ToInt32(TraceEventIdForApp.OP_STARTING), className + METHOD);

            // The raw text is wrapped in a MoxaCommand and queued. The returned flag is only its
            // WaitingForResponse state at the moment it was queued, not a reply from the device.
            var cmd = new MoxaCommand(text);
            AddCommandToTransmitQueue(cmd);
            return cmd.WaitingForResponse;
        }

        /// <summary>
        /// Loads the option settings.
        /// </summary>
        public override void LoadOptionSettings()
        {
            const string METHOD = "::LoadOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Information, Converters.ToInt32(TraceEventIdForApp.OP_PROGRESS), className + METHOD);

            try
            {
                // Base settings load first; the DataManager values below then override them
                // according to the rules that follow.
                base.LoadOptionSettings();

                // setting always take preceedence here over the loaded values.
                if (string.IsNullOrEmpty(DeviceName))
                {
                    DeviceName = PanTiltLibrary.DataManager.Instance.SettingDefaultDeviceName;
                }
                RemotePort = PanTiltLibrary.DataManager.Instance.SettingDefaultPort;
                if (ResponseTimeoutTimerInterval == DEFAULT_RESPONSE_TIMEOUT_TIMER_INTERVAL)
                {
                    ResponseTimeoutTimerInterval = PanTiltLibrary.DataManager.Instance.SettingDefaultResponseTimeout;
                }
                ResponseTimeoutRetries = PanTiltLibrary.DataManager.Instance.SettingDefaultRetryAttempts;
                SendBufferSize = PanTiltLibrary.DataManager.Instance.SettingDefaultSendBufferSize;
                SocketTimeOut = PanTiltLibrary.DataManager.Instance.SettingDefaultSocketTimeout;
                WebPagePort = PanTiltLibrary.DataManager.Instance.SettingDefaultWebPagePort;

                var networkProtocol = PanTiltLibrary.DataManager.Instance.SettingDefaultNetworkProtocol;
                var protocol = NetworkProtocolType.unknown;
                if (!Enum.TryParse(networkProtocol, true, out protocol))
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Converters.ToInt32(TraceEventIdForApp.OP_FAILURE_ANTICIPATED), className + METHOD + ": unknown network protocol.");
                }
                // Both unknown and RTP fall back to TCP, so NetworkProtocol is never set to either
                // of them here.
                if ((protocol == NetworkProtocolType.unknown) || (protocol == NetworkProtocolType.RTP))
                {
                    protocol = NetworkProtocolType.TCP;
                }
                NetworkProtocol = protocol;

                FtpPort = PanTiltLibrary.DataManager.Instance.SettingDefaultFtpPort;
                moxaStatusTimerIntervalWhileMoving = PanTiltLibrary.DataManager.Instance.SettingDefaultMovingStatusTimerInterval;
                moxaStatusTimerInterval = PanTiltLibrary.DataManager.Instance.SettingDefaultStatusTimerInterval;
                // While moving, the current StatusTimerInterval is saved into
                // moxaStatusTimerInterval, replacing the setting just loaded, and the moving
                // interval takes effect. When idle, the idle setting is applied directly.
                if (MoveStatus)
                {
                    moxaStatusTimerInterval = StatusTimerInterval;
                    StatusTimerInterval = moxaStatusTimerIntervalWhileMoving;
                }
                else
                {
                    StatusTimerInterval = moxaStatusTimerInterval;
                }
                StowOnClose = PanTiltLibrary.DataManager.Instance.SettingDefaultStowOnClose;
                // This setting comes from the unqualified DataManager, not
                // PanTiltLibrary.DataManager like the settings above.
                PlaybackDelay = DataManager.Instance.SettingNxtAmplifierPowerOnDelay;
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so any settings applied before the failing one
                // stay in effect.
                Debugging.TRACE_EVENT(TraceEventType.Error, Converters.ToInt32(TraceEventIdForApp.OP_ERROR), className + METHOD + ": Error loading option settings: " + ex.ToString());
            }
        }

        public override string ToString()
        {
            const string METHOD = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Converters.ToInt32(TraceEventIdForApp.OP_STARTING), className + METHOD);

            // The result is a comma-joined description, IP address and port.
            return DeviceDescription + "," + RemoteIpAddress + "," + RemotePort.ToString();
        }

        /// <summary>
        /// Creates the default soft limits.
        /// </summary>
        /// <returns>The default soft limits.</returns>
        public static List<SoftLimitType> CreateSoftLimits(int counterclockwise = 0, int clockwise = 0, int down = 0, int up = 0)
        {
            const string METHOD = "::CreateDefaultSoftLimits";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Converters.ToInt32(TraceEventIdForApp.OP_STARTING), className + METHOD);

            var directionNames = Enum.GetNames(typeof(AxisDirectionType));
            // Capacity comes from the number of AxisDirectionType names. The list always holds
            // exactly four entries in fixed order: Counterclockwise, Clockwise, Down, Up. Callers
            // that index it depend on that order.
            var softLimits = new List<SoftLimitType>(directionNames.Length);

            softLimits.Add(new SoftLimitType());
            // Pan directions are passed through ConstrainedIntegerType with bounds -22500..22500
            // and tilt directions with -11500..11500. Each limit starts with default raw
            // coordinates.
            softLimits[0].UpdateProperties(AxisDirectionType.Counterclockwise, (int)new ConstrainedIntegerType(counterclockwise, -22500, 22500), new CoordinatesRawType());
            softLimits.Add(new SoftLimitType());
            softLimits[1].UpdateProperties(AxisDirectionType.Clockwise, (int)new ConstrainedIntegerType(clockwise, -22500, 22500), new CoordinatesRawType());
            softLimits.Add(new SoftLimitType());
            softLimits[2].UpdateProperties(AxisDirectionType.Down, (int)new ConstrainedIntegerType(down, -11500, 11500), new CoordinatesRawType());
            softLimits.Add(new SoftLimitType());
            softLimits[3].UpdateProperties(AxisDirectionType.Up, (int)new ConstrainedIntegerType(up, -11500, 11500), new CoordinatesRawType());
            return softLimits;
        }

        [Obsolete("ToStringArray is deprecated, please use Stringify instead.")]
        public override string[] ToStringArray()
        {
            const string METHOD = "::ToStringArray";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Converters.ToInt32(TraceEventIdForApp.OP_STARTING), className + METHOD);

            List<string> result = new List<string>();

            // Base fields come first, then stow, then home. InitializeProperties reads them back
            // in exactly this order.
            result.AddRange(base.ToStringArray());
            result.Add(StowCoordinates.ToString());
            result.Add(HomeCoordinates.ToString());

            return result.ToArray();
        }

        [Obsolete("InitializeProperties is deprecated, please use ParseJson instead.")]
        public override int InitializeProperties(StringCollection propertiesList, int startIndex)
        {
            const string METHOD = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Converters.ToInt32(TraceEventIdForApp.OP_STARTING), className + METHOD);

            // The base returns how many entries it consumed, so offset becomes the absolute index
            // of the first entry that belongs to this class.
            int offset = base.InitializeProperties(propertiesList, startIndex) + startIndex;

            if (offset < propertiesList.Count)
            {
                try
                {
                    string coordinateString = propertiesList[offset];

                    // Each entry is expected to look like "(pan,tilt)". The first character of the
                    // pan part and the last character of the tilt part are dropped. For example,
                    // "(10.5,-90)" gives pan 10.5 and tilt -90.
                    string[] array = coordinateString.Split(new char[]
                    {
                        ','
                    });

                    if ((array != null) && (array.Length == 2))
                    {
                        float pan = float.Parse(array[0].Substring(1));
                        float tilt = float.Parse(array[1].Substring(0, array[1].Length - 1));
                        StowCoordinates = new CoordinatesFloatType(pan, tilt);
                        // The offset advances only after a successful parse. A malformed stow
                        // entry is not consumed, and the home block below then tries that same
                        // index.
                        offset += 1;
                    }
                }
                catch (Exception) { }
            }

            if (offset < propertiesList.Count)
            {
                try
                {
                    string coordinateString = propertiesList[offset];

                    string[] array = coordinateString.Split(new char[]
                    {
                        ','
                    });

                    if ((array != null) && (array.Length == 2))
                    {
                        float pan = float.Parse(array[0].Substring(1));
                        float tilt = float.Parse(array[1].Substring(0, array[1].Length - 1));
                        HomeCoordinates = new CoordinatesFloatType(pan, tilt);
                        // Any parse exception is swallowed, leaving HomeCoordinates unchanged and
                        // the entry unconsumed.
                        offset += 1;
                    }
                }
                catch (Exception) { }
            }

            // Returns the total number of entries consumed from startIndex, including the base
            // class's entries, so a caller can continue at startIndex plus this count.
            return offset - startIndex;
        }

        #endregion Methods
    }
}
