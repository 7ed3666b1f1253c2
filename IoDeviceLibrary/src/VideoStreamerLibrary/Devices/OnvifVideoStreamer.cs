/*
 * Adds sign-in credentials and four stream figures to the video streamer device. Each figure
 * setter stores a new value and raises OnPropertyChanged with the property name only when the
 * value differs, so assigning the same value again raises nothing. All six added properties carry
 * XmlIgnore, so XML serialization of the device neither writes nor reads them, and they hold only
 * values set since the object was made.
 */
using CommonLibrary;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace VideoStreamerLibrary.Devices
{
    /// <summary>
    /// ONVIF video streamer: a video streamer device with the account its video panel signs in
    /// with and the stream figures (resolution, aspect ratio, frame rate) the panel reports.
    /// </summary>
    [ComVisible(false)]
    public class OnvifVideoStreamer : VideoStreamerDevice, IOnvifDevice, IOnvifPanel
    {
        /// <summary>
        /// "new" hides the base class's className, so trace text written by this class's members
        /// names OnvifVideoStreamer.
        /// </summary>
        public new const string className = "OnvifVideoStreamer";

        private Size videoResolution;
        private double aspectRatio;
        private double framesPerSecond;
        private Size videoSize;

        public OnvifVideoStreamer()
            : base()
        {
            string mn = "::OnvifVideoStreamer()";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Constants.debug_level_method, className + mn);
        }

        [XmlIgnore]
        public string UserName { get; set; }

        [XmlIgnore]
        public string Password { get; set; }

        [XmlIgnore]
        public Size VideoResolution
        {
            get { return videoResolution; }
            set
            {
                // Size compares Width and Height: setting (640, 480) over (640, 480) raises
                // nothing, while (640, 360) raises VideoResolution.
                if (videoResolution != value)
                {
                    videoResolution = value;
                    OnPropertyChanged("VideoResolution");
                }
            }
        }

        [XmlIgnore]
        public double AspectRatio
        {
            get { return aspectRatio; }
            set
            {
                // Doubles are compared exactly, so any change however small raises the event; NaN
                // never equals itself, so assigning NaN raises it on every call.
                if (aspectRatio != value)
                {
                    aspectRatio = value;
                    OnPropertyChanged("AspectRatio");
                }
            }
        }

        [XmlIgnore]
        public double FramesPerSecond
        {
            get { return framesPerSecond; }
            set
            {
                if (framesPerSecond != value)
                {
                    framesPerSecond = value;
                    OnPropertyChanged("FramesPerSecond");
                }
            }
        }

        [XmlIgnore]
        public Size VideoSize
        {
            get { return videoSize; }
            set
            {
                if (videoSize != value)
                {
                    videoSize = value;
                    OnPropertyChanged("VideoSize");
                }
            }
        }
    }
}
