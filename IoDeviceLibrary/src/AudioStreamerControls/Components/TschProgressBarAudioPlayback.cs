#region Using Directives

using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using AudioStreamerLibrary.AudioIo;
using AudioStreamerLibrary.Devices;
using CommonLibrary;
#endregion Using Directives

namespace AudioStreamerControls.Components
{
    /// <summary>
    /// The status strip's playback bar: how much of the streamer's current stream has played.
    /// </summary>
    [ComVisible(false)]
    public class TschProgressBarAudioPlayback : ToolStripControlHost
    {
        public TschProgressBarAudioPlayback()
            : base(new ProgressBarAudioPlayback())
        {
        }

        public ProgressBarAudioPlayback ProgressBarControl
        {
            get { return (ProgressBarAudioPlayback)Control; }
        }

        public IAudioStreamerDevice AudioStreamer
        {
            get { return ProgressBarControl.AudioStreamer; }
            set { ProgressBarControl.AudioStreamer = value; }
        }

        public int Value
        {
            get { return ProgressBarControl.Value; }
        }
    }

    /// <summary>
    /// Shows the played part of the streamer's current stream in percent (its progress of its
    /// duration); zero while stopped, greyed while the streamer is missing or not connected.
    /// </summary>
    [ComVisible(false)]
    public class ProgressBarAudioPlayback : ProgressBarAudioBase
    {
        const string className = nameof(ProgressBarAudioPlayback);

        protected override void HandleDevicePropertyChanged( string propertyName )
        {
            const string methodName = className + "::" + nameof( HandleDevicePropertyChanged );

            Debugging.TRACE_EVENT( TraceEventType.Verbose, 16, methodName );

            if( this.AudioStreamer == null || this.AudioStreamer.NotConnected )
            {
                Disable();
                Value = Minimum;
                return;
            }
            Enable();

            AudioStreamPropertiesType properties = this.AudioStreamer.AudioStreamProperties;
            if( this.AudioStreamer.AudioStreamState == AudioStateType.Stopped || properties == null || properties.Duration <= 0 )
            {
                Value = Minimum;
                return;
            }
            int percent = (int)(properties.Progress * 100 / properties.Duration);
            Value = System.Math.Max( Minimum, System.Math.Min( Maximum, percent ) );
        }
    }
}
