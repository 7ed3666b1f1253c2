/*
 * A tree view that names the images in its embedded image list by position, ignores one window
 * message and can uncheck its top-level nodes. The constructors load the image list from the
 * resource stream and attach it, with image index 0 used for both normal and selected nodes. The
 * selection, expand and collapse overrides only trace the node name and then defer to the base
 * behaviour.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using CommonLibrary;

namespace CommonControls.Components
{
    [ComVisible(false)]
    public class TreeViewCheckBox : BufferedTreeView
    {
        private const string className = "TreeViewCheckBox";

        private IContainer components = null;
        private ImageList imageList;

        /// <summary>
        /// Position i names image i of the resource image stream, and TreeImageIndex values index
        /// the first five of these entries.
        /// </summary>
        public static string[] TreeImageKeyNames =
        {
            "treeCollapsed.bmp",
            "treeExpanded.bmp",
            "treeCheck.bmp",
            "treeUncheck.bmp",
            "treeUnknown.bmp",
            "treeMinus.bmp",
            "treePlus.bmp",
            "treeFolder.bmp",
            "treeFolderClosed.bmp",
            "treeLeaf.bmp",
        };

        public enum TreeImageIndex
        {
            Collapsed = 0,
            Expanded = 1,
            Check = 2,
            Uncheck = 3,
            Unknown = 4,
        };

        public TreeViewCheckBox()
        {
            String strMethodName = "::TreeViewCheckBox";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + strMethodName);

            InitializeComponent();
        }

        public TreeViewCheckBox(IContainer container)
        {
            String strMethodName = "::TreeViewCheckBox";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + strMethodName);

            // Registers with the container before building components; a null container throws
            // here.
            container.Add(this);

            InitializeComponent();
        }

        public void ClearSelection()
        {
            String strMethodName = "::ClearSelection";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + strMethodName);

            // Only top-level nodes are visited, and each one must be a TreeNodeCheckBox because
            // the foreach casts every node.
            foreach (TreeNodeCheckBox node in Nodes)
            {
                node.Checked = false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        protected override void WndProc(ref Message m)
        {
            String strMethodName = "::WndProc";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + strMethodName);

            // Setting Result and not calling the base means the default handling for this message
            // never runs.
            if (m.Msg == 0x0203)
            {
                // Ignore double-click to avoid auto node
                // check/uncheck when double-clicking node.
                m.Result = IntPtr.Zero;
            }
            else
            {
                base.WndProc(ref m);
            }
        }

        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            String strMethodName = "::OnAfterSelect";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16,
                className + strMethodName + ": " + e.Node.Name + ", checked=" + e.Node.Checked.ToString());

            base.OnAfterSelect(e);
        }

        protected override void OnBeforeSelect(TreeViewCancelEventArgs e)
        {
            String strMethodName = "::OnBeforeSelect";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16,
                className + strMethodName + ": " + e.Node.Name);

            base.OnBeforeSelect(e);
        }

        protected override void OnAfterCollapse(TreeViewEventArgs e)
        {
            String strMethodName = "::OnAfterCollapse";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16,
                className + strMethodName + ": " + e.Node.Name);


            base.OnAfterCollapse(e);
        }

        protected override void OnAfterExpand(TreeViewEventArgs e)
        {
            String strMethodName = "::OnAfterExpand";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16,
                className + strMethodName + ": " + e.Node.Name);

            base.OnAfterExpand(e);
        }
        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TreeViewCheckBox));
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            for (int count = 0; count < TreeImageKeyNames.Length; ++count)
            {
                this.imageList.Images.SetKeyName(count, TreeImageKeyNames[count]);
            }
            this.ImageIndex = 0;
            this.ImageList = this.imageList;
            this.SelectedImageIndex = 0;
            this.ResumeLayout(false);
        }

        #endregion
    }
}
