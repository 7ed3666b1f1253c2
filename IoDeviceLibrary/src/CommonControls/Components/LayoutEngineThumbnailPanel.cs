/*
 * Sizes a panel of device thumbnails and stacks its visible DeviceThumbnail children in one
 * vertical column, as a custom WinForms LayoutEngine. The panel must sit inside another Panel. Its
 * width comes from that parent's display area. Its height comes from getHeightOfControls, plus
 * room for a vertical scrollbar when the parent scrolls. Layout then resizes auto-sized thumbnails
 * and places each one below the previous one, with their margins between them. Any child that is
 * not a visible DeviceThumbnail is skipped in every pass.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Layout;
using CommonControls.UserControls;
using CommonLibrary;

namespace CommonControls.Components
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class LayoutEngineThumbnailPanel : LayoutEngine
    {
        private static readonly string className = "LayoutEngineThumbnailPanel";

        /// <summary>
        /// EVENT_GRP_DEFAULT tags the verbose method-entry traces and EVENT_GRP_DISPLAY tags the
        /// size and position dumps.
        /// </summary>
        private const int EVENT_GRP_DEFAULT = 16;
        private const int EVENT_GRP_DISPLAY = 8;

        public override Boolean Layout(Object container, LayoutEventArgs layoutEventArgs)
        {
            string methodName = @"::Layout";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, EVENT_GRP_DEFAULT, className + methodName);

            var thumbnailPanel = container as Panel;
            // Returning true tells the framework that the parent container should lay out again,
            // because nothing was arranged here.
            if (thumbnailPanel == null)
            {
                return true;
            }

            var panelMain = thumbnailPanel.Parent as Panel;
            if (panelMain == null)
            {
                return true;
            }

            // getHeightOfControls already includes Padding.Vertical, so subtracting it here
            // cancels it out. For example, padding 4+4 and two thumbnails of preferred height 50
            // with margins 3+3 give 8+56+56=120, minus 8 = 112.
            int thumbnailPanelHeight = getHeightOfControls(thumbnailPanel);

            Padding panelPadding = thumbnailPanel.Padding;

            thumbnailPanelHeight -= panelPadding.Vertical;

            // When the parent shows a vertical scrollbar, 15 pixels are added for each visible
            // thumbnail whose device is connected. In the example above, with both connected, the
            // height becomes 112+30=142.
            if (panelMain.VerticalScroll.Visible)
            {
                // occupy space for any vertical scrollbars:

                foreach (var control in thumbnailPanel.Controls)
                {
                    var usercontrol = control as Control;

                    if ((usercontrol == null) || !(usercontrol.Visible))
                    {
                        continue;
                    }

                    if (!(control is DeviceThumbnail))
                    {
                        continue;
                    }

                    var thumbnail = control as DeviceThumbnail;
                    if ((thumbnail != null) && (thumbnail.Device.NotConnected == false))
                    {
                        thumbnailPanelHeight += 15;
                    }
                }
            }

            // The width follows the parent's display rectangle, so the column always spans the
            // visible area of panelMain.
            thumbnailPanel.Size = new Size(panelMain.DisplayRectangle.Width, thumbnailPanelHeight);

            foreach (var control in thumbnailPanel.Controls)
            {
                var usercontrol = control as Control;

                if ((usercontrol == null) || !(usercontrol.Visible))
                {
                    continue;
                }

                if (!(control is DeviceThumbnail))
                {
                    continue;
                }

                var thumbnail = control as DeviceThumbnail;
                if (thumbnail == null)
                {
                    continue;
                }

                // Only auto-sized thumbnails are resized, using the panel's client size as the
                // constraint. Other thumbnails keep their own size, although their preferred
                // height was still counted in the panel height.
                if (thumbnail.AutoSize)
                {
                    var size = thumbnail.GetPreferredSize(thumbnailPanel.ClientSize);

                    thumbnail.Size = size;
                }

                Debugging.TRACE_EVENT(TraceEventType.Information, EVENT_GRP_DISPLAY,
                    className + methodName +
                    @": thumbnail=" + thumbnail.Size.ToString() +
                    @", thumbnail.ClientRectangle=" + thumbnail.ClientRectangle.Size.ToString() +
                    @", thumbnail.DisplayRectangle=" + thumbnail.DisplayRectangle.Size.ToString() +
                    @", thumbnail.Padding=" + thumbnail.Padding.ToString() +
                    @", thumbnail.Margin=" + thumbnail.Margin.ToString());
            }

            Debugging.TRACE_EVENT(TraceEventType.Information, EVENT_GRP_DISPLAY,
               className + methodName +
               @": thumbnailPanel=" + thumbnailPanel.Size.ToString() +
               @", thumbnailPanel.ClientRectangle=" + thumbnailPanel.ClientRectangle.Size.ToString() +
               @", thumbnailPanel.DisplayRectangle=" + thumbnailPanel.DisplayRectangle.Size.ToString() +

               @", panelMain=" + panelMain.Size.ToString() +
               @", panelMain.ClientRectangle=" + panelMain.ClientRectangle.Size.ToString() +
               @", panelMain.DisplayRectangle=" + panelMain.DisplayRectangle.Size.ToString());

            // Placement starts inside the panel padding at the top-left corner.
            Point location = new Point(thumbnailPanel.Padding.Left, thumbnailPanel.Padding.Top);

            foreach (var control in thumbnailPanel.Controls)
            {
                var usercontrol = control as Control;

                if ((usercontrol == null) || !(usercontrol.Visible))
                {
                    continue;
                }

                if (!(control is DeviceThumbnail))
                {
                    continue;
                }

                var thumbnail = control as DeviceThumbnail;

                // Each thumbnail is shifted by its own left and top margins before it is placed.
                location.Offset(thumbnail.Margin.Left, thumbnail.Margin.Top);
                thumbnail.Location = location;

                Debugging.TRACE_EVENT(TraceEventType.Information, EVENT_GRP_DISPLAY,
                    className + methodName +
                    @": thumbnail.Location=" + thumbnail.Location.ToString() +
                    @", thumbnail.Margin=" + thumbnail.Margin.ToString());

                // X resets to the display rectangle's left edge and Y moves past the thumbnail
                // plus its bottom margin. With top padding 4, margins 3 and height 50, the first
                // thumbnail sits at Y=7, and the next one starts at 7+50+3=60, then 63 after its
                // top margin.
                location.X = thumbnailPanel.DisplayRectangle.X;
                location.Y = location.Y + (thumbnail.Height + thumbnail.Margin.Bottom);
            }

            // False means the parent does not need another layout pass after this arrangement.
            return false;
        }

        /// <summary>
        /// Sums the panel's vertical padding plus, for each visible DeviceThumbnail, its preferred
        /// height at the panel's client size and its vertical margins.
        /// </summary>
        private int getHeightOfControls(Panel thumbnailPanel)
        {
            string methodName = @"::getHeightOfControls";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, EVENT_GRP_DEFAULT, className + methodName);

            int heightSum = thumbnailPanel.Padding.Vertical;

            foreach (var control in thumbnailPanel.Controls)
            {
                var usercontrol = control as Control;

                if ((usercontrol == null) || !(usercontrol.Visible))
                {
                    continue;
                }

                if (!(control is DeviceThumbnail))
                {
                    continue;
                }

                var thumbnail = control as DeviceThumbnail;
                var size = thumbnail.GetPreferredSize(thumbnailPanel.ClientSize);

                heightSum += size.Height + (thumbnail.Margin.Vertical);
            }

            return heightSum;
        }
    }
}
