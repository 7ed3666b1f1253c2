/*
 * Runs maintenance jobs on a pan/tilt unit reached through a Moxa device, and checks motion values
 * against configured limits. The firmware-update worker uploads a file over FTP, makes it
 * executable and reboots the device over telnet, then closes and reopens this instance's
 * connection. The file-delete worker removes the drive configuration file over telnet and follows
 * the same reboot-and-reconnect sequence. Both workers end by storing a
 * MoxaFirmwareUpdateResultType in the shared firmwareUpdateResult field. The update worker does
 * this through exceptions whose messages are enum member names, which its completion handler
 * parses back; the delete worker calls its own completion handler directly. A timer callback and a
 * stop helper manage the limit-switch test state, and the assert helpers throw
 * ArgumentOutOfRangeException for angles outside the soft limits or for speed, acceleration and
 * deceleration magnitudes above their maxima.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Timers;
using System.Xml.Serialization;
using CommonLibrary;
using CommonLibrary.Devices;
using PanTiltLibrary.Protocol.Telvotec;

namespace PanTiltLibrary.Devices
{
    /// <summary>
    /// Specific for the Elmo pan/tilt controller.
    /// </summary>
    public partial class MoxaDevice : NetworkControlInterfaceDevice, IPanTiltDevice
    {
        /// <summary>
        /// Background task to update Moxa firmware
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void backgroundWorkerFirmwareUpdate_DoWork(object sender, DoWorkEventArgs e)
        {
            // Prefixed with className in every trace line, so log entries from this worker can be
            // told apart from the other handlers.
            string method = "::backgroundWorkerFirmwareUpdate_DoWork";
            Debugging.TRACE_EVENT(TraceEventType.Start, (TraceEventId)(Debugging.TRACE_EVENT_NUMBER.PROCESS | Debugging.TRACE_EVENT_NUMBER.SPECIAL), className + method + ": " + DateTime.Now.TimeOfDay.ToString());

            // Not reused across the steps below; the telnet session is created only after the FTP
            // step has succeeded.
            TelnetConnection telnet = null;
            string file_path = (string)e.Argument;
            // Keeps only the part after the last backslash. With no backslash, LastIndexOf returns
            // -1, so the whole string is kept; for example, "C:\fw\x" becomes "x".
            string file_name = file_path.Substring(file_path.LastIndexOf('\\') + 1);
            // Default only; every branch below sets both the remote file name and the directory
            // again.
            string remote_directory = "/home/atc/";

            // files on Moxa are named "atcd" and "rxd", need to rename when uploading
            if (PanTiltServoDrive == PanTiltServoDriveType.Amc ||
                file_name.ToLower().Contains(AMC_OPEN_FILE_DIALOG_FILE))
            {
                // The AMC test comes first, so a file whose name contains the AMC name is uploaded
                // as the AMC file even when the drive type is Elmo.
                file_name = AMC_OPEN_FILE_DIALOG_FILE;
                remote_directory = "/home/telvotec/";
            }
            else if (PanTiltServoDrive == PanTiltServoDriveType.Elmo ||
                     file_name.ToLower().Contains(ELMO_OPEN_FILE_DIALOG_FILE))
            {
                file_name = ELMO_OPEN_FILE_DIALOG_FILE;
                remote_directory = "/home/atc/";
            }
            else
            {
                // Neither the drive type nor the file name matched, so the Elmo name and directory
                // are used and a warning is logged.
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_EVENT_NUMBER.ERROR, className + method +
                    ": Unable to determine the type of drives controlled by the Moxa. Defaulting to Elmo.");
                file_name = ELMO_OPEN_FILE_DIALOG_FILE;
                remote_directory = "/home/atc/";
            }

            FtpUpLoader ftpUpLoader = null;
            string message;
            try
            {
                // Built with the same address and login that the telnet step uses later; its
                // RemoteDirectory and RemoteFileName are read again to build the chmod command.
                ftpUpLoader = new FtpUpLoader(RemoteIpAddress, remote_directory, MoxaLoginUsername, MoxaLoginPassword);

                // rename remote file as backup
                try
                {
                    // Renames the file currently on the device to name plus "_" plus
                    // FirmwareRevision, keeping it as a backup before the upload replaces it.
                    ftpUpLoader.RenameTargetFile(file_name, file_name + "_" + FirmwareRevision);
                }
                // if there is already a backup file, it just won't get renamed
                catch (Exception exception)
                {
                    // A failed rename is only logged, and the upload still goes ahead, so an
                    // existing backup does not stop the update.
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_EVENT_NUMBER.ERROR, className + method + ": " + exception.ToString());
                }

                // These two properties must be set before UpLoad, which sends LocalFilePath to
                // RemoteDirectory + RemoteFileName.
                ftpUpLoader.LocalFilePath = file_path;
                ftpUpLoader.RemoteFileName = file_name;

                message = ": local file path=" + ftpUpLoader.LocalFilePath + ", remote file path=" + ftpUpLoader.RemoteDirectory + ftpUpLoader.RemoteFileName;
                Debugging.TRACE_EVENT(TraceEventType.Critical, (TraceEventId)(Debugging.TRACE_EVENT_NUMBER.COMMUNICATIONS | Debugging.TRACE_EVENT_NUMBER.PROCESS),
                    className + method + message);
                ftpUpLoader.UpLoad(FileTransferOption.Abort); // don't erase backup file

                message = ": ftp complete.";
                Debugging.TRACE_EVENT(TraceEventType.Critical, (TraceEventId)(Debugging.TRACE_EVENT_NUMBER.COMMUNICATIONS | Debugging.TRACE_EVENT_NUMBER.PROCESS),
                    className + method + message);
            }
            catch (Exception exception)
            {
                // The uploader may be null if its constructor threw, so it is disposed only when
                // it exists.
                if (ftpUpLoader != null)
                {
                    message = ": ftp error: FtpUploader: " + ftpUpLoader.ToString() + ", Exception: " + exception.ToString();
                    ftpUpLoader.Dispose();
                    ftpUpLoader = null;
                }
                else
                {
                    message = ": ftp error: FtpUploader: null, Exception: " + exception.ToString();
                }
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.TRACE_EVENT_NUMBER.ERROR, className + method + message);

                // Failures leave this worker as exceptions whose message is an enum member name.
                // The completion handler turns the name back into the stored result with
                // Enum.TryParse, so the message must stay exactly the member name.
                throw new Exception(MoxaFirmwareUpdateResultType.File_transfer_failure.ToString());
            }

            // issue "chmod 755" command to uploaded file
            try
            {
                // The uploader is still alive here because the chmod path below is read from it.
                // It is disposed only after the telnet step, and moving that disposal earlier
                // would break the command.
                message = ": telnet: " + RemoteIpAddress + ":" + TelnetPort.ToString();
                Debugging.TRACE_EVENT(TraceEventType.Critical, (TraceEventId)(Debugging.TRACE_EVENT_NUMBER.COMMUNICATIONS | Debugging.TRACE_EVENT_NUMBER.PROCESS),
                    className + method + message);

                // initiate telnet session with the Moxa
                telnet = new TelnetConnection(RemoteIpAddress, TelnetPort);
                // The login result text is only logged; whether the login succeeded is not checked
                // before the command is sent.
                string result = telnet.Login(MoxaLoginUsername, MoxaLoginPassword, 200);
                message = ": telnet login complete: " + result;
                Debugging.TRACE_EVENT(TraceEventType.Critical, (TraceEventId)(Debugging.TRACE_EVENT_NUMBER.COMMUNICATIONS | Debugging.TRACE_EVENT_NUMBER.PROCESS),
                    className + method + message);

                // Sets permissions 755 on the uploaded file so the device can execute it; the full
                // path is the directory plus the renamed file name.
                message = "chmod 755 " + ftpUpLoader.RemoteDirectory + ftpUpLoader.RemoteFileName;
                telnet.WriteLine(message);
                Debugging.TRACE_EVENT(TraceEventType.Critical, (TraceEventId)(Debugging.TRACE_EVENT_NUMBER.COMMUNICATIONS | Debugging.TRACE_EVENT_NUMBER.PROCESS),
                    className + method + ": Command sent: " + message);

                // give the Moxa some time
                Thread.Sleep(1000);

                // reboot
                telnet.Reboot();

                // end telnet session with Moxa
                telnet.Close();
                message = ": telnet reboot and close complete.";
                Debugging.TRACE_EVENT(TraceEventType.Critical, (TraceEventId)(Debugging.TRACE_EVENT_NUMBER.COMMUNICATIONS | Debugging.TRACE_EVENT_NUMBER.PROCESS),
                    className + method + message);
            }
            catch (Exception exception)
            {
                // could not finish a telnet session with Moxa
                message = ": telnet error - " + exception.ToString();
                // Any failure from login through close ends up here and becomes Telnet_failure,
                // even when the FTP upload had already finished.
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.TRACE_EVENT_NUMBER.ERROR, className + method + message);

                if (ftpUpLoader != null)
                {
                    ftpUpLoader.Dispose();
                    ftpUpLoader = null;
                }

                // The uploader is disposed before the throw; reconnect is not attempted on this
                // path.
                throw new Exception(MoxaFirmwareUpdateResultType.Telnet_failure.ToString());
            }

            // Success path of both remote steps; the uploader is released here before the
            // connection is reset.
            if (ftpUpLoader != null)
            {
                ftpUpLoader.Dispose();
                ftpUpLoader = null;
            }

            // The device is rebooting, so this instance's existing connection is closed before the
            // wait and reconnect.
            CloseConnection("firmware update");

            // give Moxa some time to reboot
            Thread.Sleep(25000);

            // try to reconnect
            int count = 0;
            // Up to three connect attempts with no pause between them; count grows only on
            // failure. Example: two failures and then a success logs "Attempt 2", and three
            // failures leave the loop with count at 3.
            while (count < 3)
            {
                try
                {
                    this.Connect();
                    Debugging.TRACE_EVENT(TraceEventType.Critical, (TraceEventId)(Debugging.TRACE_EVENT_NUMBER.COMMUNICATIONS | Debugging.TRACE_EVENT_NUMBER.PROCESS),
                        className + method + ": Connect succeeded. Attempt " + count.ToString() + ".");
                    break;
                }
                catch (Exception exception)
                {
                    count++;
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_EVENT_NUMBER.ERROR, className + method + ": Reconnect failed. Attempt " + count.ToString() + ". Exception: " + exception.ToString());
                    continue;
                }
            }
            // NotConnected is checked after the loop, so the outcome depends on the connection
            // state, not on count.
            if (this.NotConnected)
            {
                throw new Exception(MoxaFirmwareUpdateResultType.Reconnect_failure.ToString());
            }

            // If e.Cancel is set by this point, the run is reported as Unknown_failure even though
            // the upload and reconnect completed.
            if (e.Cancel) throw new Exception(MoxaFirmwareUpdateResultType.Unknown_failure.ToString());

            // Success is reported through e.Result, which the completion handler casts back to the
            // enum.
            e.Result = MoxaFirmwareUpdateResultType.Success;
            e.Cancel = false;
        }
        /// <summary>
        /// Stores the result of the firmware update.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void backgroundWorkerFirmwareUpdate_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs when the firmware worker finishes and maps its outcome into
            // firmwareUpdateResult.
            string method = "::backgroundWorkerFirmwareUpdate_RunWorkerCompleted";
            Debugging.TRACE_EVENT(TraceEventType.Stop, (TraceEventId)(Debugging.TRACE_EVENT_NUMBER.PROCESS | Debugging.TRACE_EVENT_NUMBER.SPECIAL), className + method + ": " + DateTime.Now.TimeOfDay.ToString());

            // A thrown worker exception arrives in e.Error. Reading e.Result in this case would
            // throw, so the result is taken from the message instead.
            if (e.Error != null)
            {
                MoxaFirmwareUpdateResultType result = MoxaFirmwareUpdateResultType.Unknown_failure;
                // If the message is not an enum member name, for example an exception raised
                // outside the worker's own throws, TryParse fails and firmwareUpdateResult keeps
                // its previous value.
                if (Enum.TryParse<MoxaFirmwareUpdateResultType>(e.Error.Message, out result))
                {
                    this.firmwareUpdateResult = result;
                }
            }
            else if (e.Cancelled)
            {
                this.firmwareUpdateResult = MoxaFirmwareUpdateResultType.Unknown_failure;
            }
            else this.firmwareUpdateResult = (MoxaFirmwareUpdateResultType)e.Result;
        }

        /// <summary>
        /// Removes the pan/tilt configuration file on the device, reboots it, reconnects and then
        /// writes the machine serial number back. It reports through e.Result and e.Cancel plus a
        /// direct call to its completion handler, and it never throws its outcome.
        /// </summary>
        private void backgroundWorkerFileDelete_DoWork(object sender, DoWorkEventArgs e)
        {
            string method = "::backgroundWorkerFileDelete_DoWork";
            Debugging.TRACE_EVENT(TraceEventType.Start, (TraceEventId)(Debugging.TRACE_EVENT_NUMBER.PROCESS | Debugging.TRACE_EVENT_NUMBER.SPECIAL), className + method + ": " + DateTime.Now.TimeOfDay.ToString());

            TelnetConnection telnet = null;
            // Captured before the delete and reboot so it can be written back once the connection
            // is restored.
            string machineSerialNumber = this.SerialNumber;
            // Unlike the firmware worker, the file is chosen only by the drive type and not by any
            // file name.
            string PanTiltConfigFilename = "/home/atc/atcptsscfg.dat";

            if (PanTiltServoDrive == PanTiltServoDriveType.Amc)
            {
                PanTiltConfigFilename = "/home/telvotec/rxdcfg.dat";
            }
            else if (PanTiltServoDrive == PanTiltServoDriveType.Elmo)
            {
                PanTiltConfigFilename = "/home/atc/atcptsscfg.dat";
            }
            else
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_EVENT_NUMBER.ERROR, className + method +
                    ": Unable to determine the type of drives controlled by the Moxa. Defaulting to Elmo.");
                PanTiltConfigFilename = "/home/atc/atcptsscfg.dat";
            }

            // Each remote step writes its progress to the trace, so a failed run can be followed
            // step by step in the log.
            string message;
            try
            {
                // initiate telnet session with the Moxa
                message = ": telnet: " + this.RemoteIpAddress + ":" + this.TelnetPort.ToString();
                Debugging.TRACE_EVENT(TraceEventType.Critical, (TraceEventId)(Debugging.TRACE_EVENT_NUMBER.COMMUNICATIONS | Debugging.TRACE_EVENT_NUMBER.PROCESS),
                    className + method + message);
                telnet = new TelnetConnection(this.RemoteIpAddress, this.TelnetPort);
                // As in the firmware worker, the login result is only logged.
                string result = telnet.Login(this.MoxaLoginUsername, this.MoxaLoginPassword, 200);
                message = ": telnet login complete: " + result;
                Debugging.TRACE_EVENT(TraceEventType.Critical, (TraceEventId)(Debugging.TRACE_EVENT_NUMBER.COMMUNICATIONS | Debugging.TRACE_EVENT_NUMBER.PROCESS),
                    className + method + message);

                // A plain rm of the chosen configuration path.
                message = "rm " + PanTiltConfigFilename;
                telnet.WriteLine(message);
                Debugging.TRACE_EVENT(TraceEventType.Critical, (TraceEventId)(Debugging.TRACE_EVENT_NUMBER.COMMUNICATIONS | Debugging.TRACE_EVENT_NUMBER.PROCESS),
                    className + method + ": Command sent: " + message);

                // give the Moxa some time
                Thread.Sleep(1000);

                // read Moxa's response
                message = telnet.Read();
                Debugging.TRACE_EVENT(TraceEventType.Critical, (TraceEventId)(Debugging.TRACE_EVENT_NUMBER.COMMUNICATIONS | Debugging.TRACE_EVENT_NUMBER.PROCESS),
                    className + method + ": Read: " + message);

                // reboot
                telnet.Reboot();

                // end telnet session with Moxa
                telnet.Close();
                message = ": telnet reboot and close complete.";
                Debugging.TRACE_EVENT(TraceEventType.Critical, (TraceEventId)(Debugging.TRACE_EVENT_NUMBER.COMMUNICATIONS | Debugging.TRACE_EVENT_NUMBER.PROCESS),
                    className + method + message);
            }
            catch (Exception exception)
            {
                // could not finish a telnet session with Moxa
                message = ": telnet error - " + exception.ToString();
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.TRACE_EVENT_NUMBER.ERROR, className + method + message);

                // The failure is stored as Telnet_failure with Cancel set, and the completion
                // handler is called directly so firmwareUpdateResult is updated before the early
                // return.
                e.Result = MoxaFirmwareUpdateResultType.Telnet_failure;
                e.Cancel = true;
                // Cancelled is passed as false so the completion handler stores the result even
                // though e.Cancel is true.
                this.backgroundWorkerFileDelete_RunWorkerCompleted(this, new RunWorkerCompletedEventArgs(e.Result, null, false));

                return;
            }

            // Same sequence as the firmware worker: close the old connection, wait for the reboot,
            // then try to connect up to three times.
            this.CloseConnection("file delete");

            // give Moxa some time to reboot
            Thread.Sleep(25000);

            // try to reconnect
            int count = 0;
            while (count < 3)
            {
                try
                {
                    this.Connect();
                    Debugging.TRACE_EVENT(TraceEventType.Critical, (TraceEventId)(Debugging.TRACE_EVENT_NUMBER.COMMUNICATIONS | Debugging.TRACE_EVENT_NUMBER.PROCESS),
                        className + method + ": Connect succeeded. Attempt " + count.ToString() + ".");
                    break;
                }
                catch (Exception exception)
                {
                    count++;
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_EVENT_NUMBER.ERROR, className + method + ": Reconnect failed. Attempt " + count.ToString() + ". Exception: " + exception.ToString());
                    continue;
                }
            }

            // Each of the three outcome branches calls the completion handler with Cancelled
            // false, so whichever result is chosen is stored.
            if (this.NotConnected)
            {
                e.Result = MoxaFirmwareUpdateResultType.Reconnect_failure;
                e.Cancel = true;
                this.backgroundWorkerFileDelete_RunWorkerCompleted(this, new RunWorkerCompletedEventArgs(e.Result, null, false));
            }
            else if (e.Cancel)
            {
                e.Result = MoxaFirmwareUpdateResultType.Unknown_failure;
                this.backgroundWorkerFileDelete_RunWorkerCompleted(this, new RunWorkerCompletedEventArgs(e.Result, null, false));
            }
            else
            {
                // Runs only after a successful reconnect and writes back the serial number
                // captured before the delete.
                this.SetMachineSerialNumber(machineSerialNumber);

                e.Result = MoxaFirmwareUpdateResultType.Success;
                e.Cancel = false;
                this.backgroundWorkerFileDelete_RunWorkerCompleted(this, new RunWorkerCompletedEventArgs(e.Result, null, e.Cancel));
            }
        }
        /// <summary>
        /// Stores the result of the file delete.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void backgroundWorkerFileDelete_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Called directly by the delete worker instead of receiving the result through a
            // worker event.
            string method = "::backgroundWorkerFileDelete_RunWorkerCompleted";
            Debugging.TRACE_EVENT(TraceEventType.Stop, (TraceEventId)(Debugging.TRACE_EVENT_NUMBER.PROCESS | Debugging.TRACE_EVENT_NUMBER.SPECIAL), className + method + ": " + DateTime.Now.TimeOfDay.ToString());

            // When Cancelled is true nothing is stored and the previous result stays; the worker's
            // own calls always pass false.
            if (!e.Cancelled) this.firmwareUpdateResult = (MoxaFirmwareUpdateResultType)e.Result;
        }

        private static byte[] atcdVersionStringStart = new byte[] { 0x52, 0x65, 0x76, 0x5F, }; // "Rev_"
        private static byte[] rxdVersionStringStart = new byte[] { 0x52, 0x58, 0x44, 0x2D, };  // "RXD-"

        /// <summary>
        /// Not_running (-1) marks an idle test; 0 to 2 tell which axis or axes are searching for
        /// their limit switches.
        /// </summary>
        public enum LimitSwitchTestStatusType : int
        {
            Not_running = -1,
            Finding_pan_limit_switches = 0,
            Finding_tilt_limit_switches = 1,
            Finding_both_pan_and_tilt_limit_switches = 2,

        }

        /// <summary>
        /// Reads the limit switch test status once the limit switch test period has elapsed.
        /// </summary>
        private void limitSwitchTestTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Runs on a System.Timers.Timer callback, so it may run on a thread other than the one
            // that started the test.
            string method = "::limitSwitchTestTimer_Elapsed";
            Debugging.TRACE_EVENT(TraceEventType.Stop, Debugging.TRACE_EVENT_NUMBER.PROCESS, className + method + ": " + DateTime.Now.TimeOfDay.ToString());

            // Stopped first so one test period produces one status read even if the timer was set
            // to repeat.
            this.limitSwitchTestTimer.Stop();

            // Limit switch test complete, so read limit switch test status
            this.ReadLimitsTestStatus();

            // Query for status.
            this.QueryStatus();
        }

        /// <summary>
        /// Marks the test idle and stops the test timer; it can be called when the timer was never
        /// created.
        /// </summary>
        private void stopLimitsTest()
        {
            string method = "::stopLimitsTest";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EVENT_NUMBER.PROCESS, className + method);

            // Set before the timer check, so the status becomes Not_running even when no timer is
            // running.
            this.LimitsTestStatus = LimitSwitchTestStatusType.Not_running;

            if (this.limitSwitchTestTimer != null &&
                this.limitSwitchTestTimer.Enabled == true)
            {
                Debugging.TRACE_EVENT(TraceEventType.Stop, Debugging.TRACE_EVENT_NUMBER.PROCESS, className + method + ": " + DateTime.Now.TimeOfDay.ToString());

                this.limitSwitchTestTimer.Stop();
                // Enabled is also cleared after Stop, so the Enabled check above fails on a second
                // call.
                this.limitSwitchTestTimer.Enabled = false;
            }
        }

        /// <summary>
        /// Checks a target position against SoftLimits, used as: index 0 pan minimum, 1 pan
        /// maximum, 2 tilt minimum, 3 tilt maximum. Values equal to a limit pass. For example, with
        /// pan limits -170 and 170, pan 175 throws, naming limit 170, and pan -170 passes.
        /// </summary>
        private void assertCoordinates(float pan, float tilt)
        {
            string method = "::assertCoordinates";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EVENT_NUMBER.PROCESS, className + method);

            // Pan is checked before tilt, so when both are out of range only the pan error is
            // reported.
            if (pan > (float)this.SoftLimits[1].AngleFloat)
            {
                throw new ArgumentOutOfRangeException("pan angle (" + pan.ToString() +
                    ") exceeds soft limit: " + this.SoftLimits[1].AngleFloat.ToString());
            }
            else if (pan < (float)this.SoftLimits[0].AngleFloat)
            {
                throw new ArgumentOutOfRangeException("pan angle (" + pan.ToString() +
                    ") exceeds soft limit: " + this.SoftLimits[0].AngleFloat.ToString());
            }
            // Tilt is checked only once pan has passed, because an out-of-range pan has already
            // thrown.
            if (tilt > (float)this.SoftLimits[3].AngleFloat)
            {
                throw new ArgumentOutOfRangeException("tilt angle (" + tilt.ToString() +
                    ") exceeds soft limit: " + this.SoftLimits[3].AngleFloat.ToString());
            }
            else if (tilt < (float)this.SoftLimits[2].AngleFloat)
            {
                throw new ArgumentOutOfRangeException("tilt angle (" + tilt.ToString() +
                    ") exceeds soft limit: " + this.SoftLimits[2].AngleFloat.ToString());
            }
        }

        /// <summary>
        /// Make sure that pan and tilt speed values are within the allowable ranges.
        /// </summary>
        /// <param name="pan">pan to rotate left or right</param>
        /// <param name="tilt">tilt to raise or lower</param>
        /// <exception cref="ArgumentOutOfRangeException">Parameter pan value is outside of valid range</exception>
        /// <exception cref="ArgumentOutOfRangeException">Parameter tilt value is outside of valid range</exception>
        private void assertSpeeds(float pan, float tilt)
        {
            // Same trace pattern as the other asserts, one verbose entry on each call.
            string method = "::assertSpeeds";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EVENT_NUMBER.PROCESS, className + method);

            // Only the magnitude is limited, so the sign is free to give the direction. With a
            // maximum of 50, both 50 and -50 pass, while -60 throws and the message shows -60 as
            // passed in.
            float f = Math.Abs(pan);
            if (f > this.SpeedMaximum.Pan)
            {
                throw new ArgumentOutOfRangeException("pan speed (" + pan.ToString() +
                    ") exceeds absolute maximum: " + this.SpeedMaximum.Pan.ToString());
            }
            f = Math.Abs(tilt);
            if (f > this.SpeedMaximum.Tilt)
            {
                throw new ArgumentOutOfRangeException("tilt speed (" + tilt.ToString() +
                    ") exceeds absolute maximum: " + this.SpeedMaximum.Tilt.ToString());
            }
        }

        /// <summary>
        /// Make sure that pan and tilt acceleration values are within the allowable ranges.
        /// </summary>
        /// <param name="pan">pan to rotate left or right</param>
        /// <param name="tilt">tilt to raise or lower</param>
        /// <exception cref="ArgumentOutOfRangeException">Parameter pan value is outside of valid range</exception>
        /// <exception cref="ArgumentOutOfRangeException">Parameter tilt value is outside of valid range</exception>
        private void assertAccelerations(float pan, float tilt)
        {
            string method = "::assertAccelerations";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EVENT_NUMBER.PROCESS, className + method);

            // Same magnitude rule as assertSpeeds, checked against AccelerationMaximum; pan is
            // tested first.
            float f = Math.Abs(pan);
            if (f > this.AccelerationMaximum.Pan)
            {
                throw new ArgumentOutOfRangeException("pan acceleration (" + pan.ToString() +
                    ") exceeds absolute maximum: " + this.AccelerationMaximum.Pan.ToString());
            }
            f = Math.Abs(tilt);
            if (f > this.AccelerationMaximum.Tilt)
            {
                throw new ArgumentOutOfRangeException("tilt acceleration (" + tilt.ToString() +
                    ") exceeds absolute maximum: " + this.AccelerationMaximum.Tilt.ToString());
            }
        }

        /// <summary>
        /// Make sure that pan and tilt deceleration values are within the allowable ranges.
        /// </summary>
        /// <param name="pan">pan to rotate left or right</param>
        /// <param name="tilt">tilt to raise or lower</param>
        /// <exception cref="ArgumentOutOfRangeException">Parameter pan value is outside of valid range</exception>
        /// <exception cref="ArgumentOutOfRangeException">Parameter tilt value is outside of valid range</exception>
        private void assertDecelerations(float pan, float tilt)
        {
            string method = "::assertDeccelerations";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EVENT_NUMBER.PROCESS, className + method);

            // Same magnitude rule checked against DecelerationMaximum; a value equal to the
            // maximum passes.
            float f = Math.Abs(pan);
            if (f > this.DecelerationMaximum.Pan)
            {
                throw new ArgumentOutOfRangeException("pan decceleration (" + pan.ToString() +
                    ") exceeds absolute maximum: " + this.DecelerationMaximum.Pan.ToString());
            }
            f = Math.Abs(tilt);
            if (f > this.DecelerationMaximum.Tilt)
            {
                throw new ArgumentOutOfRangeException("tilt decceleration (" + tilt.ToString() +
                    ") exceeds absolute maximum: " + this.DecelerationMaximum.Tilt.ToString());
            }
        }

        /// <summary>
        /// Both workers report their outcome with these values. The firmware worker also puts the
        /// member names into exception messages, so renaming a member changes which messages parse
        /// back.
        /// </summary>
        private enum MoxaFirmwareUpdateResultType : int
        {
            File_transfer_failure = 0,
            Telnet_failure = 1,
            Reconnect_failure = 2,
            Unknown_failure = 3,
            Success = 4,
        }

        #region Enumerations.
        /// <summary>
        /// Bit flags indicating system error status of Moxa pan and tilt unit.
        /// </summary>
        [Flags]
        public enum PanTiltErrorStatusType : byte
        {
            /// <summary>
            /// A zero byte means no error bits are set.
            /// </summary>
            None = 0,
            Zero_Speed_Fault = 0x01,
            Soft_Limit_Fault = 0x02,
            /// <summary>
            /// No member uses bits 0x04 and 0x08. Errors combine by OR; for example, 0x12 reads as
            /// Soft_Limit_Fault plus Machine_Status_Error.
            /// </summary>
            Machine_Status_Error = 0x10,
            Internal_IP_Port_Ping_Response_Error = 0x20,
            Pan_Drive_Detail_Error = 0x40,
            Tilt_Drive_Detail_Error = 0x80,
        };
        #endregion

    }
}
