/*
 * Sizes the parts of a camera thumbnail. Controls handed over during initialisation are sorted
 * into a video streamer panel field or the main picture box. A layout pass then sizes the
 * thumbnail, the main panel, the video panel, the picture box and the label in that order. The
 * video panel copies the main panel's size, so that order matters. A missing thumbnail or video
 * panel makes the layout pass throw.
 */
#region imports

using CommonControls.UserControls;
using System;
using System.Diagnostics;
using System.Windows.Forms;

using CommonLibrary;
using VideoStreamerControls.Onvif.Components;
using VideoStreamerControls.Onvif.UserControls;

#endregion

namespace MeldeVo.UserControls
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class LayoutEngineTelvotecThumbnail : ThumbnailLayoutEngine
    {
        #region constants

        /// <summary>
        /// Prefixes every trace message written by this class.
        /// </summary>
        private const string className = "LayoutEngineTelvotecThumbnail";

        #endregion

        #region public properties

        public bool VideoStreamerConnected
        {
            get;
            set;
        }

        #endregion

        #region initialiser methods

        /// <summary>
        /// A VideoStreamerPanel given here is stored as the video panel rather than as the main
        /// picture box, so PictureBoxMain keeps its previous value in that case.
        /// </summary>
        protected override void HandlePictureBoxControl(PictureBox control)
        {
            var methodName="::HandlePictureBoxControl";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // store references to controls
            if (control is VideoStreamerPanel)
            {
                videoPanelUserControl = control as VideoStreamerPanel;
            }
            else
            {
                PictureBoxMain = control;
            }
        }

        protected override void HandleOtherControl(Control control)
        {
            var methodName="::UpdateOtherFields";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // Non-picture-box controls are only kept when they are a VideoStreamerPanel; any other
            // type is logged as a warning and otherwise ignored.
            if (control is VideoStreamerPanel)
            {
                videoPanelUserControl = control as VideoStreamerPanel;
            }
            else
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodName + ": Unknown control type: " + control.ToString());
            }
        }

        /// <summary>
        /// Stays null until either handler receives a VideoStreamerPanel, and layout cannot proceed
        /// without it.
        /// </summary>
        private VideoStreamerPanel videoPanelUserControl = null;

        #endregion

        #region Layout methods

        protected override void PerformLayout()
        {
            var methodName="::PerformLayout";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // always perform these operations
            LayoutThumbnail();
            // The main panel must be sized before the video panel, because the video panel takes
            // its size from PanelMain.
            LayoutPanelMain();
            LayoutVideoPanelUserControl();
            LayoutPictureBox();
            LayoutLabel();
        }

        protected void LayoutVideoPanelUserControl()
        {
            var methodName="::LayoutVideoPanelUserControl";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // Without a video panel the pass stops here, so the picture box and label are left
            // unsized.
            if (videoPanelUserControl==null)
            {
                throw new NullReferenceException(className + methodName + ": could not find videoPanelUserControl. Cannot perform layout.");
            }

            // layout control
            videoPanelUserControl.Size = PanelMain.Size;

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 8, className + methodName + ": videoPanelUserControl.Size=" + videoPanelUserControl.Size.ToString() + ", videoPanelUserControl.Location=" + videoPanelUserControl.Location.ToString() + ", videoPanelUserControl.Margin=" + videoPanelUserControl.Margin.ToString() + ", videoPanelUserControl.Padding=" + videoPanelUserControl.Padding.ToString());
        }

        protected override void LayoutThumbnail()
        {
            var methodName="::LayoutThumbnail";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // This check runs first in every pass; afterwards the thumbnail takes the size it
            // prefers when offered the parent panel's client area as the proposed size.
            if (Thumbnail==null)
            {
                throw new NullReferenceException(className + methodName + ": could not find Thumbnail. Cannot perform layout.");
            }

            // layout control
            Thumbnail.Size
                =
                Thumbnail.GetPreferredSize(
                    ParentPanelThumbnailLayoutMain.ClientSize);

            Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + methodName + ": Thumbnail.Size=" + Thumbnail.Size.ToString() + ", Thumbnail.Location=" + Thumbnail.Location.ToString() + ", Thumbnail.Margin=" + Thumbnail.Margin.ToString() + ", Thumbnail.Padding=" + Thumbnail.Padding.ToString());
        }
   
        #endregion
    }    
}
