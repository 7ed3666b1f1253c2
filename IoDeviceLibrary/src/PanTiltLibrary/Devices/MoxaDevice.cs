/*
 * Drives a pan/tilt unit over the network and publishes drive current and drive health readings
 * through change-notifying properties. It also keeps the factory origin in two forms, degrees and
 * hundredths of a degree, and runs operator maintenance tasks. Firmware update and
 * configuration-file delete share one modal pattern: a chain of Yes/No prompts, then a background
 * worker that the calling thread waits on while it pumps Windows messages, then a result box built
 * from the shared firmwareUpdateResult field. MoveToStow, MoveToHome, RestoreDefaults and
 * GetRegisters hand their work to movement and command-queue methods. LoadOptionSettings applies
 * DataManager defaults. The legacy pair ToStringArray and InitializeProperties add stow
 * coordinates and then home coordinates after the base fields, so both must keep that order.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using System.Xml.Schema;
using System.Xml.Serialization;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using CommonLibrary.Protocol;
using CommonLibrary.Protocol.JSON;

using PanTiltLibrary.Protocol.Telvotec;

namespace PanTiltLibrary.Devices
{
    // Moxa device for moving the WMDS Pan/Tilt unit
    public partial class MoxaDevice : NetworkControlInterfaceDevice, IPanTiltDevice
    {
        #region Public Properties

        /// <summary>
        /// Excluded from XML serialization. The setter raises PropertyChanged only when the value
        /// really changes, so assigning the same flag again sends no notification. The other
        /// monitor flags and readings below follow the same pattern.
        /// </summary>
        [XmlIgnore]
        public bool MonitorPanDriveCurrent
        {
            get { return monitorPanDriveCurrent; }
            set
            {
                if (monitorPanDriveCurrent != value)
                {
                    monitorPanDriveCurrent = value;
                    OnPropertyChanged("MonitorPanDriveCurrent");
                }
            }
        }

        /// <summary>
        /// The setter is private, so only this class updates the reading. The exact double
        /// comparison means any difference, however small, raises PanDriveCurrent.
        /// </summary>
        [XmlIgnore]
        public double PanDriveCurrent
        {
            get { return panDriveCurrent; }
            private set
            {
                if (panDriveCurrent != value)
                {
                    panDriveCurrent = value;

                    OnPropertyChanged("PanDriveCurrent");
                }
            }
        }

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
        /// Holds the factory origin in degrees, with factoryOriginRaw as its hundredths-of-a-degree
        /// twin. Each setter writes both backing fields directly, so the two forms stay equal no
        /// matter which one is assigned.
        /// </summary>
        [XmlIgnore]
        public PanTiltTuple<float, float> FactoryOrigin
        {
            get { return factoryOrigin; }
            private set
            {
                if (factoryOrigin != value)
                {
                    factoryOrigin = value;
                    // The raw copy is degrees times 100, truncated toward zero by the int cast. A
                    // pan of 12.5 gives 1250, and a tilt of -1.239 gives -123 rather than -124.
                    factoryOriginRaw = new CoordinatesRawType((int)(factoryOrigin.Pan * 100), (int)(factoryOrigin.Tilt * 100));
                    OnPropertyChanged("FactoryOrigin");
                }
            }
        }

        [XmlIgnore]
        public CoordinatesRawType FactoryOriginRaw
        {
            get { return factoryOriginRaw; }
            private set
            {
                if (!factoryOriginRaw.Equals(value))
                {
                    factoryOriginRaw = value;
                    // Converts back to degrees by dividing by 100, so a raw pan of 1250 becomes
                    // 12.5f. The backing field is written directly, so the FactoryOrigin setter
                    // does not run again. Listeners are notified under the FactoryOrigin name.
                    factoryOrigin = new PanTiltTuple<float, float>((int)factoryOriginRaw.Pan / 100.0f, (int)factoryOriginRaw.Tilt / 100.0f);
                    OnPropertyChanged("FactoryOrigin");
                }
            }
        }

        #endregion

        private string MOXA_LOGIN_USERNAME = "root";
        private string MOXA_LOGIN_PASSWORD = "<password>";

        #region Public Methods

        /// <summary>
        /// Only traces. All setup is done by the base constructor.
        /// </summary>
        public MoxaDevice()
            : base()
        {
            string module = "::MoxaDevice()";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEvents.General, className + module);
        }

        public override void Dispose()
        {
            string module = "::Dispose";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEvents.General, className + module);

            // The limits test is stopped before its timer is disposed and set to null, and the
            // base is disposed last. A second Dispose call finds the timer already null and skips
            // it.
            stopLimitsTest();

            if (limitSwitchTestTimer != null)
            {
                limitSwitchTestTimer.Dispose();
                limitSwitchTestTimer = null;
            }

            // Make sure the base is disposed
            base.Dispose();
        }

        /// <summary>
        /// Runs the whole update on the calling thread. There are up to four Yes/No prompts: not
        /// connected, unrecognized file, incompatible file and last chance. A file dialog comes
        /// between the first and second. Any answer other than Yes, or a cancelled dialog, traces
        /// and returns before anything is sent to the device.
        /// </summary>
        public void UpdateFirmware(Form parentForm)
        {
            string module = "::UpdateFirmware";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEvents.General, className + module);

            // See if we are connected
            if (NotConnected)
            {
                string message = "The Moxa is not connected. Do you wish to proceed?";
                string caption = "Moxa Firmware Update";
                MessageBoxIcon icon = MessageBoxIcon.Warning;
                MessageBoxButtons buttons = MessageBoxButtons.YesNo;
                DialogResult result = MessageBox.Show(message, caption, buttons, icon);

                if (result != DialogResult.Yes)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, TraceEvents.Trap, className + module + ": Moxa not connected. User elected to quit.");
                    return;
                }
            }

            OpenFileDialog fileDialog = new OpenFileDialog();

            // Both branches below replace this name with a default file name for the drive type.
            fileDialog.FileName = "openMoxaFirmwareFileDialog";
            fileDialog.CheckFileExists = true;
            fileDialog.Multiselect = false;
            fileDialog.Filter = DEFAULT_OPEN_FILE_DIALOG_FILTER;

            // FilterIndex is one-based. The Amc drive type preselects the third entry of
            // DEFAULT_OPEN_FILE_DIALOG_FILTER, and every other drive type preselects the second.
            if (PanTiltServoDrive == PanTiltServoDriveType.Amc)
            {
                fileDialog.FilterIndex = 3;
                fileDialog.FileName = AMC_OPEN_FILE_DIALOG_FILE;
            }
            else
            {
                fileDialog.FilterIndex = 2;
                fileDialog.FileName = ELMO_OPEN_FILE_DIALOG_FILE;
            }

            DialogResult fileDialogResult = fileDialog.ShowDialog();

            if (fileDialogResult != DialogResult.OK)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, TraceEvents.Trap, className + module + ": Open file dialog cancelled.");
                return;
            }

            string newFirmwareVersion = getVersionStringFromMoxaFirmwareFile(fileDialog.FileName);
            bool checkFirmwareAgain = false;

            // A null or empty version is shown as "unknown" in later prompts and also triggers the
            // unrecognized-file prompt.
            if (string.IsNullOrEmpty(newFirmwareVersion))
            {
                newFirmwareVersion = "unknown";
                checkFirmwareAgain = true;
            }
            else if (!newFirmwareVersion.ToLower().Contains("rev_")
                && !newFirmwareVersion.ToLower().Contains("rxd-"))
            {
                // A version counts as recognized when its lower-cased text contains rev_ or rxd-.
                // For example, REV_12 passes, while a version with neither marker leads to the
                // prompt below.
                checkFirmwareAgain = true;
            }

            if (checkFirmwareAgain)
            {
                string message = "The Moxa firmware file is not recognized. Do you wish to proceed?";
                string caption = "Moxa Firmware Update";
                MessageBoxIcon icon = MessageBoxIcon.Warning;
                MessageBoxButtons buttons = MessageBoxButtons.YesNo;
                DialogResult result = MessageBox.Show(message, caption, buttons, icon);

                if (result != DialogResult.Yes)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, TraceEvents.Trap, className + module +
                        ": Moxa firmware file is not recognized. User elected to quit.");
                    return;
                }
            }

            // A rev_ file while the drive type is Amc, or an rxd- file while it is Elmo, raises
            // the incompatibility prompt. Any other pairing, including an "unknown" version,
            // passes without a prompt.
            if ((newFirmwareVersion.ToLower().Contains("rev_") && PanTiltServoDrive == PanTiltServoDriveType.Amc)
                || (newFirmwareVersion.ToLower().Contains("rxd-") && PanTiltServoDrive == PanTiltServoDriveType.Elmo))
            {
                string message = "The Moxa firmware file is not compatible with the current hardware. Do you wish to proceed?";
                string caption = "Moxa Firmware Update";
                MessageBoxIcon icon = MessageBoxIcon.Warning;
                MessageBoxButtons buttons = MessageBoxButtons.YesNo;
                DialogResult result = MessageBox.Show(message, caption, buttons, icon);

                if (result != DialogResult.Yes)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, TraceEvents.Trap, className + module +
                        ": Moxa firmware file is not compatible. User elected to quit.");
                    return;
                }
            }

            // DeviceVersion is read here for the last-chance prompt and again after a successful
            // update for the result message. The success text therefore shows whatever version the
            // device reports at that later moment.
            string currentFirmwareVersion = DeviceVersion;

            if (string.IsNullOrEmpty(currentFirmwareVersion))
            {
                currentFirmwareVersion = "unknown";
            }

            string question = "Are you sure you want to overwrite Moxa firmware version " + currentFirmwareVersion
                + " with " + newFirmwareVersion + "? This is your last chance to quit before the Moxa firmware is updated.";
            string titleBar = "Moxa Firmware Update";
            MessageBoxIcon lastIcon = MessageBoxIcon.Question;
            MessageBoxButtons lastButtons = MessageBoxButtons.YesNo;
            DialogResult lastDialogResult = MessageBox.Show(question, titleBar, lastButtons, lastIcon);

            if (lastDialogResult != DialogResult.Yes)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, TraceEvents.Trap, className + module +
                    ": Last chance. User elected to quit.");
                return;
            }

            // Increase the reset timer interval
            DeviceResetTimerInterval = 53000.0;

            Debugging.TRACE_EVENT(TraceEventType.Start, TraceEvents.Start, className + module +
                ": Moxa firmware update: old firmware=" + currentFirmwareVersion + ", new firmware=" + newFirmwareVersion);

            // Send the file to the moxa
            firmwareUpdateResult = MoxaDevice.MoxaFirmwareUpdateResultType.Unknown_failure;

            // RunWorkerAsync returns at once; the loop waits for the worker, letting its
            // completion (which sets firmwareUpdateResult) run, before the result is read.
            backgroundWorkerFirmwareUpdate.RunWorkerAsync(fileDialog.FileName);
            // The 100 ms sleep between DoEvents calls keeps the wait from spinning the processor.
            // The method has no timeout and returns only after the worker stops being busy.
            while (backgroundWorkerFirmwareUpdate.IsBusy)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(100);
            }

            string resultCaption, resultMessage;
            MessageBoxIcon resultIcon;
            MessageBoxButtons resultButtons;

            // Success reports the current version. Every other outcome builds its message from a
            // prefix, so File_transfer_failure yields "An FTP error occurred during the Moxa
            // firmware update process..."
            if (firmwareUpdateResult == MoxaFirmwareUpdateResultType.Success)
            {
                resultCaption = "Update Complete";
                resultIcon = MessageBoxIcon.Information;
                resultMessage = "The Moxa firmware was successfully updated to version " + DeviceVersion;
            }
            else
            {
                resultCaption = "Update Failed";
                resultIcon = MessageBoxIcon.Error;
                string resultText = string.Empty;
                switch (firmwareUpdateResult)
                {
                    case MoxaFirmwareUpdateResultType.File_transfer_failure:
                        resultText = "An FTP";
                        break;
                    case MoxaFirmwareUpdateResultType.Reconnect_failure:
                        resultText = "A connection";
                        break;
                    case MoxaFirmwareUpdateResultType.Success:
                        resultText = "A successful";
                        break;
                    case MoxaFirmwareUpdateResultType.Telnet_failure:
                        resultText = "A Telnet";
                        break;
                    case MoxaFirmwareUpdateResultType.Unknown_failure:
                        resultText = "An unknown";
                        break;
                    // Any result value not listed here falls back to the unknown wording.
                    default:
                        resultText = "An unknown";
                        break;
                }
                resultMessage = resultText + " error occurred during the Moxa firmware update process. The Moxa firmware was"
                    + " probably not updated successfully. Try resetting the Moxa or updating the firmware again to fix the problem.";
            }

            Debugging.TRACE_EVENT(TraceEventType.Stop, TraceEvents.Stop, className + module + ": " + resultMessage);
            resultButtons = MessageBoxButtons.OK;
            MessageBox.Show(resultMessage, resultCaption, resultButtons, resultIcon);
        }

        /// <summary>
        /// Follows the same modal pattern as UpdateFirmware but has no file selection. There is an
        /// optional not-connected prompt, then a last-chance prompt, and then the reset interval
        /// becomes 29000.0 instead of the update's 53000.0. backgroundWorkerFileDelete then starts
        /// with no argument.
        /// </summary>
        public void DeleteConfigFile(Form parentForm)
        {
            string module = "::DeleteConfigFile";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEvents.General, className + module);

            // See if we are connected
            if (NotConnected)
            {
                string message = "The Moxa is not connected. Do you wish to proceed?";
                string caption = "Delete Configuration File";
                MessageBoxIcon icon = MessageBoxIcon.Warning;
                MessageBoxButtons buttons = MessageBoxButtons.YesNo;
                DialogResult result = MessageBox.Show(message, caption, buttons, icon);

                if (result != DialogResult.Yes)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, TraceEvents.Trap, className + module + ": Moxa not connected. User elected to quit.");
                    return;
                }
            }

            string question = "Are you sure you want to delete the Moxa configuration file? This is your last chance to quit before the Moxa configuration file is deleted.";
            string titleBar = "Moxa Configuration File Delete";
            MessageBoxIcon lastIcon = MessageBoxIcon.Question;
            MessageBoxButtons lastButtons = MessageBoxButtons.YesNo;
            DialogResult lastDialogResult = MessageBox.Show(question, titleBar, lastButtons, lastIcon);

            if (lastDialogResult != DialogResult.Yes)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, TraceEvents.Trap, className + module + ": Last chance. User elected to quit.");
                return;
            }

            // Increase the reset timer interval
            DeviceResetTimerInterval = 29000.0;

            Debugging.TRACE_EVENT(TraceEventType.Start, TraceEvents.Start, className + module + ": Deleting Moxa Configuration File");

            // Delete the file on the moxa
            firmwareUpdateResult = MoxaFirmwareUpdateResultType.Unknown_failure;
            // firmwareUpdateResult is reset to Unknown_failure just before this call, so a Success
            // left over from an earlier update or delete cannot be reported for this run.
            backgroundWorkerFileDelete.RunWorkerAsync();
            while (backgroundWorkerFileDelete.IsBusy)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(100);
            }

            string resultCaption, resultMessage;
            MessageBoxIcon resultIcon;
            MessageBoxButtons resultButtons;

            // This reads firmwareUpdateResult, reset before the delete and set by its worker.
            if (firmwareUpdateResult == MoxaFirmwareUpdateResultType.Success)
            {
                resultCaption = "Delete Complete";
                resultIcon = MessageBoxIcon.Information;
                resultMessage = "The Moxa configuration file was successfully deleted";
            }
            else
            {
                resultCaption = "Delete Failed";
                resultIcon = MessageBoxIcon.Error;
                string resultText = string.Empty;
                // Uses the same outcome-to-prefix mapping as UpdateFirmware, so a Telnet_failure
                // produces "A Telnet error occurred during the Moxa configuration file delete
                // process..."
                switch (firmwareUpdateResult)
                {
                    case MoxaFirmwareUpdateResultType.File_transfer_failure:
                        resultText = "An FTP";
                        break;
                    case MoxaFirmwareUpdateResultType.Reconnect_failure:
                        resultText = "A connection";
                        break;
                    case MoxaFirmwareUpdateResultType.Success:
                        resultText = "A successful";
                        break;
                    case MoxaFirmwareUpdateResultType.Telnet_failure:
                        resultText = "A Telnet";
                        break;
                    case MoxaFirmwareUpdateResultType.Unknown_failure:
                        resultText = "An unknown";
                        break;
                    default:
                        resultText = "An unknown";
                        break;
                }
                resultMessage = resultText + " error occurred during the Moxa configuration file delete process. The Moxa configuration file was"
                    + " probably not deleted successfully. Try resetting the Moxa or deleting the configuration file again to fix the problem.";
            }

            Debugging.TRACE_EVENT(TraceEventType.Stop, TraceEvents.Stop, className + module + ": " + resultMessage);
            resultButtons = MessageBoxButtons.OK;
            MessageBox.Show(resultMessage, resultCaption, resultButtons, resultIcon);
        }

        /// <summary>
        /// The stored coordinates are narrowed to float for MoveToCoordinates. After
        /// RestoreDefaults this targets pan 0, tilt -90.
        /// </summary>
        public void MoveToStow()
        {
            string module = "::MoveToStow";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEvents.General, className + module);

            MoveToCoordinates((float)StowCoordinates.Pan, (float)StowCoordinates.Tilt);
        }

        /// <summary>
        /// After RestoreDefaults the home position is pan 0, tilt 0.
        /// </summary>
        public void MoveToHome()
        {
            string module = "::MoveToHome";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEvents.General, className + module);

            MoveToCoordinates((float)HomeCoordinates.Pan, (float)HomeCoordinates.Tilt);
        }

        public void RestoreDefaults()
        {
            string module = "::RestoreDefaults";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEvents.General, className + module);

            // restoringDefaults is set here and is not cleared anywhere in this method.
            restoringDefaults = true;

            Debugging.TRACE_EVENT(TraceEventType.Start, TraceEvents.Start, className + module + ": restoring defaults.");

            // ImmediateStop is called first, before any limit, inversion, offset, setpoint,
            // soft-limit or jog change in the steps that follow.
            ImmediateStop();
            // Speed is limited to 60 on both axes. Acceleration and deceleration use
            // DEFAULT_MAXIMUM_PAN_ACCELERATION for pan and 60 for tilt.
            SetSpeedLimits(new SpeedLimitsType(60.0f, 60.0f));
            SetAccelerationLimits(new AccelerationLimitsType(DEFAULT_MAXIMUM_PAN_ACCELERATION, 60.0f));
            SetDecelerationLimits(new AccelerationLimitsType(DEFAULT_MAXIMUM_PAN_ACCELERATION, 60.0f));
            SetPanAndTiltAxisInversion(false);
            ClearOffsetCenter();
            ClearAllSetpoints();
            ClearAllSoftLimits();
            // A freshly constructed JogType is passed, so the jog settings take whatever that
            // constructor gives.
            SetJog(new JogType());

            // Stow defaults to pan 0 with tilt at -90, and home defaults to pan 0, tilt 0.
            // MoveToStow and MoveToHome read these values.
            StowCoordinates = new CoordinatesFloatType(0.0f, -90.0f);
            HomeCoordinates = new CoordinatesFloatType(0.0f, 0.0f);
        }

        /// <summary>
        /// Wraps the raw text in a MoxaCommand and queues it. The return value is the command's
        /// WaitingForResponse flag as read right after AddCommandToTransmitQueue returns; this
        /// method does not itself wait for a reply.
        /// </summary>
        public override bool SendCustomCommand(string text)
        {
            string module = "::SendCustomCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEvents.General, className + module);

            // Create a custom command
            MoxaCommand command = new MoxaCommand(text);

            AddCommandToTransmitQueue(command);

            return command.WaitingForResponse;
        }

        public override void LoadOptionSettings()
        {
            string module = "::LoadOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Information, TraceEvents.TraceInfo, className + module);
            try
            {
                base.LoadOptionSettings();

                // Name and description are filled in only when empty, and the description also
                // when it still equals DEFAULT_DEVICE_DESCRIPTION, so values the user edited are
                // kept. Port, timeouts, buffer sizes and the settings after them are always
                // overwritten with the DataManager defaults.
                if (String.IsNullOrEmpty(DeviceName))
                {
                    DeviceName = DataManager.Instance.SettingDefaultDeviceName;
                }

                if (String.IsNullOrEmpty(DeviceDescription) || DeviceDescription == DEFAULT_DEVICE_DESCRIPTION)
                {
                    DeviceDescription = DataManager.Instance.SettingDefaultDeviceDescription;
                }

                RemotePort = DataManager.Instance.SettingDefaultPort;

                ResponseTimeoutTimerInterval = DataManager.Instance.SettingDefaultResponseTimeout;
                ResponseTimeoutRetries = DataManager.Instance.SettingDefaultRetryAttempts;
                SendBufferSize = DataManager.Instance.SettingDefaultSendBufferSize;
                SocketTimeOut = DataManager.Instance.SettingDefaultSocketTimeout;
                WebPagePort = DataManager.Instance.SettingDefaultWebPagePort;

                string protocol = DataManager.Instance.SettingDefaultNetworkProtocol;
                NetworkProtocolType protocolType = NetworkProtocolType.unknown;

                // The parse ignores case, so "tcp" parses as TCP. When parsing fails, TryParse
                // sets protocolType to default(NetworkProtocolType) rather than keeping the
                // initial unknown.
                if (Enum.TryParse<NetworkProtocolType>(protocol, true, out protocolType) == false)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, TraceEvents.Trap, className + module + ": unknown network protocol.");
                }

                // Neither unknown nor RTP is kept. For example, a setting of "rtp" ends up as TCP.
                if (protocolType == NetworkProtocolType.unknown || protocolType == NetworkProtocolType.RTP)
                {
                    protocolType = NetworkProtocolType.TCP;
                }

                NetworkProtocol = protocolType;

                FtpPort = DataManager.Instance.SettingDefaultFtpPort;
                TelnetPort = DataManager.Instance.SettingDefaultTelnetPort;

                MoxaLoginPassword = DataManager.Instance.SettingDefaultPassword;
                MoxaLoginUsername = DataManager.Instance.SettingDefaultUserName;

                // MOXA specific
                moxaStatusTimerIntervalWhileMoving = DataManager.Instance.SettingDefaultMovingStatusTimerInterval;
                moxaStatusTimerInterval = DataManager.Instance.SettingDefaultStatusTimerInterval;

                // While the unit is moving, the current StatusTimerInterval is saved as the idle
                // interval, replacing the default just loaded, and the moving interval takes
                // effect. Otherwise the idle default is applied at once.
                if (MoveStatus)
                {
                    moxaStatusTimerInterval = StatusTimerInterval;
                    StatusTimerInterval = moxaStatusTimerIntervalWhileMoving;
                }
                else
                {
                    StatusTimerInterval = moxaStatusTimerInterval;
                }

                StowOnClose = DataManager.Instance.SettingDefaultStowOnClose;
            }
            catch (System.Exception exception)
            {
                // Any exception is traced and swallowed. Settings assigned before the failure keep
                // their new values, and the rest keep their previous ones.
                Debugging.TRACE_EVENT(TraceEventType.Error, TraceEvents.PreTrap, className + module + ": Error loading option settings: " + exception.ToString());
            }
        }

        /// <summary>
        /// Produces "description,address,port" joined by commas with no spaces.
        /// </summary>
        public override string ToString()
        {
            string module = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEvents.General, className + module);

            return DeviceDescription + "," + RemoteIpAddress + "," + RemotePort.ToString();
        }

        /// <summary>
        /// Creates a soft limits list of the values provided.
        /// </summary>
        /// <param name="counterclockwise">The counterclockwise soft limit value in centidegrees</param>
        /// <param name="clockwise">The clockwise soft limit value in centidegrees</param>
        /// <param name="down">The down soft limit value in centidegrees</param>
        /// <param name="up">The up soft limit value in centidegrees</param>
        /// <returns>A list of soft limits</returns>
        public static List<SoftLimitType> CreateSoftLimits(int counterclockwise = 0, int clockwise = 0, int down = 0, int up = 0)
        {
            // Builds one soft limit per direction in a fixed order: index 0 counterclockwise, 1
            // clockwise, 2 down, 3 up. The doc comment gives centidegrees, so pan values are
            // bounded by ±22500 (±225 degrees) and tilt values by ±11500 (±115 degrees) through
            // ConstrainedIntegerType. Each entry gets an empty CoordinatesRawType.
            string module = "::CreateDefaultSoftLimits";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEvents.General, className + module);

            string[] arr = Enum.GetNames(typeof(AxisDirectionType));
            // The capacity comes from the number of AxisDirectionType names, but exactly four
            // entries are added whatever that count is.
            List<SoftLimitType> softLimits = new List<SoftLimitType>(arr.Length);

            softLimits.Add(new SoftLimitType());
            softLimits[0].UpdateProperties(AxisDirectionType.Counterclockwise, (int)new ConstrainedIntegerType(counterclockwise,
                -22500, 22500), new CoordinatesRawType());

            softLimits.Add(new SoftLimitType());
            softLimits[1].UpdateProperties(AxisDirectionType.Clockwise, (int)new ConstrainedIntegerType(clockwise,
                -22500, 22500), new CoordinatesRawType());

            softLimits.Add(new SoftLimitType());
            softLimits[2].UpdateProperties(AxisDirectionType.Down, (int)new ConstrainedIntegerType(down,
                -11500, 11500), new CoordinatesRawType());

            softLimits.Add(new SoftLimitType());
            softLimits[3].UpdateProperties(AxisDirectionType.Up, (int)new ConstrainedIntegerType(up,
                -11500, 11500), new CoordinatesRawType());

            return softLimits;
        }

        [Obsolete("ToStringArray is deprecated, please use Stringify instead.", false)]
        public override string[] ToStringArray()
        {
            string module = "::ToStringArray";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEvents.General, className + module);

            List<String> list = new List<string>();
            list.AddRange(base.ToStringArray());
            // Stow and then home are appended after the base fields. InitializeProperties reads
            // them back in the same positions, so changing the order here breaks loading.
            list.Add(StowCoordinates.ToString());
            list.Add(HomeCoordinates.ToString());

            return list.ToArray();
        }

        /// <summary>
        /// Returns how many entries were consumed, counting the base class entries plus up to two
        /// coordinate entries.
        /// </summary>
        [Obsolete("InitializeProperties is deprecated, please use ParseJson instead.", false)]
        public override int InitializeProperties(StringCollection propertiesList, int startIndex)
        {
            string module = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEvents.General, className + module);

            // The base returns a count relative to startIndex. Adding startIndex turns count into
            // the absolute index of the first entry for this class.
            int count = base.InitializeProperties(propertiesList, startIndex) + startIndex;

            #region Moxa Device

            // StowCoordinates
            if (count < propertiesList.Count)
            {
                try
                {
                    // Get the coordinates string
                    string coordinatesString = propertiesList[count];
                    // Expects the form "(pan,tilt)". Splitting on the comma must give exactly two
                    // parts; otherwise the entry is skipped without consuming it.
                    string[] splitStringArray = coordinatesString.Split(new char[] { ',' });

                    if ((splitStringArray != null) && (splitStringArray.Length == 2))
                    {
                        // The first character is dropped from pan and the last character from
                        // tilt. For example, "(12.5,-90)" gives the parts "(12.5" and "-90)",
                        // which parse as 12.5 and -90.
                        float pan = float.Parse(splitStringArray[0].Substring(1));
                        float tilt = float.Parse(splitStringArray[1].Substring(0, splitStringArray[1].Length - 1));

                        StowCoordinates = new CoordinatesFloatType(pan, tilt);
                        // count advances only after a successful parse. If this entry fails, or a
                        // parse exception is swallowed, the home block below reads this same
                        // entry.
                        count++;
                    }

                }
                catch (Exception)
                {
                }
            }

            // HomeCoordinates
            if (count < propertiesList.Count)
            {
                try
                {
                    // Get the coordinates string
                    string coordinatesString = propertiesList[count];
                    string[] splitStringArray = coordinatesString.Split(new char[] { ',' });
                    if ((splitStringArray != null) && (splitStringArray.Length == 2))
                    {
                        // Same trimming as for stow. An entry like "(0,0)" sets home to pan 0,
                        // tilt 0.
                        float pan = float.Parse(splitStringArray[0].Substring(1));
                        float tilt = float.Parse(splitStringArray[1].Substring(0, splitStringArray[1].Length - 1));

                        HomeCoordinates = new CoordinatesFloatType(pan, tilt);
                        count++;
                    }

                }
                catch (Exception)
                {
                }
            }

            #endregion

            // Converts the absolute index back to a count relative to startIndex. With startIndex
            // 5, three base entries and both coordinates parsed, count reaches 10 and 5 is
            // returned.
            return count - startIndex;
        }

        #endregion

        /// <summary>
        /// Gets status registers.
        /// </summary>
        public void GetRegisters()
        {
            string module = "::GetRegisters";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEvents.General, className + module);

            // Before startup completes the method returns without queuing anything, so a poll from
            // a timer at that stage sends no commands.
            if (!StartupComplete)
            {
                // Don't run this until the device is fully started up
                return;
            }

            // For the Amc drive type, four queries are queued as SendRawAmcStringCommand objects,
            // each sent to the pan drive and then to the tilt drive, for eight commands in all.
            // Each is marked IsUserCommand = false.
            if (PanTiltServoDrive == PanTiltServoDriveType.Amc)
            {
                // Drive Status
                SendRawAmcStringCommand driveStatus = new SendRawAmcStringCommand(PanTiltDriveNumberType.PanDrive, AMC_DRIVE_STATUS);
                driveStatus.IsUserCommand = false;
                this.AddCommandToTransmitQueue(driveStatus);

                driveStatus = new SendRawAmcStringCommand(PanTiltDriveNumberType.TiltDrive, AMC_DRIVE_STATUS);
                driveStatus.IsUserCommand = false;
                this.AddCommandToTransmitQueue(driveStatus);

                // Drive Status History
                driveStatus = new SendRawAmcStringCommand(PanTiltDriveNumberType.PanDrive, AMC_DRIVE_STATUS_HISTORY);
                driveStatus.IsUserCommand = false;
                this.AddCommandToTransmitQueue(driveStatus);

                driveStatus = new SendRawAmcStringCommand(PanTiltDriveNumberType.TiltDrive, AMC_DRIVE_STATUS_HISTORY);
                driveStatus.IsUserCommand = false;
                this.AddCommandToTransmitQueue(driveStatus);

                // Drive HW Diagnostics
                driveStatus = new SendRawAmcStringCommand(PanTiltDriveNumberType.PanDrive, AMC_FEEDBACK_HARDWARE_DIAGNOSTICS);
                driveStatus.IsUserCommand = false;
                this.AddCommandToTransmitQueue(driveStatus);

                driveStatus = new SendRawAmcStringCommand(PanTiltDriveNumberType.TiltDrive, AMC_FEEDBACK_HARDWARE_DIAGNOSTICS);
                driveStatus.IsUserCommand = false;
                this.AddCommandToTransmitQueue(driveStatus);

                // Drive Interface Status Registers
                driveStatus = new SendRawAmcStringCommand(PanTiltDriveNumberType.PanDrive, AMC_INTERFACE_INPUT_REGISTERS);
                driveStatus.IsUserCommand = false;
                this.AddCommandToTransmitQueue(driveStatus);

                driveStatus = new SendRawAmcStringCommand(PanTiltDriveNumberType.TiltDrive, AMC_INTERFACE_INPUT_REGISTERS);
                driveStatus.IsUserCommand = false;
                this.AddCommandToTransmitQueue(driveStatus);
            }
            else
            {
                // Any other drive type sends eight raw query strings, each to the pan drive and
                // then to the tilt drive, for sixteen sends through SendRawCommandString in the
                // order listed.
                SendRawCommandString(PanTiltDriveNumberType.PanDrive, "EC");
                SendRawCommandString(PanTiltDriveNumberType.TiltDrive, "EC");
                SendRawCommandString(PanTiltDriveNumberType.PanDrive, "MF");
                SendRawCommandString(PanTiltDriveNumberType.TiltDrive, "MF");
                SendRawCommandString(PanTiltDriveNumberType.PanDrive, "PE");
                SendRawCommandString(PanTiltDriveNumberType.TiltDrive, "PE");
                SendRawCommandString(PanTiltDriveNumberType.PanDrive, "SR");
                SendRawCommandString(PanTiltDriveNumberType.TiltDrive, "SR");
                SendRawCommandString(PanTiltDriveNumberType.PanDrive, "WS[19]");
                SendRawCommandString(PanTiltDriveNumberType.TiltDrive, "WS[19]");
                SendRawCommandString(PanTiltDriveNumberType.PanDrive, "WS[93]");
                SendRawCommandString(PanTiltDriveNumberType.TiltDrive, "WS[93]");
                SendRawCommandString(PanTiltDriveNumberType.PanDrive, "WS[94]");
                SendRawCommandString(PanTiltDriveNumberType.TiltDrive, "WS[94]");
                SendRawCommandString(PanTiltDriveNumberType.PanDrive, "WS[95]");
                SendRawCommandString(PanTiltDriveNumberType.TiltDrive, "WS[95]");
            }
        }
    }
}
