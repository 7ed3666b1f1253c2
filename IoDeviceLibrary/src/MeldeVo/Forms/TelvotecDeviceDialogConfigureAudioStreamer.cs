using System.Diagnostics;
using CommonLibrary;

namespace MeldeVo.Forms
{
    /// <summary>
    /// Configures a streamer unit (TELVOTEC 360X, TELVOTEC Streamer, or a Custom unit whose first
    /// part is an audio streamer); the unit passes the configuration on to its streamer.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class TelvotecDeviceDialogConfigureAudioStreamer : TelvotecDeviceDialogConfigure
    {
        private const string className = "TelvotecDeviceDialogConfigureAudioStreamer";

        public TelvotecDeviceDialogConfigureAudioStreamer()
        {
            string methodName = "::TelvotecDeviceDialogConfigureAudioStreamer";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            this.Name = className;
        }
    }
}
