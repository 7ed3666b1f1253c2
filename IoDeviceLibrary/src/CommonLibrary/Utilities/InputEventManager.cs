/*
 * A process-wide input hub: it registers itself as a message filter on the creating thread's
 * message loop to raise KeyDown and KeyUp for key messages, and re-raises its
 * NetworkInterfaceManager's three events with itself as sender. Instance builds the manager lazily
 * under instanceLock. Dispose removes the filter, disposes the network manager and clears Instance
 * only if it still points at this object, so the next Instance call creates a fresh manager.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace CommonLibrary.Utilities
{
    /// <summary>
    /// The program's input events in one place: the keys typed in the program (taken from the
    /// message loop of the thread that creates the manager, before they reach their window), the
    /// network interface changes of its NetworkInterfaceManager and device changes. One instance a
    /// process (Instance); derived managers keep their own.
    /// </summary>
    [ComVisible(false)]
    public class InputEventManager : IInputEventManager, IMessageFilter
    {
        private const string className = "InputEventManager";

        /// <summary>
        /// The SYS variants are the key messages Windows sends while Alt is held; they are raised
        /// the same way as the plain ones.
        /// </summary>
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_KEYUP = 0x0101;
        private const int WM_SYSKEYDOWN = 0x0104;
        private const int WM_SYSKEYUP = 0x0105;

        private static IInputEventManager instance;
        private static readonly object instanceLock = new object();

        public event KeyEventHandler KeyDown;
        public event KeyEventHandler KeyUp;
        public event EventHandler NetworkInterfaceListChanged;
        public event EventHandler NetworkAddressListChanged;
        public event PropertyChangedEventHandler NetworkInterfacePropertyChanged;
        public event EventHandler DeviceChange;

        public IntPtr ModuleHandle { get; set; }

        /// <summary>
        /// Watches the network interfaces; its events are passed on as this manager's network events.
        /// </summary>
        public NetworkInterfaceManager NetworkInterfaceManager { get; private set; }

        public static IInputEventManager Instance
        {
            get
            {
                lock (instanceLock)
                {
                    // The check and the creation sit under one lock, so threads racing on first
                    // use still share one manager.
                    if (instance == null)
                    {
                        instance = new InputEventManager();
                    }
                    return instance;
                }
            }
        }

        protected InputEventManager()
        {
            string methodName = "::InputEventManager";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_FUNCTION_ENTRY, className + methodName);

            // GetEntryAssembly can be null when the process was started by unmanaged code, so the
            // manager's own assembly is used instead.
            UpdateModuleHandle(Assembly.GetEntryAssembly() ?? GetType().Assembly);

            NetworkInterfaceManager = new NetworkInterfaceManager();
            // Each lambda reads the event when the change fires, so subscribers added later are
            // still reached, and they see this manager as sender.
            NetworkInterfaceManager.NetworkInterfaceListChanged += (sender, e) => NetworkInterfaceListChanged?.Invoke(this, e);
            NetworkInterfaceManager.NetworkAddressListChanged += (sender, e) => NetworkAddressListChanged?.Invoke(this, e);
            NetworkInterfaceManager.PropertyChanged += (sender, e) => NetworkInterfacePropertyChanged?.Invoke(this, e);

            // The filter only sees the message loop of the thread running this constructor.
            Application.AddMessageFilter(this);
        }

        public void UpdateModuleHandle(Assembly assembly)
        {
            string methodName = "::UpdateModuleHandle";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_FUNCTION_ENTRY, className + methodName);

            // The handle is taken from the assembly's first module only.
            ModuleHandle = Marshal.GetHINSTANCE(assembly.GetModules()[0]);
        }

        /// <summary>
        /// Key messages are raised as KeyDown/KeyUp and passed on to their window (false).
        /// </summary>
        public bool PreFilterMessage(ref Message m)
        {
            if (m.Msg == WM_KEYDOWN || m.Msg == WM_SYSKEYDOWN)
            {
                // Going through long truncates a 64-bit WParam instead of risking an overflow
                // exception. The held modifiers are OR'd in, e.g. Ctrl with A gives Keys.A |
                // Keys.Control.
                OnKeyDown(new KeyEventArgs((Keys)(int)(long)m.WParam | Control.ModifierKeys));
            }
            else if (m.Msg == WM_KEYUP || m.Msg == WM_SYSKEYUP)
            {
                OnKeyUp(new KeyEventArgs((Keys)(int)(long)m.WParam | Control.ModifierKeys));
            }
            // False lets the message go on to its window, so the filter never swallows keys.
            return false;
        }

        protected virtual void OnKeyDown(KeyEventArgs e)
        {
            KeyDown?.Invoke(this, e);
        }

        protected virtual void OnKeyUp(KeyEventArgs e)
        {
            KeyUp?.Invoke(this, e);
        }

        protected virtual void OnDeviceChange(EventArgs e)
        {
            DeviceChange?.Invoke(this, e);
        }

        public virtual void Dispose()
        {
            string methodName = "::Dispose";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_FUNCTION_ENTRY, className + methodName);

            Application.RemoveMessageFilter(this);
            NetworkInterfaceManager.Dispose();
            lock (instanceLock)
            {
                // A derived manager that is not the stored instance leaves Instance untouched.
                if (instance == this)
                {
                    instance = null;
                }
            }
        }
    }
}
