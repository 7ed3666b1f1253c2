using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace CommonControls.Components.ToolStripControlHosts
{
    /// <summary>
    /// A drop-down list of the saved maps (ApplicationDataManager.Maps) on a tool strip. MapList
    /// holds a copy of each map in list order; an index of the combo box is an index of MapList.
    /// </summary>
    public class ToolStripControlHostComboBoxFileListMap : ToolStripControlHostBase
    {
        private readonly ComboBox comboBox = new ComboBox();

        public ToolStripControlHostComboBoxFileListMap()
        {
            MapList = new List<MapProperties>();
            comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox.Size = new Size(170, 21);
            comboBox.SelectedIndexChanged += (sender, e) => raise(SelectedIndexChanged, e);
            comboBox.DropDownClosed += (sender, e) => raise(DropDownClosed, e);
            Add(comboBox);
        }

        public event EventHandler SelectedIndexChanged;
        public event EventHandler DropDownClosed;

        /// <summary>
        /// Raised when the saved map list was changed through this control.
        /// </summary>
        public event EventHandler MapListModified;

        /// <summary>
        /// The maps shown, in list order.
        /// </summary>
        public List<MapProperties> MapList { get; private set; }

        /// <summary>
        /// A read-only list only selects maps.
        /// </summary>
        public bool ReadOnly { get; set; }

        public ComboBox ComboBoxControl
        {
            get { return comboBox; }
        }

        /// <summary>
        /// The index of the selected map; an index outside the list selects nothing.
        /// </summary>
        public int SelectedIndex
        {
            get { return comboBox.SelectedIndex; }
            set { comboBox.SelectedIndex = value >= 0 && value < comboBox.Items.Count ? value : -1; }
        }

        /// <summary>
        /// The selected item; setting a text that is no map name shows that text without selecting
        /// a map.
        /// </summary>
        public object SelectedItem
        {
            get { return comboBox.SelectedItem; }
            set
            {
                if (value != null && comboBox.Items.Contains(value))
                    comboBox.SelectedItem = value;
                else
                    comboBox.Text = value == null ? string.Empty : value.ToString();
            }
        }

        public ComboBoxStyle DropDownStyle
        {
            get { return comboBox.DropDownStyle; }
            set { comboBox.DropDownStyle = value; }
        }

        public int DropDownWidth
        {
            get { return comboBox.DropDownWidth; }
            set { comboBox.DropDownWidth = value; }
        }

        public int DropDownHeight
        {
            get { return comboBox.DropDownHeight; }
            set { comboBox.DropDownHeight = value; }
        }

        public bool DroppedDown
        {
            get { return comboBox.DroppedDown; }
            set { comboBox.DroppedDown = value; }
        }

        /// <summary>
        /// Reads the saved maps again and lists them.
        /// </summary>
        public void LoadFileList()
        {
            MapList.Clear();
            comboBox.Items.Clear();

            ApplicationDataManager applicationDataManager = ApplicationDataManager.Instance;
            if (applicationDataManager == null)
                return;

            foreach (MapProperties map in applicationDataManager.Maps)
            {
                MapList.Add(new MapProperties(map));
                comboBox.Items.Add(map.Name);
            }
        }

        /// <summary>
        /// Saves the map list and tells MapListModified.
        /// </summary>
        public void SaveFileList()
        {
            ApplicationDataManager applicationDataManager = ApplicationDataManager.Instance;
            if (applicationDataManager == null || ReadOnly)
                return;

            applicationDataManager.SaveMaps(MapList);
            raise(MapListModified, EventArgs.Empty);
        }

        private void raise(EventHandler handler, EventArgs e)
        {
            if (handler != null)
                handler(this, e);
        }
    }
}
