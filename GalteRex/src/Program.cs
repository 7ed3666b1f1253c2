using System;
using System.Windows.Forms;

namespace GalteRex
{
    /// <summary>
    /// The program's start: runs the main window on the UI thread.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new GalteRexFormMain());
        }
    }
}
