using System.Diagnostics;
using System.Xml.Serialization;

using CommonLibrary;
using CommonLibrary.Protocol.JSON;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using CommonLibrary.Devices;
using CommonControls.UserControls;
using Debug = System.Diagnostics.Debug;
using CommonLibrary.Utilities;
using VideoStreamerControls.Onvif.Components;

namespace VideoStreamerLibrary.Devices
{
    /// <summary>
    /// Video Panel Device Domain
    /// </summary>
    [ComVisible(false)]
    public interface IOnvifPanel : IVideoPanelDevice
    {
        #region Properties
        /// <summary>
        /// This property is a constant that represents the initialized size of the video stream.
        /// This value does NOT change with the size of the panel or the aspect ratio of the panel.
        /// It is a set constant size as determined by the video stream.
        /// This property is initialized when a new connection is made to a network video camera.
        /// This property is only valid when the video panel is playing the video.
        /// </summary>
        Size VideoResolution { get; set; }

        /// <summary>
        /// This property returns the video panel display window aspect ratio: Width/Height
        /// This is dynamic where the video panel window can be stretched.
        /// This property is initialized when the debug video panel is first instantiated.
        /// This property returns the video panel display window aspect ratio.
        /// Control this property based on the other more primary properties:
        ///     MaintainAspectRatio
        ///     StretchToFit
        /// Note, this property is less appropriate for maintaining the aspect ratio of the display window since the display window
        /// width and height are the component properties that are manipulated to set the size. For example it's much easier to
        /// control the size of the video panel window by manipulating the height and width properties and not the aspect ratio
        /// though they are related, the channel display window or video panel are the master responsible for its own size and dimensions,
        /// not the panel aspect ratio.
        /// Controls that it is valid for:
        ///     IVideoControl
        /// </summary>
        double AspectRatio { get; set; }

        /// <summary>
        /// This property is the frames per second being displayed in the video panel.
        /// </summary>
        double FramesPerSecond { get; set; }

        /// <summary>
        /// This property is a constant that represents the initialized size of the video stream.
        /// This value does NOT change with the size of the panel or the aspect ratio of the panel.
        /// It is a set constant size as determined by the video stream.
        /// This property is initialized when a new connection is made to a network video camera.
        /// This property is only valid when the video panel is playing the video.
        /// </summary>
        Size VideoSize { get; set; }
        #endregion

    }
}
