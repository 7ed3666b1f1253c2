/*
 * Shows a map image with each location-aware device drawn as an icon at its latitude and
 * longitude, and lets the user pick maps, pan, select devices and open a dialog that moves a
 * device. A device manager feeds it: the manager and multicaster raise property-changed events,
 * which are marshalled onto the UI thread and end in a rebuild of the cached per-device drawing
 * list or a repaint. LocationDeviceMapPropertiesList must stay index-aligned with the manager's
 * DeviceList, because drawing, hit-testing and the location dialog all address the two lists by
 * the same index. Map choice flows from the toolstrip combo box through MapIndex into setMapIndex,
 * which stores the outgoing map's zoom and offset before loading the next. Option settings hold
 * the default map and audio colours, and SaveMapSettings writes the current view back to them and
 * to the application's map list.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;
using CommonControls.Components;
using CommonControls.Components.ToolStripControlHosts;
using CommonControls.UserControls.DeviceManagers;
using CommonControls.UserControls.DeviceNavigators;
using CommonControls.Forms;

namespace CommonControls.UserControls.Map
{
    /// <summary>
    /// Map user control that also serves as a device navigator and a device-manager user control;
    /// the base class supplies the picture box, the main panel, zoom and the base context menu.
    /// </summary>
    [ComVisibleAttribute(false)]
    public class UserControlMapDeviceNavigator : UserControlMapImage, IDeviceNavigator, IDeviceManagerUserControl
    {
        #region constants
        //
        // models
        //
        const String className = "UserControlMapDeviceNavigator";

        //
        // DEFAULT values
        //
        const Boolean DEFAULT_ToolStripMenuItemAddDeviceLocationVisible                     = true;
        /// <summary>
        /// Off by default, so a fresh control shows only the add item in its context menu.
        /// </summary>
        const Boolean DEFAULT_ToolStripMenuItemDeleteDeviceLocationVisible                  = false;

        //
        // protected
        //
        protected const Int32 DEFAULT_TOOLTIP_OFFSET_Y      = 32;
        protected const Int32 DEFAULT_PEN_WIDTH_SELECTION   = 3;

        /// <summary>
        /// Bracket colour for the single selected device in unicast mode;
        /// DEFAULT_COLOR_SELECTED_GROUP is used instead for every device in broadcast mode.
        /// </summary>
        static Color DEFAULT_COLOR_SELECTED_DEVICE = Color.Yellow;
        protected static Color DEFAULT_COLOR_SELECTED_GROUP  = Color.LightGreen;

        /// <summary>
        /// Base audio level; LoadOptionSettings and InitializeProperties add the user's configured
        /// offset to it.
        /// </summary>
        protected const Single DEFAULT_AUDIO_LEVEL = 84;
        #endregion constants

        #region attributes
        //
        // private
        //
        Boolean readOnly;
					
		/// <summary>
		/// Shared application data store, reached through its singleton each time; SaveMapSettings
		/// writes the map list through it.
		/// </summary>
		ApplicationDataManager applicationDataManager
		{
			get { return ApplicationDataManager.Instance;}
		}

        /// <summary>
        /// Index into the combo box's MapList of the map on screen; -1 means none, which also tells
        /// setMapIndex that there is no previous map state to save.
        /// </summary>
        Int32 mapIndex;

        IDeviceManager deviceManager = null;

        /// <summary>
        /// Handler delegates are created once and kept, so that the same instances can be removed
        /// from an old manager and passed back to BeginInvoke when an event arrives on a worker
        /// thread.
        /// </summary>
        PropertyChangedEventHandler eventHandlerDeviceManagerPropertyChanged          = null;
        EventHandler<DevicePropertyChangedEventArgs> eventHandlerDevicePropertyChanged = null;
        PropertyChangedEventHandler eventHandlerMulticasterPropertyChanged            = null;
        EventHandler eventHandlerToolStripControlHostComboBoxFileListMapSelectedIndexChanged = null;

        /// <summary>
        /// Context menu items built in InitializeProperties and appended by ContextMenuStripUpdate
        /// only when their matching visibility flag is set.
        /// </summary>
        ToolStripMenuItem toolStripMenuItemAddDeviceLocation    = null;
        EventHandler toolStripMenuItemAddDeviceLocationClickEventHandler = null;
        Boolean       toolStripMenuItemAddDeviceLocationVisible;

        ToolStripMenuItem toolStripMenuItemDeleteDeviceLocation = null;
        EventHandler toolStripMenuItemDeleteDeviceLocationClickEventHandler = null;
        Boolean       toolStripMenuItemDeleteDeviceLocationVisible;

        /// <summary>
        /// Last picture-box mouse position, used to ignore MouseMove events that report an
        /// unchanged position so the tooltip countdown is not restarted needlessly.
        /// </summary>
        Point lastMouseLocation;
        Boolean mouseLeftButtonDown;

        /// <summary>
        /// The tooltip and its timer are both added to components, so the designer Dispose path
        /// releases them.
        /// </summary>
        ToolTip      toolTip;
        Boolean      toolTipVisible;
        String       toolTipText;
        System.Windows.Forms.Timer toolTipTimer;

        /// <summary>
        /// The three mode check boxes, kept together so a click can uncheck the others and OnLoad
        /// can make each one square.
        /// </summary>
        List<ToolStripControlHostCheckBox> toolStripControlHostCheckBoxList;

        /// <summary>
        /// Open-hand cursor for hovering in grab mode and closed-hand cursor while a button is
        /// held; both are built from resources and released in dispose.
        /// </summary>
        Cursor cursorGrabOpen   = null;
        Cursor cursorGrabClosed = null;

        //
        // controls
        //
        protected CommonControls.ToolStrips.ToolStripBase ToolStripMap;
        /// <summary>
        /// Combo box that lists the available maps; its SelectedIndexChanged drives MapIndex, and
        /// its MapList holds the per-map zoom and location that this control reads and writes.
        /// </summary>
        ToolStripControlHostComboBoxFileListMap toolStripControlHostComboBoxFileListMap;
        ToolStripControlHostCheckBox toolStripControlHostCheckBoxGrab;
        ToolStripControlHostCheckBox toolStripControlHostCheckBoxSelect;
        ToolStripControlHostCheckBox toolStripControlHostCheckBoxMultiSelect;

        /// <summary>
        /// Created by InitializeProperties if still null, then used as the owner of the tooltip and
        /// timer.
        /// </summary>
        IContainer components = null;

        #region cursor_dll_external
        [DllImport("user32.dll")]
        static extern IntPtr LoadCursorFromFile(String fileName);
        #endregion cursor_dll_external
        #endregion attributes

        #region events
        /// <summary>
        /// Public notifications for outer panels; each is raised only through its protected On...
        /// method, which skips it when there are no subscribers.
        /// </summary>
        public event EventHandler SelectedDeviceConnectToggle;
        public event EventHandler SelectedDeviceConfigure;
        public event EventHandler ChangeMulticastGroupSubscription;
        public event EventHandler ManageDeviceList;
        #endregion events

        #region properties
        //
        // public
        //

        //
        // protected
        //
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        protected List<LocationDeviceMapProperties> LocationDeviceMapPropertiesList
        {
            // Cached drawing data, one slot per entry in DeviceList; a slot is null where that
            // device is not an ILocationDevice, which keeps both lists on the same indexes.
            get;
            set;
        }

        /// <summary>
        /// Read live from the manager on every access, so its length can change between calls if
        /// the manager replaces its list.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        protected System.Collections.ObjectModel.ReadOnlyCollection<ICommunicationsDevice> DeviceList
        {
            get
            {
                if (this.DeviceManager == null)
                {
                    // Null without a manager; DrawDevices then paints no devices.
                    return null;
                }

                return this.DeviceManager.DeviceList;
            }
        }

        /// <summary>
        /// Reports focus while the map combo box's drop-down is open, even though the drop-down,
        /// not this control, holds focus then.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public override Boolean Focused
        {
            get
            {
                if (this.toolStripControlHostComboBoxFileListMap.DroppedDown)
                {
                    return true;
                }

                return base.Focused;
            }
        }

        /// <summary>
        /// Assigning the same manager again does nothing; a different one goes through
        /// setDeviceManager, which moves the event subscriptions and rebuilds the device cache.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IDeviceManager DeviceManager
        {
            get { return deviceManager; }
            set
            {
                if (deviceManager == value)
                {
                    return;
                }

                setDeviceManager(value);
            }
        }

        /// <summary>
        /// Only managers of the concrete RoutingSchemeManager type provide multicaster and group
        /// data; any other manager yields null here.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        protected RoutingSchemeManager RoutingSchemeManager
        {
            get 
            {
                RoutingSchemeManager routingSchemeManager = this.DeviceManager as RoutingSchemeManager;
                if (routingSchemeManager == null)
                {
                    return null;
                }

                return routingSchemeManager;
            }
        }

        /// <summary>
        /// Null when the manager is absent or not a RoutingSchemeManager; callers that reach it in
        /// a non-unicast scheme use it directly.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        protected IMulticastStreamDevice Multicaster
        {
            get
            {
                if (this.RoutingSchemeManager == null)
                {
                    return null;
                }

                return this.RoutingSchemeManager.Multicaster;
            }
        }

        /// <summary>
        /// Managers that do not implement IRoutingSchemeManager are treated as unicast, and writes
        /// to them are silently dropped.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        protected RoutingSchemeType RoutingScheme
        {
            get 
            {
                IRoutingSchemeManager routingSchemeManager = this.DeviceManager as IRoutingSchemeManager;
                if (routingSchemeManager == null)
                {
                    return RoutingSchemeType.Unicast;
                }

                return routingSchemeManager.RoutingScheme;
            }
            set
            {
                IRoutingSchemeManager routingSchemeManager = this.DeviceManager as IRoutingSchemeManager;
                if (routingSchemeManager == null)
                {
                    return;
                }

                routingSchemeManager.RoutingScheme = value;
            }
        }

        /// <summary>
        /// Setting the current value again is a no-op, so the outgoing map's zoom and location are
        /// saved only on a real change.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public Int32 MapIndex
        {
            get { return mapIndex; }
            set
            {
                if (mapIndex == value)
                {
                    return;
                }

                setMapIndex(value);
            }
        }

        /// <summary>
        /// True only when the multi-select mode button is checked; InitializeProperties hides that
        /// button.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public Boolean MultiSelect
        {
            get { return toolStripControlHostCheckBoxMultiSelect.Checked; }
        }

        /// <summary>
        /// Checked by ContextMenuStripUpdate; changing this flag alone does not rebuild the menu,
        /// but the ReadOnly setter does.
        /// </summary>
        [Description("show or hide the toolStripMenuItemAddDeviceLocation")]
        [Category("Values"), DefaultValue(DEFAULT_ToolStripMenuItemAddDeviceLocationVisible)]
        public Boolean ToolStripMenuItemAddDeviceLocationVisible
        {
            get { return toolStripMenuItemAddDeviceLocationVisible; }
            set { toolStripMenuItemAddDeviceLocationVisible = value; }
        }

        [Description("show or hide the toolStripMenuItemDeleteDeviceLocation")]
        [Category("Values"), DefaultValue(DEFAULT_ToolStripMenuItemDeleteDeviceLocationVisible)]
        public Boolean ToolStripMenuItemDeleteDeviceLocationVisible
        {
            get { return toolStripMenuItemDeleteDeviceLocationVisible; }
            set { toolStripMenuItemDeleteDeviceLocationVisible = value; }
        }

        /// <summary>
        /// Semi-opaque (alpha 128) audio colour; AudioColorTransparent keeps the same RGB at alpha
        /// 8, and AudioBrush paints with AudioColor.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        protected Color AudioColor
        {
            get;
            set;
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        protected Color AudioColorTransparent
        {
            get;
            set;
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        protected SolidBrush AudioBrush
        {
            get;
            set;
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        protected Double AudioLevel
        {
            get;
            set;
        }

        /// <summary>
        /// Read-only hides the editing items, forces grab mode on and select mode off, and unfixes
        /// the map so it can still be panned.
        /// </summary>
        [Description("show or hide control items that allow the user to edit the map list")]
        [Category("Values"), DefaultValue(false)]
        public Boolean ReadOnly 
        {
            get { return readOnly; }
            set
            {
                // The combo box and check boxes are checked for null because this setter can run
                // before InitializeComponent has created them.
                readOnly = value;

                if (this.toolStripControlHostComboBoxFileListMap != null)
                {
                    this.toolStripControlHostComboBoxFileListMap.ReadOnly = value;
                }
                // Both menu flags are set before ContextMenuStripUpdate at the end, which rebuilds
                // the context menu from them.
                this.ToolStripMenuItemAddDeviceLocationVisible    = !value;
                this.ToolStripMenuItemDeleteDeviceLocationVisible = !value;

                if (this.toolStripControlHostCheckBoxSelect != null)
                {
                    // Grab must end up the only checked mode; otherwise mouse clicks would still
                    // select devices in read-only mode.
                    this.toolStripControlHostCheckBoxSelect.Checked = false;
                    this.toolStripControlHostCheckBoxSelect.Visible = !value;
                }

                if (this.toolStripControlHostCheckBoxGrab != null)
                {
                    this.toolStripControlHostCheckBoxGrab.Checked = true;
                    this.toolStripControlHostCheckBoxGrab.Visible = !value;

                    if (this.pictureBoxMapImage != null)
                    {
                        this.pictureBoxMapImage.FixMap = false;
                    }
                }

                this.ContextMenuStripUpdate();
            }
        }
        #endregion properties

        #region constructor
        /// <summary>
        /// InitializeComponent must run first because initializeLocale and InitializeProperties
        /// both use the designer-created toolstrip items. InitializeProperties is virtual, so an
        /// override in a derived class runs before that class's own constructor body.
        /// </summary>
        public UserControlMapDeviceNavigator()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::UserControlMapDeviceNavigator");

            //
            // controls need to be initilaizecbefore constructors can do stuff, e.g. loadLocale
            //
            this.InitializeComponent();

            this.initializeLocale();

            //
            // 1. this control does all the work
            // 2. one reason we don't keep reference to parent is we don't know where to set it, e.g. device map inside device map panel which is inside stream panel
            //
            this.InitializeProperties();
        }
        #endregion constructor

        #region methods
        #region public
        /// <summary>
        /// Reloads the map list, opens the user's default map and reapplies the audio settings; any
        /// exception is logged and swallowed, so the control can be left partly set up.
        /// </summary>
        public virtual void LoadOptionSettings()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::LoadOptionSettings");

            try
            {
                this.pictureBoxMapImage.InitializeProperties(new MapProperties());

                if (this.toolStripControlHostComboBoxFileListMap != null)
                {
                    this.toolStripControlHostComboBoxFileListMap.LoadFileList();
                }

                this.mapIndex = -1; // so setMapIndex doesn't save the state of the previous map

                Int32 defaultMapIndex = CommonControls.Properties.Settings.Default.SettingMapIndex;    // the users default map

                // Clamps the saved index to the list; with five maps a stored 7 becomes 4, and
                // with an empty list it becomes -1, so no map is selected.
                if (defaultMapIndex >= this.toolStripControlHostComboBoxFileListMap.MapList.Count)
                {
                    defaultMapIndex = this.toolStripControlHostComboBoxFileListMap.MapList.Count - 1;
                }

                if (defaultMapIndex >= 0)
                {
                    // If the combo already shows the wanted index, setting it again would raise no
                    // SelectedIndexChanged, so setMapIndex is called directly; otherwise the
                    // combo's event reaches it through MapIndex.
                    if (this.toolStripControlHostComboBoxFileListMap.SelectedIndex == defaultMapIndex)
                    {
                        this.setMapIndex(defaultMapIndex);
                    }
                    else
                    {
                        this.toolStripControlHostComboBoxFileListMap.SelectedIndex = defaultMapIndex;
                    }
                }

                //
                // Audio
                //
                this.AudioLevel = DEFAULT_AUDIO_LEVEL + CommonControls.Properties.Settings.Default.SettingDefaultMapAudioLevelOffset;
                Color color = CommonControls.Properties.Settings.Default.SettingDefaultMapAudioColor;
                this.AudioColor            = Color.FromArgb(128, color.R, color.G, color.B);
                this.AudioColorTransparent = Color.FromArgb(  8, color.R, color.G, color.B);
                this.AudioBrush            = new SolidBrush(this.AudioColor);
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + "::LoadOptionSettings" + ": " + ex.ToString());
            }
        }

        /// <summary>
        /// Persists the view to two places: user settings get index, zoom and location only when a
        /// map is shown, and the matching MapList entry gets the same zoom and location before the
        /// whole list is saved.
        /// </summary>
        public void SaveMapSettings()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::SaveMapSettings");

            if (this.pictureBoxMapImage == null)
            {
                return;
            }

            if (this.mapIndex >= 0)
            {
                CommonControls.Properties.Settings.Default.SettingMapIndex = this.mapIndex;
                CommonControls.Properties.Settings.Default.SettingMapZoom = this.pictureBoxMapImage.ZoomLevel;
                CommonControls.Properties.Settings.Default.SettingMapLocation = this.pictureBoxMapImage.Location;
            }

            // Settings are saved even with no map selected, so other values already changed in
            // Settings.Default are still written.
            CommonControls.Properties.Settings.Default.Save();

            if (this.toolStripControlHostComboBoxFileListMap != null)
            {
                // The bounds check guards against a map list that shrank since mapIndex was set.
                if (this.mapIndex >= 0 && this.mapIndex < this.toolStripControlHostComboBoxFileListMap.MapList.Count)
                {
                    this.toolStripControlHostComboBoxFileListMap.MapList[this.mapIndex].ZoomLevel = base.ZoomLevel;
                    this.toolStripControlHostComboBoxFileListMap.MapList[this.mapIndex].Location = this.pictureBoxMapImage.Location;
                }
                this.applicationDataManager.SaveMaps(this.toolStripControlHostComboBoxFileListMap.MapList);
                this.applicationDataManager.Save();
            }
        }

        /// <summary>
        /// Also passes the native enabled state on to the map combo box, which the base
        /// implementation does not reach.
        /// </summary>
        public override void SetNativeEnabled(Boolean enabled)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::SetNativeEnabled");

            base.SetNativeEnabled(enabled);

            if (this.toolStripControlHostComboBoxFileListMap != null)
            {
                this.toolStripControlHostComboBoxFileListMap.SetNativeEnabled(enabled);
            }
        }
        #endregion public

        #region protected
        #region initialize
        //
        // NOTE features virtual methods
        protected virtual void InitializeProperties()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::InitializeProperties");

            readOnly = false;

            //
            // Audio
            //
            this.AudioLevel = DEFAULT_AUDIO_LEVEL + CommonControls.Properties.Settings.Default.SettingDefaultMapAudioLevelOffset;
            // Default audio colour until LoadOptionSettings replaces it with the user's colour;
            // same alpha scheme of 128 and 8.
            this.AudioColor = Color.FromArgb(  128, 0x41, 0x69, 0xE1);
            this.AudioColorTransparent = Color.FromArgb(  8, 0x41, 0x69, 0xE1);
            this.AudioBrush = new SolidBrush(this.AudioColor);

            //
            // Cursors
            //
            Bitmap bitmapCursor = new Bitmap(140, 25);
            Graphics graphicCursor = Graphics.FromImage(bitmapCursor);
            using (Font fontCursor = new Font(FontFamily.GenericSansSerif, 10))
            {
                graphicCursor.DrawString("{ } Switch On The Code", fontCursor, Brushes.Green, 0, 0);
            }
            bitmapCursor.Dispose();

            // Both cursors use hotspot (3, 3) inside their 16x16 images.
            this.cursorGrabOpen = CommonUtilities.CreateCursor(CommonControls.Properties.Resources.cursor_hand_16x16, 3, 3);
            this.cursorGrabClosed = CommonUtilities.CreateCursor(CommonControls.Properties.Resources.cursor_drag_hand_16x16, 3, 3);

            //
            // Mode
            //
            this.toolStripControlHostCheckBoxGrab.CheckBoxControl.Image = CommonControls.Properties.Resources.cursor_hand_16x16;
            this.toolStripControlHostCheckBoxGrab.CheckBoxControl.TextImageRelation = TextImageRelation.Overlay;
            this.toolStripControlHostCheckBoxGrab.Text = String.Empty;
            this.toolStripControlHostCheckBoxGrab.CheckBoxControl.UseVisualStyleBackColor = false;

            this.toolStripControlHostCheckBoxSelect.CheckBoxControl.Image = CommonControls.Properties.Resources.select_16x16;
            this.toolStripControlHostCheckBoxSelect.CheckBoxControl.TextImageRelation = TextImageRelation.Overlay;
            this.toolStripControlHostCheckBoxSelect.Text = String.Empty;
            this.toolStripControlHostCheckBoxSelect.CheckBoxControl.UseVisualStyleBackColor = false;

            this.toolStripControlHostCheckBoxMultiSelect.CheckBoxControl.Image = CommonControls.Properties.Resources.select_multi_16x16;
            this.toolStripControlHostCheckBoxMultiSelect.CheckBoxControl.TextImageRelation = TextImageRelation.Overlay;
            this.toolStripControlHostCheckBoxMultiSelect.Text = String.Empty;
            this.toolStripControlHostCheckBoxMultiSelect.CheckBoxControl.UseVisualStyleBackColor = false;
            // Multi-select is hidden, so in practice the user switches only between grab and
            // select.
            this.toolStripControlHostCheckBoxMultiSelect.Visible = false;

            this.toolStripControlHostCheckBoxList = new List<ToolStripControlHostCheckBox>();
            this.toolStripControlHostCheckBoxList.Add(this.toolStripControlHostCheckBoxGrab);
            this.toolStripControlHostCheckBoxList.Add(this.toolStripControlHostCheckBoxSelect);
            this.toolStripControlHostCheckBoxList.Add(this.toolStripControlHostCheckBoxMultiSelect);

            //
            // private
            //
            mapIndex = -1;

            //
            // protected
            //
            this.LocationDeviceMapPropertiesList = new List<LocationDeviceMapProperties>();

            //
            // event handlers
            //
            this.eventHandlerDeviceManagerPropertyChanged = new PropertyChangedEventHandler(this.deviceManager_PropertyChanged);
            this.eventHandlerDevicePropertyChanged = new EventHandler<DevicePropertyChangedEventArgs>(this.device_DevicePropertyChanged);
            this.eventHandlerMulticasterPropertyChanged = new PropertyChangedEventHandler(this.multicaster_PropertyChanged);

            //
            // toolStripControlsList
            //
            this.eventHandlerToolStripControlHostComboBoxFileListMapSelectedIndexChanged = new EventHandler(this.toolStripControlHostComboBoxFileListMap_SelectedIndexChanged);
            // Subscribed here rather than in InitializeComponent, so changing the selection while
            // the designer code runs does not reach setMapIndex before the fields above exist.
            this.toolStripControlHostComboBoxFileListMap.SelectedIndexChanged += this.eventHandlerToolStripControlHostComboBoxFileListMapSelectedIndexChanged;

            //
            // context menu strip
            //
            this.toolStripMenuItemAddDeviceLocationVisible = DEFAULT_ToolStripMenuItemAddDeviceLocationVisible;
            this.toolStripMenuItemAddDeviceLocation = new ToolStripMenuItem();
            this.toolStripMenuItemAddDeviceLocation.Name = "toolStripMenuItemAddDeviceLocation";
            // Menu texts come from the string resource manager; the add item ends in an ellipsis
            // because it opens a dialog.
            this.toolStripMenuItemAddDeviceLocation.Text = StringResourceManager.Instance.AddDeviceLocation + "...";
            this.toolStripMenuItemAddDeviceLocationClickEventHandler = new EventHandler(this.toolStripMenuItemAddDeviceLocation_Click);
            this.toolStripMenuItemAddDeviceLocation.Click += this.toolStripMenuItemAddDeviceLocationClickEventHandler;

            this.toolStripMenuItemDeleteDeviceLocationVisible = DEFAULT_ToolStripMenuItemDeleteDeviceLocationVisible;
            this.toolStripMenuItemDeleteDeviceLocation = new ToolStripMenuItem();
            this.toolStripMenuItemDeleteDeviceLocation.Name = "toolStripMenuItemDeleteDeviceLocation";
            this.toolStripMenuItemDeleteDeviceLocation.Text = StringResourceManager.Instance.Remove;
            this.toolStripMenuItemDeleteDeviceLocationClickEventHandler = new EventHandler(this.toolStripMenuItemDeleteDeviceLocation_Click);
            this.toolStripMenuItemDeleteDeviceLocation.Click += this.toolStripMenuItemDeleteDeviceLocationClickEventHandler;

            //
            // ToolTip
            //
            this.lastMouseLocation = new Point();
            this.mouseLeftButtonDown = false;
            if (this.components == null)
            {
                this.components = new Container();
            }
            this.toolTip = new ToolTip(this.components);
            this.toolTip.UseFading = true;
            this.toolTip.UseAnimation = false;
            this.toolTipText = String.Empty;
            this.toolTipTimer = new System.Windows.Forms.Timer(this.components);
            // The tooltip appears only after the mouse has rested over the map for 750 ms; each
            // move restarts the countdown.
            this.toolTipTimer.Interval = 750;
            this.toolTipTimer.Tick += new EventHandler(this.toolTipTimer_Tick);

            // Grab mode lets the picture box be dragged; any other mode fixes the map so clicks
            // select devices instead. The designer leaves grab unchecked, so the map starts fixed.
            if (this.toolStripControlHostCheckBoxGrab.Checked)
            {
                pictureBoxMapImage.FixMap = false;
            }
            else
            {
                pictureBoxMapImage.FixMap = true;
            }
        }
        #endregion initialize

        #region context menu management
        /// <summary>
        /// Opens the location picker at the right-clicked map coordinates, finds the chosen device
        /// in DeviceList and writes the new position, heading and elevation onto it and onto its
        /// cached drawing entry, then repaints.
        /// </summary>
        protected virtual void ChangeDeviceLocation()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::ChangeDeviceLocation");

            DialogLocationDevicePicker dialogLocationDevicePicker = this.CreateNewChildForm(typeof(DialogLocationDevicePicker)) as DialogLocationDevicePicker;
            dialogLocationDevicePicker.Latitude      = this.pictureBoxMapImage.MouseCoordinates.Latitude;
            dialogLocationDevicePicker.Longitude     = this.pictureBoxMapImage.MouseCoordinates.Longitude;
            dialogLocationDevicePicker.DeviceManager = this.DeviceManager;

            // Cancelling disposes the dialog and changes nothing.
            DialogResult result = dialogLocationDevicePicker.ShowDialog();
            if (result != System.Windows.Forms.DialogResult.OK)
            {
                dialogLocationDevicePicker.Dispose();
                dialogLocationDevicePicker = null;
                return;
            }

            // use the selected index or search the entire deviceList for the selectedDevice
            Int32 index = this.DeviceList.Count - 1;
            ILocationDevice selectedLocationDevice = null;
            if (dialogLocationDevicePicker.SelectedIndex >= 0 && dialogLocationDevicePicker.SelectedIndex < this.DeviceList.Count)
            {
                index = dialogLocationDevicePicker.SelectedIndex;
                selectedLocationDevice = this.DeviceList[index] as ILocationDevice;
            }

            // The device at the dialog's index is rechecked by name or IP, because the list may
            // have changed since the dialog was filled.
            if (selectedLocationDevice == null || (selectedLocationDevice.DeviceName != dialogLocationDevicePicker.SelectedDevice && selectedLocationDevice.RemoteIpAddress != dialogLocationDevicePicker.SelectedDevice))
            {
                // First scan runs forward from the starting index to the end; with 6 devices and a
                // start of 3 it checks 3, 4 and 5.
                while (index < this.DeviceList.Count)
                {
                    selectedLocationDevice = this.DeviceList[index] as ILocationDevice;
                    if (selectedLocationDevice == null)
                    {
                        index++;
                        continue;
                    }

                    if (selectedLocationDevice.DeviceName == dialogLocationDevicePicker.SelectedDevice || selectedLocationDevice.RemoteIpAddress == dialogLocationDevicePicker.SelectedDevice)
                    {
                        break;
                    }

                    index++;
                }
                if (selectedLocationDevice == null || (selectedLocationDevice.DeviceName != dialogLocationDevicePicker.SelectedDevice && selectedLocationDevice.RemoteIpAddress != dialogLocationDevicePicker.SelectedDevice))
                {
                    // Second scan wraps to the start and covers the whole list, so with the
                    // example above it checks 0 to 5.
                    index = 0;
                    while (index < this.DeviceList.Count)
                    {
                        selectedLocationDevice = this.DeviceList[index] as ILocationDevice;
                        if (selectedLocationDevice == null)
                        {
                            index++;
                            continue;
                        }

                        if (selectedLocationDevice.DeviceName == dialogLocationDevicePicker.SelectedDevice || selectedLocationDevice.RemoteIpAddress == dialogLocationDevicePicker.SelectedDevice)
                        {
                            break;
                        }

                        index++;
                    }
                }
                // Rejects the case where neither scan found a matching location device.
                if (selectedLocationDevice == null || (selectedLocationDevice.DeviceName != dialogLocationDevicePicker.SelectedDevice && selectedLocationDevice.RemoteIpAddress != dialogLocationDevicePicker.SelectedDevice))
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::ChangeDeviceLocation" + ": can't find device");
                    dialogLocationDevicePicker.Dispose();
                    dialogLocationDevicePicker = null;
                    return;
                }
            }

            // The device is updated before its cached entry, because the cached location is built
            // from the device's own values.
            selectedLocationDevice.Latitude  = dialogLocationDevicePicker.Latitude;
            selectedLocationDevice.Longitude = dialogLocationDevicePicker.Longitude;
            selectedLocationDevice.Heading = dialogLocationDevicePicker.Heading;
            // Relies on the cache sharing indexes with DeviceList; the entry at a found index is
            // non-null because only ILocationDevice instances can match.
            this.LocationDeviceMapPropertiesList[index].Location = new SpatialCoordinatesDataType(selectedLocationDevice.Latitude, selectedLocationDevice.Longitude, selectedLocationDevice.Heading);
            selectedLocationDevice.Elevation = dialogLocationDevicePicker.Elevation;

            dialogLocationDevicePicker.Dispose();
            dialogLocationDevicePicker = null;

            this.pictureBoxMapImage.Invalidate();
        }

        /// <summary>
        /// Lets the base build its items, then appends the device-location items according to their
        /// visibility flags.
        /// </summary>
        protected override void ContextMenuStripUpdate()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::contextMenuStripMapUpdate");

            base.ContextMenuStripUpdate();

            if (this.ToolStripMenuItemAddDeviceLocationVisible)
            {
                this.ContextMenuStrip.Items.Add(this.toolStripMenuItemAddDeviceLocation);
            }

            if (this.ToolStripMenuItemDeleteDeviceLocationVisible)
            {
                this.ContextMenuStrip.Items.Add(this.toolStripMenuItemDeleteDeviceLocation);
            }
        }
        #endregion context menu management

        #region draw devices
        /// <summary>
        /// Called from the picture box's Paint handler with that control's Graphics, so devices are
        /// drawn on top of the map image in picture-box coordinates.
        /// </summary>
        protected virtual void DrawDevices(Graphics graphics)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::DrawDevices");

            // Without a device manager the map is painted without devices.
            if (this.DeviceList == null)
            {
                return;
            }

            // Draws in list order, so a later device overlaps an earlier one at the same spot.
            for (Int32 index = 0; index < this.DeviceList.Count; index++)
            {
                DrawDevice(graphics, index);
            }
        }

        /// <summary>
        /// Converts the device's latitude and longitude to a picture-box point, skips it when it
        /// lies outside the visible panel, draws selection brackets when needed and then draws the
        /// icon centred on that point.
        /// </summary>
        protected virtual void DrawDevice(Graphics graphics, Int32 index)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::DrawDevice");

            // The cached properties list holds one entry per device, null for devices that are
            // not ILocationDevice. Indexes beyond it are skipped.
            if (index >= this.LocationDeviceMapPropertiesList.Count)
            {
                return;
            }

            LocationDeviceMapProperties locationDeviceMapProperties = this.LocationDeviceMapPropertiesList[index];
            if (locationDeviceMapProperties == null)
            {
                return;
            }

            Point point = this.pictureBoxMapImage.CoordinateToPoint(locationDeviceMapProperties.Location.Latitude, locationDeviceMapProperties.Location.Longitude);
            // Adding the picture box's own offset turns the point into panel coordinates, which is
            // what the visibility test compares with the panel's client size.
            Int32 locationX = (point.X + this.pictureBoxMapImage.Location.X);
            Int32 locationY = (point.Y + this.pictureBoxMapImage.Location.Y);

            Int32 selectionRadius   = (Int32)(locationDeviceMapProperties.SelectionRadius   * this.pictureBoxMapImage.ZoomFactor);
            Int32 selectionDiameter = (Int32)(locationDeviceMapProperties.SelectionDiameter * this.pictureBoxMapImage.ZoomFactor);

            // A margin of one selection radius keeps a device whose centre is just off screen, but
            // whose icon still shows, from being culled; with radius 10 a device at x = -8 is
            // still drawn.
            if (locationX <= -selectionRadius
            ||  locationX > (this.PanelMain.ClientSize.Width + selectionRadius)
            ||  locationY <= -selectionRadius
            ||  locationY > (this.PanelMain.ClientSize.Height + selectionRadius)
            )
            {
                return;
            }

            // The icon scales with zoom; a 32x32 image at zoom 0.5 is drawn at 16x16.
            Single deviceWidth  = (Single)(locationDeviceMapProperties.Image.Width  * this.pictureBoxMapImage.ZoomFactor);
            Single deviceHeight = (Single)(locationDeviceMapProperties.Image.Height * this.pictureBoxMapImage.ZoomFactor);
            Size size = new Size((int)Math.Round(deviceWidth), (int)Math.Round(deviceHeight));

            // Moves the point from the icon's centre to its top-left; for width 16 the shift is
            // (16 + 1) / 2 = 8.5, truncated to 8 pixels.
            point.Offset(-(Int32)((deviceWidth + 1) / 2), -(Int32)((deviceHeight + 1) / 2));

            if (this.DeviceManager != null)
            {
                // In broadcast mode every device gets green brackets when the multicaster address
                // begins with "255.255"; in unicast only the manager's selected index gets yellow
                // brackets; multicast draws none.
                if (this.RoutingScheme == RoutingSchemeType.Broadcast)
                {
                    if (this.Multicaster.RemoteIpAddress.StartsWith("255.255"))
                    {
                        DrawBrackets(graphics, point, size, DEFAULT_COLOR_SELECTED_GROUP);
                    }
                }
                else if (this.RoutingScheme == RoutingSchemeType.Unicast 
                     &&  this.DeviceManager.SelectedDeviceIndex == index)
                {
                    DrawBrackets(graphics, point, size, DEFAULT_COLOR_SELECTED_DEVICE);
                }
            }

            // draw icon
            graphics.DrawImage(locationDeviceMapProperties.Image, point.X, point.Y, deviceWidth, deviceHeight);
        }

        /// <summary>
        /// Draws four L-shaped corner marks just outside the icon rectangle, each a three-point
        /// polyline with 8-pixel arms set off from the icon by the pen width.
        /// </summary>
        protected void DrawBrackets(Graphics graphics, Point point, Size size, Color color)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::DrawBrackets");

            using (Pen pen = new Pen(color, 4))
            {
                Int32 dSize = 8;
                Int32 width = (Int32)Math.Round(pen.Width);
                Point[] pointArray = new Point[3];
                // Top-left mark; for point (10, 10) with pen width 4 it runs (6, 18) to (6, 6) to
                // (18, 6).
                pointArray[0] = new Point(point.X - width, point.Y + dSize); 
                pointArray[1] =  new Point(point.X - width, point.Y - width); 
                pointArray[2] = new Point(point.X + dSize, point.Y - width); 
                graphics.DrawLines(pen, pointArray);

                // Bottom-left mark; the vertical arm runs down from Height - 8 to Height + 4 below
                // the top edge, then turns right.
                pointArray[0] = new Point(point.X - width, point.Y + size.Height - dSize); 
                pointArray[1] =  new Point(point.X - width, point.Y + size.Height + width); 
                pointArray[2] = new Point(point.X + dSize, point.Y + size.Height + width); 
                graphics.DrawLines(pen, pointArray);

                // Top-right mark, mirrored by starting at Width + 4 and turning left to Width - 8.
                pointArray[0] = new Point(point.X + size.Width + width, point.Y + dSize); 
                pointArray[1] =  new Point(point.X + size.Width + width, point.Y - width); 
                pointArray[2] = new Point(point.X + size.Width - dSize, point.Y - width); 
                graphics.DrawLines(pen, pointArray);

                // Bottom-right mark, combining the right-side x values with the bottom-side y
                // values.
                pointArray[0] = new Point(point.X + size.Width + width, point.Y + size.Height - dSize); 
                pointArray[1] =  new Point(point.X + size.Width + width, point.Y + size.Height + width); 
                pointArray[2] = new Point(point.X + size.Width - dSize, point.Y + size.Height + width); 
                graphics.DrawLines(pen, pointArray);
            }
        }
        #endregion draw devices

        #region management
        /// <summary>
        /// Appends one cached drawing entry for the device; a null device is logged and nothing is
        /// added, which would leave the cache one slot short of DeviceList.
        /// </summary>
        protected virtual void AddLocationDeviceMapProperty(ILocationDevice device)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::AddLocationDeviceMapProperty");

            if (device == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::AddLocationDeviceMapProperty");
                return;
            }

            this.LocationDeviceMapPropertiesList.Add(new LocationDeviceMapProperties(device));
        }

        /// <summary>
        /// The selected device only changes which brackets are drawn, so a repaint is enough.
        /// </summary>
        protected virtual void HandleSelectedDeviceChanged()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::HandleSelectedDeviceChanged");

            this.pictureBoxMapImage.Invalidate();
        }

        /// <summary>
        /// Routes manager property names by exact string; "State" and any unlisted name cause no
        /// work.
        /// </summary>
        protected virtual void HandleDeviceManagerPropertyChanged(String propertyName)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::HandleDeviceManagerPropertyChanged");

            if (propertyName == "DeviceList")
            {
                HandleDeviceListChanged();
            }
            else if (propertyName == "SelectedDevice")
            {
                HandleSelectedDeviceChanged();
            }
            else if (propertyName == "State")
            {
                return;
            }
            else if (propertyName == "RoutingScheme")
            {
                this.HandleRoutingSchemeChanged();
            }
        }

        /// <summary>
        /// Rebuilds the cache from scratch with one slot per device, null for devices without a
        /// location, so that cache index i always describes DeviceList[i].
        /// </summary>
        protected virtual void HandleDeviceListChanged()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::HandleDeviceListChanged");

            this.LocationDeviceMapPropertiesList.Clear();
            if (this.DeviceList != null)
            {
                foreach (ICommunicationsDevice device in this.DeviceList)
                {
                    if (device is ILocationDevice)
                    {
                        AddLocationDeviceMapProperty(device as ILocationDevice);
                    }
                    else
                    {
                        this.LocationDeviceMapPropertiesList.Add(null);
                    }
                }
            }

            this.pictureBoxMapImage.Invalidate();
        }

        /// <summary>
        /// Repaints only once the picture box has a window, since this can be called while the
        /// manager is set up before the control is shown.
        /// </summary>
        protected virtual void HandleRoutingSchemeChanged()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::HandleRoutingSchemeChanged");

            if (this.pictureBoxMapImage != null && this.pictureBoxMapImage.Created)
            {
                this.pictureBoxMapImage.Invalidate();
            }
        }

        /// <summary>
        /// Refreshes the cached drawing entry of the device named by the event when its data
        /// differs from the device, or whenever the property is "PowerState"; exceptions are
        /// logged, not rethrown.
        /// </summary>
        protected virtual void HandleDevicePropertyChanged(DevicePropertyChangedEventArgs e)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::HandleDevicePropertyChanged");

            try
            {
                // With null event args the name stays empty and the index stays -1.
                String propertyName = String.Empty;
                Int32 index = -1;
                if (e != null)
                {
                    propertyName = e.PropertyName;
                    index = e.DeviceIndex;
                }

                //
                // verify device index
                //
                if (this.DeviceManager == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::HandleDevicePropertyChanged" + ": DeviceManager == null");
                    return;
                }

                // An index at or past the manager's count is ignored; the event may refer to a
                // device the list no longer holds.
                if (index >= this.DeviceManager.DeviceCount)
                {
                    return;
                }

                if (this.DeviceList == null)
                {
                    return;
                }

                ILocationDevice device = this.DeviceList[index] as ILocationDevice;
                if (device == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::HandleDevicePropertyChanged" + ": device == null");
                    return;
                }

                // If the cache is out of step with DeviceList, the event is skipped instead of
                // updating the wrong slot; the next list rebuild realigns them.
                if ((this.LocationDeviceMapPropertiesList == null) || (this.LocationDeviceMapPropertiesList.Count != this.DeviceList.Count))
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::HandleDevicePropertyChanged" + ": LocationDeviceMapPropertiesList == null || LocationDeviceMapPropertiesList.Count != this.DeviceList.Count");
                    return;
                }

                // Finds the device's position by equality instead of trusting the event index,
                // then updates the cache slot at that position.
                Int32 deviceIndex = 0;
                while (deviceIndex < this.DeviceList.Count)
                {
                    if (!device.Equals(this.DeviceList[deviceIndex]))
                    {
                        ++deviceIndex;
                        continue;
                    }

                    // An entry that already matches the device is left alone unless the power
                    // state changed, which it always reloads.
                    if (this.LocationDeviceMapPropertiesList[deviceIndex].Equals(device) && propertyName != "PowerState")
                    {
                        return;
                    }

                    this.LocationDeviceMapPropertiesList[deviceIndex].InitializeProperties(device);
                    if (this.pictureBoxMapImage != null && this.pictureBoxMapImage.Created)
                    {
                        this.pictureBoxMapImage.Invalidate();
                    }

                    return;
                }
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + "::HandleDevicePropertyChanged" + ": " + ex.ToString());
            }
        }

        /// <summary>
        /// Multicaster changes only affect broadcast and multicast drawing, so unicast mode or no
        /// manager skips the repaint.
        /// </summary>
        protected virtual void HandleMulticasterPropertyChanged(String propertyName)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::HandleMulticasterPropertyChanged");

            if (this.DeviceManager == null || this.RoutingScheme == RoutingSchemeType.Unicast)
            {
                return;
            }

            if (this.pictureBoxMapImage != null && this.pictureBoxMapImage.Created)
            {
                this.pictureBoxMapImage.Invalidate();
            }
        }

        /// <summary>
        /// Adds the stored manager delegates and, for a routing manager, the multicaster delegate
        /// too. The multicaster is read through the deviceManager field, so the field must already
        /// hold the new manager, as setDeviceManager ensures.
        /// </summary>
        protected virtual void SubscribeDeviceManagerEvents(IDeviceManager value)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::SubscribeDeviceManagerEvents");

            if (value != null)
            {
                value.PropertyChanged += this.eventHandlerDeviceManagerPropertyChanged;
                value.DevicePropertyChanged += this.eventHandlerDevicePropertyChanged;

                IRoutingSchemeManager routingSchemeManager = value as IRoutingSchemeManager;
                if (value is IRoutingSchemeManager)
                {
                    this.SubscribeMulticasterEvents(((IRoutingSchemeManager)this.deviceManager).Multicaster);
                }
            }
        }

        /// <summary>
        /// Removes the same delegate instances that were added; like the subscribe path, it reaches
        /// the multicaster through the deviceManager field, so it has to run before that field is
        /// replaced.
        /// </summary>
        protected virtual void UnsubscribeDeviceManagerEvents(IDeviceManager value)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::UnsubscribeDeviceManagerEvents");

            if (value != null)
            {
                value.PropertyChanged -= this.eventHandlerDeviceManagerPropertyChanged;
                value.DevicePropertyChanged -= this.eventHandlerDevicePropertyChanged;

                if (value is IRoutingSchemeManager)
                {
                    this.UnsubscribeMulticasterEvents(((IRoutingSchemeManager)this.deviceManager).Multicaster);
                }
            }
        }

        /// <summary>
        /// Null multicasters are ignored, so managers without one need no special handling.
        /// </summary>
        protected virtual void SubscribeMulticasterEvents(IMulticastStreamDevice value)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::SubscribeMulticasterEvents");

            if (value != null)
            {
                value.PropertyChanged += this.eventHandlerMulticasterPropertyChanged;
            }
        }

        protected virtual void UnsubscribeMulticasterEvents(IMulticastStreamDevice value)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::UnsubscribeMulticasterEvents");

            if (value != null)
            {
                value.PropertyChanged -= this.eventHandlerMulticasterPropertyChanged;
            }
        }
        #endregion management

        #region event handlers
        /// <summary>
        /// The On... methods below raise their public events with this control as sender, doing
        /// nothing when no handler is attached.
        /// </summary>
        protected virtual void OnChangeMulticastGroupSubscription(EventArgs e)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::OnChangeMulticastGroupSubscription");

            if (this.ChangeMulticastGroupSubscription != null)
            {
                ChangeMulticastGroupSubscription(this, e);
            }
        }

        protected virtual void OnSelectedDeviceConfigure(EventArgs e)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::OnSelectedDeviceConfigure");

            if (this.SelectedDeviceConfigure != null)
            {
                SelectedDeviceConfigure(this, e);
            }
        }

        protected virtual void OnManageDeviceList(EventArgs e)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::OnManageDeviceList");

            if (this.ManageDeviceList != null)
            {
                ManageDeviceList(this, e);
            }
        }

        protected void OnSelectedDeviceConnectToggle(EventArgs e)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::OnSelectedDeviceConnectToggle");

            if (this.SelectedDeviceConnectToggle != null)
            {
                SelectedDeviceConnectToggle(this, e);
            }
        }
        #endregion event handlers

        #region rules
        /// <summary>
        /// Keeps the toolstrip above the picture box after each layout pass, since both share
        /// PanelMain and the picture box may otherwise cover it.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs e)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::OnLayout");

            base.OnLayout(e);

            if (this.ToolStripMap != null)
            {
                this.ToolStripMap.BringToFront();
            }
        }

        /// <summary>
        /// Each mode button is made square once sizes are final; a button 25 pixels high becomes 25
        /// wide.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::OnLoad");

            base.OnLoad(e);

            foreach (ToolStripControlHostCheckBox toolstripControlHostCheckbox in toolStripControlHostCheckBoxList)
            {
                toolstripControlHostCheckbox.Width = toolstripControlHostCheckbox.Height;
            }
        }
        #endregion rules
        #endregion protected

        #region private
        #region initialize
        /// <summary>
        /// Sets the combo box prompt from the localized "StringSelectMap" resource.
        /// </summary>
        void initializeLocale()
        {
            this.toolStripControlHostComboBoxFileListMap.SelectedItem = StringResourceManager.GetString("StringSelectMap");
        }
        #endregion initialize

        #region management
        /// <summary>
        /// Saves zoom and picture-box location into the outgoing map entry, records the new index
        /// and then loads the new map's properties. An index outside MapList passes null to the
        /// base initializer.
        /// </summary>
        void setMapIndex(Int32 value)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::setMapIndex");

            //
            // save the state of the current map
            //
            if (this.mapIndex >= 0 && this.mapIndex < this.toolStripControlHostComboBoxFileListMap.MapList.Count)
            {
                // Zoom is read from the base class and location from the picture box, the same
                // values SaveMapSettings stores.
                this.toolStripControlHostComboBoxFileListMap.MapList[this.mapIndex].ZoomLevel = base.ZoomLevel;
                this.toolStripControlHostComboBoxFileListMap.MapList[this.mapIndex].Location = this.pictureBoxMapImage.Location;
            }

            this.mapIndex = value;

            //
            // setup the map with the new index
            //
            MapProperties mapProperties = null;
            if (this.mapIndex >= 0 && this.mapIndex < this.toolStripControlHostComboBoxFileListMap.MapList.Count)
            {
                mapProperties = this.toolStripControlHostComboBoxFileListMap.MapList[this.mapIndex];
            }
            this.InitializeProperties(mapProperties);
            if (mapProperties != null)
            {
                // The saved offset is applied after InitializeProperties, so it wins over any
                // position set while the map loads.
                this.pictureBoxMapImage.Location = mapProperties.Location;
            }
        }

        /// <summary>
        /// Order matters: unsubscribe while the field still holds the old manager, swap it,
        /// subscribe the new one, then rebuild the cache so drawing matches the new DeviceList at
        /// once.
        /// </summary>
        void setDeviceManager(IDeviceManager value)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::setDeviceManager");

            this.UnsubscribeDeviceManagerEvents(this.deviceManager);
            this.deviceManager = value;
            this.SubscribeDeviceManagerEvents(this.deviceManager);
            this.HandleDeviceListChanged();
        }
        #endregion management

        #region dispose
        /// <summary>
        /// Called at the end of Dispose; drops manager subscriptions so the manager no longer holds
        /// this control, and releases both custom cursors.
        /// </summary>
        void dispose()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::dispose");

            this.UnsubscribeDeviceManagerEvents(this.deviceManager);

            if (this.cursorGrabOpen != null)
            {
                this.cursorGrabOpen.Dispose();
                this.cursorGrabOpen = null;
            }

            if (this.cursorGrabClosed != null)
            {
                this.cursorGrabClosed.Dispose();
                this.cursorGrabClosed = null;
            }
        }
        #endregion dispose

        #region priority
        /// <summary>
        /// Returns the first cache index whose square hit box contains the mouse, or -1. The box is
        /// centred on the device, is one selection diameter wide and scales with zoom.
        /// </summary>
        Int32 getDeviceIndexUnderMouse()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::getDeviceIndexUnderMouse");

            for (Int32 index = 0; index < this.LocationDeviceMapPropertiesList.Count; index++)
            {
                LocationDeviceMapProperties locationDeviceMapProperties = this.LocationDeviceMapPropertiesList[index];
                if (locationDeviceMapProperties == null)
                {
                    continue;
                }

                // Unlike DrawDevice, no panel offset is added, because the mouse position is also
                // in picture-box coordinates.
                Point point = this.pictureBoxMapImage.CoordinateToPoint(locationDeviceMapProperties.Location.Latitude, locationDeviceMapProperties.Location.Longitude);
                Int32 selectionRadius   = (Int32)(locationDeviceMapProperties.SelectionRadius   * this.pictureBoxMapImage.ZoomFactor);
                Int32 selectionDiameter = (Int32)(locationDeviceMapProperties.SelectionDiameter * this.pictureBoxMapImage.ZoomFactor);

                // Radius 10 and diameter 20 at zoom 1.5 become 15 and 30; a device at (100, 100)
                // is hit for mouse x and y from 85 to 115.
                point.Offset(-selectionRadius, -selectionRadius);
                if (this.pictureBoxMapImage.MouseLocation.X >= point.X &&
                    this.pictureBoxMapImage.MouseLocation.X <= point.X + selectionDiameter &&
                    this.pictureBoxMapImage.MouseLocation.Y >= point.Y &&
                    this.pictureBoxMapImage.MouseLocation.Y <= point.Y + selectionDiameter)
                {
                    return index;
                }
            }

            return -1;
        }
        #endregion priority

        #region tool_tip
        /// <summary>
        /// Shows the tooltip 32 pixels below the cursor, relative to the parent control when there
        /// is one so it is not clipped to this control.
        /// </summary>
        void showToolTip()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::showToolTip");

            Control control = this;
            if (this.Parent != null)
            {
                control = this.Parent;
            }

            Point location = Cursor.Position;
            Point point = control.PointToClient(location);
            point.Offset(0, DEFAULT_TOOLTIP_OFFSET_Y);

            this.toolTip.Show(toolTipText, control, point);
            this.toolTipVisible = true;
        }

        /// <summary>
        /// Stopping the timer here is what lets the mouse handlers restart the full 750 ms
        /// countdown with Start.
        /// </summary>
        void hideToolTip()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::hideToolTip");

            this.toolTip.Hide(this.Parent);
            this.toolTipVisible = false;
            toolTipTimer.Stop();
        }

        /// <summary>
        /// Re-shows the tooltip only when it is already visible, so new text replaces the old one
        /// in place.
        /// </summary>
        void setToolTipText(String value)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::setToolTipText");

            if (toolTipText == value)
            {
                return;
            }

            toolTipText = value;
            if (this.toolTipVisible)
            {
                this.showToolTip();
            }
        }
        #endregion tool_tip
        #endregion private

        #region event handlers
        //
        // NOTE this class is a map and also a device manager so sign up for property changed events
        void deviceManager_PropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::deviceManager_PropertyChanged");

            if (this.InvokeRequired)
            {
                try
                {
                    this.BeginInvoke(
                        this.eventHandlerDeviceManagerPropertyChanged,
                        new Object[] { sender, e }
                    );
                }
                catch (Exception ex)
                {
                    // BeginInvoke can fail, for instance before the window handle exists; the
                    // event is then logged and lost.
                    String deviceEmpty = ": BeginInvoke Exception: " + ex.ToString();
                    Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + "::deviceManager_PropertyChanged" + deviceEmpty);
                }
            }
            else
            {
                String propertyName = String.Empty;
                if (e != null)
                {
                    propertyName = e.PropertyName;
                }

                HandleDeviceManagerPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// Same marshalling as the manager handler; the device event is handled only on the UI
        /// thread.
        /// </summary>
        void device_DevicePropertyChanged(Object sender, DevicePropertyChangedEventArgs e)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::device_DevicePropertyChanged");

            if (this.InvokeRequired)
            {
                try
                {
                    this.BeginInvoke(
                        this.eventHandlerDevicePropertyChanged,
                        new Object[] { sender, e }
                    );
                }
                catch (Exception ex)
                {
                    String deviceEmpty = ": BeginInvoke Exception: " + ex.ToString();
                    Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + "::device_DevicePropertyChanged" + deviceEmpty);
                }
            }
            else
            {
                HandleDevicePropertyChanged(e);
            }
        }

        /// <summary>
        /// Same marshalling again, for multicaster property changes.
        /// </summary>
        void multicaster_PropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::multicaster_PropertyChanged");

            if (this.InvokeRequired)
            {
                try
                {
                    this.BeginInvoke(
                        this.eventHandlerMulticasterPropertyChanged,
                        new Object[] { sender, e }
                    );
                }
                catch (Exception ex)
                {
                    String deviceEmpty = ": BeginInvoke Exception: " + ex.ToString();
                    Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + "::multicaster_PropertyChanged" + deviceEmpty);
                }
            }
            else
            {
                String propertyName = String.Empty;
                if (e != null)
                {
                    propertyName = e.PropertyName;
                }

                HandleMulticasterPropertyChanged(propertyName);
            }
        }

        //
        // toolStrip events
        //
        void toolStripControlHostComboBoxFileListMap_SelectedIndexChanged(Object sender, EventArgs e)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::toolStripControlHostComboBoxFileListMap_SelectedIndexChanged");

            this.MapIndex = this.toolStripControlHostComboBoxFileListMap.SelectedIndex;
        }

        /// <summary>
        /// A change to the map list reloads everything, including the default map from settings.
        /// </summary>
        void toolStripControlHostComboBoxFileListMap_MapListModified(Object sender, EventArgs e)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::toolStripControlHostComboBoxFileListMap_MapListModified");

            this.LoadOptionSettings();
        }

        void toolStripControlHostComboBoxFileListMap_DropDownClosed(Object sender, EventArgs e)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::toolStripControlHostComboBoxFileListMap_DropDownClosed");

            // NOTE when dropdown closes take focus away so mouse wheel will zoom the map
            this.PanelMain.Focus();
        }

        //
        // pictureBoxMapImage events
        //
        void pictureBoxMapImage_Paint(Object sender, PaintEventArgs e)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::pictureBoxMapImage_Paint");

            this.DrawDevices(e.Graphics);
        }

        /// <summary>
        /// Grab mode only swaps to the closed-hand cursor; select mode hit-tests the click and
        /// either selects one device (unicast) or switches the routing scheme and endpoint groups
        /// to match that device.
        /// </summary>
        void pictureBoxMapImage_MouseDown(Object sender, MouseEventArgs e)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::pictureBoxMapImage_MouseDown");

            if (e.Button != MouseButtons.Left && e.Button != MouseButtons.Right)
            {
                return;
            }

            if (this.DeviceManager == null)
            {
                return;
            }

            if (this.toolStripControlHostCheckBoxGrab.Checked)
            {
                pictureBoxMapImage.Cursor = this.cursorGrabClosed;
            }
            else if (this.toolStripControlHostCheckBoxMultiSelect.Checked)
            {
                // NOTE not sure if we want to support multi-select mode
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::pictureBoxMapImage_MouseDown" + ": Multi-select mode not supported.");
            }
            else if (this.toolStripControlHostCheckBoxSelect.Checked)
            {
                // A click on empty map returns -1 and is logged before returning.
                Int32 index = getDeviceIndexUnderMouse();
                if (index < 0 || index >= this.DeviceList.Count)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + "::pictureBoxMapImage_MouseDown" + ": device index out of range: " + index.ToString());
                    return;
                }

                // In unicast the click just moves the manager's selection.
                if (this.RoutingScheme == RoutingSchemeType.Unicast)
                {
                    this.DeviceManager.SelectedDeviceIndex = index;
                    return;
                }

                System.Collections.ObjectModel.ReadOnlyCollection<Int32> deviceGroups = this.RoutingSchemeManager.GetDeviceGroups(index);
                // A device in no group switches to broadcast and becomes the selected device.
                if (deviceGroups.Count <= 0)
                {
                    this.RoutingScheme = RoutingSchemeType.Broadcast;
                    this.DeviceManager.SelectedDeviceIndex = index;
                }
                else
                {
                    // A device in one or more groups switches broadcast to multicast and then
                    // enables only its groups' endpoints.
                    if (this.RoutingScheme == RoutingSchemeType.Broadcast)
                    {
                        this.RoutingScheme = RoutingSchemeType.Multicast;
                    }

                    String groups = String.Empty;
                    // Every endpoint is set, not just the device's own; with 3 endpoints and
                    // groups {0, 2}, endpoints 0 and 2 are enabled and 1 is disabled, and the
                    // traced list reads like "A, C, ".
                    for (Int32 i = 0; i < this.RoutingSchemeManager.EndPointCount; i++)
                    {
                        Boolean state = deviceGroups.Contains(i);
                        if (state)
                        {
                            groups += this.RoutingSchemeManager.GetEndPointGroupName(i) + ", ";
                        }
                        this.RoutingSchemeManager.SetEndPointEnableState(i, state);
                    }

                    Debugging.TRACE_EVENT(TraceEventType.Critical, 8, className + "::pictureBoxMapImage_MouseDown" + ": DeviceGroups: " + groups);
                }
            }
        }

        /// <summary>
        /// Shows the open hand on entry only in grab mode, so other modes keep the default arrow.
        /// </summary>
        void pictureBoxMapImage_MouseEnter(Object sender, EventArgs e)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::pictureBoxMapImage_MouseEnter");

            if (this.toolStripControlHostCheckBoxGrab.Checked)
            {
                pictureBoxMapImage.Cursor = this.cursorGrabOpen;
            }
        }

        /// <summary>
        /// Clears the button flag, hides the tooltip and restores the default cursor when the mouse
        /// leaves.
        /// </summary>
        void pictureBoxMapImage_MouseLeave(Object sender, EventArgs e)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::pictureBoxMapImage_MouseLeave");

            base.OnMouseLeave(e);
            this.mouseLeftButtonDown = false;
            this.hideToolTip();
            // NOTE this gets rid of the panning grip
            pictureBoxMapImage.Cursor = Cursors.Default;
        }

        void pictureBoxMapImage_MouseMove(Object sender, MouseEventArgs e)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::pictureBoxMapImage_MouseMove");

            // Some systems send MouseMove without real movement; ignoring those keeps the tooltip
            // from flickering.
            if (e.X == this.lastMouseLocation.X && e.Y == this.lastMouseLocation.Y)
            {
                return;
            }

            this.lastMouseLocation.X = e.X;
            this.lastMouseLocation.Y = e.Y;
            // Any real move hides the tooltip and, unless the left button is flagged down,
            // restarts the 750 ms countdown.
            this.hideToolTip();
            if (!this.mouseLeftButtonDown)
            {
                this.toolTipTimer.Start();
            }
        }

        /// <summary>
        /// Ending a press restarts the tooltip countdown and returns the grab cursor to the open
        /// hand.
        /// </summary>
        void pictureBoxMapImage_MouseUp(Object sender, MouseEventArgs e)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::pictureBoxMapImage_MouseUp");

            base.OnMouseUp(e);
            this.mouseLeftButtonDown = false;
            this.hideToolTip();
            this.toolTipTimer.Start();
            if (this.toolStripControlHostCheckBoxGrab.Checked)
            {
                pictureBoxMapImage.Cursor = this.cursorGrabOpen;
            }
        }

        //
        // tool menu item event handlers
        //
        void toolStripMenuItemAddDeviceLocation_Click(Object sender, EventArgs e)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::toolStripMenuItemAddDeviceLocation_Click");
            ChangeDeviceLocation();
        }

        void toolStripMenuItemDeleteDeviceLocation_Click(Object sender, EventArgs e)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::toolStripMenuItemDeleteDeviceLocation_Click");
        }

        void toolStripControlHostCheckBoxSelect_CheckedChanged(Object sender, EventArgs e)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::toolStripControlHostCheckBoxSelect_CheckedChanged");

            if (sender == this.toolStripControlHostCheckBoxGrab)
            {
            }
            else if (sender == this.toolStripControlHostCheckBoxSelect)
            {
            }
            else if (sender == this.toolStripControlHostCheckBoxMultiSelect)
            {
            }
        }

        /// <summary>
        /// Makes the mode buttons act like radio buttons; AutoCheck is off, so clicks do not toggle
        /// them on their own. Clicking the checked button does nothing, which keeps one mode always
        /// selected.
        /// </summary>
        void toolStripControlHostCheckBox_Click(Object sender, EventArgs e)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::toolStripControlHostCheckBox_Click");

            ToolStripControlHostCheckBox toolStripCheckBox = sender as ToolStripControlHostCheckBox;
            if (toolStripCheckBox == null || toolStripCheckBox.Checked)
            {
                return;
            }

            foreach (ToolStripControlHostCheckBox toolStripControlHostCheckBox in this.toolStripControlHostCheckBoxList)
            {
                if (toolStripControlHostCheckBox == toolStripCheckBox)
                {
                    continue;
                }
                toolStripControlHostCheckBox.Checked = false;
            }

            toolStripCheckBox.Checked = true;

            // Grab unfixes the map for panning; select and multi-select fix it so clicks reach
            // device selection.
            if (this.toolStripControlHostCheckBoxGrab.Checked)
            {
                pictureBoxMapImage.FixMap = false;
            }
            else
            {
                pictureBoxMapImage.FixMap = true;
            }
        }

        /// <summary>
        /// One-shot timer: stopped at once, then shows the device under the mouse, if any. The
        /// title is the device name, falling back to the remote IP for network devices with no
        /// name, and the body is the device's ToString text.
        /// </summary>
        void toolTipTimer_Tick(System.Object sender, EventArgs e)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::toolTipTimer_Tick");

            this.toolTipTimer.Stop();

            Int32 deviceIndex = getDeviceIndexUnderMouse();
            if (deviceIndex >= 0 && deviceIndex < this.DeviceList.Count)
            {
                String deviceName = this.DeviceList[deviceIndex].DeviceName;
                if (String.IsNullOrEmpty(deviceName) && this.DeviceList[deviceIndex] is INetworkDevice)
                {
                    deviceName = (this.DeviceList[deviceIndex] as INetworkDevice).RemoteIpAddress;
                }
                this.toolTip.ToolTipTitle = deviceName;
                toolTipText = this.DeviceList[deviceIndex].ToString();
                this.showToolTip();
            }
        }
        #endregion event handlers

        #region backwards compatibilitiy
        /// <summary>
        /// Designer reset method; with ShouldSerialize returning true, the designer always writes
        /// this property's value.
        /// </summary>
        public void ResetToolStripMenuItemAddDeviceLocationVisible()
        {
            this.ToolStripMenuItemAddDeviceLocationVisible = DEFAULT_ToolStripMenuItemAddDeviceLocationVisible;
        }

        public Boolean ShouldSerializeToolStripMenuItemAddDeviceLocationVisible()
        {
            return true;
        }
        #endregion backwards compatibilitiy

        #region Component Designer generated code		
        /// <summary>
        /// The components container disposes the tooltip and timer; the private dispose then
        /// removes manager subscriptions and the cursors after the base has run.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );

            dispose();
        }
 
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        void InitializeComponent()
        {
            this.ToolStripMap = new CommonControls.ToolStrips.ToolStripBase();
            this.toolStripControlHostComboBoxFileListMap = new CommonControls.Components.ToolStripControlHosts.ToolStripControlHostComboBoxFileListMap();
            this.toolStripControlHostCheckBoxSelect = new CommonControls.Components.ToolStripControlHosts.ToolStripControlHostCheckBox();
            this.toolStripControlHostCheckBoxGrab = new CommonControls.Components.ToolStripControlHosts.ToolStripControlHostCheckBox();
            this.toolStripControlHostCheckBoxMultiSelect = new CommonControls.Components.ToolStripControlHosts.ToolStripControlHostCheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxMapImage)).BeginInit();
            this.PanelMain.SuspendLayout();
            this.ToolStripMap.SuspendLayout();
            this.SuspendLayout();
            // 
            // pictureBoxMapImage
            //
            this.pictureBoxMapImage.Location = new Point(0, 28);
            this.pictureBoxMapImage.Size = new Size(640, 452);
            this.pictureBoxMapImage.Paint     += new PaintEventHandler(this.pictureBoxMapImage_Paint);
            this.pictureBoxMapImage.MouseDown  += new MouseEventHandler(this.pictureBoxMapImage_MouseDown);
            this.pictureBoxMapImage.MouseEnter += new EventHandler(this.pictureBoxMapImage_MouseEnter);
            this.pictureBoxMapImage.MouseLeave += new EventHandler(this.pictureBoxMapImage_MouseLeave);
            this.pictureBoxMapImage.MouseMove  += new MouseEventHandler(this.pictureBoxMapImage_MouseMove);
            this.pictureBoxMapImage.MouseUp    += new MouseEventHandler(this.pictureBoxMapImage_MouseUp);
            // 
            // PanelMain
            //
            this.PanelMain.Controls.Add(this.ToolStripMap);
            this.PanelMain.Size = new Size(640, 480);
            this.PanelMain.Controls.SetChildIndex(this.ToolStripMap, 0);
            this.PanelMain.Controls.SetChildIndex(this.pictureBoxMapImage, 0);
            // 
            // ToolStripMap
            // 
            this.ToolStripMap.Items.AddRange(new ToolStripItem[] {
            this.toolStripControlHostComboBoxFileListMap,
            this.toolStripControlHostCheckBoxSelect,
            this.toolStripControlHostCheckBoxGrab,
            this.toolStripControlHostCheckBoxMultiSelect});
            this.ToolStripMap.Location = new Point(0, 0);
            this.ToolStripMap.Name = "ToolStripMap";
            this.ToolStripMap.Size = new Size(640, 28);
            this.ToolStripMap.TabIndex = 1;
            this.ToolStripMap.Text = "ToolStripMap";
            // 
            // toolStripControlHostComboBoxFileListMap 
            //
            this.toolStripControlHostComboBoxFileListMap.BackColor = SystemColors.ControlLightLight;
            this.toolStripControlHostComboBoxFileListMap.BorderStyle = BorderStyle.None;
            this.toolStripControlHostComboBoxFileListMap.DropDownHeight = 106;
            this.toolStripControlHostComboBoxFileListMap.DropDownStyle = ComboBoxStyle.DropDownList;
            this.toolStripControlHostComboBoxFileListMap.DropDownWidth = 180;
            this.toolStripControlHostComboBoxFileListMap.FlowDirection = FlowDirection.LeftToRight;
            this.toolStripControlHostComboBoxFileListMap.Name = "toolStripControlHostComboBoxFileListMap";
            this.toolStripControlHostComboBoxFileListMap.SelectedIndex = 1;
            this.toolStripControlHostComboBoxFileListMap.SelectedItem = "Select Map";
            this.toolStripControlHostComboBoxFileListMap.Size = new Size(180, 25);
            this.toolStripControlHostComboBoxFileListMap.Text = StringResourceManager.Instance.SelectMap;
            this.toolStripControlHostComboBoxFileListMap.ToolStripSize = CommonControls.ToolStrips.ToolStripSizeType.small;
            this.toolStripControlHostComboBoxFileListMap.DropDownClosed += new EventHandler(this.toolStripControlHostComboBoxFileListMap_DropDownClosed);
            this.toolStripControlHostComboBoxFileListMap.MapListModified += new EventHandler(this.toolStripControlHostComboBoxFileListMap_MapListModified);
            // 
            // toolStripControlHostCheckBoxSelect 
            //
            this.toolStripControlHostCheckBoxSelect.Appearance = Appearance.Button;
            this.toolStripControlHostCheckBoxSelect.AutoCheck = false;
            this.toolStripControlHostCheckBoxSelect.AutoSize = false;
            this.toolStripControlHostCheckBoxSelect.BorderStyle = BorderStyle.None;
            this.toolStripControlHostCheckBoxSelect.Checked = true;
            this.toolStripControlHostCheckBoxSelect.CheckState = CheckState.Checked;
            this.toolStripControlHostCheckBoxSelect.FlatStyle = FlatStyle.Standard;
            this.toolStripControlHostCheckBoxSelect.FlowDirection = FlowDirection.LeftToRight;
            this.toolStripControlHostCheckBoxSelect.Name = "toolStripControlHostCheckBoxSelect";
            this.toolStripControlHostCheckBoxSelect.Size = new Size(47, 25);
            this.toolStripControlHostCheckBoxSelect.Text = StringResourceManager.Instance.Select;
            this.toolStripControlHostCheckBoxSelect.ToolStripSize = CommonControls.ToolStrips.ToolStripSizeType.small;
            this.toolStripControlHostCheckBoxSelect.Click += new EventHandler(this.toolStripControlHostCheckBox_Click);
            this.toolStripControlHostCheckBoxSelect.CheckedChanged += new EventHandler(this.toolStripControlHostCheckBoxSelect_CheckedChanged);
            // 
            // toolStripControlHostCheckBoxGrab 
            //
            this.toolStripControlHostCheckBoxGrab.Appearance = Appearance.Button;
            this.toolStripControlHostCheckBoxGrab.AutoCheck = false;
            this.toolStripControlHostCheckBoxGrab.AutoSize = false;
            this.toolStripControlHostCheckBoxGrab.BorderStyle = BorderStyle.None;
            this.toolStripControlHostCheckBoxGrab.Checked = false;
            this.toolStripControlHostCheckBoxGrab.CheckState = CheckState.Unchecked;
            this.toolStripControlHostCheckBoxGrab.FlatStyle = FlatStyle.Standard;
            this.toolStripControlHostCheckBoxGrab.FlowDirection = FlowDirection.LeftToRight;
            this.toolStripControlHostCheckBoxGrab.Name = "toolStripControlHostCheckBoxGrab";
            this.toolStripControlHostCheckBoxGrab.Size = new Size(41, 25);
            this.toolStripControlHostCheckBoxGrab.Text = StringResourceManager.Instance.Grab;
            this.toolStripControlHostCheckBoxGrab.ToolStripSize = CommonControls.ToolStrips.ToolStripSizeType.small;
            this.toolStripControlHostCheckBoxGrab.Click += new EventHandler(this.toolStripControlHostCheckBox_Click);
            this.toolStripControlHostCheckBoxGrab.CheckedChanged += new EventHandler(this.toolStripControlHostCheckBoxSelect_CheckedChanged);
            // 
            // toolStripControlHostCheckBoxMultiSelect 
            //
            this.toolStripControlHostCheckBoxMultiSelect.Appearance = Appearance.Button;
            this.toolStripControlHostCheckBoxMultiSelect.AutoCheck = false;
            this.toolStripControlHostCheckBoxMultiSelect.AutoSize = false;
            this.toolStripControlHostCheckBoxMultiSelect.BorderStyle = BorderStyle.None;
            this.toolStripControlHostCheckBoxMultiSelect.Checked = false;
            this.toolStripControlHostCheckBoxMultiSelect.CheckState = CheckState.Unchecked;
            this.toolStripControlHostCheckBoxMultiSelect.FlatStyle = FlatStyle.Standard;
            this.toolStripControlHostCheckBoxMultiSelect.FlowDirection = FlowDirection.LeftToRight;
            this.toolStripControlHostCheckBoxMultiSelect.Name = "toolStripControlHostCheckBoxMultiSelect";
            this.toolStripControlHostCheckBoxMultiSelect.Size = new Size(75, 25);
            this.toolStripControlHostCheckBoxMultiSelect.Text = StringResourceManager.Instance.Multiselect;
            this.toolStripControlHostCheckBoxMultiSelect.ToolStripSize = CommonControls.ToolStrips.ToolStripSizeType.small;
            this.toolStripControlHostCheckBoxMultiSelect.Click += new EventHandler(this.toolStripControlHostCheckBox_Click);
            // 
            // UserControlMapDeviceNavigator
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.DoubleBuffered = true;
            this.Name = className;
            this.Size = new Size(640, 480);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxMapImage)).EndInit();
            this.PanelMain.ResumeLayout(false);
            this.PanelMain.PerformLayout();
            this.ToolStripMap.ResumeLayout(false);
            this.ToolStripMap.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion Component Designer generated code

        #endregion methods
    }
}
