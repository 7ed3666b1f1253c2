using System;
using System.Windows.Forms;
using System.Windows.Forms.Layout;
using System.Drawing;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Permissions;

using CommonLibrary;

namespace AudioStreamerControls.UserControls.Presets
{
    /// <summary>
    /// Specialized <see cref="LayoutEngine"/> for the preset list manager control.
    /// </summary>
    [ComVisible(false)]
    public class PresetListManagerLayoutEngine : LayoutEngine
    {
        const string className = "PresetListManagerLayoutEngine";

        /// <summary>
        /// Button control for removing presets from the preset list manager.
        /// </summary>
        public Button ButtonRemovePreset { get; set; }
        /// <summary>
        /// Button control for adding presets to the preset list manager.
        /// </summary>
        public Button ButtonAddPreset { get; set; }
        /// <summary>
        /// Button control for canceling changes to the preset list.
        /// </summary>
        public Button ButtonCancel { get; set; }
        /// <summary>
        /// Button control for accepting the preset list.
        /// </summary>
        public Button ButtonOK { get; set; }
        /// <summary>
        /// True if using barix user control presets, otherwise the associated
        /// control buttons are not laid out.
        /// </summary>
        public bool UseBarixUserControlPresets { get; set; }

        /// <summary>
        /// Computes layout for the preset list manager using the specialized layout engine.
        /// </summary>
        public override bool Layout(Object container, LayoutEventArgs layoutEventArgs)
        {
            string methodDescription = "::Layout";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodDescription);
            //
            // Since the control buttons are optional based on what the parent control
            // is, they won't all exist. If none of them exist, then we can skip the
            // button layout.
            //
            if (!UseBarixUserControlPresets &&
                (null == ButtonCancel || null == ButtonOK || null == ButtonAddPreset || null == ButtonRemovePreset))
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodDescription + ": button properties are not set. Cannot perform layout.");
                // Returning true asks the parent to run its layout again.
                return true;
            }
            //
            // Perform validation
            //
            if ((container as PresetListManagerUserControl) == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodDescription + ": container is not a PresetListManagerUserControl. Cannot perform layout.");
                return true;
            }
            PresetListManagerUserControl plmuc = container as PresetListManagerUserControl;
            Panel panelMain = null;
            //
            // Find the panel control
            //
            foreach (Control c in plmuc.Controls)
            {
                // If there are several panels, the last one in the collection is used.
                if ((c as Panel) != null)
                {
                    panelMain = c as Panel;
                }
            }
            //
            // If we didn't find the panel, we can't do anything
            //
            if (null == panelMain)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodDescription + ": could not find PanelMain. Cannot perform layout.");
                return true;
            }
            //
            // Determine button positions
            //
            int x, y;
            if (UseBarixUserControlPresets)
            {
                // Without the buttons, the panel takes the whole control.
                panelMain.Size = new Size(plmuc.Width, plmuc.Height);
            }
            else
            {
                //
                // Cancel button
                //
                x = plmuc.Width - (plmuc.Padding.Right + ButtonCancel.Margin.Right + ButtonCancel.Width);
                // Buttons are placed right to left, and each X is taken from the button placed
                // before it, so this order must be kept.
                y = plmuc.Height - (plmuc.Padding.Bottom + ButtonCancel.Margin.Bottom + ButtonCancel.Height);
                ButtonCancel.Location = new Point(x, y);
                //
                // OK button
                //
                x = ButtonCancel.Location.X - (ButtonCancel.Margin.Left + ButtonOK.Margin.Right + ButtonOK.Width);
                // All four buttons share the cancel button's row, which sits at the bottom
                // padding.
                y = ButtonCancel.Location.Y;
                ButtonOK.Location = new Point(x, y);
                //
                // Remove button
                //
                x = ButtonOK.Location.X - (ButtonOK.Margin.Left + ButtonRemovePreset.Margin.Right + ButtonRemovePreset.Width);
                y = ButtonCancel.Location.Y;
                ButtonRemovePreset.Location = new Point(x, y);
                //
                // Add button
                //
                x = ButtonRemovePreset.Location.X - (ButtonRemovePreset.Margin.Left + ButtonAddPreset.Margin.Right + ButtonAddPreset.Width);
                y = ButtonCancel.Location.Y;
                ButtonAddPreset.Location = new Point(x, y);
                //
                // Size the preset panel
                //
                panelMain.Size = new Size(plmuc.Width, ButtonCancel.Location.Y - (ButtonCancel.Margin.Top + panelMain.Margin.Bottom));
            }
            // Two of the panel's controls are not counted as entries; for example, 5 controls give
            // 3 entries.
            int setControlCount = panelMain.Controls.Count - 2;
            //
            // If our container doesn't have controls, we can't do anything
            //
            if (setControlCount <= 0)
            {
                // Returning false tells the parent that no further layout is needed. The earlier
                // failures return true instead.
                return false;
            }
            //
            // At this point, there might not be any user-defined controls that we can set
            //
            Control presetControl = null;
            //
            // Find a preset control to base the horizontal offset on
            //
            foreach (Control c in panelMain.Controls)
            {
                // The first matching control sets the width and height used for every entry, so
                // all entries are assumed to be the same size.
                if ((c as BarixUserControlPreset) != null || (c as PresetConfigureToolStripButton) != null)
                {
                    presetControl = c;
                    break;
                }
            }
            //
            // This code only works for layout with BarixUserControlPreset controls
            //
            if (null == presetControl)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodDescription + ": could not find preset control. Cannot perform layout.");
                return false;
            }
            int scrollbarOffset = 0;
            //
            // Calculate minimum height required
            //
            int y1 = presetControl.Height * setControlCount + presetControl.Margin.Vertical * (setControlCount - 1);
            if (y1 > panelMain.Height)
            {
                // When the entries overflow the panel, the centring leaves room for a vertical
                // scrollbar.
                scrollbarOffset = SystemInformation.VerticalScrollBarWidth;
            }
            //
            // Calculate the x-offset
            //
            int x1 = (panelMain.Width + scrollbarOffset - presetControl.Width) / 2 - scrollbarOffset;
            Rectangle displayRectangle = plmuc.DisplayRectangle;
            Point loc = displayRectangle.Location;
            loc.Offset(x1, 0);
            //
            // Try laying out the controls
            //
            foreach (Control c in panelMain.Controls)
            {
                // Hidden controls take no space in the stack.
                if (!c.Visible)
                {
                    continue;
                }
                //
                // Set position
                //
                c.Location = loc;
                //
                // Set size
                //
                if (c.AutoSize)
                {
                    // The size is set after the location, so the height used for the next step
                    // reflects the preferred size.
                    c.Size = c.GetPreferredSize(displayRectangle.Size);
                }
                //
                // Setup position for next control
                //
                loc.X = displayRectangle.X;
                // The gap to the next entry uses this control's bottom and top margins, not the
                // next control's top margin.
                loc.Y = loc.Y + (c.Height + c.Margin.Bottom);
                loc.Offset(x1, c.Margin.Top);
            }
            return false;
        }
    }
}
