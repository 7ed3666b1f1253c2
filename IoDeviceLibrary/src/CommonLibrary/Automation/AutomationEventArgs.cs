using System;
using System.Runtime.InteropServices;

namespace CommonLibrary.Automation
{
    /// <summary>
    /// An automation (trigger or action) fired or ran.
    /// </summary>
    [ComVisible(false)]
    public class AutomationEventArgs : EventArgs
    {
        public IAutomation Automation { get; private set; }

        public AutomationEventArgs(IAutomation automation)
        {
            Automation = automation;
        }
    }
}
