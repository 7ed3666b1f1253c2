/*
 * Flashes firmware onto a Teensy board by writing the firmware bytes to a temporary .hex file and
 * running the external TyCmd tool against the board's serial port. UpdateFirmware hands off to
 * doUpdateFirmware, which flags the board as updating, closes it, saves the file and flashes it. A
 * finally block then clears the flag, reconnects the board if it was connected beforehand, and
 * deletes the temporary file. flashFirmware turns a failed start or a nonzero TyCmd exit code into
 * an ApplicationException.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using IoDeviceLibrary.Devices.Teensy.TeensyCommon;
using CommonLibrary.Devices;
using CommonLibrary;

namespace IoDeviceLibrary.Devices.Teensy.Utils.TeensyFlashUtility
{
    /// <summary>
    /// Teensy updater class, which uses TyCmd to execute the firmware update change.
    /// </summary>
    [ComVisible(false)]
    public class TyCmdTeensyUpdater : ITeensyUpdater
    {
        const string className = nameof(TyCmdTeensyUpdater);
        /// <summary>
        /// Read from the settings on every access, so a changed path is used by the next flash.
        /// </summary>
        static string TYCMD_PATH { get { return IoDeviceLibrary.DataManager.Instance.SettingTyCmdPath; } }
        public void UpdateFirmware(TeensyDevice board, TeensyFirmware firmware)
        {
            string methodName = "::UpdateFirmware";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            doUpdateFirmware(board, firmware);
        }

        private void doUpdateFirmware(TeensyDevice board, TeensyFirmware firmware)
        {
            string methodName = "::doUpdateFirmware";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            // Captured before Close changes the state; any state other than Not_Connected counts
            // as connected and leads to a reconnect afterwards.
            bool wasConnected = board.ConnectionState != ConnectionStateType.Not_Connected;
            // Starts empty so that, if saving fails before a name is assigned, safeRemoveTempFile
            // skips the delete.
            string fileName = "";
            try
            {
                board.FirmwareIsUpdating = true;
                board.Close("Firmware update process started");

                fileName = saveFirmwareToTempFile(firmware.BinaryContent);
                flashFirmware(((ISerialDevice)board).PortName, fileName);

            }
            finally
            {
                // Runs even when saving or flashing throws, so the board is never left flagged as
                // updating.
                board.FirmwareIsUpdating = false;
                if (wasConnected)
                    board.Reconnect();

                safeRemoveTempFile(fileName);
            }
        }

        private void safeRemoveTempFile(string fileName)
        {
            string methodName = "::safeRemoveTempFile";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            // Errors are swallowed because this runs inside a finally block, where a new exception
            // would replace the one from flashing.
            try
            {
                if (!String.IsNullOrEmpty(fileName))
                {
                    if (File.Exists(fileName))
                        File.Delete(fileName);
                }
            }
            catch (Exception)
            {
            }
        }

        private string saveFirmwareToTempFile(byte[] firmwareContent)
        {
            string methodName = "::saveFirmwareToTempFile";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            string fileName = Path.GetTempFileName();
            // TyCmd is given a path ending in .hex; WriteAllBytes creates or overwrites that file.
            fileName = Path.ChangeExtension(fileName, ".hex");
            File.WriteAllBytes(Path.Combine(fileName), firmwareContent);
            return fileName;
        }

        private void flashFirmware(string portName, string firmwareFile)
        {
            string methodName = "::flashFirmware";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            // Quotes and spaces are stripped from the port, and quotes from the path, so neither
            // can split the argument string; for example "COM 3" becomes COM3.
            string safePortName = (portName ?? "").Replace("\"", "").Replace(" ", "");
            string safeFirmwareFile = (firmwareFile ?? "").Replace("\"", "");
            // For example: upload -B @COM3 "C:\Temp\tmp1.hex".
            string args = $"upload -B @{safePortName} \"{safeFirmwareFile}\"";
            Process process = new Process()
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = TYCMD_PATH,
                    Arguments = args,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                }
            };

            using (Process prog = process)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, className + methodName + $"Executing TyCmd: [{TYCMD_PATH} {args}]");
                try 
                { 
                    prog.Start();
                } 
                catch (Exception ex)
                {
                    // Wraps start failures, such as a wrong TyCmd path, with the executable and
                    // arguments used.
                    throw new ApplicationException($"Unable to execute TyCmd: { ex.Message}. FileName[{prog.StartInfo.FileName}], args:[{prog.StartInfo.Arguments}]", ex);
                }

                // Both redirected streams are read to the end before waiting; only the error text
                // is used, in the failure message.
                string output = prog.StandardOutput.ReadToEnd();
                string error = prog.StandardError.ReadToEnd();
                prog.WaitForExit();

                int exitCode = prog.ExitCode;

                // The caller's finally block still reconnects the board and removes the file after
                // this throw.
                if (exitCode != 0)
                    throw new ApplicationException($"TyCmd execution failed with exit code {exitCode}: {error}. FileName[{prog.StartInfo.FileName}], args:[{prog.StartInfo.Arguments}]");

                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, className + methodName + $"TyCmd execution finished"); 
            }
        }
    }
}
