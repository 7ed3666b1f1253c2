/*
 * Gives a video streamer device a tool strip with a play/stop toggle, record, an Axis-only media
 * type drop-down, a configure button and a button that opens a separate video panel window.
 * Changes of device go through HandleDeviceChanged, which rebuilds the media type list and passes
 * the streamer on to any open panel window. Property changes go through
 * HandleDevicePropertyChanged, which enables or disables the items and syncs the play state and
 * the selected media type. The PanTilt and CameraController values are held here and handed to the
 * panel window, which is created on first click and released when it closes or when the strip is
 * disposed.
 */
using CameraControllerControls.UserControls;
using CameraControllerLibrary.Devices;
using CommonControls;
using CommonControls.Components.ToolStripControlHosts;
using CommonControls.ToolStrips;
using CommonControls.UserControls;
using CommonLibrary;
using PanTiltControls.UserControls;
using PanTiltLibrary.Devices;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using VideoStreamerControls.Onvif.Forms;
using VideoStreamerControls.Onvif.Properties;
using VideoStreamerControls.Onvif.UserControls;
using VideoStreamerLibrary.Devices;
namespace VideoStreamerControls.Onvif.ToolStrips
{

#pragma warning disable 1591

    /// <summary>
    /// Summary description for VideoStreamerToolStrip.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class VideoStreamerToolStrip
        : DeviceToolStrip,
          IVideoStreamerUserControl,
          IPanTiltUserControl,
          ICameraControllerUserControl
    {
        #region Private Constants

        /// <summary>
        /// Prefix for every trace message written by this class.
        /// </summary>
        private const string className = nameof(VideoStreamerToolStrip);

        #endregion Private Constants

        #region Public Properties

        #region Device Interfaces

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IVideoStreamerDevice VideoStreamer
        {
            // Typed view over the base Device; returns null whenever the assigned device does not
            // implement IVideoStreamerDevice, and most handlers here treat that null as "no
            // streamer".
            get { return Device as IVideoStreamerDevice; }
            set { Device = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public ICameraControllerDevice CameraController
        {
            get { return cameraController; }
            // Forwards the new value to an open panel window; if none is open, the stored value is
            // handed over when toolStripButtonVideoWindow_Click creates the window.
            set
            {
                cameraController = value;

                if (videoPanelForm != null)
                {
                    videoPanelForm.CameraController = value;
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IPanTiltDevice PanTilt
        {
            get { return panTilt; }
            // Same forwarding rule as CameraController: an open panel window is updated at once, a
            // later one picks the value up on creation.
            set
            {
                panTilt = value;

                if (videoPanelForm != null)
                {
                    videoPanelForm.PanTilt = value;
                }
            }
        }

        #endregion Device Interfaces

        public override bool Focused
        {
            get
            {
                try
                {
                    // The non-short-circuit | evaluates both operands, so the strip counts as
                    // focused when either it or the embedded combo box has focus; any exception
                    // reads as not focused.
                    return base.Focused
                        | toolStripComboBoxMediaType.Focused;
                }
                catch (Exception) { return false; }
            }
        }

        /// <summary>
        /// The Show* flags are applied only in OnVisibleChanged, so a change made while the strip
        /// is already visible shows only after the next change of visibility.
        /// </summary>
        [Description("Shows/hides the configure tool strip item")]
        [Category("Values")]
        [DefaultValue(false)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public bool ShowConfigure
        { get; set; }

        [Description("Shows/hides the media type tool strip item")]
        [Category("Values")]
        [DefaultValue(false)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public bool ShowMediaType
        { get; set; }

        [Description("Shows/hides the play tool strip item")]
        [Category("Values")]
        [DefaultValue(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public bool ShowPlay
        { get; set; }

        [Description("Shows/hides the record tool strip item")]
        [Category("Values")]
        [DefaultValue(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public bool ShowRecord
        { get; set; }

        [Description("Shows/hides the video button.")]
        [Category("Values")]
        [DefaultValue(false)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public bool ShowVideo
        { get; set; }

        #endregion Public Properties

        #region Private Data Members

        private string[] uiModes;
        private string[] mediaTypes;
        /// <summary>
        /// Null whenever no panel window is open; set in toolStripButtonVideoWindow_Click and
        /// cleared in form_FormClosed and dispose.
        /// </summary>
        private VideoPanelForm videoPanelForm;
        private IPanTiltDevice panTilt;
        private ICameraControllerDevice cameraController;
        private ToolStripButton toolStripButtonVideoWindow;
        private ToolStripControlHostPictureBoxBinaryState toolStripButtonPlay;
        private ToolStripControlHostPictureBoxBinaryState toolStripButtonRecord;
        private ToolStripComboBox toolStripComboBoxMediaType;
        private ToolStripButton toolStripButtonConfigure;

        private IContainer components = null;

        #endregion Private Data Members

        #region Constructors

        /// <summary>
        /// VideoStreamerToolStrip class constructor.
        /// </summary>
        public VideoStreamerToolStrip()
        {
            var thisMethod = "::VideoStreamerToolStrip";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.TraceMethod, className + thisMethod);

            // Required for Windows Form Designer support ...
            //
            InitializeComponent();

            // Added to initialize any properties ...
            //
            initializeProperties();
        }

        #endregion Constructors

        #region Public Property Overrides

        public override void LoadSettings()
        {

            var thisMethod = "::LoadSettings: ";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.TraceMethod, className + thisMethod);

            try
            {
                var loc = Settings.Default.SettingVideoStreamerToolStripLocation;
                // PointZero is taken to mean no location was saved, so the layout position stays
                // as it is.
                if (loc != ToolStripBase.PointZero)
                {
                    Location = loc;
                }

            }
            catch (Exception e)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, TraceEventId.Critical, className + thisMethod + ": Error loading settings: " + e.ToString());
            }
        }

        public override void SaveSettings()
        {

            var thisMethod = "::SaveSettings: ";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.TraceMethod, className + thisMethod);

            try
            {
                // Save writes every value in Settings.Default, not just this location; a failure
                // is traced and otherwise ignored.
                Settings.Default.SettingVideoStreamerToolStripLocation = Location;
                Settings.Default.Save();
            }
            catch (Exception e)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, TraceEventId.Critical, className + thisMethod + ": Error saving settings: " + e.ToString());
            }
        }

        #endregion Public Property Overrides

        protected override void HandleDeviceChanged()
        {
            var thisMethod = "::HandleDeviceChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.TraceMethod, className + thisMethod);

            if (videoPanelForm != null)
            {
                // Runs before the null check, so an open panel window also receives a null
                // streamer when the device is removed.
                videoPanelForm.VideoStreamer = VideoStreamer;
            }

            if (VideoStreamer == null)
            {
                // Resets the strip to its empty state, which also clears PanTilt and
                // CameraController and forwards those nulls to an open panel window.
                initializeProperties();
            }
            else
            {
                // The list is cleared for every non-null device; only Axis devices refill it, so
                // for any other streamer the drop-down stays empty.
                toolStripComboBoxMediaType.Items.Clear();

                // Call base method
                if (!(VideoStreamer is IAxisDevice device))
                {
                    base.HandleDeviceChanged();
                }
                else
                {
                    var mediaTypes = device.SupportedMediaTypes;
                    foreach (var type in mediaTypes)
                    {
                        toolStripComboBoxMediaType.Items.Add(type);
                    }

                    // Call base method
                    base.HandleDeviceChanged();
                }
            }
        }

        protected override void HandleDevicePropertyChanged(string propertyName)
        {

            var thisMethod = "::HandleDevicePropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.TraceMethod, className + thisMethod);

            // Without a connected streamer all items are disabled and the play and media type
            // state is left as it was.
            if (VideoStreamer == null || VideoStreamer.NotConnected)
            {
                Disable();
                return;
            }

            Enable();

            // The stop image shows only when both the streamer and its video panel report playing;
            // the media type is locked during playback.
            if (VideoStreamer.IsPlaying
                && VideoStreamer.VideoPanelIsPlaying)
            {
                toolStripButtonPlay.State = true;

                // media types cannot be changed when video is playing.
                SetControlEnableState(toolStripComboBoxMediaType, false);
            }
            else
            {
                toolStripButtonPlay.State = false;
                SetControlEnableState(toolStripComboBoxMediaType, true);
            }

            // Media type syncing applies only to Axis devices.
            if (!(VideoStreamer is IAxisDevice device))
            {
                return;
            }

            var type = device.MediaType;
            // The enum name gets '-' in place of '_' to match the list text; a name such as "A_B"
            // becomes "A-B", and if no item matches nothing is selected. Setting SelectedItem
            // raises SelectedIndexChanged, which sends the same type back to the device, so the
            // Text check avoids doing that when the item is already shown.
            var s = type.ToString().Replace('_', '-');
            if (toolStripComboBoxMediaType.Items.Contains(s))
            {
                if (toolStripComboBoxMediaType.Text != s)
                {
                    toolStripComboBoxMediaType.SelectedItem = s;
                }
            }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            var thisMethod = "::OnVisibleChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.TraceMethod, className + thisMethod);

            base.OnVisibleChanged(e);

            // The Show* flags are applied only when the strip becomes visible, not when it is
            // hidden.
            if (!Visible)
            {
                return;
            }

            if (toolStripButtonConfigure != null)
            {
                toolStripButtonConfigure.Visible = ShowConfigure;
            }

            if (toolStripComboBoxMediaType != null)
            {
                toolStripComboBoxMediaType.Visible = ShowMediaType;
            }

            if (toolStripButtonPlay != null)
            {
                toolStripButtonPlay.Visible = ShowPlay;
            }

            if (toolStripButtonRecord != null)
            {
                toolStripButtonRecord.Visible = ShowRecord;
            }

            if (toolStripButtonVideoWindow != null)
            {
                toolStripButtonVideoWindow.Visible = ShowVideo;
            }
        }

        #region Private Methods

        /// <summary>
        /// Must run after InitializeComponent because it uses the combo box; it is called from the
        /// constructor and again whenever the streamer becomes null.
        /// </summary>
        private void initializeProperties()
        {

            var thisMethod = "::initializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.TraceMethod, className + thisMethod);

            PanTilt = null;
            CameraController = null;

            toolStripComboBoxMediaType.Items.Clear();
            toolStripComboBoxMediaType.Text = StringResourceManager.Instance.MediaType;

            uiModes = Enum.GetNames(typeof(VideoStreamerLibrary.Protocol.Axis.UiModeStringType));
            for (var i = 0; i < uiModes.Length; i++)
            {
                // Enum names are turned into display text by replacing each '_' with a space.
                uiModes[i] = uiModes[i].Replace('_', ' ');
            }

            // The selected item's text is later mapped back to MediaTypeStringType by name, with
            // '_' restored.
            mediaTypes = Enum.GetNames(typeof(VideoStreamerLibrary.Protocol.Axis.MediaTypeStringType));
            for (var i = 0; i < mediaTypes.Length; i++)
            {
                mediaTypes[i] = mediaTypes[i].Replace('_', ' ');
            }
            // These default items use spaces, which the selection handler turns back into '_'
            // before parsing.
            toolStripComboBoxMediaType.Items.AddRange(mediaTypes);

            // set initial tool strip button states
            Disable();
        }

        private void dispose()
        {
            var thisMethod = "::dispose";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.TraceMethod, className + thisMethod);

            // Closing a shown form raises FormClosed, whose handler disposes and clears
            // videoPanelForm, so the block below only acts if the reference is still held after
            // Close.
            if (videoPanelForm != null && !videoPanelForm.IsDisposed)
            {
                videoPanelForm.Close();
            }

            if (videoPanelForm != null)
            {
                videoPanelForm.Dispose();
                videoPanelForm = null;
            }
        }

        #endregion Private Methods

        #region Event Methods

        private void toolStripButtonPlay_Click(object sender, EventArgs e)
        {
            var thisMethod = "::toolStripButtonPlay_Click";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.TraceMethod, className + thisMethod);

            // Toggles: plays when either the streamer or its panel is not playing, and stops only
            // when both are.
            if (!VideoStreamer.IsPlaying
                || !VideoStreamer.VideoPanelIsPlaying)
            {
                VideoStreamer.Play();
            }
            else
            {
                VideoStreamer.Stop();
            }
        }

        private void toolStripButtonStop_Click(object sender, EventArgs e)
        {
            var thisMethod = "::toolStripButtonStop_Click";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.TraceMethod, className + thisMethod);

            VideoStreamer.Stop();
        }

        private void toolStripButtonRecord_Click(object sender, EventArgs e)
        {
            var thisMethod = "::toolStripButtonRecord_Click";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.TraceMethod, className + thisMethod);

            // Every click calls Record; this handler does not read or change the record button's
            // state.
            VideoStreamer.Record();
        }

        private void toolStripComboBoxMediaType_SelectedIndexChanged(object obj, EventArgs e)
        {
            var thisMethod = "::toolStripComboBoxMediaType_SelectedIndexChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.TraceMethod, className + thisMethod);

            // SelectedItem is null when the selection is cleared, e.g. after Items.Clear.
            if (toolStripComboBoxMediaType.SelectedItem == null)
            {
                return;
            }

            if (!(VideoStreamer is IAxisDevice device))
            {
                return;
            }

            // The selected text is mapped to the enum by name, so the item order need not match
            // the enum values for the right type to be sent.
            var name = toolStripComboBoxMediaType.SelectedItem.ToString().Replace('-', '_').Replace(' ', '_');
            // Parsing ignores case; text that matches no enum name is silently ignored and nothing
            // is sent.
            if (Enum.TryParse(name, true, out VideoStreamerLibrary.Protocol.Axis.MediaTypeStringType mediaType))
            {
                device.SetMediaType(mediaType);
            }
        }

        private void toolStripButtonConfigure_Click(object sender, EventArgs e)
        {
            var thisMethod = "::toolStripButtonConfigure_Click";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.TraceMethod, className + thisMethod);

            // The configure button has no action beyond this dialog.
            ShowNotImplementedDialog();
        }

        private void toolStripButtonVideoWindow_Click(object sender, EventArgs e)
        {
            var thisMethod = "::toolStripButtonVideoWindow_Click";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.TraceMethod, className + thisMethod);

            // create a new object
            if (videoPanelForm == null)
            {
                // Only one panel window exists at a time; later clicks bring it to the front
                // instead of opening another one.
                videoPanelForm = new VideoPanelForm();
                // Subscribed before Show so that closing the window always clears the reference
                // and the next click creates a new one.
                videoPanelForm.FormClosed += form_FormClosed;
                videoPanelForm.VideoStreamer = VideoStreamer;
                videoPanelForm.PanTilt = PanTilt;
                videoPanelForm.CameraController = CameraController;
                SetChildFormStartPosition(videoPanelForm);
                videoPanelForm.Show();
            }
            else
            {
                videoPanelForm.BringToFront();
            }

        }

