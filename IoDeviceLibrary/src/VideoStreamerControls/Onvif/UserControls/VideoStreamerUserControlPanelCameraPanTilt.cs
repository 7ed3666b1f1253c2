/*
 * A user control that shows one streamer's video in its main panel and holds the pan/tilt and
 * camera devices next to it. The panel made in the constructor backs VideoStreamer, Device,
 * IsPlaying, Play and Stop, and Device is the same streamer seen as a communications device. Play
 * turns a failure into a traced error and the OnError event instead of an exception, while Stop
 * lets exceptions through. LoadSettings and SaveSettings do nothing here and are left for derived
 * controls to override.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using CameraControllerControls.UserControls;
using CameraControllerLibrary.Devices;
using CommonControls.UserControls;
using CommonLibrary;
using CommonLibrary.Devices;
using PanTiltControls.UserControls;
using PanTiltLibrary.Devices;
using VideoStreamerControls.Onvif.Components;
using VideoStreamerLibrary.Devices;

namespace VideoStreamerControls.Onvif.UserControls
{
    /// <summary>
    /// Video tab of the main window: the selected device's video panel, with the pan/tilt head
    /// and camera that carry it. The main window binds the three devices and starts and stops
    /// the video.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class VideoStreamerUserControlPanelCameraPanTilt
        : UserControlBase,
          IVideoStreamerUserControl,
          IPanTiltUserControl,
          ICameraControllerUserControl
    {
        private const string className = nameof(VideoStreamerUserControlPanelCameraPanTilt);

        private readonly VideoPanelControl videoPanelControl;

        /// <summary>
        /// Raised when the video fails to start.
        /// </summary>
        public event EventHandler OnError;

        public VideoStreamerUserControlPanelCameraPanTilt()
        {
            // PanelMain is inherited from UserControlBase; the panel returned here backs every
            // video member below.
            videoPanelControl = VideoPanelHosting.AddVideoPanel(PanelMain);
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ICommunicationsDevice Device
        {
            get { return VideoStreamer; }
            // A device that is not a video streamer becomes null through "as", so the panel is
            // cleared and no exception is thrown; reading Device back then gives null.
            set { VideoStreamer = value as IVideoStreamerDevice; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IVideoStreamerDevice VideoStreamer
        {
            get { return videoPanelControl.VideoStreamer; }
            set { videoPanelControl.VideoStreamer = value; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IPanTiltDevice PanTilt { get; set; }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ICameraControllerDevice CameraController { get; set; }

        [Browsable(false)]
        public bool IsPlaying
        {
            get { return videoPanelControl.IsPlaying; }
        }

        public void Play()
        {
            var thisMethod = "::Play";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.TraceMethod, className + thisMethod);

            try
            {
                videoPanelControl.Play();
            }
            catch (Exception e)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, TraceEventId.Critical, className + thisMethod + ": " + e.Message);
                // Handlers get EventArgs.Empty, so the exception message reaches only the trace;
                // with no subscriber the failure is only traced.
                OnError?.Invoke(this, EventArgs.Empty);
            }
        }

        public void Stop()
        {
            var thisMethod = "::Stop";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.TraceMethod, className + thisMethod);

            // There is no try here, unlike Play, so an exception from the panel reaches the
            // caller.
            videoPanelControl.Stop();
        }

        public virtual void LoadSettings()
        {
        }

        public virtual void SaveSettings()
        {
        }
    }
}
