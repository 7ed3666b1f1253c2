using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace VideoStreamerControls.Onvif.Components
{
    /// <summary>
    /// Shared contract for every video panel in the console. The events and properties repeat
    /// standard Windows Forms control members, so a control that implements this interface gets
    /// them from its base class. AspectRatio is Width divided by Height: a 640 by 480 panel gives
    /// 1.333. AspectRatioInverse is Height divided by Width for the same panel, 0.75. VideoSize and
    /// VideoResolution come from the stream and stay fixed while the panel is resized. The mouse,
    /// offset, frame rate and size values are valid only while IsPlaying is true.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public interface IVideoPanel : VideoStreamerControls.Onvif.UserControls.IVideoStreamerUserControl
    {
        #region Interface Events

        /// <summary>
        /// Display Window Click event.
        /// This event is raised in response to VideoPanel Click event.
        /// </summary>
        event EventHandler Click;

        /// <summary>
        /// Display Window DoubleClick event.
        /// This event is raised in response to VideoPanel DoubleClick event.
        /// </summary>
        event MouseEventHandler MouseDoubleClick;

        /// <summary>
        /// Notification On Error Event
        /// This event is raised when the video panel encounters an onError event.
        /// </summary>
        event EventHandler OnError;

        /// <summary>
        /// Display Window KeyDown Event
        /// This event is raised in response to VideoPanel KeyDown event.
        /// </summary>
        event KeyEventHandler KeyDown;

        /// <summary>
        /// Display Window KeyUp Event
        /// This event is raised in response to VideoPanel KeyUp event.
        /// </summary>
        event KeyEventHandler KeyUp;

        /// <summary>
        /// Display Window MouseDown Event
        /// This event is raised in response to VideoPanel MouseDown event.
        /// </summary>
        event MouseEventHandler MouseDown;

        /// <summary>
        /// Display Window MouseMove Event
        /// This event is raised in response to VideoPanel MouseMove event.
        /// </summary>
        event MouseEventHandler MouseMove;

        /// <summary>
        /// Display Window MouseUp Event
        /// This event is raised in response to VideoPanel MouseUp event.
        /// </summary>
        event MouseEventHandler MouseUp;

        /// <summary>
        /// Display Window MouseWheel Event
        /// This event is raised in response to VideoPanel MouseWheel event.
        /// </summary>
        event MouseEventHandler MouseWheel;

        /// <summary>
        /// Display Window SizeChanged Event
        /// This event is raised in response to VideoPanel SizeChanged event.
        /// </summary>
        event EventHandler SizeChanged;

        /// <summary>
        /// Component PropertyChanged Event
        /// This event is raised in response to a property changed inside the component
        /// </summary>
        event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Interface Properties

        /// <summary>
        /// Video Panel Background Color
        /// </summary>
        Color BackColor { get; set; }

        /// <summary>
        /// Remember individual device settings flag
        /// </summary>
        bool RememberEachDeviceSettings { get; set; }

        /// <summary>
        /// This property enables status updates from indivdual video panels
        /// Controls that it is valid for:
        ///     AxisVideoControl
        /// </summary>
        bool EnableStatusUpdates { get; set; }

        /// <summary>
        /// This property specifies whether the video aspect ratio is maintained when the video panel is resized.
        /// Controls that it is valid for:
        ///     IDebugIpCameraVideoControl
        /// </summary>
        bool MaintainAspectRatio { get; set; }

        /// <summary>
        /// This property is set by the state of <c>VideoStreamer</c> property: <c>MaintainAspectRatio</c>. When this property state
        /// is set <c>true</c> then the property <c>MaintainAspectRatio</c> is also <c>true</c> and is enabled to maintain the 
        /// video aspect ratio when stretching the video panel.
        /// Controls that it is valid for:
        ///     IDebugIpCameraVideoControl
        /// </summary>
        bool StretchToFit { get; set; }

        /// <summary>
        /// This property is the pixel coordinates of mouse movement over the video panel.
        /// This property is initialized when the debug video panel is first instantiated and the video playing.
        /// This property is only valid when the debug video panel is playing the video.
        /// Controls that it is valid for:
        ///     IDebugIpCameraVideoControl
        /// </summary>
        Point MouseCoordinates { get; set; }

        /// <summary>
        /// This property is a calculated offset when the the video panel video is centered in the video panel.
        /// This property is initialized when the debug video panel is first instantiated and the video playing.
        /// This property is only valid when the debug video panel is playing the video.
        /// Controls that it is valid for:
        ///     IDebugIpCameraVideoControl
        /// </summary>
        Point OffsetCoordinates { get; set; }

        /// <summary>
        /// Mouse pointer offset coordinates within the maximum extents of the video panel
        /// This property is the maximum pixel value boundaries of the video panel.
        /// This property is initialized when the debug video panel is first instantiated and the video playing.
        /// This property accounts for the maximum size of the video panel used to display the video.
        /// This property is only valid when the debug video panel is playing the video.
        /// Controls that it is valid for:
        ///     IDebugIpCameraVideoControl
        /// </summary>
        Point MouseCoordinatesVideoMaximum { get; }

        /// <summary>
        /// Mouse pointer offset coordinates within the minimum extents of the video panel
        /// This property is the minimum pixel value boundaries of the video panel.
        /// This property is initialized when the debug video panel is first instantiated and the video playing.
        /// This property accounts for the sterile zones around the video display as it is centered in the panel.
        /// This porperty is only valid when the debug video panel is playing the video.
        /// Controls that it is valid for:
        ///     IDebugIpCameraVideoControl
        /// </summary>
        Point MouseCoordinatesVideoMinimum { get; }

        /// <summary>
        /// This property is the frames per second being displayed in the video panel.
        /// </summary>
        double FramesPerSecond { get; }

        /// <summary>
        /// This property is <c>true</c> when the video is playing and <c>false</c> when it's not.
        /// </summary>
        bool IsPlaying { get; }

        /// <summary>
        /// This property is a constant that represents the initialized size of the video stream.
        /// This value does NOT change with the size of the panel or the aspect ratio of the panel.
        /// It is a set constant size as determined by the video stream.
        /// This property is initialized when a new connection is made to a network video camera.
        /// This property is only valid when the video panel is playing the video.
        /// </summary>
        Size VideoSize { get; }

        /// <summary>
        /// Video Panel Height
        /// </summary>
        int Height { get; set; }

        /// <summary>
        /// Video Panel Width
        /// </summary>
        int Width { get; set; }

        /// <summary>
        /// Video Description
        /// </summary>
        string DeviceDescription { get; }

        /// <summary>
        /// Remote Ip Address
        /// </summary>
        string RemoteIpAddress { get; }

        /// <summary>
        /// Remote Port
        /// </summary>
        int RemotePort { get; }

        /// <summary>
        /// This property returns the video panel display window inverse aspect ratio: Height/Width
        /// This is the reverse inverse aspect ratio.
        /// The video inverse aspect ratio is determined by the video panel display window width/height.
        /// This is dynamic where the video panel window can be stretched.
        /// This property is initialized when the debug video panel is first instantiated.
        /// This property returns the video panel display window inverse aspect ratio.
        /// Control this property based on the other more primary properties:
        ///     MaintainAspectRatio
        ///     StretchToFit
        /// Note, this property is more appropriate for maintaining the inverse aspect ratio of the display window since the display
        /// window height and width are the component properties that are manipulated to set the size.
        /// Controls that it is valid for:
        ///     IVideoControl
        /// </summary>
        double AspectRatioInverse { get; }

        /// <summary>
        /// This property returns the video resolution of the video stream
		/// This is the fixed size that does not change when the panel window changes.
		/// Controls that it is valid for:
		///     IVideoControl
		/// </summary>
        Size VideoResolution { get; }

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
        double AspectRatio { get; }

        /// <summary>
        /// Returns the current media URL to allow F# continuous rendering.
        /// </summary>
        string MediaURL { get; }

        #endregion

        /// <summary>
        /// Plays the network video stream
        /// </summary>
        void Play();

        /// <summary>
        /// Stops the network video stream
        /// </summary>
        void Stop();

        /// <summary>
        /// Get Proposed Size
        /// This method is used to notify containers of the recommended size for resizing panels 
        /// when the video panels are resized the video sizes will be maintained as determined by the setting 
        /// of the panel "MaintainAspectRatio" property.
        /// The controller panel that contains the video panels should be resized based on the maximum
        /// video resolution to avoid video cropping.
        /// </summary>
        /// <param name="proposedSize"></param>
        /// <returns></returns>
        Size GetPreferredSize(Size proposedSize);

    }
}