        private void form_FormClosed(object sender, FormClosedEventArgs e)
        {
            var thisMethod = "::form_FormClosed";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.TraceMethod, className + thisMethod);

            if (sender == null)
            {
                return;
            }

            // Only the tracked window is released; a close event from any other form is ignored.
            if (sender == videoPanelForm)
            {
                videoPanelForm.Dispose();
                videoPanelForm = null;
            }
        }

        #endregion Event Methods

        #region IDisposable

        protected override void Dispose(bool disposing)
        {
            // The designer container is disposed only on explicit disposal, while dispose() runs
            // after the base class on both paths to close and release the panel window.
            if (disposing
                && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);

            dispose();
        }

        #endregion IDisposable

        #region Component Designer generated code

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(VideoStreamerToolStrip));
            toolStripButtonVideoWindow = new ToolStripButton();
            toolStripButtonPlay = new ToolStripControlHostPictureBoxBinaryState();
            toolStripButtonRecord = new ToolStripControlHostPictureBoxBinaryState();
            toolStripComboBoxMediaType = new ToolStripComboBox();
            toolStripButtonConfigure = new ToolStripButton();
            SuspendLayout();
            //
            // toolStripButtonVideoWindow
            //
            toolStripButtonVideoWindow.AutoSize = false;
            toolStripButtonVideoWindow.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButtonVideoWindow.Image = CommonControls.Properties.Resources.video_display;
            toolStripButtonVideoWindow.ImageScaling = ToolStripItemImageScaling.None;
            toolStripButtonVideoWindow.ImageTransparentColor = System.Drawing.Color.Magenta;
            toolStripButtonVideoWindow.Name = "toolStripButtonVideoWindow.";
            toolStripButtonVideoWindow.Size = new System.Drawing.Size(28, 29);
            toolStripButtonVideoWindow.Text = StringResourceManager.Instance.VideoWindow;
            toolStripButtonVideoWindow.ToolTipText = StringResourceManager.Instance.VideoWindow;
            toolStripButtonVideoWindow.AutoToolTip = true;
            toolStripButtonVideoWindow.Click += toolStripButtonVideoWindow_Click;
            //
            // toolStripButtonPlay
            //
            toolStripButtonPlay.AutoSize = false;
            toolStripButtonPlay.Enabled = false;
            toolStripButtonPlay.FalseStateImage = CommonControls.Properties.Resources.play;
            toolStripButtonPlay.TrueStateImage = CommonControls.Properties.Resources.stop_out;
            toolStripButtonPlay.FalseStateToolTipText = StringResourceManager.Instance.PlayVideoStream;
            toolStripButtonPlay.TrueStateToolTipText = StringResourceManager.Instance.StopVideoStream;
            toolStripButtonPlay.Name = "toolStripButtonPlay";
            toolStripButtonPlay.Text = StringResourceManager.Instance.Play;
            toolStripButtonPlay.Click += toolStripButtonPlay_Click;
            //
            // toolStripButtonRecord
            //
            toolStripButtonRecord.AutoSize = false;
            toolStripButtonRecord.Enabled = false;
            toolStripButtonRecord.FalseStateImage = CommonControls.Properties.Resources.record;
            toolStripButtonRecord.TrueStateImage = CommonControls.Properties.Resources.stop_out;
            toolStripButtonRecord.FalseStateToolTipText = StringResourceManager.Instance.Record;
            toolStripButtonRecord.TrueStateToolTipText = StringResourceManager.Instance.StopRecording;
            toolStripButtonRecord.Name = "toolStripButtonRecord";
            toolStripButtonRecord.Text = StringResourceManager.Instance.Record;
            toolStripButtonRecord.Click += toolStripButtonRecord_Click;
            //
            // toolStripComboBoxMediaType
            //
            toolStripComboBoxMediaType.DropDownStyle = ComboBoxStyle.DropDownList;
            toolStripComboBoxMediaType.Name = "toolStripComboBoxMediaType";
            toolStripComboBoxMediaType.Size = new System.Drawing.Size(121, 21);
            toolStripComboBoxMediaType.Text = StringResourceManager.Instance.MediaType;
            toolStripComboBoxMediaType.SelectedIndexChanged += toolStripComboBoxMediaType_SelectedIndexChanged;
            //
            // toolStripButtonConfigure
            //
            toolStripButtonConfigure.AutoSize = false;
            toolStripButtonConfigure.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButtonConfigure.Image = CommonControls.Properties.Resources.cogs;
            toolStripButtonConfigure.ImageScaling = ToolStripItemImageScaling.None;
            toolStripButtonConfigure.ImageTransparentColor = System.Drawing.Color.Magenta;
            toolStripButtonConfigure.Name = "toolStripButtonConfigure.";
            toolStripButtonConfigure.Size = new System.Drawing.Size(28, 29);
            toolStripButtonConfigure.Text = StringResourceManager.Instance.Configure;
            toolStripButtonConfigure.ToolTipText = StringResourceManager.Instance.Configure;
            toolStripButtonConfigure.AutoToolTip = true;
            toolStripButtonConfigure.Click += toolStripButtonConfigure_Click;
            //
            // VideoStreamerToolStrip
            //
            Items.Add(toolStripButtonVideoWindow);
            Items.Add(toolStripComboBoxMediaType);
            Items.Add(toolStripButtonPlay);
            Items.Add(toolStripButtonRecord);
            Items.Add(toolStripButtonConfigure);
            Text = StringResourceManager.Instance.Axis;
            ResumeLayout(false);

        }

        #endregion Component Designer generated code
    }

#pragma warning restore 1591
}
