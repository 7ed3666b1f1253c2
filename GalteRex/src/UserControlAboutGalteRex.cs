using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using CommonControls.UserControls;

namespace GalteRex
{
    /// <summary>
    /// The about box's content: the logo and the program's name, version and copyright, read
    /// from the program's assembly.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class UserControlAboutGalteRex : UserControlBase
    {
        private const string className = "UserControlAboutGalteRex";

        private PictureBox pictureBoxLogo;
        private Label labelProduct;
        private Label labelVersion;
        private Label labelCopyright;

        public UserControlAboutGalteRex()
        {
            string methodName = "::UserControlAboutGalteRex";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, LogEvents.EnteringMethod, className + methodName);

            // GetEntryAssembly can return null (for example when managed code is called from an
            // unmanaged host); the fallback keeps GetName and the attribute lookup from failing.
            Assembly assembly = Assembly.GetEntryAssembly() ?? typeof(UserControlAboutGalteRex).Assembly;
            AssemblyName name = assembly.GetName();
            AssemblyCopyrightAttribute copyright = (AssemblyCopyrightAttribute)System.Attribute.GetCustomAttribute(assembly, typeof(AssemblyCopyrightAttribute));

            this.pictureBoxLogo = new PictureBox();
            this.labelProduct = new Label();
            this.labelVersion = new Label();
            this.labelCopyright = new Label();
            // Layout is suspended on both the panel and the control while children are added and
            // docked, so docking is computed once when ResumeLayout runs.
            this.PanelMain.SuspendLayout();
            this.SuspendLayout();
            this.pictureBoxLogo.Dock = DockStyle.Fill;
            this.pictureBoxLogo.Image = CommonControls.Properties.Resources.Miderix_logo_469x200;
            this.pictureBoxLogo.Name = "pictureBoxLogo";
            this.pictureBoxLogo.SizeMode = PictureBoxSizeMode.Zoom;
            this.labelProduct.Dock = DockStyle.Bottom;
            this.labelProduct.Name = "labelProduct";
            this.labelProduct.Text = name.Name;
            this.labelVersion.Dock = DockStyle.Bottom;
            this.labelVersion.Name = "labelVersion";
            // The text is the resource string, a space, then AssemblyName.Version in four parts,
            // e.g. the resource word followed by 1.2.0.0.
            this.labelVersion.Text = CommonControls.StringResourceManager.GetString("StringVersion") + " " + name.Version;
            this.labelCopyright.Dock = DockStyle.Bottom;
            this.labelCopyright.Name = "labelCopyright";
            this.labelCopyright.Text = copyright == null ? string.Empty : copyright.Copyright;
            this.PanelMain.Controls.Add(this.pictureBoxLogo);
            this.PanelMain.Controls.Add(this.labelProduct);
            this.PanelMain.Controls.Add(this.labelVersion);
            this.PanelMain.Controls.Add(this.labelCopyright);
            this.Name = className;
            this.PanelMain.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
