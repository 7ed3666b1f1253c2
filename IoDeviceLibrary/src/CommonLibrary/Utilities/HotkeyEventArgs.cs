using System;

namespace CommonLibrary.Utilities
{
    /// <summary>
    /// Raised when the user picks a hotkey: carries the new hotkey text and the one it replaces, so
    /// a subscriber can take the new one or keep the last one.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class HotkeyEventArgs : EventArgs
    {
        private const string className = "HotkeyEventArgs";

        public string Hotkey { get; private set; }
        public string LastHotkey { get; private set; }

        public HotkeyEventArgs(string hotkey, string lastHotkey)
        {
            string methodName = "::HotkeyEventArgs";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.DEBUG_FUNCTION_ENTRY, className + methodName);
            this.Hotkey = hotkey;
            this.LastHotkey = lastHotkey;
        }
    }
}
