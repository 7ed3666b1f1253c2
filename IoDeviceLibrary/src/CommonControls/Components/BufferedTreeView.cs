using System.Windows.Forms;

namespace CommonControls.Components
{
    /// <summary>
    /// A tree view painted through a buffer, so that updating many nodes does not flicker.
    /// </summary>
    public class BufferedTreeView : TreeView
    {
        public BufferedTreeView()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
            DoubleBuffered = true;
        }
    }

    /// <summary>
    /// A node of a TreeViewCheckBox.
    /// </summary>
    public class TreeNodeCheckBox : TreeNode
    {
        public TreeNodeCheckBox()
        {
        }

        public TreeNodeCheckBox(string text)
            : base(text)
        {
        }
    }
}
