/*
 * A window that holds one video panel, its client area set to the default video resolution, and
 * hands the streamer on to that panel. The panel is made in the constructor and backs
 * VideoStreamer and VideoPanel from the start. Setting a streamer that is already playing starts
 * the panel at once, and closing the form stops it. PanTilt and CameraController are plain stored
 * values that nothing in this class reads.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using CameraControllerLibrary.Devices;
using CommonLibrary;
using PanTiltLibrary.Devices;
using VideoStreamerControls.Onvif.Components;
using VideoStreamerLibrary.Devices;

namespace VideoStreamerControls.Onvif.Forms
{
    /// <summary>
    /// Video window of the video streamer tool strip: a video panel filling the form, showing the
    /// streamer's video. The pan/tilt and camera devices are kept for the window's controls.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class VideoPanelForm : Form
    {
        private const string className = nameof(VideoPanelForm);

        private VideoPanelControl videoPanelControl;

        public VideoPanelForm()
        {
            var thisMethod = "::VideoPanelForm";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.TraceMethod, className + thisMethod);

            // The returned panel backs every other member, and they all use it without a null
            // check.
            videoPanelControl = VideoPanelHosting.AddVideoPanel(this);
            // ClientSize leaves out the border and title bar, so the inner area, not the whole
            // window, matches the default video size.
            ClientSize = new System.Drawing.Size(VideoStreamerPanel.DEFAULT_VIDEO_RESOLUTION_HORIZONTAL, VideoStreamerPanel.DEFAULT_VIDEO_RESOLUTION_VERTICAL);
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IVideoStreamerDevice VideoStreamer
        {
            get { return videoPanelControl.VideoStreamer; }
            set
            {
                // The panel gets the new streamer, even null, before the playing check, so Play
                // acts on the new one.
                videoPanelControl.VideoStreamer = value;
                // A streamer already playing is shown at once.
                if (value != null && value.IsPlaying)
                {
                    videoPanelControl.Play();
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IPanTiltDevice PanTilt { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public ICameraControllerDevice CameraController { get; set; }

        [Browsable(false)]
        public VideoPanelControl VideoPanel
        {
            get { return videoPanelControl; }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // The base call raises FormClosed, so its handlers find the video already stopped.
            videoPanelControl.Stop();
            base.OnFormClosed(e);
        }
    }
}
