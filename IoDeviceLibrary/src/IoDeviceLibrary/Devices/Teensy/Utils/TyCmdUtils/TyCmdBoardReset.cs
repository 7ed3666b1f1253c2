/*
 * Resets a Teensy board by running the TyCmd executable named in the library settings with "reset
 * -B @port", hidden and with both output streams redirected. ResetBoard blocks until the tool
 * exits. A start failure or a non-zero exit code becomes an ApplicationException that names the
 * tool path and arguments; the exit-code case also carries the tool's error text.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using CommonLibrary;

namespace IoDeviceLibrary.Devices.Teensy.Utils.TyCmdUtils
{
    /// <summary>
    /// Hard-resets a Teensy board through TyCmd ("tycmd reset -B @port"), the tool the firmware
    /// updater uses too. A failure to start TyCmd or a non-zero exit code throws.
    /// </summary>
    [ComVisible(false)]
    public class TyCmdBoardReset
    {
        const string className = nameof(TyCmdBoardReset);
        /// <summary>
        /// Read from the settings on every access, so each call uses, and logs, the path set at
        /// that moment.
        /// </summary>
        static string TYCMD_PATH { get { return IoDeviceLibrary.DataManager.Instance.SettingTyCmdPath; } }

        public void ResetBoard(string portName)
        {
            string methodName = "::ResetBoard";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // Null becomes empty, and quotes and spaces are dropped so the port stays one
            // argument; e.g. "COM 3" gives "reset -B @COM3".
            string safePortName = (portName ?? "").Replace("\"", "").Replace(" ", "");
            string args = $"reset -B @{safePortName}";
            using (Process prog = new Process()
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
            })
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodName + $"Executing TyCmd: [{TYCMD_PATH} {args}]");
                try
                {
                    prog.Start();
                }
                catch (Exception ex)
                {
                    throw new ApplicationException($"Unable to execute TyCmd: {ex.Message}. FileName[{prog.StartInfo.FileName}], args:[{prog.StartInfo.Arguments}]", ex);
                }
                // Standard output is read to its end and discarded so the tool does not stall on a
                // full pipe; only the error text is kept for the message.
                prog.StandardOutput.ReadToEnd();
                string error = prog.StandardError.ReadToEnd();
                prog.WaitForExit();
                if (prog.ExitCode != 0)
                    throw new ApplicationException($"TyCmd execution failed with exit code {prog.ExitCode}: {error}. FileName[{prog.StartInfo.FileName}], args:[{prog.StartInfo.Arguments}]");
            }
        }
    }
}
